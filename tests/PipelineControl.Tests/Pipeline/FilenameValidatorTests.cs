using Obratia.Soa.Application.Pipeline.Pipeline;
using Xunit;

namespace PipelineControl.Tests.Pipeline
{
    public class FilenameValidatorTests
    {
        /// <summary>
        /// The rules a clip title or label file name must pass before it becomes a file name (padded
        /// with 'a' to the length given).
        /// </summary>
        [Theory]
        [InlineData("Clip 001", true, false, false, false)]
        [InlineData("", false, false, true, false)]
        [InlineData("News/Sport", false, true, false, false)]
        [InlineData("Tape:1", false, true, false, false)]
        [InlineData("a", false, false, false, true, FilenameValidator.MaxLength + 1)]
        public void TitlesAreCheckedAsFileNames(string name, bool valid, bool invalidChars, bool empty, bool tooLong, int length = 0)
        {
            var validator = new FilenameValidator();

            Assert.Equal(valid, validator.Validate(name.PadRight(length, 'a')));
            Assert.Equal(invalidChars, validator.HasInvalidChars);
            Assert.Equal(empty, validator.IsNullOrEmpty);
            Assert.Equal(tooLong, validator.IsPastMaxLength);
        }
    }
}
