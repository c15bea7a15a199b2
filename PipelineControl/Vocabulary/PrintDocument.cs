/*
 * Holds print-to-tape settings as one XML document with root "Print" in the core namespace: a
 * print type, four timecode fields, a preview flag and seven track flags. Each setter compares the
 * incoming value with its backing field and calls the inherited OnPropertyChanged with the
 * property's name only when they differ, so repeated equal assignments stay silent. Defaults come
 * from field initializers, which XmlSerializer keeps for any element missing from a loaded
 * document, because it builds the object with the parameterless constructor before applying the
 * elements it finds.
 */
namespace Obratia.Soa.Application.Pipeline.Vocabulary
{
    using System;
    using Obratia.Soa.Media;
    using Obratia.Soa.Vocabulary;

    using System.Xml.Serialization;

    /// <summary>
    /// Settings for printing to tape; all four timecode fields default to a 29.97 timecode
    /// constructed with false.
    /// </summary>
    [XmlRoot("Print", Namespace = "urn:obratia.net:soa:core")]
    public class PrintDocument : DocumentBase
    {
        /// <summary>
        /// XmlSerializer writes these members by name, so renaming one breaks stored documents;
        /// reordering them changes which member the zero-initialized printType field starts as.
        /// </summary>
        public enum PrintTypes
        {
            Insert,
            Assemble,
            Crash,
            Iframe
        }

        /// <summary>
        /// These six fields have no initializer, so they start at Insert and false; their XML names
        /// are set on the matching properties further down.
        /// </summary>
        PrintTypes printType;
        bool digitalAudioTrack1;
        bool digitalAudioTrack2;
        bool digitalAudioTrack3;
        bool digitalAudioTrack4;
        bool preview;

        /// <summary>
        /// Setting any of these timecodes to null throws, since value.Value is read before the
        /// comparison.
        /// </summary>
        Field<TimeCode> documentMarkIn = new Field<TimeCode>(new Obratia.Soa.Media.TimeCode(29.97, false));
        /// <summary>
        /// The element name is spelled out, so renaming the property leaves the XML format
        /// unchanged while the attribute stays as is.
        /// </summary>
        [XmlElement("DocumentMarkIn", Namespace = "urn:obratia.net:soa:core")]
        public Field<TimeCode> DocumentMarkIn
        {
            get { return documentMarkIn; }
            set
            {
                // Compared with Equals while Padding, Leader and Trailer use !=; keep these
                // consistent if TimeCode equality changes.
                if ((documentMarkIn == null) || !documentMarkIn.Value.Equals(value.Value))
                {
                    // A different field instance holding an equal timecode never reaches this
                    // line, so the instance already stored is kept.
                    documentMarkIn = value;
                    // The notification string has to match the property name exactly, because
                    // bound views look it up by name; a rename needs both changed.
                    OnPropertyChanged("DocumentMarkIn");
                }
            }
        }

        /// <summary>
        /// The padding, leader and trailer fields each get a fresh timecode instance, so documents
        /// never share one.
        /// </summary>
        Field<TimeCode> padding = new Field<TimeCode>(new Obratia.Soa.Media.TimeCode(29.97, false));
        [XmlElement("Padding", Namespace = "urn:obratia.net:soa:core")]
        public Field<TimeCode> Padding
        {
            get { return padding; }
            set
            {
                // When the stored field is null, any non-null assignment is accepted and notified,
                // whatever its timecode.
                if (padding == null || padding.Value != value.Value)
                {
                    // For example, assigning a new field whose timecode equals the current one
                    // leaves the old instance in place and raises nothing.
                    padding = value;
                    OnPropertyChanged("Padding");
                }
            }
        }

        Field<TimeCode> leader = new Field<TimeCode>(new Obratia.Soa.Media.TimeCode(29.97, false));
        [XmlElement("Leader", Namespace = "urn:obratia.net:soa:core")]
        public Field<TimeCode> Leader
        {
            get { return leader; }
            set
            {
                if (leader == null || leader.Value != value.Value)
                {
                    leader = value;
                    OnPropertyChanged("Leader");
                }
            }
        }

        /// <summary>
        /// Like leader and padding, this default is built per document, so changing one document's
        /// trailer timecode in place cannot affect another.
        /// </summary>
        Field<TimeCode> trailer = new Field<TimeCode>(new Obratia.Soa.Media.TimeCode(29.97, false));
        [XmlElement("Trailer", Namespace = "urn:obratia.net:soa:core")]
        public Field<TimeCode> Trailer
        {
            get { return trailer; }
            set
            {
                if (trailer == null || trailer.Value != value.Value)
                {
                    trailer = value;
                    OnPropertyChanged("Trailer");
                }
            }
        }

        /// <summary>
        /// Defaults to Insert, the first enum member, when unset or absent from XML.
        /// </summary>
        [XmlElement("PrintType", Namespace = "urn:obratia.net:soa:core")]
        public PrintTypes PrintType
        {
            get { return printType; }
            set
            {
                // Assigning the current print type again, say Crash twice, raises only the first
                // notification.
                if (printType != value)
                {
                    printType = value;
                    OnPropertyChanged("PrintType");
                }
            }
        }

        [XmlElement("Preview", Namespace = "urn:obratia.net:soa:core")]
        public bool Preview
        {
            get { return preview; }
            set
            {
                // Preview starts false and is only written through this setter, so it follows the
                // same compare-then-notify rule as the track flags.
                if (preview != value)
                {
                    preview = value;
                    OnPropertyChanged("Preview");
                }
            }
        }

        /// <summary>
        /// Video and both analog audio tracks default on; the four digital tracks and Preview
        /// default off.
        /// </summary>
        bool videoTrack = true;
        /// <summary>
        /// A document loaded from XML without a VideoTrack element keeps this true default rather
        /// than false.
        /// </summary>
        [XmlElement("VideoTrack", Namespace = "urn:obratia.net:soa:core")]
        public bool VideoTrack
        {
            get { return videoTrack; }
            set
            {
                if (videoTrack != value)
                {
                    videoTrack = value;
                    OnPropertyChanged("VideoTrack");
                }
            }
        }

        /// <summary>
        /// Like VideoTrack, a missing AnalogAudioTrack1 element leaves this true after loading.
        /// </summary>
        bool analogAudioTrack1 = true;
        [XmlElement("AnalogAudioTrack1", Namespace = "urn:obratia.net:soa:core")]
        public bool AnalogAudioTrack1
        {
            get { return analogAudioTrack1; }
            set
            {
                if (analogAudioTrack1 != value)
                {
                    analogAudioTrack1 = value;
                    OnPropertyChanged("AnalogAudioTrack1");
                }
            }
        }

        /// <summary>
        /// Same rule as the first analog track: absent from the XML means on.
        /// </summary>
        bool analogAudioTrack2 = true;
        [XmlElement("AnalogAudioTrack2", Namespace = "urn:obratia.net:soa:core")]
        public bool AnalogAudioTrack2
        {
            get { return analogAudioTrack2; }
            set
            {
                if (analogAudioTrack2 != value)
                {
                    analogAudioTrack2 = value;
                    OnPropertyChanged("AnalogAudioTrack2");
                }
            }
        }

        /// <summary>
        /// Backed by a field declared near the top without an initializer, so a missing element
        /// loads as false.
        /// </summary>
        [XmlElement("DigitalAudioTrack1", Namespace = "urn:obratia.net:soa:core")]
        public bool DigitalAudioTrack1
        {
            get { return digitalAudioTrack1; }
            set
            {
                if (digitalAudioTrack1 != value)
                {
                    digitalAudioTrack1 = value;
                    OnPropertyChanged("DigitalAudioTrack1");
                }
            }
        }

        [XmlElement("DigitalAudioTrack2", Namespace = "urn:obratia.net:soa:core")]
        public bool DigitalAudioTrack2
        {
            get { return digitalAudioTrack2; }
            set
            {
                if (digitalAudioTrack2 != value)
                {
                    digitalAudioTrack2 = value;
                    OnPropertyChanged("DigitalAudioTrack2");
                }
            }
        }

        [XmlElement("DigitalAudioTrack3", Namespace = "urn:obratia.net:soa:core")]
        public bool DigitalAudioTrack3
        {
            get { return digitalAudioTrack3; }
            set
            {
                if (digitalAudioTrack3 != value)
                {
                    digitalAudioTrack3 = value;
                    OnPropertyChanged("DigitalAudioTrack3");
                }
            }
        }

        /// <summary>
        /// The last of the four digital tracks; all four share the same false default and
        /// notification pattern.
        /// </summary>
        [XmlElement("DigitalAudioTrack4", Namespace = "urn:obratia.net:soa:core")]
        public bool DigitalAudioTrack4
        {
            get { return digitalAudioTrack4; }
            set
            {
                if (digitalAudioTrack4 != value)
                {
                    digitalAudioTrack4 = value;
                    OnPropertyChanged("DigitalAudioTrack4");
                }
            }
        }

        /// <summary>
        /// Returns a default instance with no extra setup.
        /// </summary>
        public static PrintDocument Test()
        {
            var result = new PrintDocument();

            // Every property holds its field default here, for example PrintType Insert,
            // VideoTrack true, DigitalAudioTrack1 false and Preview false.
            return result;
        }
    }
}
