/*
 * Describes the video properties of a media element: format, horizontal and vertical resolution,
 * and frame rate. Each is serialized in the core namespace and reported through OnPropertyChanged
 * only when it changes.
 */
namespace Obratia.Soa.Application.Pipeline.Vocabulary
{
    using Obratia.Soa.Media;
    using Obratia.Soa.Vocabulary;
    using System.Xml.Serialization;

    public class Video : Element
    {
        public Video()
        {
        }

        /// <summary>
        /// Backing field for Format despite its name.
        /// </summary>
        VideoFormat video;
        [XmlElement(Namespace="urn:obratia.net:soa:core")]
        public VideoFormat Format
        {
            get { return video; }
            set 
            {
                if (video != value)
                {
                    video = value;
                    OnPropertyChanged("Format");
                }
            }
        }

        Obratia.Soa.Pipeline.HorizontalResolution horizontal;
        [XmlElement(Namespace="urn:obratia.net:soa:core")]
        public Obratia.Soa.Pipeline.HorizontalResolution HorizontalResolution
        {
            get { return horizontal; }
            set 
            { 
                if (horizontal != value)
                {
                    horizontal = value;
                    OnPropertyChanged("HorizontalResolution");
                }
            }
        }

        Obratia.Soa.Pipeline.VerticalResolution vertical;
        [XmlElement(Namespace="urn:obratia.net:soa:core")]
        public Obratia.Soa.Pipeline.VerticalResolution VerticalResolution
        {
            get { return vertical; }
            set
            {
                if (vertical != value)
                {
                    vertical = value;
                    OnPropertyChanged("VerticalResolution");
                }
            }
        }

        /// <summary>
        /// Defaults to 0 until it is set or loaded.
        /// </summary>
        double frameRate;
        [XmlElement(Namespace="urn:obratia.net:soa:core")]
        public double FrameRate
        {
            get { return frameRate; }
            set
            {
                // Doubles are compared exactly, so a rate that differs only by rounding still
                // raises a change. NaN never equals itself, so assigning NaN raises a notification
                // every time.
                if (frameRate != value)
                {
                    frameRate = value;
                    OnPropertyChanged("FrameRate");
                }
            }
        }
    }
}
