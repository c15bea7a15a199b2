using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using Obratia.Soa.Net;
using Xunit;

namespace PipelineControl.Tests.Soa
{
    public class MulticastDnsBrowserTests
    {
        /// <summary>
        /// Port 0 and the loopback address go to the base; these tests reach the browser only
        /// through Receive.
        /// </summary>
        private class Browser : MulticastDnsNetServiceBrowser
        {
            public Browser() : base(NetService.ServiceTypeRtsp, 0, new[] { IPAddress.Loopback }) { }
            public void Receive(byte[] packet) { ProcessPacket(packet, packet.Length); }
        }

        /// <summary>
        /// Writes each dot-separated part as a length byte followed by its ASCII text, then a zero
        /// byte for the root; "local" becomes 5, the five letters, then 0.
        /// </summary>
        private static void Name(BinaryWriter writer, string name)
        {
            foreach (string label in name.Split('.'))
            {
                writer.Write((byte)label.Length);
                writer.Write(Encoding.ASCII.GetBytes(label));
            }
            writer.Write((byte)0);
        }

        private static void Record(BinaryWriter writer, string name, int type, int ttl, byte[] data)
        {
            Name(writer, name);
            // The type takes two bytes with a zero high byte, so only types up to 255 fit. The
            // class is 0x8001, the cache-flush bit with class IN. The TTL follows in four bytes,
            // high byte first, then the data length in two.
            writer.Write(new byte[] { 0, (byte)type, 0x80, 1, (byte)(ttl >> 24), (byte)(ttl >> 16), (byte)(ttl >> 8), (byte)ttl,
                (byte)(data.Length >> 8), (byte)data.Length });
            writer.Write(data);
        }

        private static byte[] NameBytes(string name)
        {
            MemoryStream stream = new MemoryStream();
            Name(new BinaryWriter(stream), name);
            return stream.ToArray();
        }

        /// <summary>
        /// A response as a device sends it: the PTR answer, with SRV, TXT and A records after it.
        /// </summary>
        private static byte[] Answer(int ttl, string text)
        {
            const string service = "Pipeline 1._rtsp._tcp.local";
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            // The header has ID 0 and flags 0x8400, marking an authoritative response. It lists no
            // questions, one answer and three additional records, matching the PTR, then SRV, TXT
            // and A records written below.
            writer.Write(new byte[] { 0, 0, 0x84, 0, 0, 0, 0, 1, 0, 0, 0, 3 });
            // Type 12 is PTR. Its data is the full service instance name, whose first label,
            // "Pipeline 1", becomes the service name.
            Record(writer, "_rtsp._tcp.local", 12, ttl, NameBytes(service));
            // The SRV data is priority 0, weight 0 and port 0x022A, which is 554, followed by the
            // target host name.
            List<byte> srv = new List<byte> { 0, 0, 0, 0, 0x02, 0x2A };
            srv.AddRange(NameBytes("pipeline-1.local"));
            Record(writer, service, 33, 120, srv.ToArray());
            // The TXT data is one length-prefixed string, so text must stay under 256 bytes to fit
            // the length byte.
            List<byte> txt = new List<byte> { (byte)text.Length };
            txt.AddRange(Encoding.ASCII.GetBytes(text));
            Record(writer, service, 16, 120, txt.ToArray());
            // Type 1 is A, carrying the four loopback bytes for the SRV target host.
            Record(writer, "pipeline-1.local", 1, 120, IPAddress.Loopback.GetAddressBytes());
            return stream.ToArray();
        }

        [Fact]
        public void AnswerAddsAResolvedServiceAndGoodbyeRemovesIt()
        {
            Browser browser = new Browser();
            List<string> events = new List<string>();
            NetService found = null;
            browser.ServiceAdded += (s, e) => { events.Add("added"); found = e.Service; };
            browser.ServiceChanged += (s, e) => events.Add("changed");
            browser.ServiceRemoved += (s, e) => events.Add("removed " + e.Service.Name);

            // A TTL of 4500 with all four records gives a fully resolved service: name, host,
            // port, address and text.
            browser.Receive(Answer(4500, "v=1.2"));
            Assert.Equal("Pipeline 1", found.Name);
            Assert.Equal("pipeline-1.local", found.Host);
            Assert.Equal(554, found.Port);
            Assert.Equal(IPAddress.Loopback, found.IPAddress);
            Assert.Equal("1.2", found.GetValue("v", Encoding.ASCII));

            // The same answer again changes nothing; a new text record is a change.
            browser.Receive(Answer(4500, "v=1.2"));
            browser.Receive(Answer(4500, "v=1.3"));
            Assert.Equal("1.3", found.GetValue("v", Encoding.ASCII));

            // A TTL of 0 is the goodbye that removes the service.
            browser.Receive(Answer(0, "v=1.3"));
            // SkipWhile drops any event raised before the add. The list then checks only the add,
            // one change for v=1.3 and the removal.
            Assert.Equal(new[] { "added", "changed", "removed Pipeline 1" }, events.SkipWhile(e => e != "added"));
            browser.Dispose();
        }

        /// <summary>
        /// A reply longer than 256 bytes, whose A record names the host by a compression pointer to
        /// the SRV target past offset 255.
        /// </summary>
        [Fact]
        public void PointerPastOffset255GivesTheHostItsAddress()
        {
            const string service = "Pipeline 1._rtsp._tcp.local";
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(new byte[] { 0, 0, 0x84, 0, 0, 0, 0, 1, 0, 0, 0, 3 });
            Record(writer, "_rtsp._tcp.local", 12, 4500, NameBytes(service));
            // 250 ones after "v=" make a 253-byte TXT record. It is written before the SRV record
            // so that the SRV lands past offset 255.
            string text = "v=" + new string('1', 250);
            List<byte> txt = new List<byte> { (byte)text.Length };
            txt.AddRange(Encoding.ASCII.GetBytes(text));
            Record(writer, service, 16, 120, txt.ToArray());
            List<byte> srv = new List<byte> { 0, 0, 0, 0, 0x02, 0x2A };
            srv.AddRange(NameBytes("pipeline-1.local"));
            Record(writer, service, 33, 120, srv.ToArray());
            // The host name ends the SRV record, so its offset is the stream length minus its 18
            // bytes. That is 12 header + 57 PTR + 292 TXT + 63 SRV = 424 bytes, minus 18, giving
            // 406, which is 0x196.
            int host = (int)stream.Length - NameBytes("pipeline-1.local").Length;
            // A compression pointer is 0xC0 or-ed with the high bits of the 14-bit offset, then
            // the low byte; here that is 0xC1, 0x96, with a non-zero high part. Type A, class
            // 0x8001, TTL 120 and data length 4 follow.
            writer.Write(new byte[] { (byte)(0xC0 | host >> 8), (byte)host, 0, 1, 0x80, 1, 0, 0, 0, 120, 0, 4 });
            writer.Write(IPAddress.Loopback.GetAddressBytes());

            Browser browser = new Browser();
            NetService found = null;
            browser.ServiceAdded += (s, e) => found = e.Service;
            browser.Receive(stream.ToArray());

            Assert.Equal("pipeline-1.local", found.Host);
            Assert.Equal(IPAddress.Loopback, found.IPAddress);
            browser.Dispose();
        }

        /// <summary>
        /// The browser, started as the program starts it (port 5353, this machine's IPv4 addresses
        /// without loopback), finds the device stand-in answering on this machine's address: its
        /// name, the address and RTSP port it listens on, and its text record.
        /// </summary>
        [Fact]
        public void BrowserFindsTheDeviceStandIn()
        {
            // Takes the up, non-loopback IPv4 addresses. At least one is needed, or addresses[0]
            // below throws.
            IPAddress[] addresses = NetworkInterface.GetAllNetworkInterfaces().Where(n => n.OperationalStatus == OperationalStatus.Up)
                .SelectMany(n => n.GetIPProperties().UnicastAddresses).Select(a => a.Address)
                .Where(a => a.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(a)).ToArray();
            using (Engines.Pipeline pipeline = new Engines.Pipeline())
            using (MulticastDnsNetServiceBrowser browser = new MulticastDnsNetServiceBrowser(NetService.ServiceTypeRtsp, 5353, addresses))
            {
                pipeline.Device.AnswerMulticastDns(addresses[0]);
                NetService found = null;
                browser.ServiceAdded += (s, e) => found = e.Service;
                // Browse sends the query, and the test then waits until the handler has set found.
                browser.Browse();
                Assert.True(Engines.Pipeline.Wait(() => found != null));
                // The expected address is loopback, not addresses[0], so the address checked is
                // the one the answer reports; the text record's s key must read "I".
                Assert.Equal(new object[] { pipeline.Device.Name, IPAddress.Loopback, pipeline.Device.RtspPort, "I" },
                    new object[] { found.Name, found.IPAddress, found.Port, found.GetValue("s", Encoding.ASCII) });
            }
        }
    }
}
