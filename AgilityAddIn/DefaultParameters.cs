/*
 * Builds the add-in's six default parameters once, in a static constructor, and exposes them as a
 * read-only list. AgilityAddIn.InitializeSettings copies every entry into a new plugin's settings.
 * PublishExtensions.GetParameter looks a default up by identifier when a saved settings object
 * lacks it, and passes on only its identifier and value type.
 */
namespace Obratia.Soa.Application.Pipeline.Plugins
{
    using System;
    using System.Collections.ObjectModel;
    using Obratia.Soa.Vocabulary;

    /// <summary>
    /// Creation of default parameters.
    /// </summary>
    public static class DefaultParameters
    {
        /// <summary>
        /// Initializes static members of the <see cref="DefaultParameters"/> class.
        /// </summary>
        static DefaultParameters()
        {
            Collection<Parameter> parameters = new Collection<Parameter>();

            // No default value is set here. When this has no value, PublishEvent submits the
            // clip's own path as the source media.
            Parameter jobFilePath = new Parameter(ParameterIDs.JobFilePath, typeof(string))
            {
                Name = ParameterNames.JobFilePath
            };
            parameters.Add(jobFilePath);

            Parameter host = new Parameter(ParameterIDs.Host, typeof(string))
            {
                Name = ParameterNames.Host
            };
            parameters.Add(host);

            // Starts at 80, the same port the SDK client uses by default, and accepts the full
            // uint range.
            Parameter port = new Parameter(ParameterIDs.Port, typeof(uint))
            {
                Name = ParameterNames.Port,
                Value = 80u,
                DefaultValue = 80u,
                MinimumValue = uint.MinValue,
                MaximumValue = uint.MaxValue
            };
            parameters.Add(port);

            // An empty default stands for no profile chosen yet.
            Parameter profileName = new Parameter(ParameterIDs.SelectedProfileName, typeof(string))
            {
                Name = ParameterNames.SelectedProfileName,
                DefaultValue = String.Empty,
            };
            parameters.Add(profileName);

            Parameter profileSpace = new Parameter(ParameterIDs.SelectedProfileSpace, typeof(string))
            {
                Name = ParameterNames.SelectedProfileSpace,
                DefaultValue = String.Empty,
            };
            parameters.Add(profileSpace);

            Parameter isConnectedToDomain = new Parameter(ParameterIDs.WasConnectedToDomain, typeof(bool))
            {
                Name = ParameterNames.WasConnectedToDomain,
                Value = false,
                DefaultValue = false
            };
            parameters.Add(isConnectedToDomain);

            // InitializeSettings adds the parameters to settings in the order they are added here.
            Parameters = new ReadOnlyCollection<Parameter>(parameters);
        }

        /// <summary>
        /// Gets the default parameters.
        /// </summary>
        public static readonly ReadOnlyCollection<Parameter> Parameters;
    }
}
