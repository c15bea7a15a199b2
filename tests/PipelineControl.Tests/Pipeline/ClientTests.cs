/*
 * Runs a scripted RTSP peer on a loopback socket to check that the client sends PLAY only after a
 * device command's reply has been read. The peer answers the first request with an SDP body and
 * reads the device command with its two body bytes. Then it signals the test and polls for one
 * second for any request arriving too early. Only after that does it reply to the command and then
 * to PLAY. The test starts PLAY on another thread once the command is known to have arrived.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Obratia.Soa.Pipeline;
using Xunit;

namespace PipelineControl.Tests.Pipeline
{
    public class ClientTests
    {
        /// <summary>
        /// Reads one byte at a time and stops at the blank line ending the header, so any body
        /// bytes stay unread in the stream.
        /// </summary>
        static string ReadRequest(NetworkStream stream)
        {
            StringBuilder request = new StringBuilder();
            while (!request.ToString().EndsWith("\r\n\r\n"))
            {
                int b = stream.ReadByte();
                if (b < 0)
                    throw new EndOfStreamException();
                request.Append((char)b);
            }
            return request.ToString();
        }

        static void Send(NetworkStream stream, string reply)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(reply);
            stream.Write(bytes, 0, bytes.Length);
        }

        // A device command sent on its own thread and a PLAY from the caller's thread share the
        // control connection: PLAY goes out only once the command's reply has been read, and
        // each gets its own reply.
        [Fact]
        public void PlayWaitsForTheReplyOfADeviceCommandInProgress()
        {
            // Port 0 lets the system choose a free port, which is then read back from
            // LocalEndpoint.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            ManualResetEvent commandSent = new ManualResetEvent(false);
            Task<bool> served = Task.Run(() =>
            {
                using (TcpClient peer = listener.AcceptTcpClient())
                {
                    // A blocked read fails after 10 seconds instead of hanging the test.
                    peer.ReceiveTimeout = 10000;
                    NetworkStream stream = peer.GetStream();
                    string sdp = "v=0\r\nm=video 0 TCP/RTP/AVP 96\r\na=control:video\r\n";
                    ReadRequest(stream);
                    // Content-Length can be sdp.Length because ASCII gives one byte per character.
                    Send(stream, "RTSP/1.0 200 OK\r\nCSeq: 0\r\nContent-Type: application/sdp\r\nContent-Length: " + sdp.Length + "\r\n\r\n" + sdp);
                    ReadRequest(stream);
                    // Consumes the two body bytes of the device command, which ReadRequest left
                    // unread.
                    stream.ReadByte();
                    stream.ReadByte();
                    commandSent.Set();
                    // Whether another request comes while the command's reply is still due.
                    bool early = peer.Client.Poll(1000000, SelectMode.SelectRead);
                    Send(stream, "RTSP/1.0 200 OK\r\nCSeq: 1\r\nContent-Length: 2\r\n\r\n\x10\x01");
                    ReadRequest(stream);
                    Send(stream, "RTSP/1.0 200 OK\r\nCSeq: 2\r\n\r\n");
                    listener.Stop();
                    return early;
                }
            });
            Client client = new Client(ProtocolType.Tcp);
            try
            {
                client.Open(new Uri("rtsp://127.0.0.1:" + port + "/pipeline"), 5000);
                DeviceMessage reply = null;
                ManualResetEvent replied = new ManualResetEvent(false);
                DeviceCommand command = new DeviceCommand(new byte[] { 32, 0 });
                command.Callback = message => { reply = message; replied.Set(); };

                Assert.True(client.SendDeviceCommandAsync(command));
                Assert.True(commandSent.WaitOne(10000));
                Task play = Task.Run(() => client.StartReceiving());

                // served.Result blocks until the peer has answered PLAY, then gives the poll's
                // outcome.
                Assert.False(served.Result);
                Assert.True(play.Wait(10000));
                Assert.True(replied.WaitOne(10000));
                Assert.True(reply.ContainsAck);
            }
            finally
            {
                // Stop runs even when an assertion fails, so the client connection is closed.
                client.Stop();
            }
        }
    }
}
