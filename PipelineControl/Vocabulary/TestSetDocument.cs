/*
 * Describes a test set, serialized as the TestSet root: a path, a frame count, and flags for
 * iterating containers, audio and video and for using SigGen. Every property follows the same
 * pattern: a backing field, an XmlElement named after the property in the core namespace, and an
 * OnPropertyChanged call only when the new value differs. Assigning the same value again therefore
 * raises nothing.
 */
namespace Obratia.Soa.Application.Pipeline.Vocabulary
{
    using System.Xml.Serialization;

    [XmlRoot("TestSet", Namespace = "urn:obratia.net:soa:core")]
	public class TestSetDocument : DocumentBase
	{
        string path;
        [XmlElement("Path", Namespace = "urn:obratia.net:soa:core")]
        public string Path
        {
            get { return path; }
            set
            {
                // String comparison is ordinal and case-sensitive, so a change only in letter case
                // still counts as a change. Null is accepted.
                if (path != value)
                {
                    path = value;
                    OnPropertyChanged("Path");
                }
            }
        }

        int frames;
        [XmlElement("Frames", Namespace = "urn:obratia.net:soa:core")]
        public int Frames
        {
            get { return frames; }
            // No range check is applied, so zero or negative counts are stored as given.
            set
            {
                if (frames != value)
                {
                    frames = value;
                    OnPropertyChanged("Frames");
                }
            }
        }

        /// <summary>
        /// All four flags default to false on a new document and on a loaded document that lacks
        /// the element.
        /// </summary>
        bool iterateContainers;
        [XmlElement("IterateContainers", Namespace = "urn:obratia.net:soa:core")]
        public bool IterateContainers
        {
            get { return iterateContainers; }
            set
            {
                if (iterateContainers != value)
                {
                    iterateContainers = value;
                    OnPropertyChanged("IterateContainers");
                }
            }
        }
        bool iterateAudio;
        [XmlElement("IterateAudio", Namespace = "urn:obratia.net:soa:core")]
        public bool IterateAudio
        {
            get { return iterateAudio; }
            set
            {
                if (iterateAudio != value)
                {
                    iterateAudio = value;
                    OnPropertyChanged("IterateAudio");
                }
            }
        }
        bool iterateVideo;
        [XmlElement("IterateVideo", Namespace = "urn:obratia.net:soa:core")]
        public bool IterateVideo
        {
            get { return iterateVideo; }
            set
            {
                if (iterateVideo != value)
                {
                    iterateVideo = value;
                    OnPropertyChanged("IterateVideo");
                }
            }
        }

        bool useSigGen;
        [XmlElement("UseSigGen", Namespace = "urn:obratia.net:soa:core")]
        public bool UseSigGen
        {
            get { return useSigGen; }
            set
            {
                if (useSigGen != value)
                {
                    useSigGen = value;
                    OnPropertyChanged("UseSigGen");
                }
            }
        }
	}
}
