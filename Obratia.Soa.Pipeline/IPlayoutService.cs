/*
 * Declares the WCF contract for playout control over HTTP GET, where each operation maps a URI
 * template to a method returning a Message. Status and Start take a uuid query value as a string,
 * and Jump also takes time as a string. Stop, Play, Rewind and FastForward take no arguments.
 * Shuttle and Jog have WCF convert their query value to a double before the method runs.
 */
#region Using directives

using System;

using System.ServiceModel;
using System.ServiceModel.Web;
using System.ServiceModel.Channels;


using Obratia.Soa.ComponentModel;
using Obratia.Soa.Media;
using Obratia.Soa.Pipeline;
#endregion

namespace Obratia.Soa.Pipeline
{
  [ServiceContract]
  public interface IPlayoutService
  {
    [OperationContract]
    [WebGet(UriTemplate = "status?uuid={uuid}")]
    Message Status(string uuid);

    [OperationContract]
    [WebGet(UriTemplate = "start?uuid={uuid}")]
    Message Start(string uuid);

    [OperationContract]
    [WebGet(UriTemplate = "jump?uuid={uuid}&time={time}")]
    Message Jump(string uuid, string time);

    [OperationContract]
    [WebGet(UriTemplate = "stop")]
    Message Stop();

    [OperationContract]
    [WebGet(UriTemplate = "play")]
    Message Play();

    [OperationContract]
    [WebGet(UriTemplate = "rewind")]
    Message Rewind();

    [OperationContract]
    [WebGet(UriTemplate = "fastforward")]
    Message FastForward();

    [OperationContract]
    [WebGet(UriTemplate = "shuttle?speed={speed}")]
    Message Shuttle(double speed);

    [OperationContract]
    [WebGet(UriTemplate = "jog?offset={offset}")]
    Message Jog(double offset);
  }
}
