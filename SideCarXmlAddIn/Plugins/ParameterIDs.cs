/*
 * Defines the identifiers of the plugin's two settings and a shared read-only list of their
 * defaults, from which settings objects and view-model lookups take starting values.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

using Obratia.Soa.Vocabulary;

namespace Obratia.Soa.Application.Pipeline.Plugins
{
    internal static class ParameterIDs
    {
        //GUID has to be unique, therfore "E2301593-4C4A-4e2e-8F82-18FA53427694" can never be used again

        public static readonly Guid PublishOnCreation = new Guid( "E2301593-4C4A-4e2e-8F82-18FA53427694" );
        public static readonly Guid DestinationFilePath = new Guid( "D58FF2E5-802D-4e2f-93A0-0424E02A2BED" );
    }

    internal static class DefaultParameters
    {
        public static readonly ReadOnlyCollection<Parameter> Parameters;

        static DefaultParameters()
        {
            Collection<Parameter> values = new Collection<Parameter>();
            // False means the side-car file is written when the clip writer closes, not when it
            // opens.
            values.Add(new Parameter( ParameterIDs.PublishOnCreation, typeof( Boolean ) ) { Name = ParameterNames.PublishOnCreation, Value = false });
            // An empty path makes the writer put the XML beside the clip file.
            values.Add(new Parameter( ParameterIDs.DestinationFilePath, typeof( String ) ) { Name = ParameterNames.DestinationFilePath, Value = "" });
            Parameters = new ReadOnlyCollection<Parameter>( values );
        }
    }
}
