/*
 * Abstract base for the entries a ManifestList holds. The XmlInclude and KnownType lists register
 * the concrete types so both serializers accept them where a Manifest is declared; a new entry
 * type has to be added to both lists.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Obratia.Soa.Vocabulary
{
    [Serializable]
    [XmlInclude(typeof(VideoSummary))]
    [XmlInclude(typeof(AudioSummary))]
    [XmlInclude(typeof(MetaSummary))]
    [XmlInclude(typeof(Summary))]
    [XmlInclude(typeof(FormatSummary))]
    [XmlInclude(typeof(MD5HashKey))]
    [XmlInclude(typeof(FileProperties))]
    [KnownType(typeof(MD5HashKey))]
    [KnownType(typeof(Summary))]
    [KnownType(typeof(MetaSummary))]
    [KnownType(typeof(FormatSummary))]
    [KnownType(typeof(FileProperties))]
    [KnownType(typeof(AudioSummary))]
    [KnownType(typeof(VideoSummary))]
    [DataContract(Namespace = NamespaceUris.Message)]
    public abstract class Manifest : Component
    {
        public Manifest()
        {
        }
    }
}
