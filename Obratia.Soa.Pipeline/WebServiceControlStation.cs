using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Web;
using System.Text;
using System.Xml.Linq;
using System.Xml;
using System.IO;

using Obratia.Soa.Media;

namespace Obratia.Soa.Pipeline
{
    /// <summary>
    /// Implements a control station for a Controlled Player Engine that receives its commands as web service requests
    /// and returns them to the engine on the next interval.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class WebServiceControlStation : ControlStation, IDefaultService, IPlayoutService
    {
        private ushort port;
        private WebServiceHost host;

        /// <summary>
        /// Initializes a new instance of the WebServiceControlStation control station class.
        /// </summary>
        /// <param name="engine">The controlled player engine this control station manages control commands for.</param>
        /// <param name="port">The port number to start the service on.</param>
        public WebServiceControlStation(ControlledPlayoutEngine engine, ushort port)
            : base(engine)
        {
            this.port = port;
        }

        /// <summary>
        /// Gets or sets the port number for the service to listen on.
        /// </summary>
        public ushort Port
        {
            get
            {
                return this.port;
            }

            set
            {
                if (value > 0 && value < 1024)
                {
                    throw new ArgumentOutOfRangeException("Port number must be in the range 1024 - 65536 to enable the web service or 0 to disable.");
                }

                this.port = value;
            }
        }

        #region private methods

        private Message GetStatus(Guid identifier)
        {
            if (identifier == Guid.Empty)
            {
                return GetStatus();
            }

            HttpResponseMessageProperty property = new HttpResponseMessageProperty();
            property.Headers.Add("Time", this.Engine.Time.ToString());
            Clip clip = this.Engine[identifier];
            if (clip == null)
            {
                property.StatusCode = HttpStatusCode.NotFound;
                property.StatusDescription = "Not Found";
            }
            else
            {
                property.Headers.Add("UUID", identifier.ToString());
                property.Headers.Add("Start", clip.Start.ToString());
                property.Headers.Add("End", clip.End.ToString());
                if (!string.IsNullOrEmpty(clip.Name)) property.Headers.Add("Name", clip.Name);
                if (!string.IsNullOrEmpty(clip.Path)) property.Headers.Add("Path", clip.Path);
                property.Headers.Add("State", clip.State.ToString());
            }

            return GetResponseMessage(property);
        }

        private Message GetStatus()
        {
            HttpResponseMessageProperty property = new HttpResponseMessageProperty();
            property.Headers.Add("Time", this.Engine.Time.ToString());
            ClipState state = ClipState.Waiting;
            foreach (Clip c in this.Engine.ClipsSnapshot)
            {
                property.Headers.Add("UUID", c.Identifier.ToString());
                if (c.State > state)
                {
                    state = c.State;
                }
            }

            property.Headers.Add("State", state.ToString());
            return GetResponseMessage(property);
        }

        private Message GetResponseMessage(HttpResponseMessageProperty property)
        {
            XElement response = new XElement("Response",
                from w in property.Headers.AllKeys
                select from value in property.Headers.GetValues(w) select new XElement(w, value));

            Message message = Message.CreateMessage(MessageVersion.None, string.Empty, response);
            message.Properties.Add(HttpResponseMessageProperty.Name, property);
            return message;
        }

        private Clip GetClip(string uuid)
        {
            Clip clip = null;
            if (!string.IsNullOrEmpty(uuid))
            {
                try
                {
                    Guid id = new Guid(uuid);
                    clip = this.Engine[id];
                }
                catch (Exception)
                {
                }
            }

            return clip;
        }
        #endregion private methods

        #region public methods and implementation of IPlayoutService

 
        /// <summary>
        /// Starts the service for this control station. This is called by the engine when started externally.
        /// </summary>
        public override void StartService()
        {
            if (this.port == 0)
            {
                Trace.WriteLineIf(Namespace.TraceVerbose, "web service is disabled", "WebServiceControlStation.StartService");
                return;
            }

            UriBuilder uri = new UriBuilder("http", Environment.MachineName, this.port);
            this.host = new WebServiceHost(this, new Uri[] { uri.Uri });
            // The specific endpoints come before the root one: Mono hands a request to the first
            // endpoint whose address is a base of it.
            this.host.AddServiceEndpoint(typeof(IDefaultService), new WebHttpBinding(), "Help");
            this.host.AddServiceEndpoint(typeof(IPlayoutService), new WebHttpBinding(), "Playout");
            this.host.AddServiceEndpoint(typeof(IDefaultService), new WebHttpBinding(), "");
            this.host.Open();
            Trace.WriteLineIf(Namespace.TraceVerbose, string.Format("web service started on port: {0}", this.port), "WebServiceControlStation.StartService");
        }

        /// <summary>
        /// Stops the service for this control station. This is called by the engine when stopped externally.
        /// </summary>
        public override void StopService()
        {
            if (this.host != null)
            {
                this.host.Close();
            }

            this.host = null;
        }

        /// <summary>
        /// Returns a cross domain policy file.
        /// </summary>
        public Message ClientAccessPolicy()
        {
            Trace.WriteLineIf(Namespace.TraceVerbose, "invoked", "WebServiceControlStation.ClientAccessPolicy");
            XmlReader policy = XmlReader.Create(new StringReader(
"<?xml version='1.0' encoding='utf-8'?>\r\n" +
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
            return Message.CreateMessage(MessageVersion.None, "", policy);
        }

        /// <summary>
        /// Returns a help file index.
        /// </summary>
        public Stream Documentation()
        {
            WebOperationContext.Current.OutgoingResponse.ContentType = "text/html";
            return new MemoryStream(Encoding.UTF8.GetBytes(Properties.Resources.ControlledPlayoutEngine));
        }

        /// <summary>
        /// Returns playout status for engine or clip if given in the uuid parameter.
        /// </summary>
        /// <param name="uuid">Identifier of the clip to report or null for the engine.</param>
        public Message Status(string uuid)
        {
            Trace.WriteLineIf(Namespace.TraceVerbose, string.Format("uuid='{0}'", uuid), "WebServiceControlStation.Status");
            Guid identifier = Guid.Empty;
            if (uuid != null)
            {
                identifier = new Guid(uuid);
            }

            return GetStatus(identifier);
        }

        /// <summary>
        /// Commands the playout engine to play at normal speed.
        /// </summary>
        public Message Play()
        {
            base.Shuttle(1);
            return GetStatus();
        }

        /// <summary>
        /// Commands the playout engine to stop.
        /// </summary>
        public Message Stop()
        {
            base.Shuttle(0);
            return GetStatus();
        }

        /// <summary>
        /// Starts the engine playing at given clip and time.
        /// </summary>
        /// <param name="uuid">Clip to start playback.</param>
        public Message Start(string uuid)
        {
            Trace.WriteLineIf(Namespace.TraceVerbose, "WebServiceControlStation.Play");
            if (!string.IsNullOrEmpty(uuid))
            {
                Clip clip = GetClip(uuid);
                if (clip != null)
                {
                    this.Engine.OnRequestJumpToClip(clip);
                }
            }
                
            base.Shuttle(1);
            return GetStatus();
        }

        /// <summary>
        /// Commands the playout engine to rewind.
        /// </summary>
        public Message Rewind()
        {
            Trace.WriteLineIf(Namespace.TraceVerbose, "WebServiceControlStation.Rewind");
            base.Shuttle(-2);
            return GetStatus();
        }

        /// <summary>
        /// Commands the playout engine to activate fast forward.
        /// </summary>
        public Message FastForward()
        {
            Trace.WriteLineIf(Namespace.TraceVerbose, "WebServiceControlStation.FastForward");
            base.Shuttle(2);
            return GetStatus();
        }

        /// <summary>
        /// Commands the playout engine to play backwards or forwards a multiplication of the playout speed.
        /// </summary>
        /// <param name="speed">Speed relative to playout speed. 1.0 is normal.</param>
        public Message Shuttle(double speed)
        {
            Trace.WriteLineIf(Namespace.TraceVerbose, "WebServiceControlStation.Shuttle");
            double s = speed;
            if (speed < -3)
            {
                s = -3;
            }
            else if (speed > 3)
            {
                s = 3;
            }

            base.Shuttle(s);
            return GetStatus();
        }

        /// <summary>
        /// Commands the playout engine to advance or reverse a certain number of frames.
        /// </summary>
        /// <param name="offset">Number of frames to advance. A negative number will signify reverse.</param>
        public Message Jog(double offset)
        {
            Trace.WriteLineIf(Namespace.TraceVerbose, "WebServiceControlStation.Jog");
            base.Jog(offset);
            return GetStatus();
        }

        /// <summary>
        /// Commands the playout engine to jump to a clip and position in clip.
        /// </summary>
        /// <param name="uuid">Clip to jump to. If empty or missing the playlist is the duration for the position.</param>
        /// <param name="time">Position in clip or playlist if clip is missing or empty. If empty or missing the first position in the clip is the target.</param>
        public Message Jump(string uuid, string time)
        {
            TimeCode t = this.Engine.Time.Clone();
            if (!string.IsNullOrEmpty(time))
            {
                try
                {
                    t.FromString(time);
                }
                catch (Exception)
                {
                }
            }

            Clip clip = GetClip(uuid);
            if (clip != null)
            {
                if (string.IsNullOrEmpty(time) || !clip.Contains(t))
                {
                    t = clip.Start.Clone();
                }
            }

            base.Jump(clip, t, false);
            Guid id = clip != null ? clip.Identifier : Guid.Empty;
            return GetStatus(id);
        }
        #endregion public methods and implementation of IPlayoutService

    }
}
