namespace Obratia.Soa.Application.Pipeline.AvidInterplayAssets {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetStreamingURLRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://avid.com/interplay/ws/assets/types")]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.UserCredentialsType UserCredentials;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://avid.com/interplay/ws/assets/types", Order=0)]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.GetStreamingURLType GetStreamingURL;
        
        public GetStreamingURLRequest() {
        }
        
        public GetStreamingURLRequest(Obratia.Soa.Application.Pipeline.AvidInterplayAssets.UserCredentialsType UserCredentials, Obratia.Soa.Application.Pipeline.AvidInterplayAssets.GetStreamingURLType GetStreamingURL) {
            this.UserCredentials = UserCredentials;
            this.GetStreamingURL = GetStreamingURL;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetStreamingURLResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetStreamingURLResponse", Namespace="http://avid.com/interplay/ws/assets/types", Order=0)]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.GetStreamingURLResponseType GetStreamingURLResponse1;
        
        public GetStreamingURLResponse() {
        }
        
        public GetStreamingURLResponse(Obratia.Soa.Application.Pipeline.AvidInterplayAssets.GetStreamingURLResponseType GetStreamingURLResponse1) {
            this.GetStreamingURLResponse1 = GetStreamingURLResponse1;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class LinkToMOBRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://avid.com/interplay/ws/assets/types")]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.UserCredentialsType UserCredentials;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://avid.com/interplay/ws/assets/types", Order=0)]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.LinkToMOBType LinkToMOB;
        
        public LinkToMOBRequest() {
        }
        
        public LinkToMOBRequest(Obratia.Soa.Application.Pipeline.AvidInterplayAssets.UserCredentialsType UserCredentials, Obratia.Soa.Application.Pipeline.AvidInterplayAssets.LinkToMOBType LinkToMOB) {
            this.UserCredentials = UserCredentials;
            this.LinkToMOB = LinkToMOB;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class LinkToMOBResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="LinkToMOBResponse", Namespace="http://avid.com/interplay/ws/assets/types", Order=0)]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.LinkToMOBResponseType LinkToMOBResponse1;
        
        public LinkToMOBResponse() {
        }
        
        public LinkToMOBResponse(Obratia.Soa.Application.Pipeline.AvidInterplayAssets.LinkToMOBResponseType LinkToMOBResponse1) {
            this.LinkToMOBResponse1 = LinkToMOBResponse1;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ModifyFolderACLsRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://avid.com/interplay/ws/assets/types")]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.UserCredentialsType UserCredentials;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://avid.com/interplay/ws/assets/types", Order=0)]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.ModifyFolderACLsType ModifyFolderACLs;
        
        public ModifyFolderACLsRequest() {
        }
        
        public ModifyFolderACLsRequest(Obratia.Soa.Application.Pipeline.AvidInterplayAssets.UserCredentialsType UserCredentials, Obratia.Soa.Application.Pipeline.AvidInterplayAssets.ModifyFolderACLsType ModifyFolderACLs) {
            this.UserCredentials = UserCredentials;
            this.ModifyFolderACLs = ModifyFolderACLs;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ModifyFolderACLsResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ModifyFolderACLsResponse", Namespace="http://avid.com/interplay/ws/assets/types", Order=0)]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.ModifyFolderACLsResponseType ModifyFolderACLsResponse1;
        
        public ModifyFolderACLsResponse() {
        }
        
        public ModifyFolderACLsResponse(Obratia.Soa.Application.Pipeline.AvidInterplayAssets.ModifyFolderACLsResponseType ModifyFolderACLsResponse1) {
            this.ModifyFolderACLsResponse1 = ModifyFolderACLsResponse1;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class MoveRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://avid.com/interplay/ws/assets/types")]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.UserCredentialsType UserCredentials;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://avid.com/interplay/ws/assets/types", Order=0)]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.MoveType Move;
        
        public MoveRequest() {
        }
        
        public MoveRequest(Obratia.Soa.Application.Pipeline.AvidInterplayAssets.UserCredentialsType UserCredentials, Obratia.Soa.Application.Pipeline.AvidInterplayAssets.MoveType Move) {
            this.UserCredentials = UserCredentials;
            this.Move = Move;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class MoveResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="MoveResponse", Namespace="http://avid.com/interplay/ws/assets/types", Order=0)]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.MoveResponseType MoveResponse1;
        
        public MoveResponse() {
        }
        
        public MoveResponse(Obratia.Soa.Application.Pipeline.AvidInterplayAssets.MoveResponseType MoveResponse1) {
            this.MoveResponse1 = MoveResponse1;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class RemoveLocatorsRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://avid.com/interplay/ws/assets/types")]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.UserCredentialsType UserCredentials;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://avid.com/interplay/ws/assets/types", Order=0)]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.RemoveLocatorsType RemoveLocators;
        
        public RemoveLocatorsRequest() {
        }
        
        public RemoveLocatorsRequest(Obratia.Soa.Application.Pipeline.AvidInterplayAssets.UserCredentialsType UserCredentials, Obratia.Soa.Application.Pipeline.AvidInterplayAssets.RemoveLocatorsType RemoveLocators) {
            this.UserCredentials = UserCredentials;
            this.RemoveLocators = RemoveLocators;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class RemoveLocatorsResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="RemoveLocatorsResponse", Namespace="http://avid.com/interplay/ws/assets/types", Order=0)]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.RemoveLocatorsResponseType RemoveLocatorsResponse1;
        
        public RemoveLocatorsResponse() {
        }
        
        public RemoveLocatorsResponse(Obratia.Soa.Application.Pipeline.AvidInterplayAssets.RemoveLocatorsResponseType RemoveLocatorsResponse1) {
            this.RemoveLocatorsResponse1 = RemoveLocatorsResponse1;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class RemoveUMIDLocatorsRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://avid.com/interplay/ws/assets/types")]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.UserCredentialsType UserCredentials;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://avid.com/interplay/ws/assets/types", Order=0)]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.RemoveUMIDLocatorsType RemoveUMIDLocators;
        
        public RemoveUMIDLocatorsRequest() {
        }
        
        public RemoveUMIDLocatorsRequest(Obratia.Soa.Application.Pipeline.AvidInterplayAssets.UserCredentialsType UserCredentials, Obratia.Soa.Application.Pipeline.AvidInterplayAssets.RemoveUMIDLocatorsType RemoveUMIDLocators) {
            this.UserCredentials = UserCredentials;
            this.RemoveUMIDLocators = RemoveUMIDLocators;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class RemoveUMIDLocatorsResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="RemoveUMIDLocatorsResponse", Namespace="http://avid.com/interplay/ws/assets/types", Order=0)]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.RemoveLocatorsResponseType RemoveUMIDLocatorsResponse1;
        
        public RemoveUMIDLocatorsResponse() {
        }
        
        public RemoveUMIDLocatorsResponse(Obratia.Soa.Application.Pipeline.AvidInterplayAssets.RemoveLocatorsResponseType RemoveUMIDLocatorsResponse1) {
            this.RemoveUMIDLocatorsResponse1 = RemoveUMIDLocatorsResponse1;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class RemoveReservationsRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://avid.com/interplay/ws/assets/types")]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.UserCredentialsType UserCredentials;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://avid.com/interplay/ws/assets/types", Order=0)]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.RemoveReservationsType RemoveReservations;
        
        public RemoveReservationsRequest() {
        }
        
        public RemoveReservationsRequest(Obratia.Soa.Application.Pipeline.AvidInterplayAssets.UserCredentialsType UserCredentials, Obratia.Soa.Application.Pipeline.AvidInterplayAssets.RemoveReservationsType RemoveReservations) {
            this.UserCredentials = UserCredentials;
            this.RemoveReservations = RemoveReservations;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class RemoveReservationsResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="RemoveReservationsResponse", Namespace="http://avid.com/interplay/ws/assets/types", Order=0)]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.RemoveReservationsResponseType RemoveReservationsResponse1;
        
        public RemoveReservationsResponse() {
        }
        
        public RemoveReservationsResponse(Obratia.Soa.Application.Pipeline.AvidInterplayAssets.RemoveReservationsResponseType RemoveReservationsResponse1) {
            this.RemoveReservationsResponse1 = RemoveReservationsResponse1;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SaveLocatorsRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://avid.com/interplay/ws/assets/types")]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.UserCredentialsType UserCredentials;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://avid.com/interplay/ws/assets/types", Order=0)]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.SaveLocatorsType SaveLocators;
        
        public SaveLocatorsRequest() {
        }
        
        public SaveLocatorsRequest(Obratia.Soa.Application.Pipeline.AvidInterplayAssets.UserCredentialsType UserCredentials, Obratia.Soa.Application.Pipeline.AvidInterplayAssets.SaveLocatorsType SaveLocators) {
            this.UserCredentials = UserCredentials;
            this.SaveLocators = SaveLocators;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SaveLocatorsResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SaveLocatorsResponse", Namespace="http://avid.com/interplay/ws/assets/types", Order=0)]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.SaveLocatorsResponseType SaveLocatorsResponse1;
        
        public SaveLocatorsResponse() {
        }
        
        public SaveLocatorsResponse(Obratia.Soa.Application.Pipeline.AvidInterplayAssets.SaveLocatorsResponseType SaveLocatorsResponse1) {
            this.SaveLocatorsResponse1 = SaveLocatorsResponse1;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SaveUMIDLocatorsRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://avid.com/interplay/ws/assets/types")]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.UserCredentialsType UserCredentials;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://avid.com/interplay/ws/assets/types", Order=0)]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.SaveUMIDLocatorsType SaveUMIDLocators;
        
        public SaveUMIDLocatorsRequest() {
        }
        
        public SaveUMIDLocatorsRequest(Obratia.Soa.Application.Pipeline.AvidInterplayAssets.UserCredentialsType UserCredentials, Obratia.Soa.Application.Pipeline.AvidInterplayAssets.SaveUMIDLocatorsType SaveUMIDLocators) {
            this.UserCredentials = UserCredentials;
            this.SaveUMIDLocators = SaveUMIDLocators;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SaveUMIDLocatorsResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SaveUMIDLocatorsResponse", Namespace="http://avid.com/interplay/ws/assets/types", Order=0)]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.SaveUMIDLocatorsResponseType SaveUMIDLocatorsResponse1;
        
        public SaveUMIDLocatorsResponse() {
        }
        
        public SaveUMIDLocatorsResponse(Obratia.Soa.Application.Pipeline.AvidInterplayAssets.SaveUMIDLocatorsResponseType SaveUMIDLocatorsResponse1) {
            this.SaveUMIDLocatorsResponse1 = SaveUMIDLocatorsResponse1;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SearchRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://avid.com/interplay/ws/assets/types")]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.UserCredentialsType UserCredentials;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://avid.com/interplay/ws/assets/types", Order=0)]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.SearchType Search;
        
        public SearchRequest() {
        }
        
        public SearchRequest(Obratia.Soa.Application.Pipeline.AvidInterplayAssets.UserCredentialsType UserCredentials, Obratia.Soa.Application.Pipeline.AvidInterplayAssets.SearchType Search) {
            this.UserCredentials = UserCredentials;
            this.Search = Search;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SearchResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SearchResponse", Namespace="http://avid.com/interplay/ws/assets/types", Order=0)]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.SearchResponseType SearchResponse1;
        
        public SearchResponse() {
        }
        
        public SearchResponse(Obratia.Soa.Application.Pipeline.AvidInterplayAssets.SearchResponseType SearchResponse1) {
            this.SearchResponse1 = SearchResponse1;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SetAttributesRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://avid.com/interplay/ws/assets/types")]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.UserCredentialsType UserCredentials;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://avid.com/interplay/ws/assets/types", Order=0)]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.SetAttributesType SetAttributes;
        
        public SetAttributesRequest() {
        }
        
        public SetAttributesRequest(Obratia.Soa.Application.Pipeline.AvidInterplayAssets.UserCredentialsType UserCredentials, Obratia.Soa.Application.Pipeline.AvidInterplayAssets.SetAttributesType SetAttributes) {
            this.UserCredentials = UserCredentials;
            this.SetAttributes = SetAttributes;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SetAttributesResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetAttributesResponse", Namespace="http://avid.com/interplay/ws/assets/types", Order=0)]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.SetAttributesResponseType SetAttributesResponse1;
        
        public SetAttributesResponse() {
        }
        
        public SetAttributesResponse(Obratia.Soa.Application.Pipeline.AvidInterplayAssets.SetAttributesResponseType SetAttributesResponse1) {
            this.SetAttributesResponse1 = SetAttributesResponse1;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SetCategoriesRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://avid.com/interplay/ws/assets/types")]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.UserCredentialsType UserCredentials;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://avid.com/interplay/ws/assets/types", Order=0)]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.SetCategoriesType SetCategories;
        
        public SetCategoriesRequest() {
        }
        
        public SetCategoriesRequest(Obratia.Soa.Application.Pipeline.AvidInterplayAssets.UserCredentialsType UserCredentials, Obratia.Soa.Application.Pipeline.AvidInterplayAssets.SetCategoriesType SetCategories) {
            this.UserCredentials = UserCredentials;
            this.SetCategories = SetCategories;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SetCategoriesResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetCategoriesResponse", Namespace="http://avid.com/interplay/ws/assets/types", Order=0)]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.SetCategoriesResponseType SetCategoriesResponse1;
        
        public SetCategoriesResponse() {
        }
        
        public SetCategoriesResponse(Obratia.Soa.Application.Pipeline.AvidInterplayAssets.SetCategoriesResponseType SetCategoriesResponse1) {
            this.SetCategoriesResponse1 = SetCategoriesResponse1;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SetHeadframeRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://avid.com/interplay/ws/assets/types")]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.UserCredentialsType UserCredentials;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://avid.com/interplay/ws/assets/types", Order=0)]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.SetHeadframeType SetHeadframe;
        
        public SetHeadframeRequest() {
        }
        
        public SetHeadframeRequest(Obratia.Soa.Application.Pipeline.AvidInterplayAssets.UserCredentialsType UserCredentials, Obratia.Soa.Application.Pipeline.AvidInterplayAssets.SetHeadframeType SetHeadframe) {
            this.UserCredentials = UserCredentials;
            this.SetHeadframe = SetHeadframe;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SetHeadframeResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetHeadframeResponse", Namespace="http://avid.com/interplay/ws/assets/types", Order=0)]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.SetHeadframeResponseType SetHeadframeResponse1;
        
        public SetHeadframeResponse() {
        }
        
        public SetHeadframeResponse(Obratia.Soa.Application.Pipeline.AvidInterplayAssets.SetHeadframeResponseType SetHeadframeResponse1) {
            this.SetHeadframeResponse1 = SetHeadframeResponse1;
        }
    }
}
