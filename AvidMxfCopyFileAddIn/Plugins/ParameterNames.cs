namespace Obratia.Soa.Application.Pipeline.Plugins
{
	/// <summary>
	/// ParameterNames
	/// </summary>
    internal static class ParameterNames
    {
        /// <summary>
        /// Gets the path to copy to. This is the top folder.
        /// </summary>
        public const string AafCopyFilePath = "FileCopy_AafPathToCopyTo";

        /// <summary>
        /// Gets the path to copy to. This is the top folder.
        /// </summary>
        public const string MxfCopyFilePath = "FileCopy_MxfPathToCopyTo";

        /// <summary>
        /// Gets the value indicating what to do if the destination file aready exists.
        /// An integer value maps to the FileAlreadyExistsAction enumeration.
        /// </summary>
        public const string FileAlreadyExists = "FileCopy_FileAlreadyExistsAction";

        /// <summary>
        /// Gets the value of the setting on whether or not to append the date and time to the end of the workflow reference.
        /// </summary>
        public const string AppendDateAndTimeToFile = "FileCopy_AppendDateAndTimeToFile";
    }
}
