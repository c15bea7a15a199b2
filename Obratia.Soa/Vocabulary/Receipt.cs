/*
 * Records where and when something was stored: a provider URI, a location URI, a creation time and
 * a length. SetProvider and SetLocation wrap plain Uri values in new UriField instances. Every
 * member is written as an XML attribute or element; the class declares no DataMember.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Xml;

namespace Obratia.Soa.Vocabulary
{
    [Serializable]
    public class Receipt : Component
    {
        private UriField provider;
        private UriField location;
        /// <summary>
        /// Defaults to UTC, while Event, Session and Task default their times to local
        /// DateTime.Now.
        /// </summary>
        private DateTime created = DateTime.UtcNow;
        /// <summary>
        /// Starts at -1 rather than 0 until Length is assigned.
        /// </summary>
        private long length = -1;

        public Receipt()
        {
        }

        [System.Xml.Serialization.XmlAttribute("created", Namespace = "urn:obratia.net:soa:core")]
        public DateTime Created
        {
            get { return created; }
            set { created = value; }
        }

        [System.Xml.Serialization.XmlAttribute("length", Namespace = "urn:obratia.net:soa:core")]
        public long Length
        {
            get { return length; }
            set { length = value; }
        }

        [System.Xml.Serialization.XmlElement("Provider", Namespace = "urn:obratia.net:soa:core")]
        public UriField Provider
        {
            get { return provider; }
            set { provider = value; }
        }

        [System.Xml.Serialization.XmlElement("Location", Namespace = "urn:obratia.net:soa:core")]
        public UriField Location
        {
            get { return location; }
            set { location = value; }
        }

        public void SetProvider(Uri provider)
        {
            this.provider = new UriField(provider);
        }

        public void SetLocation(Uri location)
        {
            this.location = new UriField(location);
        }
    }
}
