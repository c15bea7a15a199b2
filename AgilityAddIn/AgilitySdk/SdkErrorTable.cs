namespace Obratia.Soa.Application.Pipeline.Plugins.AgilitySdk
{
    using System;
    using System.Collections.Generic;
    using System.ServiceModel;

    /// <summary>
    /// Provides a translation from internal error types to message strings.
    /// </summary>
    public static class SdkErrorTable
    {
        /// <summary>
        /// The base class, plus a mapping of default error messages.
        /// </summary>
        private static readonly Dictionary<Type, string> baseErrorMessages = new Dictionary<Type, string>();

        /// <summary>
        /// Initializes static members of the <see cref="SdkErrorTable"/> class.
        /// </summary>
        static SdkErrorTable()
        {
            // The prefix ends in a space because the exception's own message is appended right
            // after it.
            baseErrorMessages.Add(
                typeof(EndpointNotFoundException),
                "Could not connect to the host, detail: ");
        }

        /// <summary>
        /// Gets the error message.
        /// </summary>
        /// <param name="error">The error.</param>
        /// <returns>The error message.</returns>
        public static string GetErrorMessage(Exception error)
        {
            // A null error gives an empty string.
            string message = string.Empty;

            if (error != null)
            {
                string baseMessage = string.Empty;

                // The lookup uses the exact runtime type, so a subclass of a listed exception gets
                // the generic "Error: " form.
                if (baseErrorMessages.TryGetValue(error.GetType(), out baseMessage))
                {
                    message = baseMessage + error.Message;
                }
                else
                {
                    message = string.Format("Error: {0}", error.Message);
                }
            }

            return message;
        }
    }
}
