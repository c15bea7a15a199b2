/*
 * A storage kind that records how name collisions are resolved and whether that choice may be
 * altered, both stored as namespaced XML attributes. Each setter raises a change notification only
 * when the stored value actually changes.
 */
using System;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Obratia.Soa.Vocabulary
{
    [Serializable]
    [XmlRoot( "Folder", Namespace ="urn:obratia.net:soa:core" )]
    [StorageKind( "BC865AAB-B182-49fe-98B7-963903262B3E" )]
    public class Folder : Storage
	{

        private CollisionResolution collisionResolutionScheme;
        private bool collisionResolutionMayBeEnabled;

		public Folder()
		{
		}

        /// <summary>
        /// Passes straight through to Storage with no check on the URI scheme, unlike Depot.
        /// </summary>
        public override UriField Location
        {
            get
            {
                return base.Location;
            }
            set
            {
                base.Location = value;
            }
        }

        /// <summary>
        /// Backed by collisionResolutionMayBeEnabled and written as the resolutionalterable XML
        /// attribute.
        /// </summary>
        [XmlAttribute("resolutionalterable", Namespace = "urn:obratia.net:soa:core")]
        public bool ResolutionMayBeAltered
        {
            get
            {
                return collisionResolutionMayBeEnabled;
            }
            set
            {
                if (collisionResolutionMayBeEnabled == value) return;
                collisionResolutionMayBeEnabled = value;
                OnPropertyChanged("ResolutionMayBeAltered");
            }
        }

        [XmlAttribute("collisionresolution", Namespace = "urn:obratia.net:soa:core")]
        public CollisionResolution CollisionResolution
        {
            get
            {
                return collisionResolutionScheme;
            }
            set
            {
                if (collisionResolutionScheme == value) return;
                collisionResolutionScheme = value;
                OnPropertyChanged("CollisionResolution");
            }
        }
	}
}
