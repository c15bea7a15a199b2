namespace Obratia.Soa.Application.Pipeline.AvidInterplayAssets {
  using System.Xml.Serialization;
  using System.ServiceModel;
  
  
  [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
  [System.ServiceModel.ServiceContractAttribute(Namespace="http://avid.com/interplay/ws/assets", ConfigurationName="AvidInterplayAssets.AssetsPortType")]
  public interface AssetsPortType {
    
    [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
    [System.ServiceModel.FaultContractAttribute(typeof(AvidInterplayAssets.AssetsFaultType), Action="", Name="AssetsFaultType", Namespace="http://avid.com/interplay/ws/assets/types")]
    [System.ServiceModel.XmlSerializerFormatAttribute()]
    AvidInterplayAssets.AddReservationResponse AddReservation(AvidInterplayAssets.AddReservationRequest request);
    
    [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
    [System.ServiceModel.FaultContractAttribute(typeof(AvidInterplayAssets.AssetsFaultType), Action="", Name="AssetsFaultType", Namespace="http://avid.com/interplay/ws/assets/types")]
    [System.ServiceModel.XmlSerializerFormatAttribute()]
    AvidInterplayAssets.AddRestrictionsResponse AddRestrictions(AvidInterplayAssets.AddRestrictionsRequest request);
    
    [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
    [System.ServiceModel.FaultContractAttribute(typeof(AvidInterplayAssets.AssetsFaultType), Action="", Name="AssetsFaultType", Namespace="http://avid.com/interplay/ws/assets/types")]
    [System.ServiceModel.XmlSerializerFormatAttribute()]
    AvidInterplayAssets.CheckInResponse CheckIn(AvidInterplayAssets.CheckInRequest request);
    
    [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
    [System.ServiceModel.FaultContractAttribute(typeof(AvidInterplayAssets.AssetsFaultType), Action="", Name="AssetsFaultType", Namespace="http://avid.com/interplay/ws/assets/types")]
    [System.ServiceModel.XmlSerializerFormatAttribute()]
    AvidInterplayAssets.CheckInAAFResponse CheckInAAF(AvidInterplayAssets.CheckInAAFRequest request);
    
    [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
    [System.ServiceModel.FaultContractAttribute(typeof(AvidInterplayAssets.AssetsFaultType), Action="", Name="AssetsFaultType", Namespace="http://avid.com/interplay/ws/assets/types")]
    [System.ServiceModel.XmlSerializerFormatAttribute()]
    AvidInterplayAssets.CreateFolderResponse CreateFolder(AvidInterplayAssets.CreateFolderRequest request);
    
    [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
    [System.ServiceModel.FaultContractAttribute(typeof(AvidInterplayAssets.AssetsFaultType), Action="", Name="AssetsFaultType", Namespace="http://avid.com/interplay/ws/assets/types")]
    [System.ServiceModel.XmlSerializerFormatAttribute()]
    AvidInterplayAssets.CreateFoldersResponse CreateFolders(AvidInterplayAssets.CreateFoldersRequest request);
    
    [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
    [System.ServiceModel.FaultContractAttribute(typeof(AvidInterplayAssets.AssetsFaultType), Action="", Name="AssetsFaultType", Namespace="http://avid.com/interplay/ws/assets/types")]
    [System.ServiceModel.XmlSerializerFormatAttribute()]
    AvidInterplayAssets.CreateMasterClipResponse CreateMasterClip(AvidInterplayAssets.CreateMasterClipRequest request);
    
    [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
    [System.ServiceModel.FaultContractAttribute(typeof(AvidInterplayAssets.AssetsFaultType), Action="", Name="AssetsFaultType", Namespace="http://avid.com/interplay/ws/assets/types")]
    [System.ServiceModel.XmlSerializerFormatAttribute()]
    AvidInterplayAssets.CreateShotlistResponse CreateShotlist(AvidInterplayAssets.CreateShotlistRequest request);
    
    [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
    [System.ServiceModel.FaultContractAttribute(typeof(AvidInterplayAssets.AssetsFaultType), Action="", Name="AssetsFaultType", Namespace="http://avid.com/interplay/ws/assets/types")]
    [System.ServiceModel.XmlSerializerFormatAttribute()]
    AvidInterplayAssets.CreateSubclipResponse CreateSubclip(AvidInterplayAssets.CreateSubclipRequest request);
    
    [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
    [System.ServiceModel.FaultContractAttribute(typeof(AvidInterplayAssets.AssetsFaultType), Action="", Name="AssetsFaultType", Namespace="http://avid.com/interplay/ws/assets/types")]
    [System.ServiceModel.XmlSerializerFormatAttribute()]
    AvidInterplayAssets.DeleteAssetsResponse DeleteAssets(AvidInterplayAssets.DeleteAssetsRequest request);
    
    [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
    [System.ServiceModel.FaultContractAttribute(typeof(AvidInterplayAssets.AssetsFaultType), Action="", Name="AssetsFaultType", Namespace="http://avid.com/interplay/ws/assets/types")]
    [System.ServiceModel.XmlSerializerFormatAttribute()]
    AvidInterplayAssets.DuplicateResponse Duplicate(AvidInterplayAssets.DuplicateRequest request);
    
    [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
    [System.ServiceModel.FaultContractAttribute(typeof(AvidInterplayAssets.AssetsFaultType), Action="", Name="AssetsFaultType", Namespace="http://avid.com/interplay/ws/assets/types")]
    [System.ServiceModel.XmlSerializerFormatAttribute()]
    AvidInterplayAssets.FindLinksResponse FindLinks(AvidInterplayAssets.FindLinksRequest request);
    
    [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
    [System.ServiceModel.FaultContractAttribute(typeof(AvidInterplayAssets.AssetsFaultType), Action="", Name="AssetsFaultType", Namespace="http://avid.com/interplay/ws/assets/types")]
    [System.ServiceModel.XmlSerializerFormatAttribute()]
    AvidInterplayAssets.FindRelativesResponse FindRelatives(AvidInterplayAssets.FindRelativesRequest request);
    
    [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
    [System.ServiceModel.FaultContractAttribute(typeof(AvidInterplayAssets.AssetsFaultType), Action="", Name="AssetsFaultType", Namespace="http://avid.com/interplay/ws/assets/types")]
    [System.ServiceModel.XmlSerializerFormatAttribute()]
    AvidInterplayAssets.GetAttributesResponse GetAttributes(AvidInterplayAssets.GetAttributesRequest request);
    
    [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
    [System.ServiceModel.FaultContractAttribute(typeof(AvidInterplayAssets.AssetsFaultType), Action="", Name="AssetsFaultType", Namespace="http://avid.com/interplay/ws/assets/types")]
    [System.ServiceModel.XmlSerializerFormatAttribute()]
    AvidInterplayAssets.GetCategoriesResponse GetCategories(AvidInterplayAssets.GetCategoriesRequest request);
    
    [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
    [System.ServiceModel.FaultContractAttribute(typeof(AvidInterplayAssets.AssetsFaultType), Action="", Name="AssetsFaultType", Namespace="http://avid.com/interplay/ws/assets/types")]
    [System.ServiceModel.XmlSerializerFormatAttribute()]
    AvidInterplayAssets.GetChildrenResponse GetChildren(AvidInterplayAssets.GetChildrenRequest request);
    
    [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
    [System.ServiceModel.FaultContractAttribute(typeof(AvidInterplayAssets.AssetsFaultType), Action="", Name="AssetsFaultType", Namespace="http://avid.com/interplay/ws/assets/types")]
    [System.ServiceModel.XmlSerializerFormatAttribute()]
    AvidInterplayAssets.GetCustomUserAttributesResponse GetCustomUserAttributes(AvidInterplayAssets.GetCustomUserAttributesRequest request);
    
    [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
    [System.ServiceModel.FaultContractAttribute(typeof(AvidInterplayAssets.AssetsFaultType), Action="", Name="AssetsFaultType", Namespace="http://avid.com/interplay/ws/assets/types")]
    [System.ServiceModel.XmlSerializerFormatAttribute()]
    AvidInterplayAssets.GetFileDetailsResponse GetFileDetails(AvidInterplayAssets.GetFileDetailsRequest request);
    
    [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
    [System.ServiceModel.FaultContractAttribute(typeof(AvidInterplayAssets.AssetsFaultType), Action="", Name="AssetsFaultType", Namespace="http://avid.com/interplay/ws/assets/types")]
    [System.ServiceModel.XmlSerializerFormatAttribute()]
    AvidInterplayAssets.GetHeadframeResponse GetHeadframe(AvidInterplayAssets.GetHeadframeRequest request);
    
    [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
    [System.ServiceModel.FaultContractAttribute(typeof(AvidInterplayAssets.AssetsFaultType), Action="", Name="AssetsFaultType", Namespace="http://avid.com/interplay/ws/assets/types")]
    [System.ServiceModel.XmlSerializerFormatAttribute()]
    AvidInterplayAssets.GetLatestResponse GetLatest(AvidInterplayAssets.GetLatestRequest request);
    
    [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
    [System.ServiceModel.FaultContractAttribute(typeof(AvidInterplayAssets.AssetsFaultType), Action="", Name="AssetsFaultType", Namespace="http://avid.com/interplay/ws/assets/types")]
    [System.ServiceModel.XmlSerializerFormatAttribute()]
    AvidInterplayAssets.GetLocatorsResponse GetLocators(AvidInterplayAssets.GetLocatorsRequest request);
    
    [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
    [System.ServiceModel.FaultContractAttribute(typeof(AvidInterplayAssets.AssetsFaultType), Action="", Name="AssetsFaultType", Namespace="http://avid.com/interplay/ws/assets/types")]
    [System.ServiceModel.XmlSerializerFormatAttribute()]
    AvidInterplayAssets.GetUMIDLocatorsResponse GetUMIDLocators(AvidInterplayAssets.GetUMIDLocatorsRequest request);
    
    [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
    [System.ServiceModel.FaultContractAttribute(typeof(AvidInterplayAssets.AssetsFaultType), Action="", Name="AssetsFaultType", Namespace="http://avid.com/interplay/ws/assets/types")]
    [System.ServiceModel.XmlSerializerFormatAttribute()]
    AvidInterplayAssets.GetMetaSyncXMLResponse GetMetaSyncXML(AvidInterplayAssets.GetMetaSyncXMLRequest request);
    
    [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
    [System.ServiceModel.FaultContractAttribute(typeof(AvidInterplayAssets.AssetsFaultType), Action="", Name="AssetsFaultType", Namespace="http://avid.com/interplay/ws/assets/types")]
    [System.ServiceModel.XmlSerializerFormatAttribute()]
    AvidInterplayAssets.GetReservationsResponse GetReservations(AvidInterplayAssets.GetReservationsRequest request);
    
    [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
    [System.ServiceModel.FaultContractAttribute(typeof(AvidInterplayAssets.AssetsFaultType), Action="", Name="AssetsFaultType", Namespace="http://avid.com/interplay/ws/assets/types")]
    [System.ServiceModel.XmlSerializerFormatAttribute()]
    AvidInterplayAssets.GetResolutionsResponse GetResolutions(AvidInterplayAssets.GetResolutionsRequest request);
    
    [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
    [System.ServiceModel.FaultContractAttribute(typeof(AvidInterplayAssets.AssetsFaultType), Action="", Name="AssetsFaultType", Namespace="http://avid.com/interplay/ws/assets/types")]
    [System.ServiceModel.XmlSerializerFormatAttribute()]
    AvidInterplayAssets.GetRestrictionsResponse GetRestrictions(AvidInterplayAssets.GetRestrictionsRequest request);
    
    [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
    [System.ServiceModel.FaultContractAttribute(typeof(AvidInterplayAssets.AssetsFaultType), Action="", Name="AssetsFaultType", Namespace="http://avid.com/interplay/ws/assets/types")]
    [System.ServiceModel.XmlSerializerFormatAttribute()]
    AvidInterplayAssets.GetStreamingURLResponse GetStreamingURL(AvidInterplayAssets.GetStreamingURLRequest request);
    
    [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
    [System.ServiceModel.FaultContractAttribute(typeof(AvidInterplayAssets.AssetsFaultType), Action="", Name="AssetsFaultType", Namespace="http://avid.com/interplay/ws/assets/types")]
    [System.ServiceModel.XmlSerializerFormatAttribute()]
    AvidInterplayAssets.LinkToMOBResponse LinkToMOB(AvidInterplayAssets.LinkToMOBRequest request);
    
    [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
    [System.ServiceModel.FaultContractAttribute(typeof(AvidInterplayAssets.AssetsFaultType), Action="", Name="AssetsFaultType", Namespace="http://avid.com/interplay/ws/assets/types")]
    [System.ServiceModel.XmlSerializerFormatAttribute()]
    AvidInterplayAssets.ModifyFolderACLsResponse ModifyFolderACLs(AvidInterplayAssets.ModifyFolderACLsRequest request);
    
    [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
    [System.ServiceModel.FaultContractAttribute(typeof(AvidInterplayAssets.AssetsFaultType), Action="", Name="AssetsFaultType", Namespace="http://avid.com/interplay/ws/assets/types")]
    [System.ServiceModel.XmlSerializerFormatAttribute()]
    AvidInterplayAssets.MoveResponse Move(AvidInterplayAssets.MoveRequest request);
    
    [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
    [System.ServiceModel.FaultContractAttribute(typeof(AvidInterplayAssets.AssetsFaultType), Action="", Name="AssetsFaultType", Namespace="http://avid.com/interplay/ws/assets/types")]
    [System.ServiceModel.XmlSerializerFormatAttribute()]
    AvidInterplayAssets.RemoveLocatorsResponse RemoveLocators(AvidInterplayAssets.RemoveLocatorsRequest request);
    
    [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
    [System.ServiceModel.FaultContractAttribute(typeof(AvidInterplayAssets.AssetsFaultType), Action="", Name="AssetsFaultType", Namespace="http://avid.com/interplay/ws/assets/types")]
    [System.ServiceModel.XmlSerializerFormatAttribute()]
    AvidInterplayAssets.RemoveUMIDLocatorsResponse RemoveUMIDLocators(AvidInterplayAssets.RemoveUMIDLocatorsRequest request);
    
    [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
    [System.ServiceModel.FaultContractAttribute(typeof(AvidInterplayAssets.AssetsFaultType), Action="", Name="AssetsFaultType", Namespace="http://avid.com/interplay/ws/assets/types")]
    [System.ServiceModel.XmlSerializerFormatAttribute()]
    AvidInterplayAssets.RemoveReservationsResponse RemoveReservations(AvidInterplayAssets.RemoveReservationsRequest request);
    
    [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
    [System.ServiceModel.FaultContractAttribute(typeof(AvidInterplayAssets.AssetsFaultType), Action="", Name="AssetsFaultType", Namespace="http://avid.com/interplay/ws/assets/types")]
    [System.ServiceModel.XmlSerializerFormatAttribute()]
    AvidInterplayAssets.SaveLocatorsResponse SaveLocators(AvidInterplayAssets.SaveLocatorsRequest request);
    
    [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
    [System.ServiceModel.FaultContractAttribute(typeof(AvidInterplayAssets.AssetsFaultType), Action="", Name="AssetsFaultType", Namespace="http://avid.com/interplay/ws/assets/types")]
    [System.ServiceModel.XmlSerializerFormatAttribute()]
    AvidInterplayAssets.SaveUMIDLocatorsResponse SaveUMIDLocators(AvidInterplayAssets.SaveUMIDLocatorsRequest request);
    
    [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
    [System.ServiceModel.FaultContractAttribute(typeof(AvidInterplayAssets.AssetsFaultType), Action="", Name="AssetsFaultType", Namespace="http://avid.com/interplay/ws/assets/types")]
    [System.ServiceModel.XmlSerializerFormatAttribute()]
    AvidInterplayAssets.SearchResponse Search(AvidInterplayAssets.SearchRequest request);
    
    [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
    [System.ServiceModel.FaultContractAttribute(typeof(AvidInterplayAssets.AssetsFaultType), Action="", Name="AssetsFaultType", Namespace="http://avid.com/interplay/ws/assets/types")]
    [System.ServiceModel.XmlSerializerFormatAttribute()]
    AvidInterplayAssets.SetAttributesResponse SetAttributes(AvidInterplayAssets.SetAttributesRequest request);
    
    [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
    [System.ServiceModel.FaultContractAttribute(typeof(AvidInterplayAssets.AssetsFaultType), Action="", Name="AssetsFaultType", Namespace="http://avid.com/interplay/ws/assets/types")]
    [System.ServiceModel.XmlSerializerFormatAttribute()]
    AvidInterplayAssets.SetCategoriesResponse SetCategories(AvidInterplayAssets.SetCategoriesRequest request);
    
    [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
    [System.ServiceModel.FaultContractAttribute(typeof(AvidInterplayAssets.AssetsFaultType), Action="", Name="AssetsFaultType", Namespace="http://avid.com/interplay/ws/assets/types")]
    [System.ServiceModel.XmlSerializerFormatAttribute()]
    AvidInterplayAssets.SetHeadframeResponse SetHeadframe(AvidInterplayAssets.SetHeadframeRequest request);
  }
}
