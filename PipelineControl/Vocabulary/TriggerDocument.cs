/*
 * Holds trigger settings as an XML-serializable document: a web service port and on/off switch,
 * calendar host and credentials, RS422, timecode-break and manual triggers with their durations
 * and threshold, and a clip name made of tokens. Each setter compares the new value with the
 * stored one and calls OnPropertyChanged with the property's name only when they differ, so
 * assigning an equal value raises nothing. Field initializers supply the defaults that any
 * instance keeps when it is built in code or read from XML without the matching element: port
 * 7600, threshold 1, manual trigger on and every other switch off.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using Obratia.Soa;
using Obratia.Soa.Vocabulary;
using Obratia.Soa.Vocabulary.Tokens;

namespace Obratia.Soa.Application.Pipeline.Vocabulary
{
    /// <summary>
    /// All elements share the urn:obratia.net:soa:core namespace, so saved files must use it or
    /// fields read back as defaults.
    /// </summary>
    [XmlRoot("Trigger", Namespace = "urn:obratia.net:soa:core")]
    public class TriggerDocument : DocumentBase
    {
        

        /// <summary>
        /// Returns a new instance that carries only the field-initializer defaults, such as
        /// WebServicePort 7600 and ManualEnabled true.
        /// </summary>
        public static TriggerDocument Test()
        {
            var doc = new TriggerDocument();
            return doc;
        }
        
        /// <summary>
        /// Port that the web trigger service should listen on
        /// </summary>
        private UInt16 webServicePort = 7600;
        /// <summary>
        /// The setter checks no range beyond what UInt16 allows, which is 0 through 65535.
        /// </summary>
        [XmlElement("WebTrigger_PortElement", Namespace = "urn:obratia.net:soa:core")]
        public UInt16 WebServicePort
        {
            get { return webServicePort; }
            set
            {
                    // Setting 7600 on a fresh instance leaves the field alone and raises no
                    // WebServicePort notification, while setting 8080 stores the value and raises
                    // once.
                    if (webServicePort != value)
                    {
                        webServicePort = value;
                        OnPropertyChanged("WebServicePort");
                    }
            }
        }

        /// <summary>
        /// The web, calendar, RS422 and timecode-break switches all default to false.
        /// </summary>
        private bool webServiceEnabled = false;
        [XmlElement("WebTrigger_IsActive", Namespace = "urn:obratia.net:soa:core")]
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

        private bool calendarEnabled = false;
        [XmlElement("CalendarTrigger_IsActive", Namespace = "urn:obratia.net:soa:core")]
        public bool CalendarEnabled
        {
            get { return calendarEnabled; }
            set
            {
                if (calendarEnabled != value)
                {
                    calendarEnabled = value;
                    OnPropertyChanged("CalendarEnabled");
                }
            }
        }

        private string calendarHost;
        [XmlElement("CalendarTrigger_HostElement", Namespace = "urn:obratia.net:soa:core")]
        public string CalendarHost
        {
            get { return calendarHost; }
            set
            {
                // The string comparison is by value, so assigning an equal string held in a
                // different instance raises no notification. Null and empty count as distinct
                // values.
                if (calendarHost != value)
                {
                    calendarHost = value;
                    OnPropertyChanged("CalendarHost"); 
                }
            }
        }

        private string calendarUser;
        [XmlElement("CalendarTrigger_UserElement", Namespace = "urn:obratia.net:soa:core")]
        public string CalendarUser
        {
            get { return calendarUser; }
            set
            {
                if (calendarUser != value)
                {
                    calendarUser = value;
                    OnPropertyChanged("CalendarUser"); 
                }
            }
        }

        private string calendarPassword;
        [XmlElement("CalendarTrigger_PasswordElement", Namespace = "urn:obratia.net:soa:core")]
        public string CalendarPassword
        {
            get { return calendarPassword; }
            set
            {
                if (calendarPassword != value)
                {
                    calendarPassword = value;
                    OnPropertyChanged("CalendarPassword");
                }
            }
        }

        private bool rs422Enabled = false;
        [XmlElement("RS422Trigger_IsActive", Namespace = "urn:obratia.net:soa:core")]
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

        private bool timecodeBreakEnabled = false;
        [XmlElement("TimeCodeBreakTrigger_IsActive", Namespace = "urn:obratia.net:soa:core")]
        public bool TimecodeBreakEnabled
        {
            get { return timecodeBreakEnabled; }
            set
            {
                if (timecodeBreakEnabled != value)
                {
                    timecodeBreakEnabled = value;
                    OnPropertyChanged("TimecodeBreakEnabled");
                }
            }
        }

        /// <summary>
        /// Defaults to 1 and accepts any int, including zero or negatives, because the setter does
        /// no range check.
        /// </summary>
        private int timecodeBreakThreshold = 1;
        [XmlElement("TimeCodeBreakTrigger_Threshold", Namespace = "urn:obratia.net:soa:core")]
        public int TimecodeBreakThreshold
        {
            get { return timecodeBreakThreshold; }
            set
            {
                if (timecodeBreakThreshold != value)
                {
                    timecodeBreakThreshold = value;
                    OnPropertyChanged("TimecodeBreakThreshold"); 
                }
            }
        }

        /// <summary>
        /// This is the only trigger switch that starts enabled.
        /// </summary>
        private bool manualEnabled = true;
        [XmlElement("ManualTrigger_IsActive", Namespace = "urn:obratia.net:soa:core")]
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

        private TokensDocument clipName;
        [XmlElement("Trigger_ClipName", Namespace = "urn:obratia.net:soa:core")]
        public TokensDocument ClipName
        {
            get { return this.clipName; }
            set
            {
                // The notification fires when clipName != value, which covers a change from null
                // to non-null and the reverse. When both are non-null, the second clause also
                // compares their FlattenTokens results.
                if (this.clipName != value 
                    || (value != null && this.clipName != null && value.FlattenTokens() != this.clipName.FlattenTokens()))
                {
                    this.clipName = value;
                    this.OnPropertyChanged("ClipName");
                }
            }
        }

        /// <summary>
        /// These durations are unsigned, so they can't be negative, and they stay 0 when the
        /// element is absent from the XML.
        /// </summary>
        private uint manualDuration;
        [XmlElement("ManualTrigger_Duration", Namespace = "urn:obratia.net:soa:core")]
        public uint ManualDuration
        {
            get { return manualDuration; }
            set
            {
                if (manualDuration != value)
                {
                    manualDuration = value;
                    OnPropertyChanged("ManualDuration");
                }
            }
        }

        private uint manualSegmentDuration;
        [XmlElement("ManualTrigger_SegmentDuration", Namespace = "urn:obratia.net:soa:core")]
        public uint ManualSegmentDuration
        {
            get { return manualSegmentDuration; }
            set
            {
                if (manualSegmentDuration != value)
                {
                    manualSegmentDuration = value;
                    OnPropertyChanged("ManualSegmentDuration");
                }
            }
        }

        private uint breakMaxDuration;
        [XmlElement("TimeCodeBreakTrigger_MaxDuration", Namespace = "urn:obratia.net:soa:core")]
        public uint BreakMaxDuration
        {
            get { return breakMaxDuration; }
            set
            {
                if (breakMaxDuration != value)
                {
                    breakMaxDuration = value;
                    OnPropertyChanged("BreakMaxDuration");
                }
            }
        }

        /// <summary>
        /// Each instance starts with its own TriggerDocumentPrivate. Unlike the other properties,
        /// replacing it raises no OnPropertyChanged.
        /// </summary>
        TriggerDocumentPrivate _private = new TriggerDocumentPrivate();
        public TriggerDocumentPrivate TriggerPrivate
        {
            get
            {
                return _private;
            }
            set
            {
                _private = value;
            }
        }

        Int32 timecodeNetworkPort;
    }
}
