/*
 * Declares fixed Guid identifiers for four parameters and builds, once, a read-only list of
 * default Parameter objects. Each default is keyed by one of those identifiers, is typed as String
 * and carries its matching ParameterNames name.
 */
using System;
using System.Collections.ObjectModel;
using Obratia.Soa.Vocabulary;

namespace Obratia.Soa.Application.Pipeline.Plugins
{
    static class ParameterIDs
    {
        public static readonly Guid Address = new Guid("313ECE18-5AEF-4a7b-BF46-0E11665F942B");
        public static readonly Guid AccountName = new Guid("BAAAC4CE-1F78-4eb0-9DB9-8192E406B340");
        public static readonly Guid FactoryName = new Guid("EA4BC55B-22F3-4c48-BA43-A372D01EFDE9");
        public static readonly Guid FileFormat = new Guid("A03DFAA9-9148-4bfc-819D-B39866913E4B");
    }

    static class DefaultParameters
    {
        /// <summary>
        /// Assigned only in the static constructor, so the list is complete before any member of
        /// DefaultParameters is first read.
        /// </summary>
        public static readonly ReadOnlyCollection<Parameter> Parameters;

        static DefaultParameters()
        {
            // Every value starts as an empty string, which the view model and PublishEvent read as text.
            Collection<Parameter> values = new Collection<Parameter>();
            values.Add(new Parameter(ParameterIDs.Address, typeof(String)) { Name = ParameterNames.Address, Value = "" });
            values.Add(new Parameter(ParameterIDs.AccountName, typeof(String)) { Name = ParameterNames.AccountName, Value = "" });
            values.Add(new Parameter(ParameterIDs.FactoryName, typeof(String)) { Name = ParameterNames.FactoryName, Value = "" });
            values.Add(new Parameter(ParameterIDs.FileFormat, typeof(String)) { Name = ParameterNames.FileFormat, Value = "" });
            // The wrapper blocks callers from adding or removing entries, and it keeps the
            // Address, AccountName, FactoryName, FileFormat order.
            Parameters = new ReadOnlyCollection<Parameter>(values);
        }
    }
}
