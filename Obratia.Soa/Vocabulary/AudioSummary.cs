/*
 * Holds the per-track audio figures (codec, bitrate, sample rate, bit depth, channel count and a
 * free-text ancillary string) as nullable Field wrappers that both the data-contract and XML
 * serializers can write. Summary keeps a list of these in its Audio collection and derives totals,
 * maxima and a common sample rate from them, skipping any field left null.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;


namespace Obratia.Soa.Vocabulary
{
    [Serializable]
    [DataContract(Namespace = NamespaceUris.Message)]
    [KnownType(typeof(Field<int>))]
    [KnownType(typeof(Field<string>))]
    [XmlRoot("AudioSummary", Namespace = NamespaceUris.Core)]
    public class AudioSummary : Unique
    {
        private Field<string> codec;
        private Field<int> bitrate;
        private Field<int> samplerate;
        private Field<int> bitsPerSample;
        private Field<int> channels;
        private Field<string> ancillary;

        public AudioSummary()
        {
        }

        [DataMember]
        [XmlElement("Codec", Namespace = NamespaceUris.Core)]
        public Field<string> Codec
        {
            get { return codec; }
            set { codec = value; }
        }

        [XmlElement("Bitrate", Namespace = NamespaceUris.Core)]
        [DataMember]
        public Field<int> Bitrate
        {
            get { return bitrate; }
            set { bitrate = value; }
        }

        [DataMember]
        [XmlElement("Samplerate", Namespace = NamespaceUris.Core)]
        public Field<int> Samplerate
        {
            get { return samplerate; }
            set { samplerate = value; }
        }

        /// <summary>
        /// The XML element is named Depth, not BitsPerSample, so renaming either side changes the
        /// wire format.
        /// </summary>
        [XmlElement("Depth", Namespace = NamespaceUris.Core)]
        [DataMember]
        public Field<int> BitsPerSample
        {
            get { return bitsPerSample; }
            set { bitsPerSample = value; }
        }

        [DataMember]
        [XmlElement("Channels", Namespace = NamespaceUris.Core)]
        public Field<int> Channels
        {
            get { return channels; }
            set { channels = value; }
        }

        [XmlElement("Ancillary", Namespace = NamespaceUris.Core)]
        [DataMember]
        public Field<string> Ancillary
        {
            get { return ancillary; }
            set { ancillary = value; }
        }
    }
}
