namespace Obratia.Soa.Application.Pipeline.Plugins
{
    using System;

    /// <summary>
    /// Names of plugin settings
    /// </summary>
    internal static class ParameterNames
    {
        /// <summary>
        /// Path to the copied file
        /// </summary>
        public const String CopyFilePath = "FileCopy_PathToCopyTo";
        
        /// <summary>
        /// Action to take if the copied file already exists in the destination directory
        /// </summary>
        public const String FileAlreadyExists = "FileCopy_FileAlreadyExistsAction";

        /// <summary>
        /// If true, appends the date and time that the file was copied to the file name.
        /// </summary>
        public const String AppendDateAndTimeToFile = "FileCopy_AppendDateAndTimeToFile";
    }
}
