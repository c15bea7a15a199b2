using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.ServiceModel;
using System.Xml.Serialization;


namespace Obratia.Soa.Application.Pipeline.AvidInterplayAssets {
    [DebuggerStepThroughAttribute()]
    [GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    public class AssetsPortTypeClient : System.ServiceModel.ClientBase<AssetsPortType>, AssetsPortType {
        
        public AssetsPortTypeClient() {
        }
        
        public AssetsPortTypeClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public AssetsPortTypeClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public AssetsPortTypeClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public AssetsPortTypeClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        AddReservationResponse AssetsPortType.AddReservation(AddReservationRequest request) {
            return base.Channel.AddReservation(request);
        }
        
        public AddReservationResponseType AddReservation(UserCredentialsType UserCredentials, AddReservationType AddReservation1) {
            AddReservationRequest inValue = new AddReservationRequest();
            inValue.UserCredentials = UserCredentials;
            inValue.AddReservation = AddReservation1;
            AddReservationResponse retVal = ((AssetsPortType)(this)).AddReservation(inValue);
            return retVal.AddReservationResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        AddRestrictionsResponse AssetsPortType.AddRestrictions(AddRestrictionsRequest request) {
            return base.Channel.AddRestrictions(request);
        }
        
        public AddRestrictionsResponseType AddRestrictions(UserCredentialsType UserCredentials, AddRestrictionsType AddRestrictions1) {
            AddRestrictionsRequest inValue = new AddRestrictionsRequest();
            inValue.UserCredentials = UserCredentials;
            inValue.AddRestrictions = AddRestrictions1;
            AddRestrictionsResponse retVal = ((AssetsPortType)(this)).AddRestrictions(inValue);
            return retVal.AddRestrictionsResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CheckInResponse AssetsPortType.CheckIn(CheckInRequest request) {
            return base.Channel.CheckIn(request);
        }
        
        public CheckInResponseType CheckIn(UserCredentialsType UserCredentials, CheckInType CheckIn1) {
            CheckInRequest inValue = new CheckInRequest();
            inValue.UserCredentials = UserCredentials;
            inValue.CheckIn = CheckIn1;
            CheckInResponse retVal = ((AssetsPortType)(this)).CheckIn(inValue);
            return retVal.CheckInResponse1;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CheckInAAFResponse AssetsPortType.CheckInAAF(CheckInAAFRequest request) {
            return base.Channel.CheckInAAF(request);
        }
        public CheckInAAFResponseType CheckInAAF(UserCredentialsType UserCredentials, CheckInAAFType CheckInAAF1) {
            CheckInAAFRequest inValue = new CheckInAAFRequest();
            inValue.UserCredentials = UserCredentials;
            inValue.CheckInAAF = CheckInAAF1;
            CheckInAAFResponse retVal = ((AssetsPortType)(this)).CheckInAAF(inValue);
            return retVal.CheckInAAFResponse1;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CreateFolderResponse AssetsPortType.CreateFolder(CreateFolderRequest request) {
            return base.Channel.CreateFolder(request);
        }
        
        public CreateFolderResponseType CreateFolder(UserCredentialsType UserCredentials, CreateFolderType CreateFolder1) {
            CreateFolderRequest inValue = new CreateFolderRequest();
            inValue.UserCredentials = UserCredentials;
            inValue.CreateFolder = CreateFolder1;
            CreateFolderResponse retVal = ((AssetsPortType)(this)).CreateFolder(inValue);
            return retVal.CreateFolderResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CreateFoldersResponse AssetsPortType.CreateFolders(CreateFoldersRequest request) {
            return base.Channel.CreateFolders(request);
        }
        
        public CreateFoldersResponseType CreateFolders(UserCredentialsType UserCredentials, CreateFoldersType CreateFolders1) {
            CreateFoldersRequest inValue = new CreateFoldersRequest();
            inValue.UserCredentials = UserCredentials;
            inValue.CreateFolders = CreateFolders1;
            CreateFoldersResponse retVal = ((AssetsPortType)(this)).CreateFolders(inValue);
            return retVal.CreateFoldersResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CreateMasterClipResponse AssetsPortType.CreateMasterClip(CreateMasterClipRequest request) {
            return base.Channel.CreateMasterClip(request);
        }
        
        public CreateMasterClipResponseType CreateMasterClip(UserCredentialsType UserCredentials, CreateMasterClipType CreateMasterClip1) {
            CreateMasterClipRequest inValue = new CreateMasterClipRequest();
            inValue.UserCredentials = UserCredentials;
            inValue.CreateMasterClip = CreateMasterClip1;
            CreateMasterClipResponse retVal = ((AssetsPortType)(this)).CreateMasterClip(inValue);
            return retVal.CreateMasterClipResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CreateShotlistResponse AssetsPortType.CreateShotlist(CreateShotlistRequest request) {
            return base.Channel.CreateShotlist(request);
        }
        
        public CreateShotlistResponseType CreateShotlist(UserCredentialsType UserCredentials, CreateShotlistType CreateShotlist1) {
            CreateShotlistRequest inValue = new CreateShotlistRequest();
            inValue.UserCredentials = UserCredentials;
            inValue.CreateShotlist = CreateShotlist1;
            CreateShotlistResponse retVal = ((AssetsPortType)(this)).CreateShotlist(inValue);
            return retVal.CreateShotlistResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CreateSubclipResponse AssetsPortType.CreateSubclip(CreateSubclipRequest request) {
            return base.Channel.CreateSubclip(request);
        }
        
        public CreateSubclipResponseType CreateSubclip(UserCredentialsType UserCredentials, CreateSubclipType CreateSubclip1) {
            CreateSubclipRequest inValue = new CreateSubclipRequest();
            inValue.UserCredentials = UserCredentials;
            inValue.CreateSubclip = CreateSubclip1;
            CreateSubclipResponse retVal = ((AssetsPortType)(this)).CreateSubclip(inValue);
            return retVal.CreateSubclipResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        DeleteAssetsResponse AssetsPortType.DeleteAssets(DeleteAssetsRequest request) {
            return base.Channel.DeleteAssets(request);
        }
        
        public DeleteAssetsResponseType DeleteAssets(UserCredentialsType UserCredentials, DeleteAssetsType DeleteAssets1) {
            DeleteAssetsRequest inValue = new DeleteAssetsRequest();
            inValue.UserCredentials = UserCredentials;
            inValue.DeleteAssets = DeleteAssets1;
            DeleteAssetsResponse retVal = ((AssetsPortType)(this)).DeleteAssets(inValue);
            return retVal.DeleteAssetsResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        DuplicateResponse AssetsPortType.Duplicate(DuplicateRequest request) {
            return base.Channel.Duplicate(request);
        }
        
        public DuplicateResponseType Duplicate(UserCredentialsType UserCredentials, DuplicateType Duplicate1) {
            DuplicateRequest inValue = new DuplicateRequest();
            inValue.UserCredentials = UserCredentials;
            inValue.Duplicate = Duplicate1;
            DuplicateResponse retVal = ((AssetsPortType)(this)).Duplicate(inValue);
            return retVal.DuplicateResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        FindLinksResponse AssetsPortType.FindLinks(FindLinksRequest request) {
            return base.Channel.FindLinks(request);
        }
        
        public FindLinksResponseType FindLinks(UserCredentialsType UserCredentials, FindLinksType FindLinks1) {
            FindLinksRequest inValue = new FindLinksRequest();
            inValue.UserCredentials = UserCredentials;
            inValue.FindLinks = FindLinks1;
            FindLinksResponse retVal = ((AssetsPortType)(this)).FindLinks(inValue);
            return retVal.FindLinksResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        FindRelativesResponse AssetsPortType.FindRelatives(FindRelativesRequest request) {
            return base.Channel.FindRelatives(request);
        }
        
        public FindRelativesResponseType FindRelatives(UserCredentialsType UserCredentials, FindRelativesType FindRelatives1) {
            FindRelativesRequest inValue = new FindRelativesRequest();
            inValue.UserCredentials = UserCredentials;
            inValue.FindRelatives = FindRelatives1;
            FindRelativesResponse retVal = ((AssetsPortType)(this)).FindRelatives(inValue);
            return retVal.FindRelativesResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetAttributesResponse AssetsPortType.GetAttributes(GetAttributesRequest request) {
            return base.Channel.GetAttributes(request);
        }
        
        public GetAttributesResponseType GetAttributes(UserCredentialsType UserCredentials, GetAttributesType GetAttributes1) {
            GetAttributesRequest inValue = new GetAttributesRequest();
            inValue.UserCredentials = UserCredentials;
            inValue.GetAttributes = GetAttributes1;
            GetAttributesResponse retVal = ((AssetsPortType)(this)).GetAttributes(inValue);
            return retVal.GetAttributesResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetCategoriesResponse AssetsPortType.GetCategories(GetCategoriesRequest request) {
            return base.Channel.GetCategories(request);
        }
        
        public GetCategoriesResponseType GetCategories(UserCredentialsType UserCredentials, GetCategoriesType GetCategories1) {
            GetCategoriesRequest inValue = new GetCategoriesRequest();
            inValue.UserCredentials = UserCredentials;
            inValue.GetCategories = GetCategories1;
            GetCategoriesResponse retVal = ((AssetsPortType)(this)).GetCategories(inValue);
            return retVal.GetCategoriesResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetChildrenResponse AssetsPortType.GetChildren(GetChildrenRequest request) {
            return base.Channel.GetChildren(request);
        }
        
        public GetChildrenResponseType GetChildren(UserCredentialsType UserCredentials, GetChildrenType GetChildren1) {
            GetChildrenRequest inValue = new GetChildrenRequest();
            inValue.UserCredentials = UserCredentials;
            inValue.GetChildren = GetChildren1;
            GetChildrenResponse retVal = ((AssetsPortType)(this)).GetChildren(inValue);
            return retVal.GetChildrenResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetCustomUserAttributesResponse AssetsPortType.GetCustomUserAttributes(GetCustomUserAttributesRequest request) {
            return base.Channel.GetCustomUserAttributes(request);
        }
        
        public GetCustomUserAttributesResponseType GetCustomUserAttributes(UserCredentialsType UserCredentials, GetCustomUserAttributesType GetCustomUserAttributes1) {
            GetCustomUserAttributesRequest inValue = new GetCustomUserAttributesRequest();
            inValue.UserCredentials = UserCredentials;
            inValue.GetCustomUserAttributes = GetCustomUserAttributes1;
            GetCustomUserAttributesResponse retVal = ((AssetsPortType)(this)).GetCustomUserAttributes(inValue);
            return retVal.GetCustomUserAttributesResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetFileDetailsResponse AssetsPortType.GetFileDetails(GetFileDetailsRequest request) {
            return base.Channel.GetFileDetails(request);
        }
        
        public GetFileDetailsResponseType GetFileDetails(UserCredentialsType UserCredentials, GetFileDetailsType GetFileDetails1) {
            GetFileDetailsRequest inValue = new GetFileDetailsRequest();
            inValue.UserCredentials = UserCredentials;
            inValue.GetFileDetails = GetFileDetails1;
            GetFileDetailsResponse retVal = ((AssetsPortType)(this)).GetFileDetails(inValue);
            return retVal.GetFileDetailsResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetHeadframeResponse AssetsPortType.GetHeadframe(GetHeadframeRequest request) {
            return base.Channel.GetHeadframe(request);
        }
        
        public GetHeadframeResponseType GetHeadframe(UserCredentialsType UserCredentials, GetHeadframeType GetHeadframe1) {
            GetHeadframeRequest inValue = new GetHeadframeRequest();
            inValue.UserCredentials = UserCredentials;
            inValue.GetHeadframe = GetHeadframe1;
            GetHeadframeResponse retVal = ((AssetsPortType)(this)).GetHeadframe(inValue);
            return retVal.GetHeadframeResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetLatestResponse AssetsPortType.GetLatest(GetLatestRequest request) {
            return base.Channel.GetLatest(request);
        }
        
        public GetLatestResponseType GetLatest(UserCredentialsType UserCredentials, GetLatestType GetLatest1) {
            GetLatestRequest inValue = new GetLatestRequest();
            inValue.UserCredentials = UserCredentials;
            inValue.GetLatest = GetLatest1;
            GetLatestResponse retVal = ((AssetsPortType)(this)).GetLatest(inValue);
            return retVal.GetLatestResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetLocatorsResponse AssetsPortType.GetLocators(GetLocatorsRequest request) {
            return base.Channel.GetLocators(request);
        }
        
        public GetLocatorsResponseType GetLocators(UserCredentialsType UserCredentials, GetLocatorsType GetLocators1) {
            GetLocatorsRequest inValue = new GetLocatorsRequest();
            inValue.UserCredentials = UserCredentials;
            inValue.GetLocators = GetLocators1;
            GetLocatorsResponse retVal = ((AssetsPortType)(this)).GetLocators(inValue);
            return retVal.GetLocatorsResponse1;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetUMIDLocatorsResponse AssetsPortType.GetUMIDLocators(GetUMIDLocatorsRequest request) {
            return base.Channel.GetUMIDLocators(request);
        }

        public GetUMIDLocatorsResponseType GetUMIDLocators(UserCredentialsType UserCredentials, GetLocatorsType GetUMIDLocators1) {
            GetUMIDLocatorsRequest inValue = new GetUMIDLocatorsRequest();
            inValue.UserCredentials = UserCredentials;
            inValue.GetUMIDLocators = GetUMIDLocators1;
            GetUMIDLocatorsResponse retVal = ((AssetsPortType)(this)).GetUMIDLocators(inValue);
            return retVal.GetUMIDLocatorsResponse1;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetMetaSyncXMLResponse AssetsPortType.GetMetaSyncXML(GetMetaSyncXMLRequest request) {
            return base.Channel.GetMetaSyncXML(request);
        }

        public GetMetaSyncXMLResponseType GetMetaSyncXML(UserCredentialsType UserCredentials, GetMetaSyncXMLType GetMetaSyncXML1) {
            GetMetaSyncXMLRequest inValue = new GetMetaSyncXMLRequest();
            inValue.UserCredentials = UserCredentials;
            inValue.GetMetaSyncXML = GetMetaSyncXML1;
            GetMetaSyncXMLResponse retVal = ((AssetsPortType)(this)).GetMetaSyncXML(inValue);
            return retVal.GetMetaSyncXMLResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetReservationsResponse AssetsPortType.GetReservations(GetReservationsRequest request) {
            return base.Channel.GetReservations(request);
        }
        
        public GetReservationsResponseType GetReservations(UserCredentialsType UserCredentials, GetReservationsType GetReservations1) {
            GetReservationsRequest inValue = new GetReservationsRequest();
            inValue.UserCredentials = UserCredentials;
            inValue.GetReservations = GetReservations1;
            GetReservationsResponse retVal = ((AssetsPortType)(this)).GetReservations(inValue);
            return retVal.GetReservationsResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetResolutionsResponse AssetsPortType.GetResolutions(GetResolutionsRequest request) {
            return base.Channel.GetResolutions(request);
        }
        
        public GetResolutionsResponseType GetResolutions(UserCredentialsType UserCredentials, GetResolutionsType GetResolutions1) {
            GetResolutionsRequest inValue = new GetResolutionsRequest();
            inValue.UserCredentials = UserCredentials;
            inValue.GetResolutions = GetResolutions1;
            GetResolutionsResponse retVal = ((AssetsPortType)(this)).GetResolutions(inValue);
            return retVal.GetResolutionsResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetRestrictionsResponse AssetsPortType.GetRestrictions(GetRestrictionsRequest request) {
            return base.Channel.GetRestrictions(request);
        }
        
        public GetRestrictionsResponseType GetRestrictions(UserCredentialsType UserCredentials, GetRestrictionsType GetRestrictions1) {
            GetRestrictionsRequest inValue = new GetRestrictionsRequest();
            inValue.UserCredentials = UserCredentials;
            inValue.GetRestrictions = GetRestrictions1;
            GetRestrictionsResponse retVal = ((AssetsPortType)(this)).GetRestrictions(inValue);
            return retVal.GetRestrictionsResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetStreamingURLResponse AssetsPortType.GetStreamingURL(GetStreamingURLRequest request) {
            return base.Channel.GetStreamingURL(request);
        }
        
        public GetStreamingURLResponseType GetStreamingURL(UserCredentialsType UserCredentials, GetStreamingURLType GetStreamingURL1) {
            GetStreamingURLRequest inValue = new GetStreamingURLRequest();
            inValue.UserCredentials = UserCredentials;
            inValue.GetStreamingURL = GetStreamingURL1;
            GetStreamingURLResponse retVal = ((AssetsPortType)(this)).GetStreamingURL(inValue);
            return retVal.GetStreamingURLResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        LinkToMOBResponse AssetsPortType.LinkToMOB(LinkToMOBRequest request) {
            return base.Channel.LinkToMOB(request);
        }
        
        public LinkToMOBResponseType LinkToMOB(UserCredentialsType UserCredentials, LinkToMOBType LinkToMOB1) {
            LinkToMOBRequest inValue = new LinkToMOBRequest();
            inValue.UserCredentials = UserCredentials;
            inValue.LinkToMOB = LinkToMOB1;
            LinkToMOBResponse retVal = ((AssetsPortType)(this)).LinkToMOB(inValue);
            return retVal.LinkToMOBResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ModifyFolderACLsResponse AssetsPortType.ModifyFolderACLs(ModifyFolderACLsRequest request) {
            return base.Channel.ModifyFolderACLs(request);
        }
        
        public ModifyFolderACLsResponseType ModifyFolderACLs(UserCredentialsType UserCredentials, ModifyFolderACLsType ModifyFolderACLs1) {
            ModifyFolderACLsRequest inValue = new ModifyFolderACLsRequest();
            inValue.UserCredentials = UserCredentials;
            inValue.ModifyFolderACLs = ModifyFolderACLs1;
            ModifyFolderACLsResponse retVal = ((AssetsPortType)(this)).ModifyFolderACLs(inValue);
            return retVal.ModifyFolderACLsResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        MoveResponse AssetsPortType.Move(MoveRequest request) {
            return base.Channel.Move(request);
        }
        
        public MoveResponseType Move(UserCredentialsType UserCredentials, MoveType Move1) {
            MoveRequest inValue = new MoveRequest();
            inValue.UserCredentials = UserCredentials;
            inValue.Move = Move1;
            MoveResponse retVal = ((AssetsPortType)(this)).Move(inValue);
            return retVal.MoveResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        RemoveLocatorsResponse AssetsPortType.RemoveLocators(RemoveLocatorsRequest request) {
            return base.Channel.RemoveLocators(request);
        }
        
        public RemoveLocatorsResponseType RemoveLocators(UserCredentialsType UserCredentials, RemoveLocatorsType RemoveLocators1) {
            RemoveLocatorsRequest inValue = new RemoveLocatorsRequest();
            inValue.UserCredentials = UserCredentials;
            inValue.RemoveLocators = RemoveLocators1;
            RemoveLocatorsResponse retVal = ((AssetsPortType)(this)).RemoveLocators(inValue);
            return retVal.RemoveLocatorsResponse1;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        RemoveUMIDLocatorsResponse AssetsPortType.RemoveUMIDLocators(RemoveUMIDLocatorsRequest request) {
            return base.Channel.RemoveUMIDLocators(request);
        }

        public RemoveLocatorsResponseType RemoveUMIDLocators(UserCredentialsType UserCredentials, RemoveUMIDLocatorsType RemoveUMIDLocators1) {
            RemoveUMIDLocatorsRequest inValue = new RemoveUMIDLocatorsRequest();
            inValue.UserCredentials = UserCredentials;
            inValue.RemoveUMIDLocators = RemoveUMIDLocators1;
            RemoveUMIDLocatorsResponse retVal = ((AssetsPortType)(this)).RemoveUMIDLocators(inValue);
            return retVal.RemoveUMIDLocatorsResponse1;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        RemoveReservationsResponse AssetsPortType.RemoveReservations(RemoveReservationsRequest request) {
            return base.Channel.RemoveReservations(request);
        }
        
        public RemoveReservationsResponseType RemoveReservations(UserCredentialsType UserCredentials, RemoveReservationsType RemoveReservations1) {
            RemoveReservationsRequest inValue = new RemoveReservationsRequest();
            inValue.UserCredentials = UserCredentials;
            inValue.RemoveReservations = RemoveReservations1;
            RemoveReservationsResponse retVal = ((AssetsPortType)(this)).RemoveReservations(inValue);
            return retVal.RemoveReservationsResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SaveLocatorsResponse AssetsPortType.SaveLocators(SaveLocatorsRequest request) {
            return base.Channel.SaveLocators(request);
        }
        
        public SaveLocatorsResponseType SaveLocators(UserCredentialsType UserCredentials, SaveLocatorsType SaveLocators1) {
            SaveLocatorsRequest inValue = new SaveLocatorsRequest();
            inValue.UserCredentials = UserCredentials;
            inValue.SaveLocators = SaveLocators1;
            SaveLocatorsResponse retVal = ((AssetsPortType)(this)).SaveLocators(inValue);
            return retVal.SaveLocatorsResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SaveUMIDLocatorsResponse AssetsPortType.SaveUMIDLocators(SaveUMIDLocatorsRequest request) {
            return base.Channel.SaveUMIDLocators(request);
        }
        
        public SaveUMIDLocatorsResponseType SaveUMIDLocators(UserCredentialsType UserCredentials, SaveUMIDLocatorsType SaveUMIDLocators1) {
            SaveUMIDLocatorsRequest inValue = new SaveUMIDLocatorsRequest();
            inValue.UserCredentials = UserCredentials;
            inValue.SaveUMIDLocators = SaveUMIDLocators1;
            SaveUMIDLocatorsResponse retVal = ((AssetsPortType)(this)).SaveUMIDLocators(inValue);
            return retVal.SaveUMIDLocatorsResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SearchResponse AssetsPortType.Search(SearchRequest request) {
            return base.Channel.Search(request);
        }
        
        public SearchResponseType Search(UserCredentialsType UserCredentials, SearchType Search1) {
            SearchRequest inValue = new SearchRequest();
            inValue.UserCredentials = UserCredentials;
            inValue.Search = Search1;
            SearchResponse retVal = ((AssetsPortType)(this)).Search(inValue);
            return retVal.SearchResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SetAttributesResponse AssetsPortType.SetAttributes(SetAttributesRequest request) {
            return base.Channel.SetAttributes(request);
        }
        
        public SetAttributesResponseType SetAttributes(UserCredentialsType UserCredentials, SetAttributesType SetAttributes1) {
            SetAttributesRequest inValue = new SetAttributesRequest();
            inValue.UserCredentials = UserCredentials;
            inValue.SetAttributes = SetAttributes1;
            SetAttributesResponse retVal = ((AssetsPortType)(this)).SetAttributes(inValue);
            return retVal.SetAttributesResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SetCategoriesResponse AssetsPortType.SetCategories(SetCategoriesRequest request) {
            return base.Channel.SetCategories(request);
        }
        
        public SetCategoriesResponseType SetCategories(UserCredentialsType UserCredentials, SetCategoriesType SetCategories1) {
            SetCategoriesRequest inValue = new SetCategoriesRequest();
            inValue.UserCredentials = UserCredentials;
            inValue.SetCategories = SetCategories1;
            SetCategoriesResponse retVal = ((AssetsPortType)(this)).SetCategories(inValue);
            return retVal.SetCategoriesResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SetHeadframeResponse AssetsPortType.SetHeadframe(SetHeadframeRequest request) {
            return base.Channel.SetHeadframe(request);
        }
        
        public SetHeadframeResponseType SetHeadframe(UserCredentialsType UserCredentials, SetHeadframeType SetHeadframe1) {
            SetHeadframeRequest inValue = new SetHeadframeRequest();
            inValue.UserCredentials = UserCredentials;
            inValue.SetHeadframe = SetHeadframe1;
            SetHeadframeResponse retVal = ((AssetsPortType)(this)).SetHeadframe(inValue);
            return retVal.SetHeadframeResponse1;
        }
    }
}
