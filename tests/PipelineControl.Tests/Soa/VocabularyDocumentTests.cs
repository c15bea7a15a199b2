/*
 * Exercises the vocabulary Document layer: saving a Label with typed parameters to a file and
 * reading it back, deep cloning, XML for token lists, rejection of foreign XML, and UniqueList's
 * identifier check. Parameters are reached either by position in Parameters or through the label's
 * indexer, which takes a parameter identifier.
 */
using System;
using System.IO;
using System.Linq;
using Obratia.Soa.Vocabulary;
using Obratia.Soa.Vocabulary.Tokens;
using Xunit;

namespace PipelineControl.Tests.Soa
{
    public class VocabularyDocumentTests
    {
        [Fact]
        public void LabelSavedToFileReadsBackWithItsParameters()
        {
            Label label = new Label { Name = "Tape Notes" };
            Parameter title = label.AddParameter(Guid.NewGuid(), typeof(string));
            title.Name = "Title";
            // The angle brackets and ampersand must be escaped on write and restored on read.
            title.Value = "Reel <1> & 2";
            label.AddParameter(Guid.NewGuid(), typeof(bool)).Value = true;
            Guid reference = Guid.NewGuid();
            label.AddParameter(Guid.NewGuid(), typeof(Guid)).Value = reference;
            // This parameter is never given a value, so it shows that an unset value reads back as
            // unset, not as 0.
            label.AddParameter(Guid.NewGuid(), typeof(int));

            // A random file name under the temp folder keeps runs apart, and the finally block
            // deletes the file even when an assertion fails.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".label");
            try
            {
                label.Serialize(new FileInfo(path));
                Label read = Document.Deserialize(typeof(Label), new FileInfo(path)) as Label;

                Assert.Equal("Tape Notes", read.Name);
                Assert.Equal(label.Identifier, read.Identifier);
                Assert.Equal(4, read.Parameters.Count);
                Assert.Equal("Title", read[title.Identifier].Name);
                Assert.Equal("Reel <1> & 2", read[title.Identifier].Value);
                // Checking by position also shows that parameter order is kept along with each
                // value's type.
                Assert.Equal(true, read.Parameters[1].Value);
                Assert.Equal(reference, read.Parameters[2].Value);
                Assert.False(read.Parameters[3].HasValue);
                Assert.Null(read.Parameters[3].Value);
            }
            finally
            {
                System.IO.File.Delete(path);
            }
        }

        [Fact]
        public void CloneIsADeepCopyWithTheSameIdentifier()
        {
            Label label = new Label { Name = "Original" };
            Parameter parameter = label.AddParameter(Guid.NewGuid(), typeof(string));
            parameter.Value = "before";

            Label clone = label.Clone() as Label;
            // The clone's parameter is a separate object, so setting it leaves the original's
            // value unchanged.
            clone[parameter.Identifier].Value = "after";

            Assert.Equal(label.Identifier, clone.Identifier);
            Assert.Equal("before", label[parameter.Identifier].Value);
            Assert.Equal("after", clone[parameter.Identifier].Value);
        }

        [Fact]
        public void TokensXmlReadsBackAsTheSameTokens()
        {
            TokensDocument tokens = new TokensDocument();
            tokens.Tokens.Add(new Literal { Value = "clip" });
            tokens.Tokens.Add(new Date());

            string xml = tokens.ToXml();
            TokensDocument read = Document.Deserialize(typeof(TokensDocument), xml) as TokensDocument;

            // ToXml omits the XML declaration, and Deserialize still accepts the text.
            Assert.DoesNotContain("<?xml", xml);
            Assert.Equal(new[] { typeof(Literal), typeof(Date) }, read.Tokens.Select(t => t.GetType()));
            // Each token keeps its own type through XML; when flattened, the literal gives its
            // text and the date token gives DATE, joined by a space.
            Assert.Equal("clip DATE", read.FlattenTokens());
        }

        [Fact]
        public void TextThatIsNoDocumentThrows()
        {
            // ThrowsAny also accepts exceptions derived from InvalidOperationException.
            Assert.ThrowsAny<InvalidOperationException>(() => Document.Deserialize(typeof(TokensDocument), "<Other/>"));
        }

        [Fact]
        public void UniqueListRejectsASecondItemWithTheSameIdentifier()
        {
            Label first = new Label();
            UniqueList<Label> labels = new UniqueList<Label> { first };

            // Uniqueness is by Identifier, not by reference: a new Label carrying the first one's
            // identifier is refused, and the first stays in place.
            Assert.Throws<DuplicateEntryException>(() => labels.Add(new Label { Identifier = first.Identifier }));
            Assert.Same(first, labels[first.Identifier]);
        }
    }
}
