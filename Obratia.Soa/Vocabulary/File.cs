/*
 * Describes one file entry: its location and path as UriField values, a bindable name, archive and
 * restore receipts, an order number, an aspect GUID and an optional flag saying whether path
 * information matters. Aspect and PathRelevant stay out of XML. They travel instead through the
 * string attributes AspectValue and PathRelevantEnabled, which write nothing for the empty or
 * unset state and fall back to it on text they cannot parse. Of this class's members, only
 * Location, Path and PathRelevantEnabled carry DataMember, so data contract serialization carries
 * just those. GetAbsoluteLocation turns the stored location into an absolute URI ending in a
 * slash.
 */
using System;
using System.Runtime.Serialization;
using System.Xml;

namespace Obratia.Soa.Vocabulary
{
    [Serializable]
    [System.Xml.Serialization.XmlRoot("File", Namespace = "urn:obratia.net:soa:core")]
    [DataContract(Namespace = "http://Obratia.Vantage.Sdk/2010/07")]
    [KnownType(typeof(UriField))]
    public class File : Unique
    {
        /// <summary>
        /// Set directly, or replaced by SetLocation; GetAbsoluteLocation reads it.
        /// </summary>
        private UriField location;
        private Receipt archive;
        private Receipt restore;
        private int order;
        private UriField path;
        private BindableField<string> name;
        /// <summary>
        /// Guid.Empty means no aspect; AspectValue then returns null, so no aspect attribute is
        /// written.
        /// </summary>
        private Guid aspect = Guid.Empty;
        /// <summary>
        /// Has three states: null for unset, true and false. PathRelevantEnabled maps them to and
        /// from text.
        /// </summary>
        private bool? pathInformationIsSignificant = null;

        public File()
        {
        }

        /// <summary>
        /// Serialized only as an XML attribute; it carries no DataMember.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute("order", Namespace = "urn:obratia.net:soa:core")]
        public int Order
        {
            get { return order; }
            set { order = value; }
        }
        

        [System.Xml.Serialization.XmlElement("Location", Namespace = "urn:obratia.net:soa:core")]
        [DataMember]
        public UriField Location
        {
            get { return location; }
            set { location = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public Guid Aspect
        {
            get { return aspect; }
            // Calls OnPropertyChanged only when the value really changes.
            set { if (aspect == value) { return; } aspect = value; OnPropertyChanged("Aspect"); }
        }

        /// <summary>
        /// The getter gives XmlConvert's GUID text for a non-empty aspect. The setter writes the
        /// field directly, so it raises no Aspect notification. Any text XmlConvert.ToGuid rejects,
        /// including null, resets the aspect to Guid.Empty instead of throwing.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute("aspect", Namespace = "urn:obratia.net:soa:core")]
        public string AspectValue
        {
            get
            {
                if(aspect == Guid.Empty)
                {
                    return null;
                }
                return System.Xml.XmlConvert.ToString(aspect);
            }
            set
            {
                try
                {
                    aspect = System.Xml.XmlConvert.ToGuid(value);
                }
                catch(Exception)
                {
                    aspect = Guid.Empty;
                }
            }
        }
        [System.Xml.Serialization.XmlElement("Archive", Namespace = "urn:obratia.net:soa:core")]
        public Receipt Archive
        {
            get { return archive; }
            set { archive = value; }
        }

        [System.Xml.Serialization.XmlElement("Restore", Namespace = "urn:obratia.net:soa:core")]
        public Receipt Restore
        {
            get { return restore; }
            set { restore = value; }
        }

        [System.Xml.Serialization.XmlElement("Name", Namespace = "urn:obratia.net:soa:core")]
        public BindableField<string> Name
        {
            get { return name; }
            set { name = value; }
        }

        [System.Xml.Serialization.XmlElement("Path", Namespace = "urn:obratia.net:soa:core")]
        [DataMember]
        public UriField Path
        {
            get { return path; }
            set { path = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool? PathRelevant
        {
            get { return pathInformationIsSignificant; }
            // The equality test only skips the store; this property raises no change notification
            // in either case.
            set { if(pathInformationIsSignificant == value) { return; } pathInformationIsSignificant = value; }
        }

        /// <summary>
        /// The getter gives "true" or "false" from XmlConvert, or null when unset, so the attribute
        /// is omitted. The setter takes whatever XmlConvert.ToBoolean accepts, such as "1" or
        /// "false". Anything it rejects, including null, leaves the flag null.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute("pathrelevant", Namespace = "urn:obratia.net:soa:core")]
        [DataMember]
        public string PathRelevantEnabled
        {
            get
            {
                if(pathInformationIsSignificant == null)
                {
                    return null;
                }
                return System.Xml.XmlConvert.ToString(pathInformationIsSignificant.Value);
            }
            set
            {
                try
                {
                    pathInformationIsSignificant = System.Xml.XmlConvert.ToBoolean(value);
                }
                catch(Exception)
                {
                    pathInformationIsSignificant = null;
                }
            }
        }
        /// <summary>
        /// Replaces any earlier location with a new UriField wrapping the given Uri.
        /// </summary>
        public void SetLocation(Uri location)
        {
            this.location = new UriField(location);
        }

        /// <summary>
        /// Returns an absolute url based upon the location field.
        /// </summary>
        public Uri GetAbsoluteLocation()
        {
            if(this.location == null)
            {
                return null;
            }
            string locationValue = this.location.Value.ToString();
            if(!locationValue.EndsWith("/"))
            {
                locationValue += "/";
            }
            return new Uri(locationValue, UriKind.Absolute);
        }
    }
}
