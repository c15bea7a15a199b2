/*
 * A component that names a URI scheme and holds a primary and an alternate UriField location. Each
 * one is an XML attribute or element and raises OnPropertyChanged only when its value actually
 * changes. Equals also matches a System.Uri whose scheme equals Scheme, ignoring case, so a
 * FileSystem can be picked out for a given URI. Any other argument falls back to base equality.
 */
using System;
using System.ComponentModel;
using System.Xml;


namespace Obratia.Soa.Vocabulary
{
    [ComponentKind("1B3F848B-B2E8-4acf-AF3C-E22FDFA80962")]
    [Serializable]
    [System.Xml.Serialization.XmlRoot("FileSystem", Namespace = "urn:obratia.net:soa:core")]
    public class FileSystem : Component
    {
        public FileSystem()
        {
        }

        [System.Xml.Serialization.XmlAttribute("scheme", Namespace = "urn:obratia.net:soa:core")]
        public string Scheme
        {
            get { return scheme; }
            set
            {
                // Ignores case, so changing "FILE" to "file" neither stores nor notifies.
                // String.Compare treats two nulls as equal.
                if (String.Compare(scheme, value, true) == 0)
                {
                    return;
                }
                scheme = value;
                OnPropertyChanged("Scheme");
            }
        }

        [System.Xml.Serialization.XmlElement("Location", Namespace = "urn:obratia.net:soa:core")]
        public UriField Location
        {
            get { return location; }
            set
            {
                // Uses UriField's == comparison; assigning the same instance again raises no
                // notification.
                if (location == value)
                {
                    return;
                }
                location = value;
                OnPropertyChanged("Location");
            }
        }



        [System.Xml.Serialization.XmlElement("AlternateLocation", Namespace = "urn:obratia.net:soa:core")]
        public UriField AlternateLocation
        {
            get { return alternateLocation; }
            set
            {
                if (alternateLocation == value)
                {
                    return;
                }
                alternateLocation = value;
                OnPropertyChanged("AlternateLocation");
            }
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override bool Equals(object other)
        {
            if (other is System.Uri)
            {
                Uri that = other as Uri;
                return that.Scheme.Equals(scheme, StringComparison.InvariantCultureIgnoreCase);
            }
            return base.Equals(other);
        }

        #region Internal state: Scheme
        private string scheme = null;
        #endregion Internal state: Scheme

        #region Internal state: Location
        private UriField location = null;
        #endregion Internal state: Location

        #region Internal state: AlternateLocation
        private UriField alternateLocation = null;
        #endregion Internal state: AlternateLocation
    }
}
