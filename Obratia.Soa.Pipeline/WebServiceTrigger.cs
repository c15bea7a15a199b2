/*
 * Hosts a WCF REST service through which HTTP clients start, stop, mark and query clips in the
 * trigger engine. StartService opens a WebServiceHost bound to this single instance on the
 * configured port, with help, record and root endpoints, and StopService closes it. Each operation
 * converts its query strings into timecodes, acts on one clip found by GUID or on every clip when
 * none is given, and answers with a Message built by a GetStatus overload. Status values are first
 * collected as HTTP response headers and then copied into an XML Response body, so callers receive
 * them both ways.
 */
namespace Obratia.Soa.Pipeline
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.ServiceModel.Web;
    using System.Text;
    using System.Xml;
    using Media;
    using Properties;
    using Obratia.Soa.Vocabulary;
    using Obratia.Soa.Vocabulary.Tokens;
    using Obratia.Soa.Pipeline.Extensions;

    /// <summary>
    /// WebServiceTrigger represents web service forms of triggers for starting a pipeline, clip, or stopping it.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class WebServiceTrigger : Trigger, IDefaultService, IRecordService
    {
        /// <summary>
        /// Listening port; 0 means the service is not started.
        /// </summary>
        private ushort port;
        /// <summary>
        /// Open host while the service runs, otherwise null.
        /// </summary>
        private WebServiceHost host;

        /// <summary>
        /// Constructs a web service trigger
        /// </summary>
        /// <param name="engine">The trigger engine</param>
        /// <param name="port">The listening port number zero to disable</param>
        public WebServiceTrigger(TriggerEngine engine, ushort port)
            : base(engine)
        {
            this.port = port;
        }

        /// <summary>
        /// Gets and sets the port number to listen on.
        /// </summary>
        public ushort Port
        {
            get { return port; }
            // Rejects 1 to 1023; for example 80 throws, while 0 (disabled) and 1024 and above are
            // accepted.
            set
            {
                if (value > 0 && value < 1024)
                {
                    throw new ArgumentOutOfRangeException(
                        "Port number must be in the range 1024 - 65536 to enable the web service or 0 to disable.");
                }
                port = value;
            }
        }

        /// <summary>
        /// Enables web service
        /// </summary>
        public override void StartService()
        {
            // With port 0, StartService returns without creating a host, so no host exists until a
            // non-zero port is set and the service is started again.
            if (port == 0)
            {
                Trace.WriteLineIf(Namespace.TraceVerbose, "web service is disabled", "WebServiceTrigger.StartService");
                return;
            }
            var baseAddress = new UriBuilder("http", Environment.MachineName, port);

            // Passing this instance rather than a type is what the single-instance ServiceBehavior
            // allows, so every request is served by this same trigger.
            host = new WebServiceHost(this, new[] { baseAddress.Uri });

            // The specific endpoints come before the root one: Mono hands a request to the first
            // endpoint whose address is a base of it.
            host.AddServiceEndpoint(typeof(IDefaultService), new WebHttpBinding(), "Help");
            host.AddServiceEndpoint(typeof(IRecordService), new WebHttpBinding(), "Record");
            host.AddServiceEndpoint(typeof(IDefaultService), new WebHttpBinding(), "");
            host.Open();

            Trace.WriteLineIf(Namespace.TraceVerbose, string.Format("web service started on port: {0}", port),
                              "WebServiceTrigger.StartService");
        }

        /// <summary>
        /// Disables web service
        /// </summary>
        public override void StopService()
        {
            // Setting host to null lets a later StartService build a fresh host.
            if (host != null)
                host.Close();
            host = null;
        }

        /// <summary>
        /// ClientAccessPolicy
        /// </summary>
        public Message ClientAccessPolicy()
        {
            // The policy returned allows requests with any headers from any http or https domain
            // to every path under the root.
            Trace.WriteLineIf(Namespace.TraceVerbose, "invoked", "WebServiceTrigger.ClientAccessPolicy");
            var stream =
                XmlReader.Create(new StringReader("<?xml version='1.0' encoding='utf-8'?>\r\n" +
                   "<access-policy>\r\n" +
                   " <cross-domain-access>\r\n" +
                   "  <policy>\r\n" +
                   "      <allow-from http-request-headers='*'>\r\n" +
                   "                <domain uri='http://*' />\r\n" +
                   "                <domain uri='https://*' />\r\n" +
                   "      </allow-from>\r\n" +
                   "   <grant-to>\r\n" +
                   "    <resource path='/' include-subpaths='true'/>\r\n" +
                   "   </grant-to>\r\n" +
                   "  </policy>\r\n" +
                   " </cross-domain-access>\r\n" +
                   "</access-policy>"));

            // The XML is sent as the message body with no SOAP envelope and no action.
            return Message.CreateMessage(MessageVersion.None, "", stream);
        }

        /// <summary>
        /// Returns API documentation
        /// </summary>
        public System.IO.Stream Documentation()
        {
            // The HTML help page is served from an embedded resource.
            WebOperationContext.Current.OutgoingResponse.ContentType = "text/html";
            return new MemoryStream(Encoding.UTF8.GetBytes(Resources.TriggerEngine));
        }

        /// <summary>
        /// Starts a clip
        /// </summary>
        public Message Start(string name, string path, string folderPath, string start, string duration, string end, string tape)
        {
            // The trace covers every parameter except tape.
            object[] args = { name, path, folderPath, start, duration, end };
            Trace.WriteLineIf(Namespace.TraceVerbose, String.Format("name='{0}' path='{1}' folderPath='{2}' start='{3}' duration='{4}' end='{5}'", args),
                              "WebServiceTrigger.Start");

            // Any non-null path, even an empty one, gets a 400 reply and no clip is created.
            if (path != null)
                {
                return GetStatus(HttpStatusCode.BadRequest, "The 'path' parameter is no longer allowed. Use the 'folderPath' parameter to specify the path to the directory, and the 'name' parameter to specify the file name.");
                }

            List<Token> tokenList = new List<Token> { new Literal { Value = name } };
            // Without a name the token list becomes the literal Clip followed by a Counter token.
            if (string.IsNullOrEmpty(tokenList[0].Value))
                {
                tokenList[0].Value = "Clip";
                tokenList.Add(new Counter());
                }

            string s = null;
            if (RequestNameDelegate != null)
                {
                RequestNameDelegate(out s);
                }
            TokensDocument tokensDocument = s.ToTokensDocument();
            // The External tokens of the template from RequestNameDelegate are replaced by these
            // tokens, and the resulting XML is only an input to CreateClipPath; the clip's final
            // name is set from the generated path below.
            string newName = tokensDocument.ReplaceInstancesOf<External>(tokenList.ToArray()).ToXml();

            // Without a start the clip begins one step after the current engine time; a given
            // start string is parsed into this timecode in place.
            TimeCode mid = engine.Time + 1;
            if (start != null)
                {
                mid.FromString(start);
                }

            // The clone only supplies frame rate and drop-frame for a default duration of nine
            // hours.
            TimeCode dur = engine.Time.Clone();
            dur = TimeCode.FromTimeSpan(TimeSpan.FromHours(9), dur.FrameRate, dur.DropFrame);
            
            if (duration != null)
                {
                dur.FromString(duration);
                }

            // Example: start 10:00:00:00 with no duration or end gives end 19:00:00:00; a given
            // end string is parsed into end1 and replaces the computed value whatever the duration
            // was.
            TimeCode end1 = mid + dur;
            if (end != null)
                {
                end1.FromString(end);
                }

            var clip = new Clip(engine, mid, end1) { Name = newName };
            if (!string.IsNullOrEmpty(tape))
                {
                clip.Tape = tape;
                }

            // A missing folder is created; if that fails the reply is 400 and no clip is added.
            if (folderPath != null && !Directory.Exists(folderPath))
                {
                try
                {
                    Directory.CreateDirectory(folderPath);
                }
                catch (Exception)
                    {
                    return GetStatus(HttpStatusCode.BadRequest, "Cannot create folder " + folderPath);
                    }
                }

            // A null folderPath is passed straight through, leaving the choice of folder to
            // CreateClipPath.
            clip.Path = engine.Container.CreateClipPath(clip, folderPath);
            // The clip's name becomes the file name of its path, so the reported Name matches the
            // file on disk.
            clip.Name = Path.GetFileName(clip.Path);

            engine.Add(clip);

            // The reply describes the new clip by its identifier.
            return GetStatus(clip.Identifier);
        }

        /// <summary>
        /// Gets status of a clip
        /// </summary>
        public Message Status(string uuid)
        {
            Trace.WriteLineIf(Namespace.TraceVerbose, String.Format("uuid='{0}'", uuid), "WebServiceTrigger.Status");

            // A missing uuid gives the engine-wide status; a malformed one makes the Guid
            // constructor throw.
            Guid identifier = Guid.Empty;
            if (uuid != null)
                {
                identifier = new Guid(uuid);
                }

            return GetStatus(identifier);
        }

        /// <summary>
        /// Sets mark in, the start of copying from satellite file
        /// </summary>
        public Message MarkIn(string uuid, string timecode)
        {
            Trace.WriteLineIf(Namespace.TraceVerbose, String.Format("uuid='{0}' timecode='{1}'", uuid, timecode), "WebServiceTrigger.MarkIn");

            Guid identifier = Guid.Empty;
            // The reply is always the engine-wide status taken before any mark is added, even when
            // a uuid is given.
            Message status = GetStatus(identifier);

            TimeCode markIn = engine.Time + 1;
            if (timecode != null)
                {
                markIn.FromString(timecode);
                }

            if (uuid != null)
                {
                identifier = new Guid(uuid);
                }


            // With no uuid the mark is added to every clip in the engine under the lock.
            if (identifier == Guid.Empty)
                {
                lock (engine)
                    {
                    for (int i = 0; i < engine.Count; i++)
                        {
                        var clip = engine[i];
                        clip.AddMarkIn(markIn);
                        }
                    }
                }
            else
                {
                // An unknown uuid adds no mark and still returns the engine-wide status.
                var clip = engine[identifier];
                if (clip == null)
                    {
                    return status;
                    }
                clip.AddMarkIn(markIn);
            }

            return status;
        }

        /// <summary>
        /// Sets mark out, the end of copy operation from satellite file
        /// </summary>
        public Message MarkOut(string uuid, string timecode)
        {
            Trace.WriteLineIf(Namespace.TraceVerbose, String.Format("uuid='{0}' timecode='{1}'", uuid, timecode), "WebServiceTrigger.MarkOut");

            Guid identifier = Guid.Empty;
            // As in MarkIn, the reply is the engine-wide status taken before the mark is applied.
            Message status = GetStatus(identifier);

            TimeCode markOut = engine.Time + 1;
            if (timecode != null)
                {
                markOut.FromString(timecode);
                }

            if (uuid != null)
                {
                identifier = new Guid(uuid);
                }

            // With no uuid every clip gets the mark out; otherwise only the matching clip, if
            // found.
            if (identifier == Guid.Empty)
                {
                lock (engine)
                    {
                    for (int i = 0; i < engine.Count; i++)
                        {
                        var clip = engine[i];
                        clip.AddMarkOut(markOut);
                        }
                    }
                }
            else
                {
                var clip = engine[identifier];
                if (clip == null)
                    {
                    return status;
                    }
                clip.AddMarkOut(markOut);
                }

            return status;
        }

        /// <summary>
        /// Stops a clip or stops all
        /// </summary>
        public Message Stop(string uuid, string end)
        {
            Trace.WriteLineIf(Namespace.TraceVerbose, String.Format("uuid='{0}'", uuid), "WebServiceTrigger.Stop");

            Guid identifier = Guid.Empty;
            // Engine-wide status is the default reply, used when the clip is not found and for
            // every operation on all clips.
            Message status = GetStatus(identifier);

            if (uuid != null)
                {
                identifier = new Guid(uuid);
                }

            TimeCode endTimeCode = null;
            if (end != null)
                {
                // When the engine treats durations as frame counts, an end point is refused with
                // 400 before any clip is touched.
                if (engine.LiteralDuration)
                    {
                    return
                       GetStatus(HttpStatusCode.BadRequest,
                                               "The 'end' parameter is not allowed when using 'Duration' as frame count instead of Mark Out point.");
                    }
                // Cloning keeps the engine's frame rate and drop-frame setting for the parsed end.
                endTimeCode = engine.Time.Clone();
                endTimeCode.FromString(end);

                // With an end and no uuid, only clips that are waiting, opening or opened get the
                // new end; finished clips are left unchanged.
                if (identifier == Guid.Empty)
                    {
                    lock (engine)
                        {
                        for (int i = 0; i < engine.Count; i++)
                            {
                            var clip = engine[i];
                            if ((clip.State == ClipState.Waiting) ||
                                (clip.State == ClipState.Opening) ||
                                (clip.State == ClipState.Opened))
                                {
                                clip.End = endTimeCode;
                                }
                            }
                        }
                    }
                else
                    {
                    // With an end and a uuid, the single clip's end is changed, the reply
                    // describes that clip, and a ClipModifiedEventArgs is raised, all under the
                    // lock.
                    lock (engine)
                        {
                        var clip = engine[identifier];
                        if (clip == null)
                            {
                            return status;
                            }

                        clip.End = endTimeCode;

                        status = GetStatus(clip, clip.Writer);
                        engine.OnSessionEvent(new ClipModifiedEventArgs(clip));
                        }
                    }
                }
            else if (identifier == Guid.Empty)
                {
                // Without an end or uuid, waiting clips are cancelled, every clip stops writing
                // and the engine is emptied.
                lock (engine)
                    {
                    for (int i = 0; i < engine.Count; i++)
                        {
                        var clip = engine[i];
                        if (clip.State == ClipState.Waiting)
                            {
                            clip.Cancel();
                            }
                        clip.EndWriting();
                        }

                    engine.Clear();
                    }
                }
            else
                {
                // Without an end but with a uuid, the clip is cancelled if still waiting, then
                // ended and removed.
                var clip = engine[identifier];
                if (clip == null)
                    {
                    return status;
                    }

                if (clip.State == ClipState.Waiting)
                    {
                    clip.Cancel();
                    }

                lock (engine)
                    {
                    // The writer is read before EndWriting and removal, so MarkIn and MarkOut in
                    // the reply come from the writer the clip held at that point.
                    var writer = clip.Writer;
                    clip.EndWriting();

                    status = GetStatus(clip, writer);

                    engine.Remove(clip);
                    }
                }

            return status;
        }

        /// <summary>
        /// An empty identifier yields the engine-wide status; an unknown one yields a 404 status
        /// from the clip overload.
        /// </summary>
        private Message GetStatus(Guid identifier)
        {
            if (identifier == Guid.Empty)
                return GetStatus();
            var clip = engine[identifier];
            return GetStatus(clip, clip != null ? clip.Writer : null);
        }

        /// <summary>
        /// Adds engine presentation format, state and operation headers shared by the clip and
        /// engine-wide replies.
        /// </summary>
        private void AddEnginePropertyHeaders(HttpResponseMessageProperty property)
        {
            property.Headers.Add("VideoFormat", engine.Presentation.VideoFormat.ToString());
            property.Headers.Add("HorizontalResolution", engine.Presentation.HorizontalResolution.ToString());
            property.Headers.Add("VerticalResolution", engine.Presentation.VerticalResolution.ToString());
            property.Headers.Add("FrameRate", engine.Presentation.FrameRate.ToString());
            property.Headers.Add("Channels", engine.Presentation.Channels.ToString());
            property.Headers.Add("AudioFormat", engine.Presentation.AudioFormat.ToString());
            property.Headers.Add("EngineState", engine.State.ToString());
            property.Headers.Add("EngineOperation", engine.Operation.ToString());
            property.Headers.Add("XMLRevision", "2");
        }

        /// <summary>
        /// Error reply: the description is both the HTTP status text and an Error header, and no
        /// engine headers are added.
        /// </summary>
        private Message GetStatus(HttpStatusCode statusCode, string statusDescription)
        {
            var property = new HttpResponseMessageProperty()
            {
                StatusCode = statusCode,
                StatusDescription = statusDescription
            };
            property.Headers.Add("Error", statusDescription);
            Message response = GetResponseMessage(property);
            return response;
        }

        /// <summary>
        /// Describes one clip, or gives 404 Not Found when clip is null; EngineTime is included
        /// either way.
        /// </summary>
        private Message GetStatus(Clip clip, Writer writer)
        {
            var property = new HttpResponseMessageProperty();
            property.Headers.Add("EngineTime", engine.Time.ToString());

            if (clip == null)
            {
                property.StatusCode = HttpStatusCode.NotFound;
                property.StatusDescription = "Not Found";
            }
            else
            {
                property.Headers.Add("UUID", clip.Identifier.ToString());
                property.Headers.Add("Start", clip.Start.ToString());
                property.Headers.Add("End", clip.End.ToString());
                if (writer != null)
                {
                    property.Headers.Add("MarkIn", writer.Start.ToString());
                    // MarkOut is derived as the writer's start plus its duration.
                    property.Headers.Add("MarkOut", (writer.Start + writer.Duration).ToString());
                }
                // Empty names, tapes and paths are left out rather than sent as empty headers.
                if (clip.Name != null && clip.Name != "")
                {
                    property.Headers.Add("Name", clip.Name);
                }
                if (clip.Tape != null && clip.Tape != "")
                {
                    property.Headers.Add("Tape", clip.Tape);
                }
                if (clip.Path != null && clip.Path != "")
                {
                    property.Headers.Add("Path", clip.Path);
                }

                property.Headers.Add("State", clip.State.ToString());
                property.Headers.Add("ExcludingFrames", clip.ExcludingFrames.ToString());
                AddEnginePropertyHeaders(property);
            }

            Message response = GetResponseMessage(property);
            return response;
        }

        /// <summary>
        /// Engine-wide status: one UUID header per clip in the snapshot, plus an aggregate State.
        /// </summary>
        private Message GetStatus()
        {
            var property = new HttpResponseMessageProperty();
            property.Headers.Add("EngineTime", engine.Time.ToString());

            // The aggregate state is the highest clip state by enum order, starting from Waiting,
            // so an engine with no clips reports Waiting.
            var clipState = ClipState.Waiting;
            var clips = engine.ClipsSnapshot;
            foreach (var clip in clips)
            {
                property.Headers.Add("UUID", clip.Identifier.ToString());
                if (clip.State > clipState)
                {
                    clipState = clip.State;
                }
            }

            property.Headers.Add("State", clipState.ToString());

            AddEnginePropertyHeaders(property);

            Message response = GetResponseMessage(property);

            return response;
        }

        /// <summary>
        /// Copies the headers into an XML Response body and attaches the headers to the message for
        /// HTTP.
        /// </summary>
        private Message GetResponseMessage(HttpResponseMessageProperty property)
        {
            // Each value GetValues returns for a header key becomes a child element named after
            // that key, so a key added several times, such as UUID, can produce several elements.
            var root = new System.Xml.Linq.XElement("Response",
                from w in property.Headers.AllKeys
                select from value in property.Headers.GetValues(w)
                       select new System.Xml.Linq.XElement(w, value)
                );

            var response = Message.CreateMessage(MessageVersion.None, string.Empty, root);

            // If attaching the HTTP property throws, the message is still returned with its XML
            // body but without that property's status and headers.
            try
            {
                response.Properties.Add(HttpResponseMessageProperty.Name, property);
            }
            catch (Exception)
            {
                // do nothing
            }

            return response;
        }
    }
}
