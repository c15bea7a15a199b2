/*
 * Declares a WCF service contract with two HTTP GET operations. The path clientaccesspolicy.xml
 * returns a Message, and the empty path returns a Stream from the service root.
 */
#region Using directives

using System;
using System.IO;

using System.ServiceModel;
using System.ServiceModel.Web;
using System.ServiceModel.Description;
using System.ServiceModel.Channels;


using Obratia.Soa.ComponentModel;
using Obratia.Soa.Media;
using Obratia.Soa.Pipeline;
#endregion

namespace Obratia.Soa.Pipeline
{
  [ServiceContract]
  public interface IDefaultService
  {
    [OperationContract]
    [WebGet(UriTemplate = "clientaccesspolicy.xml")]
    Message ClientAccessPolicy();

    [OperationContract]
    [WebGet(UriTemplate = "")]
    Stream Documentation();
  }
}
