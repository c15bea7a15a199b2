/*
 * Gives a document a Guid identity that equality and hashing follow, so two instances with the
 * same identifier compare equal. The parameterless constructor draws a fresh Guid, and changing
 * Identifier raises a property-change notice only when the value differs.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Obratia.Soa.Vocabulary
{
    /// <summary>
    /// A document identified by a Guid. Equals matches another Unique or a bare Guid by
    /// identifier.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://Obratia.Vantage.Sdk/2010/07")]
    public abstract class Unique : Document
    {
        private Guid identifier;

        /// <summary>
        /// A new instance gets a fresh identifier.
        /// </summary>
        public Unique()
            : this(Guid.NewGuid())
        {
        }

        public Unique(Guid identifier)
        {
            this.identifier = identifier;
        }

        [DataMember]
        [XmlAttribute("identifier", Namespace = NamespaceUris.Core)]
        public Guid Identifier
        {
            get { return identifier; }
            set
            {
                // Setting the identifier it already has does nothing, so no change event fires.
                if (identifier == value)
                {
                    return;
                }
                identifier = value;
                OnPropertyChanged("Identifier");
            }
        }

        public override bool Equals(object obj)
        {
            // A bare Guid matching the identifier counts as equal. The reverse call,
            // guid.Equals(unique), is false, because Guid only equals other Guids.
            if (obj is Guid)
            {
                return identifier == (Guid)obj;
            }
            Unique other = obj as Unique;
            return other != null && identifier == other.identifier;
        }

        public override int GetHashCode()
        {
            // The hash follows the identifier, so an instance held in a hash set or used as a
            // dictionary key must not have Identifier changed.
            return identifier.GetHashCode();
        }
    }
}
