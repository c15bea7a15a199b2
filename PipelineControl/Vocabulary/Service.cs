/*
 * Describes a service endpoint by name, address, port and format, with ServicePrivate carrying a
 * version string. Two services count as equal when name, address and port match; format and the
 * private part are ignored, so DocumentBase's Service setter raises no change when only those
 * differ. Setters here raise no notifications.
 */
using System;
using System.Xml.Serialization;
using Obratia.Soa.Vocabulary;

namespace Obratia.Soa.Application.Pipeline.Vocabulary
{
    public class ServicePrivate : Element
    {
        #region Instantiation

        public ServicePrivate()
        {
        }

        #endregion

        #region Public Properties

        public string Version
        {
            get { return this.version; }
            set
            {
                // Null is stored as "Unknown", the same as the default, so the getter never
                // returns null.
                if (value == null)
                {
                    value = "Unknown";
                }
                this.version = value;
            }
        }

        #endregion

        #region Member Variables

        private string version = "Unknown";
        #endregion
    }

    public class Service : Element
    {
        #region Instantiation

        public Service()
        {
        }

        #endregion

        #region Public Properties

        [XmlElement(Namespace = "urn:obratia.net:soa:core")]
        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        [XmlElement(Namespace = "urn:obratia.net:soa:core")]
        public string Address
        {
            get { return this.address; }
            set { this.address = value; }
        }

        [XmlElement(Namespace = "urn:obratia.net:soa:core")]
        public ushort Port
        {
            get { return this.port; }
            set { this.port = value; }
        }

        [XmlElement(Namespace = "urn:obratia.net:soa:core")]
        public string Format
        {
            get { return this.format; }
            set { this.format = value; }
        }

        /// <summary>
        /// Starts as a new ServicePrivate from the field initializer rather than null.
        /// </summary>
        public ServicePrivate ServicePrivate
        {
            get { return @private; }
            set { @private = value; }
        }

        #endregion

        #region Override Methods

        /// <summary>
        /// For example, name "enc", address "host" and port 80 give the key "enchost80"; a null
        /// name also adds nothing.
        /// </summary>
        public override int GetHashCode()
        {
            // Uses the same fields as Equals. A null address adds nothing to the key, as Equals accepts
            // null. Name and address are joined with no separator, so different pairs can give the
            // same key.
            string key = this.name + this.address + this.port.ToString();

            return key.GetHashCode();           
        }

        public override bool Equals(object obj)
        {
            Service other = obj as Service;
            if (other == null)
            {
                return false;
            }

            // String == compares by value, and two null names or addresses count as a match.
            return (other.name == this.name && other.address == this.address && other.port == this.port);
        }

        #endregion

        #region Member Variables

        string name;
        string address;
        ushort port;
        string format;
        ServicePrivate @private = new ServicePrivate();

        #endregion
    }
}
