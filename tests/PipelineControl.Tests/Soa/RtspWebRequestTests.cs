/*
 * Runs RtspWebRequest against a one-shot TCP server on the loopback address and checks both the
 * text sent over the wire and how the reply is parsed. Exchange starts the listener and a
 * background task that captures the request head and writes a canned reply. It then returns a
 * request bound to an already connected client, and each test calls GetResponse to send it. The
 * served task yields the raw request text once the server has written its reply.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Obratia.Soa.Net;
using Xunit;

namespace PipelineControl.Tests.Soa
{
    public class RtspWebRequestTests
    {
        /// <summary>
        /// A request to a server on 127.0.0.1 that answers with reply; served gives the request
        /// text the server read.
        /// </summary>
        private static RtspWebRequest Exchange(string reply, RtspRequestMethod method, out Task<string> served)
        {
            // Port 0 lets the system choose a free port, which is read back so the client and URI
            // use it.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            served = Task.Run(() =>
            {
                using (TcpClient peer = listener.AcceptTcpClient())
                {
                    NetworkStream stream = peer.GetStream();
                    StringBuilder request = new StringBuilder();
                    // Reading byte by byte until the blank line that closes the header block stops
                    // the server before any body, and only then does it reply.
                    while (!request.ToString().EndsWith("\r\n\r\n"))
                        request.Append((char)stream.ReadByte());
                    byte[] bytes = Encoding.ASCII.GetBytes(reply);
                    stream.Write(bytes, 0, bytes.Length);
                    listener.Stop();
                    return request.ToString();
                }
            });
            TcpClient client = new TcpClient();
            // Connecting succeeds before the task accepts, because the started listener already
            // queues incoming connections.
            client.Connect(IPAddress.Loopback, port);
            return new RtspWebRequest(method, new Uri("rtsp://127.0.0.1:" + port + "/pipeline"), client);
        }

        [Fact]
        public void DescribeGoesOutInUpperCaseAndTheReplyBringsTheSdp()
        {
            string sdp = "v=0\r\nm=video 0 TCP/RTP/AVP 96\r\na=control:video\r\n";
            Task<string> served;
            // The SDP text is ASCII, so its character count equals its byte count: 5 + 26 + 17 =
            // 48 for Content-Length.
            RtspWebRequest request = Exchange("RTSP/1.0 200 OK\r\nCSeq: 0\r\nContent-Type: application/sdp\r\nContent-Length: " + sdp.Length + "\r\n\r\n" + sdp,
                RtspRequestMethod.DESCRIBE, out served);
            // The format string and arguments are combined composite-format style; the assertion
            // below expects the expanded value.
            request.AddRequestHeader("Transport", "TCP/RTP/AVP;client_port={0}-{1};{2}{3}", 5000, 5001, "mode=", "PLAY");

            RtspWebResponse response = (RtspWebResponse)request.GetResponse();
            SdpDocument document = response.GetSdpDocument();

            string sent = served.Result;
            Assert.StartsWith("DESCRIBE rtsp://127.0.0.1:", sent);
            Assert.Contains("/pipeline RTSP/1.0\r\n", sent);
            Assert.Contains("Transport: TCP/RTP/AVP;client_port=5000-5001;mode=PLAY\r\n", sent);
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal("0", response.GetResponseHeader("CSeq"));
            Assert.Equal("video", document.GetMediaSection(SdpMediaType.Video).GetAttributeValue("control"));
        }

        [Fact]
        public void StatusLineWithoutReasonIsRejected()
        {
            Task<string> served;
            RtspWebRequest request = Exchange("RTSP/1.0 200\r\n\r\n", RtspRequestMethod.TEARDOWN, out served);

            // The status line has a code but no reason phrase, which GetResponse answers with
            // FormatException.
            Assert.Throws<FormatException>(() => request.GetResponse());
        }
    }
}
