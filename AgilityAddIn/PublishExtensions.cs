namespace Obratia.Soa.Application.Pipeline.Plugins
{
    using System;
    using System.Linq;
    using Obratia.Soa.Application.Pipeline.Vocabulary;
    using Obratia.Soa.Vocabulary;

    /// <summary>
    /// Utilities for converting the collection property in a convenient way.
    /// </summary>
    internal static class PublishExtensions
    {
        /// <summary>
        /// Get a parameter, adding it from the defaults if it is not explictly set.
        /// </summary>
        /// <param name="publish">Publish collection.</param>
        /// <param name="identifier">Parameter identifier.</param>
        /// <returns>Parameter with reasonable default.</returns>
        public static Parameter GetParameter(this Publish publish, Guid identifier)
        {
            // This is null when the identifier is not one of the defaults. If the publish also
            // lacks it, the AddParameter call below then throws NullReferenceException.
            Parameter defaultParameter = (from param in DefaultParameters.Parameters
                                          where param.Identifier == identifier
                                          select param).FirstOrDefault();

            Parameter parameter = publish[identifier];

            if (parameter == null)
            {
                // Only the identifier and value type are taken from the default.
                parameter = publish.AddParameter(defaultParameter.Identifier, defaultParameter.ValueType);
            }

            return parameter;
        }

        /// <summary>
        /// Sets a value for a <see cref="Publish"/> parameter.
        /// </summary>
        /// <param name="publish">Publish collection.</param>
        /// <param name="identifier">Identifier of parameter.</param>
        /// <param name="value">Value to be assigned.</param>
        public static void SetParameter(this Publish publish, Guid identifier, object value)
        {
            // Creates the parameter first if the publish does not have it yet.
            Parameter parameter = publish.GetParameter(identifier);
            parameter.Value = value;
        }
    }
}
