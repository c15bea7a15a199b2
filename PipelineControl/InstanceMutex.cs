/*
 * Keeps an application to one instance through a named-pipe WCF endpoint. QueryPriorInstance tries
 * to call Signal on whatever listens at the URI. RunAppAsServiceHost publishes the given object
 * there and runs it until it returns.
 */
using System;
using System.ServiceModel;
using System.Security;
using Obratia.Soa.Application.Pipeline.Properties;

namespace Obratia.Soa.Application.Pipeline
{
    public static class InstanceMutex
    {
        public static void RunAppAsServiceHost(IPriorInstance instance, string channelUri)
        {
            // Passing an object instead of a type requires its service type to use single-instance
            // context mode.
            ServiceHost host = new ServiceHost(instance, new Uri(channelUri));

            try
            {
                host.AddServiceEndpoint(typeof(IPriorInstance), new NetNamedPipeBinding(), new Uri(channelUri));
                host.Open();
                // Blocks for the app's lifetime; disposing the host afterwards closes the pipe.
                instance.Run();
            }
            finally
            {
                if (host != null)
                {
                    ((IDisposable)host).Dispose();
                }
            }
        }

        /// <summary>
        /// Attempt to signal a running prior instance.
        /// </summary>
        /// <returns>True if instance is already running, false otherwise.</returns>
        public static bool QueryPriorInstance(string[] args, string channelUri)
        {
            try
            {
                // Only EndpointNotFoundException means no listener; any other failure propagates
                // to the caller.
                IPriorInstance instance = ChannelFactory<IPriorInstance>.CreateChannel(new NetNamedPipeBinding(), new EndpointAddress(channelUri));
                instance.Signal(args);
                return true;
            }
            catch (EndpointNotFoundException)
	        {
                return false;
	        }
        }
    }
}
