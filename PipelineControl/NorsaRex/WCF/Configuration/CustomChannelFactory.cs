/*
 * Builds a WCF channel factory whose endpoint settings are read from a named configuration in a
 * given file, instead of the application's own config.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Configuration;

using Obratia.Soa.Application.Pipeline.Wcf;

namespace NorsaRex.WCF.Configuration
{   
    /// <summary>
    /// CustomChannelFactory allows a client to load 
    /// a specific endpoint from a configuration file 
    /// </summary>
    public class CustomChannelFactory<T> : ChannelFactory<T>
    {
        public CustomChannelFactory(string endpointConfigurationName, string configurationFileName) : this(endpointConfigurationName, string.Empty, configurationFileName) { }

        public CustomChannelFactory(string endpointConfigurationName, string endpointAddress, string configurationFileName) : base(typeof(T))
        {
            // Stored before InitializeEndpoint, because InitializeEndpoint calls the
            // ApplyConfiguration override, and that override reads this file name.
            this.configurationFileName = configurationFileName;
            // A null or empty address becomes null, which leaves the address to the configuration.
            var endpointAddr = !string.IsNullOrEmpty(endpointAddress) ? new EndpointAddress(endpointAddress) : null;
            this.InitializeEndpoint(endpointConfigurationName, endpointAddr);
        }

        protected override void ApplyConfiguration(string endpointConfigurationName) 
        { 
            // Hands the file name, the endpoint and the configuration name to
            // CustomChannelFactoryHelper, which sets up the endpoint.
            CustomChannelFactoryHelper.ApplyConfiguration(configurationFileName, this.Endpoint, endpointConfigurationName); 
        }

        string configurationFileName;
    }
}
