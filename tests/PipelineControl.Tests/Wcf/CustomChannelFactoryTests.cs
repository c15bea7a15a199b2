/*
 * Builds a WCF channel factory for IEcho from a config file of its own rather than the
 * application's. The tests check the endpoint address and binding settings it loads, and that an
 * unknown endpoint name is refused.
 */
using System;
using System.IO;
using System.ServiceModel;
using NorsaRex.WCF.Configuration;
using Xunit;

namespace PipelineControl.Tests.Wcf
{
    [ServiceContract]
    public interface IEcho
    {
        [OperationContract]
        string Echo(string text);
    }

    public class CustomChannelFactoryTests : IDisposable
    {
        /// <summary>
        /// xunit creates a new instance for each test, so each test writes its own uniquely named
        /// file and Dispose deletes it.
        /// </summary>
        private readonly string configPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".dll.config");

        public CustomChannelFactoryTests()
        {
            // The endpoint's contract names IEcho by its full name, and bindingConfiguration ties
            // it to the "large" binding whose size limit is asserted.
            File.WriteAllText(configPath,
                "<configuration><system.serviceModel>" +
                "<bindings><basicHttpBinding><binding name=\"large\" maxReceivedMessageSize=\"1000000\" /></basicHttpBinding></bindings>" +
                "<client><endpoint name=\"EchoPort\" address=\"http://127.0.0.1:9/echo\" binding=\"basicHttpBinding\" " +
                "bindingConfiguration=\"large\" contract=\"PipelineControl.Tests.Wcf.IEcho\" /></client>" +
                "</system.serviceModel></configuration>");
        }

        public void Dispose()
        {
            File.Delete(configPath);
        }

        [Fact]
        public void EndpointComesFromThePluginsOwnConfigFile()
        {
            var factory = new CustomChannelFactory<IEcho>("EchoPort", configPath);

            // Only the endpoint description is read; no channel is opened, so nothing is sent to
            // the address.
            Assert.Equal(new Uri("http://127.0.0.1:9/echo"), factory.Endpoint.Address.Uri);
            Assert.Equal(1000000, ((BasicHttpBinding)factory.Endpoint.Binding).MaxReceivedMessageSize);
        }

        [Fact]
        public void UnknownEndpointNameIsRefused()
        {
            Assert.Throws<InvalidOperationException>(() => new CustomChannelFactory<IEcho>("OtherPort", configPath));
        }
    }
}
