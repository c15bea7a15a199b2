using System;
using System.Globalization;
using System.Linq;
using Obratia.Soa.Vocabulary;
using Obratia.Soa.Vocabulary.Tokens;
using Obratia.Soa.Media;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

namespace Obratia.Soa.Pipeline.Extensions
{
    /// <summary>
    /// Extension methods that operate on a <see cref="Obratia.Soa.Vocabulary.Tokens.TokensDocument"></see>.
    /// </summary>
    public static class TokensDocumentExtensions
    {
        /// <summary>
        /// Serialize the instance of type <see cref="Obratia.Soa.Vocabulary.Tokens.TokensDocument"/> to XML.
        /// </summary>
        /// <param name="tokensDoc"></param>
        /// <returns></returns>
        public static string ToXmlNoNamespaces(this TokensDocument tokensDoc)
        {
            // The serializer writes into stringWriter through two wrapping writers, so the text is
            // read back from stringWriter's builder only after the flush.
            var xmlString = string.Empty;
            var stringWriter = new StringWriter();
            var textWriter = new XmlTextWriter(stringWriter);

            using (var xmlWriter = XmlWriter.Create(textWriter))
            {
                var serializer = new XmlSerializer(typeof(TokensDocument));

                serializer.Serialize(xmlWriter, tokensDoc);
                // Flush before reading the builder, or the final elements may still sit in the
                // writer's buffer and the returned XML would be cut short.
                xmlWriter.Flush();

                xmlString = stringWriter.GetStringBuilder().ToString();
            }

            return xmlString;
        }

        /// <summary>
        /// Replace occurrences of each instance of the type <typeparamref name="T"/> within the supplied <paramref name="tokensDoc"/> 
        /// with the <see cref="Obratia.Soa.Vocabulary.Tokens.Token"></see> as specified by <paramref name="tokens"/>
        /// </summary>
        /// <typeparam name="T">A type derived from <see cref="Obratia.Soa.Vocabulary.Tokens.Token"></see>.</typeparam>
        /// <param name="tokensDoc">TokensDocument containing tokens.</param>
        /// <param name="tokens"><see cref="Obratia.Soa.Vocabulary.Tokens.Token"></see> to replace each instance with.</param>
        /// <returns></returns>
        public static TokensDocument ReplaceInstancesOf<T>(this TokensDocument tokensDoc, params Token[] tokens) where T : Token
        {
            // Find current instances of the type T and replace it with ctor(s) argument.
            T instance = Activator.CreateInstance<T>();
            // The default-constructed T serialized as XML is the exact text searched for, so only
            // tokens whose serialized form matches a fresh T are replaced.
            string xmlTokenToReplace = instance.ToXml();

            // All replacement tokens are concatenated in argument order; with no tokens the
            // matches are replaced by an empty string and so removed.
            string xmlReplacementTokens = new string(tokens.ToList()
                .SelectMany(t =>
                {
                    return t.ToXml();

                }).ToArray());

            // Replacement is plain text substitution over the serialized document, so the token
            // XML and document XML must be written the same way for matches to be found.
            string toXmlNoNamespaces = tokensDoc.ToXmlNoNamespaces();

            // Replace occurrences of sub-string token name within the serialized property with new information
            string newTokenContent = toXmlNoNamespaces.Replace(xmlTokenToReplace, xmlReplacementTokens);

            // Deserialize the updated XML into a new document
            TokensDocument outputDocument = Document.Deserialize(typeof(TokensDocument), newTokenContent) as TokensDocument;

            return outputDocument;
        }

        /// <summary>
        /// Replace all instances of <see cref="Obratia.Soa.Vocabulary.Tokens.Time"></see> within the supplied
        /// <see cref="Obratia.Soa.Vocabulary.Tokens.TokensDocument"></see> instance, replacing them with
        /// <see cref="Obratia.Soa.Vocabulary.Tokens.Literal"></see> tokens.
        /// </summary>
        /// <param name="tokensDoc"><see cref="Obratia.Soa.Vocabulary.Tokens.TokensDocument"></see> containing Time tokens.</param>
        /// <param name="time">Specifies the time to replace all instances of the Time token.</param>
        /// <returns></returns>
        public static TokensDocument ReplaceTimeTokensWithLiterals(this TokensDocument tokensDoc, TimeCode time)
        {
            // Find current instances of the Time token and replace thems with a Literal token.
            TokensDocument outputDocument = (tokensDoc.Clone()) as TokensDocument;
            // The document is cloned first so the caller's TokensDocument keeps its Time tokens;
            // only the copy is changed.
            int count = outputDocument.Tokens.Count;
            for (int i = 0; i < count; i++)
            {
                Token token = outputDocument.Tokens[i];
                if (token is Time)
                {
                    Time timeToken = token as Time;
                    string formatSpecifier = GetFormatSpecifierString(timeToken);

                    Literal literalToken = new Literal();
                    // Invariant culture keeps the literal the same on every machine; with no
                    // selected format the specifier is empty, which DateTime formats with its
                    // general pattern.
                    literalToken.Value = (time.ToDateTime()).ToString(formatSpecifier, CultureInfo.InvariantCulture);
                    // Each token is replaced in place at index i, so the token count and order
                    // stay the same.
                    outputDocument.Tokens[i] = literalToken;
                }
            }

            return outputDocument;
        }

        /// <summary>
        /// Replace all instances of <see cref="Obratia.Soa.Vocabulary.Tokens.Date"></see> within the supplied
        /// <see cref="Obratia.Soa.Vocabulary.Tokens.TokensDocument"></see> instance, replacing them with
        /// <see cref="Obratia.Soa.Vocabulary.Tokens.Literal"></see> tokens.
        /// </summary>
        /// <param name="tokensDoc"><see cref="Obratia.Soa.Vocabulary.Tokens.TokensDocument"></see> containing Date tokens.</param>
        /// <param name="date">Specifies the date to replace all instances of the Date token.</param>
        /// <returns></returns>
        public static TokensDocument ReplaceDateTokensWithLiterals(this TokensDocument tokensDoc, DateTime date)
        {
            // Find current instances of the Date token and replace thems with a Literal token.
            TokensDocument outputDocument = (tokensDoc.Clone()) as TokensDocument;
            // Works on a clone, leaving the supplied document's Date tokens untouched.
            int count = outputDocument.Tokens.Count;
            for (int i = 0; i < count; i++)
            {
                Token token = outputDocument.Tokens[i];
                if (token is Date)
                {
                    Date dateToken = token as Date;
                    string formatSpecifier = GetFormatSpecifierString(dateToken);

                    Literal literalToken = new Literal();
                    // Invariant culture makes the text independent of the machine's regional
                    // settings.
                    literalToken.Value = date.ToString(formatSpecifier, CultureInfo.InvariantCulture);
                    outputDocument.Tokens[i] = literalToken;
                }
            }

            return outputDocument;
        }

        /// <summary>
        /// Reads the format string from the TokenFormatStringAttribute on the enum field of the
        /// selected format; returns an empty string when no format is selected or the field carries
        /// no attribute.
        /// </summary>
        static string GetFormatSpecifierString(Token token)
        {
            // Get the format string associated with the token's selected format.
            string formatString = String.Empty;
            if (token.SelectedFormat != null)
            {
                TokenFormat format = token.SelectedFormat.Format;
                // Enum.GetName returns null for a value with no named member, and GetField would
                // then throw.
                FieldInfo fi = typeof(TokenFormat).GetField(Enum.GetName(typeof(TokenFormat), format));
                object[] attrs = fi.GetCustomAttributes(typeof(TokenFormatStringAttribute), false);

                if ((attrs != null) && (attrs.Length > 0))
                {
                    TokenFormatStringAttribute attr = attrs[0] as TokenFormatStringAttribute;
                    formatString = attr.FormatString;
                }
            }

            return formatString;
        }
    }
}
