/*
 * Abstract base for storage descriptions with a name, a description, a location and a list of
 * alias URIs. The XmlInclude attributes let XmlSerializer read and write Depot and Folder through
 * a Storage reference. SetLocation and AddAlias wrap Uri values in UriField; RemoveAlias deletes
 * the first alias whose Value equals the given Uri. GetKind passes the type on to
 * StorageKindAttribute.FromType.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Xml;

namespace Obratia.Soa.Vocabulary
{
    [Serializable]
    [System.Xml.Serialization.XmlInclude(typeof(Depot))]
    [System.Xml.Serialization.XmlInclude(typeof(Folder))]
    public abstract class Storage : Unique
    {
        #region Factory methods
        public static Guid GetKind(Type type)
        {
            return StorageKindAttribute.FromType(type);
        }
        #endregion Factory methods

        public Storage()
        {
            // The field initializer sets null first; this body then creates the list, so AddAlias
            // works on any constructed instance.
            aliases = new ObservableCollection<UriField>();
        }

        [System.Xml.Serialization.XmlAttribute("name", Namespace = "urn:obratia.net:soa:core")]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        [System.Xml.Serialization.XmlAttribute("description", Namespace = "urn:obratia.net:soa:core")]
        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        [System.Xml.Serialization.XmlElement("Location", Namespace = "urn:obratia.net:soa:core")]
        public virtual UriField Location
        {
            get { return location; }
            set { location = value; }
        }

        [System.Xml.Serialization.XmlElement("Alias", Namespace = "urn:obratia.net:soa:core")]
        public virtual ObservableCollection<UriField> Aliases
        {
            get { return aliases; }
            set { aliases = value; }
        }

        /// <summary>
        /// Replaces the location with a new UriField; subclasses may override.
        /// </summary>
        public virtual void SetLocation(Uri location)
        {
            this.location = new UriField(location);
        }
        /// <summary>
        /// Adds duplicates freely, so the same Uri can appear more than once.
        /// </summary>
        public virtual void AddAlias(Uri alias)
        {
            aliases.Add(new UriField(alias));
        }

        public virtual void RemoveAlias(Uri alias)
        {
            // Compares each alias's Value with the given Uri and removes only the first match. The
            // break is required because enumerating further after Remove would throw
            // InvalidOperationException.
            foreach (UriField item in aliases)
            {
                if (item.Value.Equals(alias))
                {
                    aliases.Remove(item);
                    break;
                }
            }
        }

        #region Internal state: Name
        private string name = null;
        private string description = null;
        #endregion Internal state: Name

        #region Internal state: Location
        private UriField location = null;
        private ObservableCollection<UriField> aliases = null;
        #endregion Internal state: Location
    }
}
