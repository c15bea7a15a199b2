namespace Obratia.Soa.Application.Pipeline.ViewModel {
  using System;
  using System.IO;
  using System.ServiceModel;
  using System.ServiceModel.Description;
  using System.ServiceModel.Channels;
  using System.ServiceModel.Web;

  using Obratia.Soa.Pipeline;


  /// <summary>
  /// The IMasterService interface.
  /// </summary>
  [ServiceContract]
  public interface IMasterService {
    /// <summary>
    /// The add.
    /// </summary>
    /// <param name="path">
    /// The path.
    /// </param>
    /// <returns>
    /// The message returned.
    /// </returns>
    [OperationContract]
    [WebGet( UriTemplate = "add?path={path}" )]
    Message Add( string path );

    /// <summary>
    /// The remove.
    /// </summary>
    /// <param name="uuid">
    /// The uuid.
    /// </param>
    /// <returns>
    /// The message returned.
    /// </returns>
    [OperationContract]
    [WebGet( UriTemplate = "remove?uuid={uuid}" )]
    Message Remove( string uuid );

    /// <summary>
    /// The activate.
    /// </summary>
    /// <param name="uuid">
    /// The uuid.
    /// </param>
    /// <returns>
    /// The message returned.
    /// </returns>
    [OperationContract]
    [WebGet( UriTemplate = "activate?uuid={uuid}" )]
    Message Activate( string uuid );

    /// <summary>
    /// The deactivate.
    /// </summary>
    /// <param name="uuid">
    /// The uuid.
    /// </param>
    /// <returns>
    /// The message returned.
    /// </returns>
    [OperationContract]
    [WebGet( UriTemplate = "deactivate?uuid={uuid}" )]
    Message Deactivate( string uuid );

    /// <summary>
    /// The status.
    /// </summary>
    /// <param name="uuid">
    /// The uuid.
    /// </param>
    /// <returns>
    /// The message returned.
    /// </returns>
    [OperationContract]
    [WebGet( UriTemplate = "status?uuid={uuid}" )]
    Message Status( string uuid );
  }

  /// <summary>
  /// The IDefaultService interface.
  /// </summary>
  [ServiceContract]
  public interface IDefaultService {
    /// <summary>
    /// The client access policy.
    /// </summary>
    /// <returns>
    /// The message returned.
    /// </returns>
    [OperationContract]
    [WebGet( UriTemplate = "clientaccesspolicy.xml" )]
    Message ClientAccessPolicy( );

    /// <summary>
    /// The documentation.
    /// </summary>
    /// <returns>
    /// The stream returned.
    /// </returns>
    [OperationContract]
    [WebGet( UriTemplate = "" )]
    Stream Documentation( );
  }
}
