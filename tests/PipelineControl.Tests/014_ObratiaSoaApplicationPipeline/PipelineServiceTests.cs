using System.Linq;
using System.Net;
using System.Text;
using Obratia.Soa.Net;
using Obratia.Soa.Pipeline;
using Xunit;

namespace PipelineControl.Tests.Discovery
{
    public class PipelineServiceTests
    {
        /// <summary>
        /// A pipeline found by the static list describes itself in its text record.
        /// </summary>
        [Fact]
        public void DeviceIsDescribedByItsTextRecord()
        {
            using (var browser = new HTTPNetServiceBrowser(NetService.ServiceTypeHttp, 80))
            {
                var found = new MulticastDnsNetService(browser, "Pipeline 1", NetService.ServiceTypeRtsp, "local.", IPAddress.Loopback, 554, "127.0.0.1", -1);
                found.UpdateTextRecord(TextRecord("f=1i", "r=29.97", "p=80000438,0", "s=Idle", "v=2.6.1", "u=120"));

                var pipeline = new PipelineService(found);

                Assert.Equal("Pipeline 1", pipeline.Name);
                Assert.Equal("1i", pipeline.Format);
                Assert.Equal(29.97, pipeline.FrameRate);
                Assert.Equal("80000438,0", pipeline.Presentation);
                Assert.Equal("Idle", pipeline.State);
                Assert.Equal("2.6.1", pipeline.Version);
                Assert.Equal(554, pipeline.Port);
            }
        }

        private static byte[] TextRecord(params string[] entries)
        {
            return entries.SelectMany(e => new[] { (byte)e.Length }.Concat(Encoding.UTF8.GetBytes(e))).ToArray();
        }
    }
}
