/*
 * Defines the four add-in parameters, each keyed by a GUID with a display name, and gets or
 * creates them in a Publish settings object. DefaultParameters builds a fixed read-only list of
 * the four parameters once, in its static constructor. PublishExtensions reads and writes
 * parameters by identifier. When the Publish lacks a parameter, it is added using the identifier
 * and value type of the matching default entry, so callers can read or set any of the four without
 * adding it first.
 */
namespace Obratia.Soa.Application.Pipeline
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using Obratia.Soa.Vocabulary;
    using Obratia.Soa.Application.Pipeline.Vocabulary;

    internal static class ParameterNames
    {
        public static readonly String JobFilePath = "JobFilePath";
        public static readonly String Host = "Host";
        public static readonly String Port = "Port";
        public static readonly String SelectedWorkflowId = "Selected Workflow ID";
    }
    internal static class ParameterIDs
    {
        /// <summary>
        /// These GUIDs are the lookup keys used against both DefaultParameters.Parameters and the
        /// Publish indexer, so changing one orphans any value already stored under the old key.
        /// </summary>
        public static readonly Guid JobFilePath = new Guid("16B36A86-8F1B-4af8-B4C9-767A64223A44");
        public static readonly Guid Host = new Guid("FDA54ED4-935A-46d4-AD35-D2D8F4A9BCF1");
        public static readonly Guid Port = new Guid("B8554445-0BBF-470e-A502-819823AB6E3C");
        public static readonly Guid SelectedWorkflowId = new Guid("65995C6A-205A-4b8e-9778-79DDCEE0BFF5");
    }

    internal static class DefaultParameters
    {
        public static readonly ReadOnlyCollection<Parameter> Parameters;

        /// <summary>
        /// The list holds JobFilePath, Host, Port and SelectedWorkflowId, in that order, and is
        /// wrapped read-only so lookups see a fixed set after type initialisation.
        /// </summary>
        static DefaultParameters()
        {
            var parameters = new Collection<Parameter>();

            var jobFilePath = new Parameter(ParameterIDs.JobFilePath, typeof(String)) { Name = ParameterNames.JobFilePath };
            parameters.Add(jobFilePath);
            var host = new Parameter(ParameterIDs.Host, typeof(String)) { Name = ParameterNames.Host };
            parameters.Add(host);
            // Port is typed UInt32 with 8676u as both value and default, and callers unbox it with
            // (UInt32) casts, so a stored Port value must stay a UInt32.
            var port = new Parameter(ParameterIDs.Port, typeof(UInt32))
            {
                Name = ParameterNames.Port,
                Value = 8676u,
                DefaultValue = 8676u,
                MinimumValue = 0u,
                MaximumValue = UInt32.MaxValue
            };
            parameters.Add(port);

            // SelectedWorkflowId sets only DefaultValue, so its Value stays unset here and readers
            // treat a null Value as Guid.Empty.
            var selectedWorkflowId = new Parameter(ParameterIDs.SelectedWorkflowId, typeof(Guid))
            {
                Name = ParameterNames.SelectedWorkflowId,
                DefaultValue = Guid.Empty
            };
            parameters.Add(selectedWorkflowId);
            Parameters = new ReadOnlyCollection<Parameter>(parameters);
        }

        /// <summary>
        /// Each getter scans the list by identifier rather than by name; SelectedWorkflowId has no
        /// shortcut getter and is reached through ParameterIDs.
        /// </summary>
        public static Parameter Host
        {
            get
            {
                return Parameters.FirstOrDefault(param => param.Identifier == ParameterIDs.Host);
            }
        }
        public static Parameter Port
        {
            get
            {
                return Parameters.FirstOrDefault(param => param.Identifier == ParameterIDs.Port);
            }
        }
        public static Parameter JobFilePath
        {
            get
            {
                return Parameters.FirstOrDefault(param => param.Identifier == ParameterIDs.JobFilePath);
            }
        }
    }

    internal static class PublishExtensions
    {
        /// <summary>
        /// Only the identifier and value type of the default entry are passed to AddParameter, so
        /// the Publish entry is created on first access.
        /// </summary>
        public static Parameter GetParameter(this Publish publish, Guid identifier)
        {
            var defaultParameter = DefaultParameters.Parameters.FirstOrDefault(param => param.Identifier == identifier);
            var parameter = publish[identifier];
            if (parameter == null)
            {
                parameter = publish.AddParameter(defaultParameter.Identifier, defaultParameter.ValueType);
            }
            return parameter;
        }

        /// <summary>
        /// Stores the value with an empty description.
        /// </summary>
        public static void SetParameter(this Publish publish, Guid identifier, Object value)
        {
            publish.SetParameter(identifier, value, String.Empty);
        }

        /// <summary>
        /// Goes through GetParameter, so setting a parameter the Publish does not yet hold creates
        /// it first.
        /// </summary>
        public static void SetParameter(this Publish publish, Guid identifier, Object value, String description)
        {
            var parameter = publish.GetParameter(identifier);
            parameter.Value = value;
            parameter.Description = description;
        }
    }
}
