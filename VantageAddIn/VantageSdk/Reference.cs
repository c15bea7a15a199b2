/*
 * Declares the SOAP service contracts a WCF client uses to call the SDK: binder editing, catalog
 * browsing, domain-wide lookups, folder moves and item updates. Each operation's Action is the
 * service namespace plus contract and operation name, its ReplyAction adds Response, and each
 * declared fault's action adds the exception name plus Fault. Every operation here declares
 * UnlicensedSdkException, so a caller can catch FaultException<UnlicensedSdkException> around any
 * call. Operations taking a Vocabulary.Item list Media, Label, Store and Track as known types so
 * instances of those can be sent where Item is declared. ConfigurationName links each contract to
 * its client endpoint entry in configuration.
 */
namespace Obratia.Soa.Application.Pipeline.VantageSdk {
    
    
    /// <summary>
    /// Binder operations keyed by the binder's Guid. None returns a value, but none sets IsOneWay,
    /// so each call waits for the reply and can receive a declared fault.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [global::System.ServiceModel.ServiceContractAttribute(Namespace="http://Obratia.Vantage.Sdk/2010/07", ConfigurationName="VantageSdk.IBinder")]
    public interface IBinder {
        
        /// <summary>
        /// Removes the binder with the given Guid. CatalogAccessException and
        /// UnlicensedSdkException reach the caller as typed FaultException&lt;T&gt;; any other
        /// fault arrives as a plain FaultException.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://Obratia.Vantage.Sdk/2010/07/IBinder/RemoveBinder", ReplyAction="http://Obratia.Vantage.Sdk/2010/07/IBinder/RemoveBinderResponse")]
        [global::System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.CatalogAccessException), Action="http://Obratia.Vantage.Sdk/2010/07/IBinder/RemoveBinderCatalogAccessExceptionFault", Name="CatalogAccessException")]
        [global::System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.UnlicensedSdkException), Action="http://Obratia.Vantage.Sdk/2010/07/IBinder/RemoveBinderUnlicensedSdkExceptionFault" +
            "", Name="UnlicensedSdkException")]
        void RemoveBinder(System.Guid identifier);
        
        /// <summary>
        /// The first Guid is the binder being moved, the second its destination folder. Action
        /// strings split with + "" join into a single constant, so the line breaks do not change
        /// the value the service must match.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://Obratia.Vantage.Sdk/2010/07/IBinder/MoveBinder", ReplyAction="http://Obratia.Vantage.Sdk/2010/07/IBinder/MoveBinderResponse")]
        [global::System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.CatalogAccessException), Action="http://Obratia.Vantage.Sdk/2010/07/IBinder/MoveBinderCatalogAccessExceptionFault", Name="CatalogAccessException")]
        [global::System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.UnlicensedSdkException), Action="http://Obratia.Vantage.Sdk/2010/07/IBinder/MoveBinderUnlicensedSdkExceptionFault" +
            "", Name="UnlicensedSdkException")]
        void MoveBinder(System.Guid identifier, System.Guid identifierOfFolderToMoveTo);
        
        /// <summary>
        /// The only binder operation declaring DuplicateItemException, so a rejected duplicate add
        /// can be caught apart from access and licensing faults. The four ServiceKnownType entries
        /// let a Media, Label, Store or Track instance be passed as itemToAdd.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://Obratia.Vantage.Sdk/2010/07/IBinder/AddItemToBinder", ReplyAction="http://Obratia.Vantage.Sdk/2010/07/IBinder/AddItemToBinderResponse")]
        [global::System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.UnlicensedSdkException), Action="http://Obratia.Vantage.Sdk/2010/07/IBinder/AddItemToBinderUnlicensedSdkExceptionFault" +
            "", Name="UnlicensedSdkException")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(Obratia.Soa.Vocabulary.Media))]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(Obratia.Soa.Vocabulary.Label))]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(Obratia.Soa.Vocabulary.Store))]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(Obratia.Soa.Vocabulary.Track))]
        [global::System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.DuplicateItemException), Action="http://Obratia.Vantage.Sdk/2010/07/IBinder/AddItemToBinderDuplicateItemExceptionFault" +
            "", Name="DuplicateItemException")]
        [global::System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.CatalogAccessException), Action="http://Obratia.Vantage.Sdk/2010/07/IBinder/AddItemToBinderCatalogAccessExceptionFault", Name="CatalogAccessException")]
        void AddItemToBinder(System.Guid identifier, Obratia.Soa.Vocabulary.Item itemToAdd);
        
        /// <summary>
        /// identifier names the binder and itemIdentifier names the item to take out of it. Both
        /// are Guids, so swapping them still compiles; only the order distinguishes them.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://Obratia.Vantage.Sdk/2010/07/IBinder/RemoveItemFromBinder", ReplyAction="http://Obratia.Vantage.Sdk/2010/07/IBinder/RemoveItemFromBinderResponse")]
        [global::System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.CatalogAccessException), Action="http://Obratia.Vantage.Sdk/2010/07/IBinder/RemoveItemFromBinderCatalogAccessExceptionFault", Name="CatalogAccessException")]
        [global::System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.UnlicensedSdkException), Action="http://Obratia.Vantage.Sdk/2010/07/IBinder/RemoveItemFromBinderUnlicensedSdkExce" +
            "ptionFault", Name="UnlicensedSdkException")]
        void RemoveItemFromBinder(System.Guid identifier, System.Guid itemIdentifier);
        
        /// <summary>
        /// Replaces an item inside a binder and carries the same four known types as
        /// AddItemToBinder, but declares no duplicate fault. Its fault actions only read correctly
        /// once the split pieces are joined, for example
        /// ...UpdateItemInBinderUnlicensedSdkExceptionFault.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://Obratia.Vantage.Sdk/2010/07/IBinder/UpdateItemInBinder", ReplyAction="http://Obratia.Vantage.Sdk/2010/07/IBinder/UpdateItemInBinderResponse")]
        [global::System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.CatalogAccessException), Action="http://Obratia.Vantage.Sdk/2010/07/IBinder/UpdateItemInBinderCatalogAccessExceptionFault" +
            "", Name="CatalogAccessException")]
        [global::System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.UnlicensedSdkException), Action="http://Obratia.Vantage.Sdk/2010/07/IBinder/UpdateItemInBinderUnlicensedSdkExce" +
            "ptionFault", Name="UnlicensedSdkException")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(Obratia.Soa.Vocabulary.Media))]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(Obratia.Soa.Vocabulary.Label))]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(Obratia.Soa.Vocabulary.Store))]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(Obratia.Soa.Vocabulary.Track))]
        void UpdateItemInBinder(System.Guid identifier, Obratia.Soa.Vocabulary.Item itemToUpdate);
    }
    
    /// <summary>
    /// Read-only catalog browsing: list the folders or binders directly under one folder, or fetch
    /// a single folder or binder by its Guid.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [global::System.ServiceModel.ServiceContractAttribute(Namespace="http://Obratia.Vantage.Sdk/2010/07", ConfigurationName="VantageSdk.ICatalog")]
    public interface ICatalog {
        
        /// <summary>
        /// Returns the folders under currentFolder as FolderType values. A caller needs both this
        /// and ListBinders to see every kind of child of one folder.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://Obratia.Vantage.Sdk/2010/07/ICatalog/ListFolders", ReplyAction="http://Obratia.Vantage.Sdk/2010/07/ICatalog/ListFoldersResponse")]
        [global::System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.CatalogAccessException), Action="http://Obratia.Vantage.Sdk/2010/07/ICatalog/ListFoldersCatalogAccessExceptionFault" +
            "", Name="CatalogAccessException")]
        [global::System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.UnlicensedSdkException), Action="http://Obratia.Vantage.Sdk/2010/07/ICatalog/ListFoldersUnlicensedSdkExceptionFaul" +
            "t", Name="UnlicensedSdkException")]
        Obratia.Soa.Application.Pipeline.VantageSdk.FolderType[] ListFolders(System.Guid currentFolder);
        
        /// <summary>
        /// Returns the binders under currentFolder. Both fault action strings split mid-word, as in
        /// ...ListBindersCatalogAccessExceptionFaul + t; only the joined value matters.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://Obratia.Vantage.Sdk/2010/07/ICatalog/ListBinders", ReplyAction="http://Obratia.Vantage.Sdk/2010/07/ICatalog/ListBindersResponse")]
        [global::System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.CatalogAccessException), Action="http://Obratia.Vantage.Sdk/2010/07/ICatalog/ListBindersCatalogAccessExceptionFaul" +
            "t", Name="CatalogAccessException")]
        [global::System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.UnlicensedSdkException), Action="http://Obratia.Vantage.Sdk/2010/07/ICatalog/ListBindersUnlicensedSdkExceptionFaul" +
            "t", Name="UnlicensedSdkException")]
        Obratia.Soa.Application.Pipeline.VantageSdk.BinderType[] ListBinders(System.Guid currentFolder);
        
        /// <summary>
        /// Fetches one folder by Guid. The fault attributes list the unlicensed fault first here;
        /// their order has no effect on which faults the client accepts.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://Obratia.Vantage.Sdk/2010/07/ICatalog/GetFolder", ReplyAction="http://Obratia.Vantage.Sdk/2010/07/ICatalog/GetFolderResponse")]
        [global::System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.UnlicensedSdkException), Action="http://Obratia.Vantage.Sdk/2010/07/ICatalog/GetFolderUnlicensedSdkExceptionFault" +
            "", Name="UnlicensedSdkException")]
        [global::System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.CatalogAccessException), Action="http://Obratia.Vantage.Sdk/2010/07/ICatalog/GetFolderCatalogAccessExceptionFault" +
            "", Name="CatalogAccessException")]
        Obratia.Soa.Application.Pipeline.VantageSdk.FolderType GetFolder(System.Guid identifier);
        
        /// <summary>
        /// Fetches one binder by Guid and declares the same two faults as GetFolder.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://Obratia.Vantage.Sdk/2010/07/ICatalog/GetBinder", ReplyAction="http://Obratia.Vantage.Sdk/2010/07/ICatalog/GetBinderResponse")]
        [global::System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.UnlicensedSdkException), Action="http://Obratia.Vantage.Sdk/2010/07/ICatalog/GetBinderUnlicensedSdkExceptionFault" +
            "", Name="UnlicensedSdkException")]
        [global::System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.CatalogAccessException), Action="http://Obratia.Vantage.Sdk/2010/07/ICatalog/GetBinderCatalogAccessExceptionFault" +
            "", Name="CatalogAccessException")]
        Obratia.Soa.Application.Pipeline.VantageSdk.BinderType GetBinder(System.Guid identifier);
    }
    
    /// <summary>
    /// Domain-wide lookups with no folder context. Catalogs, workflows, labels, variables and media
    /// versions each come as a full list and as a single entry fetched by Guid.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [global::System.ServiceModel.ServiceContractAttribute(Namespace="http://Obratia.Vantage.Sdk/2010/07", ConfigurationName="VantageSdk.IDomain")]
    public interface IDomain {
        
        /// <summary>
        /// Lists all catalogs, typed as FolderType, the same type ListFolders returns. Only the
        /// licensing fault is declared.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://Obratia.Vantage.Sdk/2010/07/IDomain/GetCatalogs", ReplyAction="http://Obratia.Vantage.Sdk/2010/07/IDomain/GetCatalogsResponse")]
        [global::System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.UnlicensedSdkException), Action="http://Obratia.Vantage.Sdk/2010/07/IDomain/GetCatalogsUnlicensedSdkExceptionFau" +
            "lt", Name="UnlicensedSdkException")]
        Obratia.Soa.Application.Pipeline.VantageSdk.FolderType[] GetCatalogs();
        
        /// <summary>
        /// Fetches one catalog by Guid. Unlike GetCatalogs, it also declares
        /// CatalogAccessException.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://Obratia.Vantage.Sdk/2010/07/IDomain/GetCatalog", ReplyAction="http://Obratia.Vantage.Sdk/2010/07/IDomain/GetCatalogResponse")]
        [global::System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.UnlicensedSdkException), Action="http://Obratia.Vantage.Sdk/2010/07/IDomain/GetCatalogUnlicensedSdkExceptionFault" +
            "", Name="UnlicensedSdkException")]
        [global::System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.CatalogAccessException), Action="http://Obratia.Vantage.Sdk/2010/07/IDomain/GetCatalogCatalogAccessExceptionFault" +
            "", Name="CatalogAccessException")]
        Obratia.Soa.Application.Pipeline.VantageSdk.FolderType GetCatalog(System.Guid identifier);
        
        /// <summary>
        /// Returns the workflows as Vocabulary.Procedure values. The list form declares no
        /// not-found fault, unlike GetWorkflow.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://Obratia.Vantage.Sdk/2010/07/IDomain/GetWorkflows", ReplyAction="http://Obratia.Vantage.Sdk/2010/07/IDomain/GetWorkflowsResponse")]
        [global::System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.UnlicensedSdkException), Action="http://Obratia.Vantage.Sdk/2010/07/IDomain/GetWorkflowsUnlicensedSdkException" +
            "Fault", Name="UnlicensedSdkException")]
        Obratia.Soa.Vocabulary.Procedure[] GetWorkflows();
        
        /// <summary>
        /// Fetches one workflow. The declared WorkflowDoesNotExistException fault reaches the
        /// caller typed as FaultException&lt;WorkflowDoesNotExistException&gt;.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://Obratia.Vantage.Sdk/2010/07/IDomain/GetWorkflow", ReplyAction="http://Obratia.Vantage.Sdk/2010/07/IDomain/GetWorkflowResponse")]
        [global::System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.UnlicensedSdkException), Action="http://Obratia.Vantage.Sdk/2010/07/IDomain/GetWorkflowUnlicensedSdkExceptionF" +
            "ault", Name="UnlicensedSdkException")]
        [global::System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.WorkflowDoesNotExistException), Action="http://Obratia.Vantage.Sdk/2010/07/IDomain/GetWorkflowWorkflowDoesNotEx" +
            "istExceptionFault", Name="WorkflowDoesNotExistException")]
        Obratia.Soa.Vocabulary.Procedure GetWorkflow(System.Guid identifier);
        
        /// <summary>
        /// Fetches one label. Its not-found fault is ItemDoesNotExistException, the same one
        /// GetMediaVersion, UpdateItem and GetItemLocation declare.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://Obratia.Vantage.Sdk/2010/07/IDomain/GetLabel", ReplyAction="http://Obratia.Vantage.Sdk/2010/07/IDomain/GetLabelResponse")]
        [global::System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.UnlicensedSdkException), Action="http://Obratia.Vantage.Sdk/2010/07/IDomain/GetLabelUnlicensedSdkExceptio" +
            "nFault", Name="UnlicensedSdkException")]
        [global::System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.ItemDoesNotExistException), Action="http://Obratia.Vantage.Sdk/2010/07/IDomain/GetLabelItemDoesNotExistExce" +
            "ptionFault", Name="ItemDoesNotExistException")]
        Obratia.Soa.Vocabulary.Label GetLabel(System.Guid identifier);
        
        /// <summary>
        /// Lists all labels; only the licensing fault is declared.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://Obratia.Vantage.Sdk/2010/07/IDomain/GetLabels", ReplyAction="http://Obratia.Vantage.Sdk/2010/07/IDomain/GetLabelsResponse")]
        [global::System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.UnlicensedSdkException), Action="http://Obratia.Vantage.Sdk/2010/07/IDomain/GetLabelsUnlicensedSdkExceptionF" +
            "ault", Name="UnlicensedSdkException")]
        Obratia.Soa.Vocabulary.Label[] GetLabels();
        
        /// <summary>
        /// Returns one variable as a Vocabulary.Condition. Its not-found fault is
        /// TemplateDoesNotExistException, not ItemDoesNotExistException, so a handler written for
        /// GetLabel will not catch it.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://Obratia.Vantage.Sdk/2010/07/IDomain/GetVariable", ReplyAction="http://Obratia.Vantage.Sdk/2010/07/IDomain/GetVariableResponse")]
        [global::System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.UnlicensedSdkException), Action="http://Obratia.Vantage.Sdk/2010/07/IDomain/GetVariableUnlicensedSdkExce" +
            "ptionFault", Name="UnlicensedSdkException")]
        [global::System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.TemplateDoesNotExistException), Action="http://Obratia.Vantage.Sdk/2010/07/IDomain/GetVariableTemplateDoesNotExis" +
            "tExceptionFault", Name="TemplateDoesNotExistException")]
        Obratia.Soa.Vocabulary.Condition GetVariable(System.Guid identifier);
        
        /// <summary>
        /// Lists all variables as Vocabulary.Condition values, the same type GetVariable returns
        /// for one.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://Obratia.Vantage.Sdk/2010/07/IDomain/GetVariables", ReplyAction="http://Obratia.Vantage.Sdk/2010/07/IDomain/GetVariablesResponse")]
        [global::System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.UnlicensedSdkException), Action="http://Obratia.Vantage.Sdk/2010/07/IDomain/GetVariablesUnlicensedSdkExc" +
            "eptionFault", Name="UnlicensedSdkException")]
        Obratia.Soa.Vocabulary.Condition[] GetVariables();
        
        /// <summary>
        /// Fetches one media version by Guid, with ItemDoesNotExistException as its not-found
        /// fault.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://Obratia.Vantage.Sdk/2010/07/IDomain/GetMediaVersion", ReplyAction="http://Obratia.Vantage.Sdk/2010/07/IDomain/GetMediaVersionResponse")]
        [global::System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.UnlicensedSdkException), Action="http://Obratia.Vantage.Sdk/2010/07/IDomain/GetMediaVersionUnlicensedSd" +
            "kExceptionFault", Name="UnlicensedSdkException")]
        [global::System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.ItemDoesNotExistException), Action="http://Obratia.Vantage.Sdk/2010/07/IDomain/GetMediaVersionItemDoesNotEx" +
            "istExceptionFault", Name="ItemDoesNotExistException")]
        Obratia.Soa.Vocabulary.Media GetMediaVersion(System.Guid identifier);
        
        /// <summary>
        /// Lists all media versions as Vocabulary.Media values; only the licensing fault is
        /// declared.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://Obratia.Vantage.Sdk/2010/07/IDomain/GetMediaVersions", ReplyAction="http://Obratia.Vantage.Sdk/2010/07/IDomain/GetMediaVersionsResponse")]
        [global::System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.UnlicensedSdkException), Action="http://Obratia.Vantage.Sdk/2010/07/IDomain/GetMediaVersionsUnlicens" +
            "edSdkExceptionFault", Name="UnlicensedSdkException")]
        Obratia.Soa.Vocabulary.Media[] GetMediaVersions();
    }
    
    /// <summary>
    /// Folder deletion and relocation. Both are void request-reply calls that declare the licensing
    /// and catalog access faults.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [global::System.ServiceModel.ServiceContractAttribute(Namespace="http://Obratia.Vantage.Sdk/2010/07", ConfigurationName="VantageSdk.IFolder")]
    public interface IFolder {
        
        /// <summary>
        /// Removes the folder with the given Guid.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://Obratia.Vantage.Sdk/2010/07/IFolder/RemoveFolder", ReplyAction="http://Obratia.Vantage.Sdk/2010/07/IFolder/RemoveFolderResponse")]
        [global::System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.UnlicensedSdkException), Action="http://Obratia.Vantage.Sdk/2010/07/IFolder/RemoveFolderUnlicensedSdkEx" +
            "ceptionFault", Name="UnlicensedSdkException")]
        [global::System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.CatalogAccessException), Action="http://Obratia.Vantage.Sdk/2010/07/IFolder/RemoveFolderCatalogAccessEx" +
            "ceptionFault", Name="CatalogAccessException")]
        void RemoveFolder(System.Guid identifier);
        
        /// <summary>
        /// Moves a folder under identifierOfFolderToMoveTo, with the same parameter order and
        /// faults as IBinder.MoveBinder.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://Obratia.Vantage.Sdk/2010/07/IFolder/MoveFolder", ReplyAction="http://Obratia.Vantage.Sdk/2010/07/IFolder/MoveFolderResponse")]
        [global::System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.UnlicensedSdkException), Action="http://Obratia.Vantage.Sdk/2010/07/IFolder/MoveFolderUnlicensedSdkExc" +
            "eptionFault", Name="UnlicensedSdkException")]
        [global::System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.CatalogAccessException), Action="http://Obratia.Vantage.Sdk/2010/07/IFolder/MoveFolderCatalogAccessEx" +
            "ceptionFault", Name="CatalogAccessException")]
        void MoveFolder(System.Guid identifier, System.Guid identifierOfFolderToMoveTo);
    }
    
    /// <summary>
    /// Item operations addressed by the item's Guid alone, with no binder involved.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [global::System.ServiceModel.ServiceContractAttribute(Namespace="http://Obratia.Vantage.Sdk/2010/07", ConfigurationName="VantageSdk.IItem")]
    public interface IItem {
        
        /// <summary>
        /// Replaces the item stored under identifier with newItemDefinition. Through the known-type
        /// list, a Media, Label, Store or Track instance can be sent as the new definition.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://Obratia.Vantage.Sdk/2010/07/IItem/UpdateItem", ReplyAction="http://Obratia.Vantage.Sdk/2010/07/IItem/UpdateItemResponse")]
        [global::System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.ItemDoesNotExistException), Action="http://Obratia.Vantage.Sdk/2010/07/IItem/UpdateItemItemDoesNotExistEx" +
            "ceptionFault", Name="ItemDoesNotExistException")]
        [global::System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.UnlicensedSdkException), Action="http://Obratia.Vantage.Sdk/2010/07/IItem/UpdateItemUnlicensedSdkExc" +
            "eptionFault", Name="UnlicensedSdkException")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(Obratia.Soa.Vocabulary.Media))]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(Obratia.Soa.Vocabulary.Label))]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(Obratia.Soa.Vocabulary.Store))]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(Obratia.Soa.Vocabulary.Track))]
        void UpdateItem(System.Guid identifier, Obratia.Soa.Vocabulary.Item newItemDefinition);
        
        /// <summary>
        /// Returns an item's location as a plain string; the contract does not define its format. A
        /// Guid the service does not recognise can arrive as ItemDoesNotExistException.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://Obratia.Vantage.Sdk/2010/07/IItem/GetItemLocation", ReplyAction="http://Obratia.Vantage.Sdk/2010/07/IItem/GetItemLocationResponse")]
        [global::System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.UnlicensedSdkException), Action="http://Obratia.Vantage.Sdk/2010/07/IItem/GetItemLocationUnlicensedSd" +
            "kExceptionFault", Name="UnlicensedSdkException")]
        [global::System.ServiceModel.FaultContractAttribute(typeof(Obratia.Soa.Application.Pipeline.VantageSdk.ItemDoesNotExistException), Action="http://Obratia.Vantage.Sdk/2010/07/IItem/GetItemLocationItemDoesNotEx" +
            "istExceptionFault", Name="ItemDoesNotExistException")]
        string GetItemLocation(System.Guid identifier);
    }
}
