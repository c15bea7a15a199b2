/*
 * Models a video wall as an XML-serializable document: a version attribute, an auto-activate flag,
 * a private settings object and an observable list of videos, each with an absolute playback URI.
 * Most setters store a new value and raise OnPropertyChanged only when it differs from the current
 * one. Serialize writes the whole document through an XmlSerializer built for the runtime type,
 * with the core namespace as default. VideoWallDocumentPrivate keeps the video height clamped
 * between 240 and 480 on both read and write.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Diagnostics.CodeAnalysis;
using Obratia.Soa.Vocabulary;
using System.Collections.ObjectModel;

namespace Obratia.Soa.Application.Pipeline.Vocabulary
{
    [XmlRoot("VideoWall", Namespace = "urn:obratia.net:soa:core")]
    public class VideoWallDocument : Document
    {
        public VideoWallDocument()
            : base()
        {
            // Videos starts as an empty collection, so an instance built in code can be added to
            // without a null check.
            videos = new ObservableCollection<VideoWallVideo>();
        }

        bool autoActivate;
        /// <summary>
        /// True if the video wall is activated once updated.  This is used to satisfy
        /// API requests that specified to automatically activate the video wall.
        /// </summary>
        public Boolean AutoActivate
        {
            get { return autoActivate; }
            set
            {
                if (autoActivate != value)
                {
                    autoActivate = value;
                    OnPropertyChanged("AutoActivate");
                }
            }
        }

        /// <summary>
        /// Defaults to 1.0, and this string form is what gets serialized as the version attribute.
        /// </summary>
        Version version = new Version(1, 0);
        [XmlAttribute("version", Namespace = "urn:obratia.net:soa:core")]
        public String Version 
        {
            get
            {
                return version.ToString();
            }
            set
            {
                // Null or empty strings are ignored. A string that Version can't parse, such as
                // "abc", throws from the constructor. Setting "1.0" again raises nothing, while
                // "2.1" replaces the version and raises Version.
                if (version.ToString() != value && !String.IsNullOrEmpty(value))
                {
                    version = new Version(value);
                    OnPropertyChanged("Version");
                }
            }
        }

        VideoWallDocumentPrivate _private = new VideoWallDocumentPrivate();
        public VideoWallDocumentPrivate VideoWallPrivate
        {
            get
            {
                return _private;
            }
            set
            {
                if (_private != value)
                {
                    _private = value;
                    OnPropertyChanged("VideoWallPrivate");
                }
            }
        }

        ObservableCollection<VideoWallVideo> videos;
        [XmlElement("Video", Namespace = "urn:obratia.net:soa:core")]
        public ObservableCollection<VideoWallVideo> Videos
        {
            get { return videos; }
            set
            {
                if (videos != value)
                {
                    videos = value;
                    // Raises the change under the name VideoWallItems, so listeners must watch
                    // that name to see a replaced collection.
                    OnPropertyChanged("VideoWallItems");
                }
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        public override void Serialize(XmlWriter writer)
        {
            Type thisType = this.GetType();
            // Passing the core namespace as the default puts elements that declare no namespace of
            // their own into it as well.
            var serializer = new XmlSerializer(thisType, "urn:obratia.net:soa:core");
            serializer.Serialize(writer, this);
        }
    }

    public class VideoWallVideo : Element
    {
        public VideoWallVideo() : base() { }

        public static VideoWallVideo VideoWallVideoFromPath(string path)
        {
            // The path must be absolute. A relative string such as "clips/a.mp4" makes the Uri
            // constructor throw UriFormatException.
            VideoWallVideo doc = new VideoWallVideo()
            {
                Path = new UriField(new Uri(path, UriKind.Absolute))
            };

            return doc;
        }
        
        /// <summary>
        /// The playback path for the video in the VideoWall.
        /// </summary>
        UriField path;
        [XmlElement("Path", Namespace = "urn:obratia.net:soa:core")]
        public UriField Path
        {
            get { return path; }
            set
            {
                // Null is ignored and the previous path is kept. The assigned UriField object has
                // its own Value replaced, so the caller's instance changes too.
                if (value != null && path != value)
                {
                    path = value;

                    // Prevent saving out the entire size of the uri
                    if (path.Value != null)
                    {
                        Uri originalUri = path.Value;
                        // Rebuilds the Uri from its escaped AbsoluteUri text; a local file path
                        // containing a space, for example, ends up with %20 in its place.
                        path.Value = new Uri(originalUri.AbsoluteUri);
                    }

                    OnPropertyChanged("Path");
                }
            }
        }
    }

    public class VideoWallDocumentPrivate : DocumentPrivate
    {
        public VideoWallDocumentPrivate() : base() { }

        double videoHeight = 240;
        /// <summary>
        /// Both the getter and the setter clamp to the range 240 to 480. For example, 600 becomes
        /// 480, 100 becomes 240 and 300 is kept. The field starts at 240.
        /// </summary>
        public Double VideoHeight
        {
            get
            {
                return CoerceVideoHeight(videoHeight);
            }
            set
            {
                videoHeight = CoerceVideoHeight(value);
            }
        }
        private double CoerceVideoHeight(double value)
        {
            double result = value;
            if(value > 480) {
                result = 480;
            } else if(value < 240) {
                result = 240;
            }
            return result;
        }
    }
}
