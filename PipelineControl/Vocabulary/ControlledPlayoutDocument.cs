/*
 * Extends the common pipeline document with controlled-playout settings: which control stations
 * (web service, RS-422, manual) are active, the web service port, the playout mode and whether
 * playback stops after each clip. The class serializes under the root element ControlledPlayout,
 * and several properties use XML element names that differ from the property names, so changing an
 * element string stops existing files from loading those values. Each setter raises
 * PropertyChanged with the property name only when the value changes.
 */
using System.Xml.Serialization;
using Obratia.Soa.Vocabulary;
using Obratia.Soa.Media;
using Obratia.Soa.Pipeline;
using Obratia.Soa.Application.Pipeline.ViewModel;

namespace Obratia.Soa.Application.Pipeline.Vocabulary
{
    [XmlRootAttribute("ControlledPlayout", Namespace = "urn:obratia.net:soa:core")]
    public class ControlledPlayoutDocument : DocumentBase
    {
        public ControlledPlayoutDocument()
        {
        }

        /// <summary>
        /// Returns a document holding only constructor and field defaults.
        /// </summary>
        public static ControlledPlayoutDocument Test()
        {
            ControlledPlayoutDocument doc = new ControlledPlayoutDocument();
            return doc;
        }

        /// <summary>
        /// Written as WebControlStation_PortElement; being a ushort, the port ranges from 0 to
        /// 65535.
        /// </summary>
        [XmlElement("WebControlStation_PortElement", Namespace = "urn:obratia.net:soa:core")]
        public ushort WebServicePort
        {
            get { return webServicePort; }
            set
            {
                if (webServicePort != value)
                {
                    webServicePort = value;
                    OnPropertyChanged("WebServicePort");
                }
            }
        }

        [XmlElement("WebControlStation_IsActive", Namespace = "urn:obratia.net:soa:core")]
        public bool WebServiceEnabled
        {
            get { return webServiceEnabled; }
            set
            {
                if (webServiceEnabled != value)
                {
                    webServiceEnabled = value;
                    OnPropertyChanged("WebServiceEnabled");
                }
            }
        }

        [XmlElement("RS422ControlStation_IsActive", Namespace = "urn:obratia.net:soa:core")]
        public bool RS422Enabled
        {
            get { return rs422Enabled; }
            set
            {
                if (rs422Enabled != value)
                {
                    rs422Enabled = value;
                    OnPropertyChanged("RS422Enabled");
                }
            }
        }

        [XmlElement("ManualControlStation_IsActive", Namespace = "urn:obratia.net:soa:core")]
        public bool ManualEnabled
        {
            get { return manualEnabled; }
            set
            {
                if (manualEnabled != value)
                {
                    manualEnabled = value;
                    OnPropertyChanged("ManualEnabled");
                }
            }
        }

        [XmlElement("PlayOutMode", Namespace = "urn:obratia.net:soa:core")]
        public PlayOutMode PlayOutMode
        {
            get { return playOutMode; }
            set
            {
                if (playOutMode != value)
                {
                    playOutMode = value;
                    OnPropertyChanged("PlayOutMode");
                }
            }
        }

        [XmlElement("StopAfterEachClip", Namespace = "urn:obratia.net:soa:core")]
        public bool StopAfterEachClip
        {
            get { return stopAfterEachClip; }
            set
            {
                if (stopAfterEachClip != value)
                {
                    stopAfterEachClip = value;
                    OnPropertyChanged("StopAfterEachClip");
                }
            }
        }

        /// <summary>
        /// Defaults when the XML lacks an element: only manual control is active, the port is 7700,
        /// playout mode is Normal, and clips play on without stopping.
        /// </summary>
        bool webServiceEnabled = false;
        ushort webServicePort = 7700;
        bool rs422Enabled = false;
        bool manualEnabled = true;
        PlayOutMode playOutMode = PlayOutMode.Normal;
        bool stopAfterEachClip = false;
    }
}
