/*
 * Declares the WCF contract for recording over HTTP GET, where each operation binds query values
 * to string parameters and returns a Message. Start takes name, path, folderPath, start, duration,
 * end and tape. Status takes a uuid, and Stop takes a uuid and end. MarkIn and MarkOut take a uuid
 * and a timecode. Every parameter is a string, so the raw query text arrives without type
 * conversion.
 */
#region Using directives

using System;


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
  public interface IRecordService
  {
    [OperationContract]
    [WebGet(UriTemplate = "start?name={name}&path={path}&folderPath={folderPath}&start={start}&duration={duration}&end={end}&tape={tape}")]
    Message Start(string name, string path, string folderPath, string start, string duration, string end, string tape);

    [OperationContract]
    [WebGet(UriTemplate = "status?uuid={uuid}")]
    Message Status(string uuid);

    [OperationContract]
    [WebGet(UriTemplate = "stop?uuid={uuid}&end={end}")]
    Message Stop(string uuid, string end);

    [OperationContract]
    [WebGet(UriTemplate = "markin?uuid={uuid}&timecode={timecode}")]
    Message MarkIn(string uuid, string timecode);

    [OperationContract]
    [WebGet(UriTemplate = "markout?uuid={uuid}&timecode={timecode}")]
    Message MarkOut(string uuid, string timecode);

  }
}
