using System;

namespace Obratia.Soa.Constants
{
    /// <summary>
    /// The core vocabulary XML namespace and the fixed identifiers the vocabulary looks items up by.
    /// </summary>
    public static class Schema
    {
        public const string Namespace = Vocabulary.NamespaceUris.Core;

        public static readonly Guid ThumbnailVersionIdentifier = new Guid( "DFE7F8D5-FD16-49DB-81EE-A31564383DE2" );
        public static readonly Guid ProxyVersionIdentifier = new Guid( "427CC522-652E-426D-9417-510B219FBE7E" );
        public static readonly Guid EdlVersionIdentifier = new Guid( "E88B0387-4198-487B-8355-3C9A469CAA6A" );
        public static readonly Guid ContainerExtensionParameterIdentifier = new Guid( "3DEA4903-1FA9-4233-9707-40CB7B23BD1D" );
    }
}
