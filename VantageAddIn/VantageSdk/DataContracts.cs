/*
 * Declares the SDK's fault details and data types as empty data contracts that share one contract
 * namespace.
 */
namespace Obratia.Soa.Application.Pipeline.VantageSdk
{
    using System.Runtime.Serialization;

    // Fault details and data types that the service contracts name. Only the names are used by the
    // add-in, so each carries the contract namespace and no members.

    [DataContract(Namespace = "http://Obratia.Vantage.Sdk/2010/07")]
    public class UnlicensedSdkException { }
    /// <summary>
    /// A data contract is matched by both name and namespace. Renaming one of these classes changes
    /// its contract name, because DataContract sets no Name here.
    /// </summary>
    [DataContract(Namespace = "http://Obratia.Vantage.Sdk/2010/07")]
    public class CatalogAccessException { }
    /// <summary>
    /// These classes declare no DataMember fields, so deserializing one gives an empty instance.
    /// The type alone tells which fault arrived.
    /// </summary>
    [DataContract(Namespace = "http://Obratia.Vantage.Sdk/2010/07")]
    public class WorkflowDoesNotExistException { }
    [DataContract(Namespace = "http://Obratia.Vantage.Sdk/2010/07")]
    public class WorkflowInvalidStateException { }
    [DataContract(Namespace = "http://Obratia.Vantage.Sdk/2010/07")]
    public class ItemDoesNotExistException { }
    [DataContract(Namespace = "http://Obratia.Vantage.Sdk/2010/07")]
    public class TemplateDoesNotExistException { }
    [DataContract(Namespace = "http://Obratia.Vantage.Sdk/2010/07")]
    public class SessionDoesNotExistException { }
    [DataContract(Namespace = "http://Obratia.Vantage.Sdk/2010/07")]
    public class JobDoesNotExistException { }
    [DataContract(Namespace = "http://Obratia.Vantage.Sdk/2010/07")]
    public class InvalidJobStateException { }
    [DataContract(Namespace = "http://Obratia.Vantage.Sdk/2010/07")]
    public class PauseResumeNotSupportedException { }
    [DataContract(Namespace = "http://Obratia.Vantage.Sdk/2010/07")]
    public class PauseResumeInvalidStateException { }
    [DataContract(Namespace = "http://Obratia.Vantage.Sdk/2010/07")]
    public class DuplicateItemException { }
    /// <summary>
    /// FolderType, BinderType, JobType and SessionType are data types rather than faults. They also
    /// have no members, so any fields the service sends for them are not kept.
    /// </summary>
    [DataContract(Namespace = "http://Obratia.Vantage.Sdk/2010/07")]
    public class FolderType { }
    [DataContract(Namespace = "http://Obratia.Vantage.Sdk/2010/07")]
    public class BinderType { }
    [DataContract(Namespace = "http://Obratia.Vantage.Sdk/2010/07")]
    public class JobType { }
    [DataContract(Namespace = "http://Obratia.Vantage.Sdk/2010/07")]
    public class SessionType { }
}
