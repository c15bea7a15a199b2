namespace Obratia.Soa.Application.Pipeline.AvidInterplayAssets {
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class CreateMasterClipRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://avid.com/interplay/ws/assets/types")]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.UserCredentialsType UserCredentials;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://avid.com/interplay/ws/assets/types", Order=0)]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.CreateMasterClipType CreateMasterClip;
        
        public CreateMasterClipRequest() {
        }
        
        public CreateMasterClipRequest(Obratia.Soa.Application.Pipeline.AvidInterplayAssets.UserCredentialsType UserCredentials, Obratia.Soa.Application.Pipeline.AvidInterplayAssets.CreateMasterClipType CreateMasterClip) {
            this.UserCredentials = UserCredentials;
            this.CreateMasterClip = CreateMasterClip;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class CreateMasterClipResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="CreateMasterClipResponse", Namespace="http://avid.com/interplay/ws/assets/types", Order=0)]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.CreateMasterClipResponseType CreateMasterClipResponse1;
        
        public CreateMasterClipResponse() {
        }
        
        public CreateMasterClipResponse(Obratia.Soa.Application.Pipeline.AvidInterplayAssets.CreateMasterClipResponseType CreateMasterClipResponse1) {
            this.CreateMasterClipResponse1 = CreateMasterClipResponse1;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class CreateShotlistRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://avid.com/interplay/ws/assets/types")]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.UserCredentialsType UserCredentials;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://avid.com/interplay/ws/assets/types", Order=0)]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.CreateShotlistType CreateShotlist;
        
        public CreateShotlistRequest() {
        }
        
        public CreateShotlistRequest(Obratia.Soa.Application.Pipeline.AvidInterplayAssets.UserCredentialsType UserCredentials, Obratia.Soa.Application.Pipeline.AvidInterplayAssets.CreateShotlistType CreateShotlist) {
            this.UserCredentials = UserCredentials;
            this.CreateShotlist = CreateShotlist;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class CreateShotlistResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="CreateShotlistResponse", Namespace="http://avid.com/interplay/ws/assets/types", Order=0)]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.CreateShotlistResponseType CreateShotlistResponse1;
        
        public CreateShotlistResponse() {
        }
        
        public CreateShotlistResponse(Obratia.Soa.Application.Pipeline.AvidInterplayAssets.CreateShotlistResponseType CreateShotlistResponse1) {
            this.CreateShotlistResponse1 = CreateShotlistResponse1;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class CreateSubclipRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://avid.com/interplay/ws/assets/types")]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.UserCredentialsType UserCredentials;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://avid.com/interplay/ws/assets/types", Order=0)]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.CreateSubclipType CreateSubclip;
        
        public CreateSubclipRequest() {
        }
        
        public CreateSubclipRequest(Obratia.Soa.Application.Pipeline.AvidInterplayAssets.UserCredentialsType UserCredentials, Obratia.Soa.Application.Pipeline.AvidInterplayAssets.CreateSubclipType CreateSubclip) {
            this.UserCredentials = UserCredentials;
            this.CreateSubclip = CreateSubclip;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class CreateSubclipResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="CreateSubclipResponse", Namespace="http://avid.com/interplay/ws/assets/types", Order=0)]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.CreateSubclipResponseType CreateSubclipResponse1;
        
        public CreateSubclipResponse() {
        }
        
        public CreateSubclipResponse(Obratia.Soa.Application.Pipeline.AvidInterplayAssets.CreateSubclipResponseType CreateSubclipResponse1) {
            this.CreateSubclipResponse1 = CreateSubclipResponse1;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class DeleteAssetsRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://avid.com/interplay/ws/assets/types")]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.UserCredentialsType UserCredentials;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://avid.com/interplay/ws/assets/types", Order=0)]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.DeleteAssetsType DeleteAssets;
        
        public DeleteAssetsRequest() {
        }
        
        public DeleteAssetsRequest(Obratia.Soa.Application.Pipeline.AvidInterplayAssets.UserCredentialsType UserCredentials, Obratia.Soa.Application.Pipeline.AvidInterplayAssets.DeleteAssetsType DeleteAssets) {
            this.UserCredentials = UserCredentials;
            this.DeleteAssets = DeleteAssets;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class DeleteAssetsResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="DeleteAssetsResponse", Namespace="http://avid.com/interplay/ws/assets/types", Order=0)]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.DeleteAssetsResponseType DeleteAssetsResponse1;
        
        public DeleteAssetsResponse() {
        }
        
        public DeleteAssetsResponse(Obratia.Soa.Application.Pipeline.AvidInterplayAssets.DeleteAssetsResponseType DeleteAssetsResponse1) {
            this.DeleteAssetsResponse1 = DeleteAssetsResponse1;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class DuplicateRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://avid.com/interplay/ws/assets/types")]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.UserCredentialsType UserCredentials;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://avid.com/interplay/ws/assets/types", Order=0)]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.DuplicateType Duplicate;
        
        public DuplicateRequest() {
        }
        
        public DuplicateRequest(Obratia.Soa.Application.Pipeline.AvidInterplayAssets.UserCredentialsType UserCredentials, Obratia.Soa.Application.Pipeline.AvidInterplayAssets.DuplicateType Duplicate) {
            this.UserCredentials = UserCredentials;
            this.Duplicate = Duplicate;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class DuplicateResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="DuplicateResponse", Namespace="http://avid.com/interplay/ws/assets/types", Order=0)]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.DuplicateResponseType DuplicateResponse1;
        
        public DuplicateResponse() {
        }
        
        public DuplicateResponse(Obratia.Soa.Application.Pipeline.AvidInterplayAssets.DuplicateResponseType DuplicateResponse1) {
            this.DuplicateResponse1 = DuplicateResponse1;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class FindLinksRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://avid.com/interplay/ws/assets/types")]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.UserCredentialsType UserCredentials;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://avid.com/interplay/ws/assets/types", Order=0)]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.FindLinksType FindLinks;
        
        public FindLinksRequest() {
        }
        
        public FindLinksRequest(Obratia.Soa.Application.Pipeline.AvidInterplayAssets.UserCredentialsType UserCredentials, Obratia.Soa.Application.Pipeline.AvidInterplayAssets.FindLinksType FindLinks) {
            this.UserCredentials = UserCredentials;
            this.FindLinks = FindLinks;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class FindLinksResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="FindLinksResponse", Namespace="http://avid.com/interplay/ws/assets/types", Order=0)]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.FindLinksResponseType FindLinksResponse1;
        
        public FindLinksResponse() {
        }
        
        public FindLinksResponse(Obratia.Soa.Application.Pipeline.AvidInterplayAssets.FindLinksResponseType FindLinksResponse1) {
            this.FindLinksResponse1 = FindLinksResponse1;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class FindRelativesRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://avid.com/interplay/ws/assets/types")]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.UserCredentialsType UserCredentials;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://avid.com/interplay/ws/assets/types", Order=0)]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.FindRelativesType FindRelatives;
        
        public FindRelativesRequest() {
        }
        
        public FindRelativesRequest(Obratia.Soa.Application.Pipeline.AvidInterplayAssets.UserCredentialsType UserCredentials, Obratia.Soa.Application.Pipeline.AvidInterplayAssets.FindRelativesType FindRelatives) {
            this.UserCredentials = UserCredentials;
            this.FindRelatives = FindRelatives;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class FindRelativesResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="FindRelativesResponse", Namespace="http://avid.com/interplay/ws/assets/types", Order=0)]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.FindRelativesResponseType FindRelativesResponse1;
        
        public FindRelativesResponse() {
        }
        
        public FindRelativesResponse(Obratia.Soa.Application.Pipeline.AvidInterplayAssets.FindRelativesResponseType FindRelativesResponse1) {
            this.FindRelativesResponse1 = FindRelativesResponse1;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class GetAttributesRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://avid.com/interplay/ws/assets/types")]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.UserCredentialsType UserCredentials;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://avid.com/interplay/ws/assets/types", Order=0)]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.GetAttributesType GetAttributes;
        
        public GetAttributesRequest() {
        }
        
        public GetAttributesRequest(Obratia.Soa.Application.Pipeline.AvidInterplayAssets.UserCredentialsType UserCredentials, Obratia.Soa.Application.Pipeline.AvidInterplayAssets.GetAttributesType GetAttributes) {
            this.UserCredentials = UserCredentials;
            this.GetAttributes = GetAttributes;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class GetAttributesResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetAttributesResponse", Namespace="http://avid.com/interplay/ws/assets/types", Order=0)]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.GetAttributesResponseType GetAttributesResponse1;
        
        public GetAttributesResponse() {
        }
        
        public GetAttributesResponse(Obratia.Soa.Application.Pipeline.AvidInterplayAssets.GetAttributesResponseType GetAttributesResponse1) {
            this.GetAttributesResponse1 = GetAttributesResponse1;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class GetCategoriesRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://avid.com/interplay/ws/assets/types")]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.UserCredentialsType UserCredentials;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://avid.com/interplay/ws/assets/types", Order=0)]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.GetCategoriesType GetCategories;
        
        public GetCategoriesRequest() {
        }
        
        public GetCategoriesRequest(Obratia.Soa.Application.Pipeline.AvidInterplayAssets.UserCredentialsType UserCredentials, Obratia.Soa.Application.Pipeline.AvidInterplayAssets.GetCategoriesType GetCategories) {
            this.UserCredentials = UserCredentials;
            this.GetCategories = GetCategories;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class GetCategoriesResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetCategoriesResponse", Namespace="http://avid.com/interplay/ws/assets/types", Order=0)]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.GetCategoriesResponseType GetCategoriesResponse1;
        
        public GetCategoriesResponse() {
        }
        
        public GetCategoriesResponse(Obratia.Soa.Application.Pipeline.AvidInterplayAssets.GetCategoriesResponseType GetCategoriesResponse1) {
            this.GetCategoriesResponse1 = GetCategoriesResponse1;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class GetChildrenRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://avid.com/interplay/ws/assets/types")]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.UserCredentialsType UserCredentials;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://avid.com/interplay/ws/assets/types", Order=0)]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.GetChildrenType GetChildren;
        
        public GetChildrenRequest() {
        }
        
        public GetChildrenRequest(Obratia.Soa.Application.Pipeline.AvidInterplayAssets.UserCredentialsType UserCredentials, Obratia.Soa.Application.Pipeline.AvidInterplayAssets.GetChildrenType GetChildren) {
            this.UserCredentials = UserCredentials;
            this.GetChildren = GetChildren;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class GetChildrenResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetChildrenResponse", Namespace="http://avid.com/interplay/ws/assets/types", Order=0)]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.GetChildrenResponseType GetChildrenResponse1;
        
        public GetChildrenResponse() {
        }
        
        public GetChildrenResponse(Obratia.Soa.Application.Pipeline.AvidInterplayAssets.GetChildrenResponseType GetChildrenResponse1) {
            this.GetChildrenResponse1 = GetChildrenResponse1;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class GetCustomUserAttributesRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://avid.com/interplay/ws/assets/types")]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.UserCredentialsType UserCredentials;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://avid.com/interplay/ws/assets/types", Order=0)]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.GetCustomUserAttributesType GetCustomUserAttributes;
        
        public GetCustomUserAttributesRequest() {
        }
        
        public GetCustomUserAttributesRequest(Obratia.Soa.Application.Pipeline.AvidInterplayAssets.UserCredentialsType UserCredentials, Obratia.Soa.Application.Pipeline.AvidInterplayAssets.GetCustomUserAttributesType GetCustomUserAttributes) {
            this.UserCredentials = UserCredentials;
            this.GetCustomUserAttributes = GetCustomUserAttributes;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class GetCustomUserAttributesResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetCustomUserAttributesResponse", Namespace="http://avid.com/interplay/ws/assets/types", Order=0)]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.GetCustomUserAttributesResponseType GetCustomUserAttributesResponse1;
        
        public GetCustomUserAttributesResponse() {
        }
        
        public GetCustomUserAttributesResponse(Obratia.Soa.Application.Pipeline.AvidInterplayAssets.GetCustomUserAttributesResponseType GetCustomUserAttributesResponse1) {
            this.GetCustomUserAttributesResponse1 = GetCustomUserAttributesResponse1;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class GetFileDetailsRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://avid.com/interplay/ws/assets/types")]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.UserCredentialsType UserCredentials;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://avid.com/interplay/ws/assets/types", Order=0)]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.GetFileDetailsType GetFileDetails;
        
        public GetFileDetailsRequest() {
        }
        
        public GetFileDetailsRequest(Obratia.Soa.Application.Pipeline.AvidInterplayAssets.UserCredentialsType UserCredentials, Obratia.Soa.Application.Pipeline.AvidInterplayAssets.GetFileDetailsType GetFileDetails) {
            this.UserCredentials = UserCredentials;
            this.GetFileDetails = GetFileDetails;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class GetFileDetailsResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetFileDetailsResponse", Namespace="http://avid.com/interplay/ws/assets/types", Order=0)]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.GetFileDetailsResponseType GetFileDetailsResponse1;
        
        public GetFileDetailsResponse() {
        }
        
        public GetFileDetailsResponse(Obratia.Soa.Application.Pipeline.AvidInterplayAssets.GetFileDetailsResponseType GetFileDetailsResponse1) {
            this.GetFileDetailsResponse1 = GetFileDetailsResponse1;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class GetHeadframeRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://avid.com/interplay/ws/assets/types")]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.UserCredentialsType UserCredentials;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://avid.com/interplay/ws/assets/types", Order=0)]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.GetHeadframeType GetHeadframe;
        
        public GetHeadframeRequest() {
        }
        
        public GetHeadframeRequest(Obratia.Soa.Application.Pipeline.AvidInterplayAssets.UserCredentialsType UserCredentials, Obratia.Soa.Application.Pipeline.AvidInterplayAssets.GetHeadframeType GetHeadframe) {
            this.UserCredentials = UserCredentials;
            this.GetHeadframe = GetHeadframe;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class GetHeadframeResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetHeadframeResponse", Namespace="http://avid.com/interplay/ws/assets/types", Order=0)]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.GetHeadframeResponseType GetHeadframeResponse1;
        
        public GetHeadframeResponse() {
        }
        
        public GetHeadframeResponse(Obratia.Soa.Application.Pipeline.AvidInterplayAssets.GetHeadframeResponseType GetHeadframeResponse1) {
            this.GetHeadframeResponse1 = GetHeadframeResponse1;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class GetLatestRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://avid.com/interplay/ws/assets/types")]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.UserCredentialsType UserCredentials;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://avid.com/interplay/ws/assets/types", Order=0)]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.GetLatestType GetLatest;
        
        public GetLatestRequest() {
        }
        
        public GetLatestRequest(Obratia.Soa.Application.Pipeline.AvidInterplayAssets.UserCredentialsType UserCredentials, Obratia.Soa.Application.Pipeline.AvidInterplayAssets.GetLatestType GetLatest) {
            this.UserCredentials = UserCredentials;
            this.GetLatest = GetLatest;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class GetLatestResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetLatestResponse", Namespace="http://avid.com/interplay/ws/assets/types", Order=0)]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.GetLatestResponseType GetLatestResponse1;
        
        public GetLatestResponse() {
        }
        
        public GetLatestResponse(Obratia.Soa.Application.Pipeline.AvidInterplayAssets.GetLatestResponseType GetLatestResponse1) {
            this.GetLatestResponse1 = GetLatestResponse1;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class GetLocatorsRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://avid.com/interplay/ws/assets/types")]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.UserCredentialsType UserCredentials;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://avid.com/interplay/ws/assets/types", Order=0)]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.GetLocatorsType GetLocators;
        
        public GetLocatorsRequest() {
        }
        
        public GetLocatorsRequest(Obratia.Soa.Application.Pipeline.AvidInterplayAssets.UserCredentialsType UserCredentials, Obratia.Soa.Application.Pipeline.AvidInterplayAssets.GetLocatorsType GetLocators) {
            this.UserCredentials = UserCredentials;
            this.GetLocators = GetLocators;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class GetLocatorsResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetLocatorsResponse", Namespace="http://avid.com/interplay/ws/assets/types", Order=0)]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.GetLocatorsResponseType GetLocatorsResponse1;
        
        public GetLocatorsResponse() {
        }
        
        public GetLocatorsResponse(Obratia.Soa.Application.Pipeline.AvidInterplayAssets.GetLocatorsResponseType GetLocatorsResponse1) {
            this.GetLocatorsResponse1 = GetLocatorsResponse1;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class GetUMIDLocatorsRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://avid.com/interplay/ws/assets/types")]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.UserCredentialsType UserCredentials;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://avid.com/interplay/ws/assets/types", Order=0)]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.GetLocatorsType GetUMIDLocators;
        
        public GetUMIDLocatorsRequest() {
        }
        
        public GetUMIDLocatorsRequest(Obratia.Soa.Application.Pipeline.AvidInterplayAssets.UserCredentialsType UserCredentials, Obratia.Soa.Application.Pipeline.AvidInterplayAssets.GetLocatorsType GetUMIDLocators) {
            this.UserCredentials = UserCredentials;
            this.GetUMIDLocators = GetUMIDLocators;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class GetUMIDLocatorsResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetUMIDLocatorsResponse", Namespace="http://avid.com/interplay/ws/assets/types", Order=0)]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.GetUMIDLocatorsResponseType GetUMIDLocatorsResponse1;
        
        public GetUMIDLocatorsResponse() {
        }
        
        public GetUMIDLocatorsResponse(Obratia.Soa.Application.Pipeline.AvidInterplayAssets.GetUMIDLocatorsResponseType GetUMIDLocatorsResponse1) {
            this.GetUMIDLocatorsResponse1 = GetUMIDLocatorsResponse1;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class GetMetaSyncXMLRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://avid.com/interplay/ws/assets/types")]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.UserCredentialsType UserCredentials;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://avid.com/interplay/ws/assets/types", Order=0)]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.GetMetaSyncXMLType GetMetaSyncXML;
        
        public GetMetaSyncXMLRequest() {
        }
        
        public GetMetaSyncXMLRequest(Obratia.Soa.Application.Pipeline.AvidInterplayAssets.UserCredentialsType UserCredentials, Obratia.Soa.Application.Pipeline.AvidInterplayAssets.GetMetaSyncXMLType GetMetaSyncXML) {
            this.UserCredentials = UserCredentials;
            this.GetMetaSyncXML = GetMetaSyncXML;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class GetMetaSyncXMLResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetMetaSyncXMLResponse", Namespace="http://avid.com/interplay/ws/assets/types", Order=0)]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.GetMetaSyncXMLResponseType GetMetaSyncXMLResponse1;
        
        public GetMetaSyncXMLResponse() {
        }
        
        public GetMetaSyncXMLResponse(Obratia.Soa.Application.Pipeline.AvidInterplayAssets.GetMetaSyncXMLResponseType GetMetaSyncXMLResponse1) {
            this.GetMetaSyncXMLResponse1 = GetMetaSyncXMLResponse1;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class GetReservationsRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://avid.com/interplay/ws/assets/types")]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.UserCredentialsType UserCredentials;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://avid.com/interplay/ws/assets/types", Order=0)]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.GetReservationsType GetReservations;
        
        public GetReservationsRequest() {
        }
        
        public GetReservationsRequest(Obratia.Soa.Application.Pipeline.AvidInterplayAssets.UserCredentialsType UserCredentials, Obratia.Soa.Application.Pipeline.AvidInterplayAssets.GetReservationsType GetReservations) {
            this.UserCredentials = UserCredentials;
            this.GetReservations = GetReservations;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class GetReservationsResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetReservationsResponse", Namespace="http://avid.com/interplay/ws/assets/types", Order=0)]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.GetReservationsResponseType GetReservationsResponse1;
        
        public GetReservationsResponse() {
        }
        
        public GetReservationsResponse(Obratia.Soa.Application.Pipeline.AvidInterplayAssets.GetReservationsResponseType GetReservationsResponse1) {
            this.GetReservationsResponse1 = GetReservationsResponse1;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class GetResolutionsRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://avid.com/interplay/ws/assets/types")]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.UserCredentialsType UserCredentials;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://avid.com/interplay/ws/assets/types", Order=0)]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.GetResolutionsType GetResolutions;
        
        public GetResolutionsRequest() {
        }
        
        public GetResolutionsRequest(Obratia.Soa.Application.Pipeline.AvidInterplayAssets.UserCredentialsType UserCredentials, Obratia.Soa.Application.Pipeline.AvidInterplayAssets.GetResolutionsType GetResolutions) {
            this.UserCredentials = UserCredentials;
            this.GetResolutions = GetResolutions;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class GetResolutionsResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetResolutionsResponse", Namespace="http://avid.com/interplay/ws/assets/types", Order=0)]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.GetResolutionsResponseType GetResolutionsResponse1;
        
        public GetResolutionsResponse() {
        }
        
        public GetResolutionsResponse(Obratia.Soa.Application.Pipeline.AvidInterplayAssets.GetResolutionsResponseType GetResolutionsResponse1) {
            this.GetResolutionsResponse1 = GetResolutionsResponse1;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class GetRestrictionsRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://avid.com/interplay/ws/assets/types")]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.UserCredentialsType UserCredentials;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://avid.com/interplay/ws/assets/types", Order=0)]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.GetRestrictionsType GetRestrictions;
        
        public GetRestrictionsRequest() {
        }
        
        public GetRestrictionsRequest(Obratia.Soa.Application.Pipeline.AvidInterplayAssets.UserCredentialsType UserCredentials, Obratia.Soa.Application.Pipeline.AvidInterplayAssets.GetRestrictionsType GetRestrictions) {
            this.UserCredentials = UserCredentials;
            this.GetRestrictions = GetRestrictions;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class GetRestrictionsResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetRestrictionsResponse", Namespace="http://avid.com/interplay/ws/assets/types", Order=0)]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.GetRestrictionsResponseType GetRestrictionsResponse1;
        
        public GetRestrictionsResponse() {
        }
        
        public GetRestrictionsResponse(Obratia.Soa.Application.Pipeline.AvidInterplayAssets.GetRestrictionsResponseType GetRestrictionsResponse1) {
            this.GetRestrictionsResponse1 = GetRestrictionsResponse1;
        }
    }
}
