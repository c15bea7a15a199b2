namespace Obratia.Soa.Vocabulary
{
    /// <summary>
    /// The XML namespace of the vocabulary and the namespace of its data contracts.
    /// </summary>
    public static class NamespaceUris
    {
        public const string Core = "urn:obratia.net:soa:core";

        public const string Message = "http://Obratia.Vantage.Sdk/2010/07";
    }
}
