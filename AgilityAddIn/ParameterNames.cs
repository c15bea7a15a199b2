namespace Obratia.Soa.Application.Pipeline.Plugins
{
    /// <summary>
    /// Parameter names for convering data from the legacy settings editor.
    /// </summary>
    internal static class ParameterNames
    {
        /// <summary>
        /// Job File Path parameter identifier.
        /// </summary>
        public static readonly string JobFilePath = "JobFilePath";

        /// <summary>
        /// Host parameter identifier.
        /// </summary>
        public static readonly string Host = "Host";

        /// <summary>
        /// Port parameter identifier.
        /// </summary>
        public static readonly string Port = "Port";

        /// <summary>
        /// Selected profile name parameter identifier.
        /// </summary>
        public static readonly string SelectedProfileName = "SelectedProfileName";

        /// <summary>
        /// Selected ProfileSpace name parameter identifier.
        /// </summary>
        public static readonly string SelectedProfileSpace = "SelectedProfileSpace";

        /// <summary>
        /// Was Connected to a windows domain parameter identifier.
        /// </summary>
        public static readonly string WasConnectedToDomain = "WasConnectedToDomain";
    }
}
