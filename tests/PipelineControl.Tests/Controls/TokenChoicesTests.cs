/*
 * Checks the token choices offered for insertion and the round trip of a token string: a document
 * of two literals around a date token is serialized, parsed back, and compared piece by piece and
 * then as text.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Obratia.Soa.Application.Tokens;
using Obratia.Soa.Vocabulary;
using Obratia.Soa.Vocabulary.Tokens;
using Xunit;

namespace PipelineControl.Tests.Controls
{
    public class TokenChoicesTests
    {
        [Fact]
        public void ChoicesHoldOneTokenOfEachInsertableTokenType()
        {
            // Sorting the type names makes the check independent of the order in which Choices
            // lists them, while any missing, extra or duplicated type still fails the comparison.
            string[] names = TokenChoices.Choices.Select(t => t.GetType().Name).OrderBy(n => n).ToArray();

            Assert.Equal(new[] { "Codec", "Counter", "Date", "External", "Framerate", "MarkIn", "MarkOut", "Pipeline", "Tape", "Time" }, names);
        }

        [Fact]
        public void TokenStringParsesIntoItsPiecesAndBack()
        {
            // The TokensBox writes its pieces as a TokensDocument string; the options view model
            // parses that string back into a document.
            TokensDocument document = new TokensDocument();
            document.Tokens.Add(new Literal { Value = "clip_" });
            Token date = Token.CreateToken(typeof(Date));
            // Choosing the last format rather than the default one makes the round trip show that
            // the selection survives; the NotEqual assertion below checks that it differs from the
            // first format.
            date.SelectedFormat = date.Formats.Last();
            document.Tokens.Add(date);
            document.Tokens.Add(new Literal { Value = "_take" });
            string tokenString = document.Serialize();

            TokensDocument parsed = (TokensDocument)Document.Deserialize(typeof(TokensDocument), tokenString);

            Assert.Equal(new[] { typeof(Literal), typeof(Date), typeof(Literal) }, parsed.Tokens.Select(t => t.GetType()));
            Assert.Equal("clip_", parsed.Tokens[0].Value);
            Assert.Equal(date.Format, parsed.Tokens[1].Format);
            Assert.NotEqual(date.Formats.First().FriendlyDisplay, parsed.Tokens[1].Format);
            Assert.Equal("_take", parsed.Tokens[2].Value);
            // Written back, only the order of the xsi/xsd declarations may differ.
            string declarations = " xmlns:xs[di]=\"[^\"]*\"";
            // Both strings have their xsi and xsd namespace attributes removed before they are
            // compared.
            Assert.Equal(Regex.Replace(tokenString, declarations, ""), Regex.Replace(parsed.Serialize(), declarations, ""));
        }
    }
}
