/*
 * A Manifest entry carrying a file's name, its size as a long and its location as a Uri, each
 * wrapped in a Field so it can be left null; the KnownType list covers exactly those three Field
 * types.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Obratia.Soa.Vocabulary
{
    [Serializable]
    [DataContract(Namespace = NamespaceUris.Message)]
    [KnownType(typeof(Field<long>))]
    [KnownType(typeof(Field<Uri>))]
    [KnownType(typeof(Field<string>))]
    [XmlRoot("Properties", Namespace = NamespaceUris.Core)]
    public class FileProperties : Manifest
    {
        private Field<long> filesize;
        private Field<Uri> path;
        private Field<string> filename;

        public FileProperties()
        {

        }

        /// <summary>
        /// Serialized as the element Name, the same element name FormatSummary uses for its file
        /// name.
        /// </summary>
        [DataMember]
        [XmlElement("Name", Namespace = NamespaceUris.Core)]
        public Field<string> FileName
        {
            get { return filename; }
            set { filename = value; }
        }

        [XmlElement("Filesize", Namespace = NamespaceUris.Core)]
        [DataMember]
        public Field<long> FileSize
        {
            get { return filesize; }
            set { filesize = value; }
        }

        /// <summary>
        /// The element is Path and holds a Uri, so the data-contract KnownType for Field&lt;Uri&gt;
        /// has to stay in place.
        /// </summary>
        [XmlElement("Path", Namespace = NamespaceUris.Core)]
        [DataMember]
        public Field<Uri> FilePath
        {
            get { return path; }
            set { path = value; }
        }
    }
}
