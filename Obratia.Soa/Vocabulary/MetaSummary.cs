using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Obratia.Soa.Vocabulary
{
    [Serializable]
    [KnownType(typeof(Field<string>))]
    [DataContract(Namespace = NamespaceUris.Message)]
    [XmlRoot("MetaSummary", Namespace = NamespaceUris.Core)]
    public class MetaSummary : Unique
    {
        private Field<string> author;
        private Field<string> title;
        private Field<string> copyright;
        private Field<string> rating;
        /// <summary>
        /// Named abstractData because abstract is a C# keyword; the public property and the XML
        /// element are both Abstract.
        /// </summary>
        private Field<string> abstractData;
        private Field<string> ancillary;

        public MetaSummary()
        {
        }

        [DataMember]
        [XmlElement("Author", Namespace = NamespaceUris.Core)]
        public Field<string> Author
        {
            get { return author; }
            set { author = value; }
        }

        [XmlElement("Title", Namespace = NamespaceUris.Core)]
        [DataMember]
        public Field<string> Title
        {
            get { return title; }
            set { title = value; }
        }

        [DataMember]
        [XmlElement("Copyright", Namespace = NamespaceUris.Core)]
        public Field<string> Copyright
        {
            get { return copyright; }
            set { copyright = value; }
        }

        [XmlElement("Rating", Namespace = NamespaceUris.Core)]
        [DataMember]
        public Field<string> Rating
        {
            get { return rating; }
            set { rating = value; }
        }

        [XmlElement("Abstract", Namespace = NamespaceUris.Core)]
        [DataMember]
        public Field<string> Abstract
        {
            get { return abstractData; }
            set { abstractData = value; }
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
