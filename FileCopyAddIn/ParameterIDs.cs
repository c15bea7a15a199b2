namespace Obratia.Soa.Application.Pipeline.Plugins
{
    using System;
    using System.Collections.ObjectModel;
    using Obratia.Soa.Vocabulary;

    /// <summary>
    /// Keys of the plugin settings; the same keys the Avid MXF copy plugin and the program's
    /// CopyFile summary use.
    /// </summary>
    internal static class ParameterIDs
    {
        public static readonly Guid CopyFilePath = new Guid("C87E30E5-7EA6-4ffc-81E6-00B19366BC31");
        public static readonly Guid FileAlreadyExists = new Guid("EE4D8BF9-F936-42af-9079-46A18BEDF3D4");
        public static readonly Guid AppendDateAndTimeToFile = new Guid("2EE85C98-F9FF-4b96-B21D-DFC2FD8464BE");
    }

    /// <summary>
    /// Default settings: the desktop folder, replace an existing file (stored as Int32), no date.
    /// </summary>
    internal static class DefaultParameters
    {
        public static readonly ReadOnlyCollection<Parameter> Parameters;

        static DefaultParameters()
        {
            Collection<Parameter> values = new Collection<Parameter>();
            values.Add(new Parameter(ParameterIDs.CopyFilePath, typeof(String)) { Name = ParameterNames.CopyFilePath, Value = Environment.GetFolderPath(Environment.SpecialFolder.Desktop) });
            values.Add(new Parameter(ParameterIDs.FileAlreadyExists, typeof(Int32)) { Name = ParameterNames.FileAlreadyExists, Value = 0 });
            values.Add(new Parameter(ParameterIDs.AppendDateAndTimeToFile, typeof(Boolean)) { Name = ParameterNames.AppendDateAndTimeToFile, Value = false });
            Parameters = new ReadOnlyCollection<Parameter>(values);
        }
    }
}
