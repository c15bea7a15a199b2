/*
 * Describes a media file at container level: size, description, overall bitrate, duration text,
 * file name and an ancillary string, all as nullable Field wrappers serialized under both XML and
 * data contracts. Duration is stored as a string, and DurationTimecode turns it into a TimeCode
 * from the Obratia.Soa.Media namespace on demand without being serialized itself. Summary holds
 * one of these in its Format property.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Obratia.Soa.Media;

namespace Obratia.Soa.Vocabulary
{
    [Serializable]
    [DataContract(Namespace = NamespaceUris.Message)]
    [KnownType(typeof(Field<long>))]
    [KnownType(typeof(Field<string>))]
    [KnownType(typeof(Field<int>))]
    [XmlRoot("FormatSummary", Namespace = NamespaceUris.Core)]
    public class FormatSummary : Unique
    {
        private Field<long> filesize;
        private Field<string> formatDescription;
        private Field<int> bitrate;
        private Field<string> duration;
        private Field<string> ancillary;
        private Field<string> filename;

        public FormatSummary()
        {
        }

        [DataMember]
        [XmlElement("Filesize", Namespace = NamespaceUris.Core)]
        public Field<long> FileSize
        {
            get { return filesize; }
            set { filesize = value; }
        }

        [DataMember]
        [XmlElement("Description", Namespace = NamespaceUris.Core)]
        public Field<string> Description
        {
            get { return formatDescription; }
            set { formatDescription = value; }
        }

        [XmlElement("Bitrate", Namespace = NamespaceUris.Core)]
        [DataMember]
        public Field<int> Bitrate
        {
            get { return bitrate; }
            set { bitrate = value; }
        }

        /// <summary>
        /// Kept as text rather than a TimeCode; callers that want a parsed value read
        /// DurationTimecode.
        /// </summary>
        [XmlElement("Duration", Namespace = NamespaceUris.Core)]
        [DataMember]
        public Field<string> Duration
        {
            get { return duration; }
            set { duration = value; }
        }

        [XmlElement("Name", Namespace = NamespaceUris.Core)]
        [DataMember]
        public Field<string> FileName
        {
            get { return filename; }
            set { filename = value; }
        }

        /// <summary>
        /// Computed on each read and never stored: it has XmlIgnore and no DataMember, so only
        /// Duration travels over the wire. Returns null when Duration is null, when TimeCode.Parse
        /// throws FormatException or when Parse itself returns null; any other exception from Parse
        /// reaches the caller. Each call builds a fresh Field.
        /// </summary>
        [XmlIgnore]
        public Field<TimeCode> DurationTimecode
        {
            get
            {
                if (Duration != null)
                {
                    TimeCode timecode = null;

                    try
                    {
                        timecode = TimeCode.Parse(Duration.Value);
                    }
                    catch (System.FormatException)
                    {
                        timecode = null;
                    }

                    if (timecode == null)
                        return null;

                    Field<TimeCode> returnValue = new Field<TimeCode>(timecode);

                    return returnValue;
                }

                return null;
            }
        }

        [DataMember]
        [XmlElement("Ancillary", Namespace = NamespaceUris.Core)]
        public Field<string> Ancillary
        {
            get { return ancillary; }
            set { ancillary = value; }
        }
    }
}
