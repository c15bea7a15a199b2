namespace Obratia.Soa.Application.Pipeline.Pipeline
{
    /// <summary>
    /// Checks that a string can be used as a file name; after Validate the three flags tell which
    /// rules failed.
    /// </summary>
    public class FilenameValidator
    {
        /// <summary>
        /// Longest file name the file systems allow.
        /// </summary>
        public const int MaxLength = 255;

        public bool HasInvalidChars { get; private set; }

        public bool IsNullOrEmpty { get; private set; }

        public bool IsPastMaxLength { get; private set; }

        public bool Validate(string filename)
        {
            IsNullOrEmpty = string.IsNullOrEmpty(filename);
            HasInvalidChars = !IsNullOrEmpty && filename.IndexOfAny(Obratia.Soa.IO.Path.InvalidNameChars) >= 0;
            IsPastMaxLength = !IsNullOrEmpty && filename.Length > MaxLength;
            return !(IsNullOrEmpty || HasInvalidChars || IsPastMaxLength);
        }
    }
}
