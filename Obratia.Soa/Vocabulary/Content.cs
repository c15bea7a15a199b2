using System.Linq;
using System.Xml.Serialization;

namespace Obratia.Soa.Vocabulary
{
    /// <summary>
    /// Content object.
    /// </summary>
    [System.Serializable]
    [XmlRoot("Content", Namespace = Constants.Schema.Namespace)]
    public class Content : Unique
    {
        /// <summary>
        /// List of Media objects.
        /// </summary>
        private UniqueList<Media> media;

        /// <summary>
        /// List of Label objects.
        /// </summary>
        private UniqueList<Label> label;

        /// <summary>
        /// List of Track objects.
        /// </summary>
        private UniqueList<Track> track;

        /// <summary>
        /// List of Store objects.
        /// </summary>
        private UniqueList<Store> store;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public Content()
        {
            // All four lists start empty, not null. Setters can still store null, so Thumbnail,
            // Proxy and Edl guard against that.
            media = new UniqueList<Media>();            
            label = new UniqueList<Label>(); 
            track = new UniqueList<Track>();   
            store = new UniqueList<Store>();     
        }

        /// <summary>
        /// List of media objects.
        /// </summary>
        [XmlElement("Media", Namespace = Constants.Schema.Namespace)]
        public UniqueList<Media> Media
        {
            get
            {
                return media;
            }
            set
            {
                media = value;
            }
        }

        /// <summary>
        /// List of label objects.
        /// </summary>
        [XmlElement("Label", Namespace = Constants.Schema.Namespace)]
        public UniqueList<Label> Label
        {
            get
            {
                return label;
            }
            set
            {
                label = value;
            }
        }

        /// <summary>
        /// List of track objects.
        /// </summary>
        [XmlElement("Track", Namespace = Constants.Schema.Namespace)]
        public UniqueList<Track> Track
        {
            get
            {
                return track;
            }
            set
            {
                track = value;
            }
        }

        /// <summary>
        /// Thumbnail Media for the content object.
        /// </summary>
        [XmlIgnore]
        public Media Thumbnail
        {
            get
            {
                if(media == null)
                {
                    return null;
                }

                // The thumbnail is the first media whose Identifier equals the fixed thumbnail
                // identifier. The result is null if there is none.
                var thumbnail = media.FirstOrDefault(m => m.Identifier == Constants.Schema.ThumbnailVersionIdentifier);
                return thumbnail;
            }
        }

        /// <summary>
        /// Proxy Media for the content object.
        /// </summary>
        [XmlIgnore]
        public Media Proxy
        {
            get
            {
                if (media == null)
                {
                    return null;
                }

                // Proxy media is found by its fixed identifier, and the first match wins.
                var proxy = media.FirstOrDefault(m => m.Identifier == Constants.Schema.ProxyVersionIdentifier);
                return proxy;
            }
        }

        /// <summary>
        /// Edl Media for the content object.
        /// </summary>
        [XmlIgnore]
        public Media Edl
        {
            get
            {
                if (media == null)
                {
                    return null;
                }

                // EDL media is found by its fixed identifier. The result is null when absent.
                var edl = media.FirstOrDefault(m => m.Identifier == Constants.Schema.EdlVersionIdentifier);
                return edl;
            }
        }

        /// <summary>
        /// List of store objects.
        /// </summary>
        [XmlElement("Store", Namespace = Constants.Schema.Namespace)]
        public UniqueList<Store> Store
        {
            get
            {
                return store;
            }
            set
            {
                store = value;
            }
        }
    }
}
