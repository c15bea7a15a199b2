namespace Obratia.Soa.Application.Pipeline.AvidInterplayAssets {
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class AddReservationRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://avid.com/interplay/ws/assets/types")]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.UserCredentialsType UserCredentials;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://avid.com/interplay/ws/assets/types", Order=0)]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.AddReservationType AddReservation;
        
        public AddReservationRequest() {
        }
        
        public AddReservationRequest(Obratia.Soa.Application.Pipeline.AvidInterplayAssets.UserCredentialsType UserCredentials, Obratia.Soa.Application.Pipeline.AvidInterplayAssets.AddReservationType AddReservation) {
            this.UserCredentials = UserCredentials;
            this.AddReservation = AddReservation;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class AddReservationResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="AddReservationResponse", Namespace="http://avid.com/interplay/ws/assets/types", Order=0)]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.AddReservationResponseType AddReservationResponse1;
        
        public AddReservationResponse() {
        }
        
        public AddReservationResponse(Obratia.Soa.Application.Pipeline.AvidInterplayAssets.AddReservationResponseType AddReservationResponse1) {
            this.AddReservationResponse1 = AddReservationResponse1;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class AddRestrictionsRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://avid.com/interplay/ws/assets/types")]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.UserCredentialsType UserCredentials;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://avid.com/interplay/ws/assets/types", Order=0)]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.AddRestrictionsType AddRestrictions;
        
        public AddRestrictionsRequest() {
        }
        
        public AddRestrictionsRequest(Obratia.Soa.Application.Pipeline.AvidInterplayAssets.UserCredentialsType UserCredentials, Obratia.Soa.Application.Pipeline.AvidInterplayAssets.AddRestrictionsType AddRestrictions) {
            this.UserCredentials = UserCredentials;
            this.AddRestrictions = AddRestrictions;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class AddRestrictionsResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="AddRestrictionsResponse", Namespace="http://avid.com/interplay/ws/assets/types", Order=0)]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.AddRestrictionsResponseType AddRestrictionsResponse1;
        
        public AddRestrictionsResponse() {
        }
        
        public AddRestrictionsResponse(Obratia.Soa.Application.Pipeline.AvidInterplayAssets.AddRestrictionsResponseType AddRestrictionsResponse1) {
            this.AddRestrictionsResponse1 = AddRestrictionsResponse1;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class CheckInRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://avid.com/interplay/ws/assets/types")]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.UserCredentialsType UserCredentials;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://avid.com/interplay/ws/assets/types", Order=0)]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.CheckInType CheckIn;
        
        public CheckInRequest() {
        }
        
        public CheckInRequest(Obratia.Soa.Application.Pipeline.AvidInterplayAssets.UserCredentialsType UserCredentials, Obratia.Soa.Application.Pipeline.AvidInterplayAssets.CheckInType CheckIn) {
            this.UserCredentials = UserCredentials;
            this.CheckIn = CheckIn;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class CheckInResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="CheckInResponse", Namespace="http://avid.com/interplay/ws/assets/types", Order=0)]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.CheckInResponseType CheckInResponse1;
        
        public CheckInResponse() {
        }
        
        public CheckInResponse(Obratia.Soa.Application.Pipeline.AvidInterplayAssets.CheckInResponseType CheckInResponse1) {
            this.CheckInResponse1 = CheckInResponse1;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class CheckInAAFRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://avid.com/interplay/ws/assets/types")]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.UserCredentialsType UserCredentials;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://avid.com/interplay/ws/assets/types", Order=0)]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.CheckInAAFType CheckInAAF;
        
        public CheckInAAFRequest() {
        }
        
        public CheckInAAFRequest(Obratia.Soa.Application.Pipeline.AvidInterplayAssets.UserCredentialsType UserCredentials, Obratia.Soa.Application.Pipeline.AvidInterplayAssets.CheckInAAFType CheckInAAF) {
            this.UserCredentials = UserCredentials;
            this.CheckInAAF = CheckInAAF;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class CheckInAAFResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="CheckInAAFResponse", Namespace="http://avid.com/interplay/ws/assets/types", Order=0)]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.CheckInAAFResponseType CheckInAAFResponse1;
        
        public CheckInAAFResponse() {
        }
        
        public CheckInAAFResponse(Obratia.Soa.Application.Pipeline.AvidInterplayAssets.CheckInAAFResponseType CheckInAAFResponse1) {
            this.CheckInAAFResponse1 = CheckInAAFResponse1;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class CreateFolderRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://avid.com/interplay/ws/assets/types")]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.UserCredentialsType UserCredentials;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://avid.com/interplay/ws/assets/types", Order=0)]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.CreateFolderType CreateFolder;
        
        public CreateFolderRequest() {
        }
        
        public CreateFolderRequest(Obratia.Soa.Application.Pipeline.AvidInterplayAssets.UserCredentialsType UserCredentials, Obratia.Soa.Application.Pipeline.AvidInterplayAssets.CreateFolderType CreateFolder) {
            this.UserCredentials = UserCredentials;
            this.CreateFolder = CreateFolder;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class CreateFolderResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="CreateFolderResponse", Namespace="http://avid.com/interplay/ws/assets/types", Order=0)]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.CreateFolderResponseType CreateFolderResponse1;
        
        public CreateFolderResponse() {
        }
        
        public CreateFolderResponse(Obratia.Soa.Application.Pipeline.AvidInterplayAssets.CreateFolderResponseType CreateFolderResponse1) {
            this.CreateFolderResponse1 = CreateFolderResponse1;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class CreateFoldersRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://avid.com/interplay/ws/assets/types")]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.UserCredentialsType UserCredentials;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://avid.com/interplay/ws/assets/types", Order=0)]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.CreateFoldersType CreateFolders;
        
        public CreateFoldersRequest() {
        }
        
        public CreateFoldersRequest(Obratia.Soa.Application.Pipeline.AvidInterplayAssets.UserCredentialsType UserCredentials, Obratia.Soa.Application.Pipeline.AvidInterplayAssets.CreateFoldersType CreateFolders) {
            this.UserCredentials = UserCredentials;
            this.CreateFolders = CreateFolders;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class CreateFoldersResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="CreateFoldersResponse", Namespace="http://avid.com/interplay/ws/assets/types", Order=0)]
        public Obratia.Soa.Application.Pipeline.AvidInterplayAssets.CreateFoldersResponseType CreateFoldersResponse1;
        
        public CreateFoldersResponse() {
        }
        
        public CreateFoldersResponse(Obratia.Soa.Application.Pipeline.AvidInterplayAssets.CreateFoldersResponseType CreateFoldersResponse1) {
            this.CreateFoldersResponse1 = CreateFoldersResponse1;
        }
    }
}
