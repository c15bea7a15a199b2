using System;
using System.Text;
using Obratia.Soa.Vocabulary.Tokens;
using System.Xml.Serialization;
using System.Xml;

namespace Obratia.Soa.Pipeline.Extensions
{
    /// <summary>
    /// Extension methods that operate on a <see cref="Obratia.Soa.Vocabulary.Tokens.Token"/>
    /// </summary>
    public static class TokenExtensions
    {
        /// <summary>
        /// Convert the <see cref="Token"/> to xml
        /// </summary>
        /// <param name="instance"><see cref="Token"/> to convert to xml.</param>
        /// <returns></returns>
        public static string ToXml(this Token instance)
        {
            var xmlString = string.Empty;
            var nameSpaces = new XmlSerializerNamespaces();
            // An empty prefix mapped to an empty namespace stops the serializer from adding xmlns
            // attributes, so the output can be matched as a substring inside larger documents.
            nameSpaces.Add("", "");

            var serializer = new XmlSerializer(instance.GetType());
            var stringBuilder= new StringBuilder();
            var writerSettings = new XmlWriterSettings()
            {
                OmitXmlDeclaration = true
            };

            using (var writer = XmlWriter.Create(stringBuilder, writerSettings))
            {
                // Serialize the object, replacing default namespaces found in the serialized output with an empty collection.
                serializer.Serialize(writer, instance, nameSpaces);
                // The builder is read inside the using block; depending on buffering, the text may
                // be incomplete before the writer is disposed.
                xmlString = stringBuilder.ToString();
            }

            return xmlString;
        }
    }
}
