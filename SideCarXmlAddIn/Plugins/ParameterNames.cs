using System;
using System.Diagnostics.CodeAnalysis;

using Obratia.Soa.Vocabulary;

namespace Obratia.Soa.Application.Pipeline.Plugins
{
    /// <summary>
    /// These values are metadata keys; changing one breaks that lookup.
    /// </summary>
    internal static class ParameterNames
    {
        //Notice, these names are loaded from MetaData name as keys

        public const String PublishOnCreation = "SideCarXMLPublishOnCreation";
        public const String DestinationFilePath = "SideCarXMLDestinationFilePath";
    }
}
