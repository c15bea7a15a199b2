namespace Obratia.Soa.Application.Pipeline.Plugins
{
    /// <summary>
    /// The identifiers of the parameters used by the FlipFactory plugin.
    /// </summary>
    static class ParameterNames
    {
        /// <summary>
        /// These are identifier strings. Editing a value changes which parameter it names.
        /// </summary>
        public const string Address = "FlipFactoryAddress";
        public const string AccountName = "FlipFactoryAccountName";
        public const string FactoryName = "FlipFactoryFactoryName";
        public const string FileFormat = "FlipFactoryFileFormat";
    }
}
