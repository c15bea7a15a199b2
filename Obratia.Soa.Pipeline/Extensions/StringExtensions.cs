/*
 * Parses a string as a tokens document and falls back to a single literal holding the raw string
 * when it cannot be parsed.
 */
using System.Collections.ObjectModel;
using Obratia.Soa.Vocabulary;
using Obratia.Soa.Vocabulary.Tokens;

namespace Obratia.Soa.Pipeline.Extensions
{
    public static class StringExtensions
    {
        public static TokensDocument ToTokensDocument(this string tokensDocString)
        {
            var tokensDocument = new TokensDocument();
            tokensDocument.Tokens = new ObservableCollection<Token>(new Collection<Token> { new Literal { Value = tokensDocString } });

            // If Document.Deserialize throws, the fallback is kept. Example: plain text such as
            // Show becomes one Literal with value Show.
            try
                {
                tokensDocument = Document.Deserialize(typeof(TokensDocument), tokensDocString) as TokensDocument;
                }
            catch (System.Exception)
                {
                }

            return tokensDocument;
        }
    }
}
