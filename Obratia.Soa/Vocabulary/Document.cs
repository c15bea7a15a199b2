using System;
using System.IO;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Serialization;
using Obratia.Soa.Xml;

namespace Obratia.Soa.Vocabulary
{
    /// <summary>
    /// An element that reads and writes itself as a vocabulary XML document. Elements without a
    /// namespace of their own are in the core namespace.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://Obratia.Vantage.Sdk/2010/07")]
    public abstract class Document : Element, ICloneable
    {
        [NonSerialized]
        private XmlSerializerNamespaces xmlns;

        /// <summary>
        /// Namespace declarations written on the root; null writes the serializer's defaults.
        /// </summary>
        [XmlNamespaceDeclarations]
        public XmlSerializerNamespaces Xmlns
        {
            get { return xmlns; }
            set { xmlns = value; }
        }

        public virtual void Serialize(XmlWriter writer)
        {
            XmlSerializer serializer = new XmlSerializer(GetType(), NamespaceUris.Core);
            serializer.Serialize(writer, this, xmlns);
        }

        public string Serialize()
        {
            StringWriter text = new StringWriter();
            using (XmlWriter writer = XmlWriter.Create(text))
            {
                Serialize(writer);
            }
            return text.ToString();
        }

        /// <summary>
        /// The document as an XML fragment, without the XML declaration.
        /// </summary>
        public string ToXml()
        {
            StringWriter text = new StringWriter();
            using (XmlWriter writer = new XmlTextFragmentWriter(text))
            {
                Serialize(writer);
            }
            return text.ToString();
        }

        public void Serialize(FileInfo file)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            using (XmlWriter writer = XmlWriter.Create(file.FullName, settings))
            {
                Serialize(writer);
            }
        }

        public static Document Deserialize(Type type, string xml)
        {
            using (XmlReader reader = XmlReader.Create(new StringReader(xml), ReaderSettings()))
            {
                return Deserialize(type, reader);
            }
        }

        public static Document Deserialize(Type type, FileInfo file)
        {
            using (XmlReader reader = XmlReader.Create(file.FullName, ReaderSettings()))
            {
                return Deserialize(type, reader);
            }
        }

        /// <summary>
        /// A deep copy, made by writing and reading the document back.
        /// </summary>
        public virtual object Clone()
        {
            return Deserialize(GetType(), Serialize());
        }

        private static Document Deserialize(Type type, XmlReader reader)
        {
            XmlSerializer serializer = new XmlSerializer(type, NamespaceUris.Core);
            return (Document)serializer.Deserialize(reader);
        }

        /// <summary>
        /// Indentation is not read as text, and DTDs are refused.
        /// </summary>
        private static XmlReaderSettings ReaderSettings()
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.IgnoreWhitespace = true;
            settings.DtdProcessing = DtdProcessing.Prohibit;
            settings.XmlResolver = null;
            return settings;
        }
    }
}
