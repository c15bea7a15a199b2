/*
 * Turns an exception into a user-facing message by prefixing its Message with text chosen from its
 * exact runtime type. Known types are a workflow-does-not-exist fault and an unreachable endpoint;
 * any other type gets a generic "Error: " prefix.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using Obratia.Soa.Application.Pipeline.VantageSdk;
namespace Obratia.Soa.Application.Pipeline.Plugins.Model
{
    public static class SdkErrorTable
    {
        private static readonly Dictionary<Type, String> baseErrorMessages;

        static SdkErrorTable()
        {
            baseErrorMessages = new Dictionary<Type, string>();
            baseErrorMessages.Add(typeof(FaultException<WorkflowDoesNotExistException>),
                "The specified workflow does not exist, detail: ");
            baseErrorMessages.Add(typeof(EndpointNotFoundException),
                "Could not connect to the host, detail: ");
        }
        public static String GetErrorMessage(Exception error)
        {
            var message = String.Empty;
            // A null error yields an empty string rather than a prefix.
            if (error != null)
            {
                var pattern = String.Empty;
                // Lookup uses the exact type from GetType, so a subclass of a listed type takes
                // the generic branch; for example, a FaultException<WorkflowDoesNotExistException>
                // with Message "x" yields "The specified workflow does not exist, detail: x".
                if (baseErrorMessages.TryGetValue(error.GetType(), out pattern))
                {
                    message = pattern + error.Message;
                }
                else
                {
                    message = String.Format("Error: {0}", error.Message);
                }
            }
            return message;
        }
    }
}
