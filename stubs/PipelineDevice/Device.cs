// Stand-in for the Pipeline capture/playout device, written from the client code (Obratia.Soa.Pipeline Client, Engine,
// PlayoutEngine; Obratia.Soa RtspWebRequest/Response, SdpDocument, RtpClient, RtpFrame, NetService; the program's
// command.cgi callers; Obratia.Soa MulticastDnsNetServiceBrowser, MulticastDNSPacket): not a rebuilt device. This
// file is the device's servers: RTSP on TCP (DESCRIBE, SETUP, PLAY, RECORD, GET_PARAMETER, TEARDOWN) and
// HTTP command.cgi, on the same handler, and its multicast DNS answers.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace PipelineDevice
{
    /// <summary>A frame a RECORD session received, with the control frame it answered.</summary>
    public class ReceivedFrame
    {
        public string Media;
        /// <summary>idle, wait, fill or sync: the state of the request.</summary>
        public string State;
        /// <summary>Time code requested, and the one the frame carries (null without smpte-tc).</summary>
        public string Requested, TimeCode;
        /// <summary>The frame's x-device-sony element, or null.</summary>
        public byte[] Sony;
        /// <summary>The deck was recording this stream (an edit between its in and out points): the frame is on tape.</summary>
        public bool Recorded;
        public byte[] Payload;
    }

    public class Device : IDisposable
    {
        public readonly Format Format;
        public readonly Deck Deck;
        public string Name = "pipeline";
        /// <summary>While set, no frame goes out; the connections stay open.</summary>
        public volatile bool Silent;
        /// <summary>The last test generator code set through command.cgi?generator=.</summary>
        public string Generator;
        /// <summary>The Transport header of the last SETUP.</summary>
        public string Transport;
        public int RtspPort, HttpPort;

        private readonly List<ReceivedFrame> received = new List<ReceivedFrame>();
        private readonly Queue<byte[]> relay = new Queue<byte[]>();
        private readonly List<TcpListener> listeners = new List<TcpListener>();
        private readonly List<Session> sessions = new List<Session>();
        private readonly Stopwatch uptime = Stopwatch.StartNew();
        private IPAddress address;
        private Socket multicastDns;
        internal long sent;

        public Device(Format format, int start)
        {
            Format = format;
            Deck = new Deck(format, start);
        }

        /// <summary>Listens for RTSP and HTTP on the address; port 0 takes a free port, a negative HTTP port none.</summary>
        public void Start(IPAddress address, int rtspPort, int httpPort)
        {
            this.address = address;
            RtspPort = Listen(address, rtspPort);
            HttpPort = httpPort < 0 ? -1 : Listen(address, httpPort);
        }

        private int Listen(IPAddress address, int port)
        {
            TcpListener listener = new TcpListener(address, port);
            listener.Start();
            listeners.Add(listener);
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        Session session = new Session(this, listener.AcceptTcpClient());
                        lock (sessions)
                            sessions.Add(session);
                        new Thread(session.Run) { IsBackground = true }.Start();
                    }
                }
                catch (SocketException) { }
                catch (ObjectDisposedException) { }
            }) { IsBackground = true }.Start();
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        /// <summary>
        /// Relays a 9-pin message from an edit controller on the device's RS-422 port: the next video
        /// frame (or control frame of a RECORD session) carries it in x-device-sony instead of the status.
        /// </summary>
        public void Relay(byte[] message)
        {
            lock (relay)
                relay.Enqueue(message);
        }

        internal byte[] TakeRelay()
        {
            lock (relay)
                return relay.Count > 0 ? relay.Dequeue() : null;
        }

        /// <summary>The frames received by RECORD sessions so far.</summary>
        public ReceivedFrame[] Received
        {
            get { lock (received) return received.ToArray(); }
        }

        internal void Keep(ReceivedFrame frame)
        {
            lock (received)
                received.Add(frame);
        }

        internal void Closed(Session session)
        {
            lock (sessions)
                sessions.Remove(session);
        }

        /// <summary>
        /// The TXT record that the static-list discovery reads (keys the program's PipelineService reads: f
        /// format, r rate, s state, v version, u uptime last).
        /// </summary>
        private string TextRecord()
        {
            string state = "I";
            lock (sessions)
                foreach (Session session in sessions)
                    if (session.Mode != null)
                        state = session.Mode == "RECORD" ? "X" : "P";
            return String.Format("f={0} r={1:0.##} s={2} v=stand-in u={3}", Format.Modulus % 30 == 0 ? "N" : "P",
                (double)Format.Clock / Format.Duration, state, (int)uptime.Elapsed.TotalSeconds);
        }

        /// <summary>
        /// Answers multicast DNS queries for _rtsp._tcp.local on the interface of this machine's
        /// address: the PTR answer, then SRV with the RTSP port, TXT with the x-txt record and A with
        /// the address it listens on. A query from port 5353 is answered to the group, any other back
        /// to its sender.
        /// </summary>
        public void AnswerMulticastDns(IPAddress interfaceAddress)
        {
            IPEndPoint group = new IPEndPoint(IPAddress.Parse("224.0.0.251"), 5353);
            multicastDns = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            multicastDns.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            multicastDns.Bind(new IPEndPoint(IPAddress.Any, 5353));
            multicastDns.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.AddMembership, new MulticastOption(group.Address, interfaceAddress));
            multicastDns.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastInterface, interfaceAddress.GetAddressBytes());
            byte[] type = DnsLabels("_rtsp._tcp.local");
            new Thread(() =>
            {
                byte[] buffer = new byte[9000];
                try
                {
                    while (true)
                    {
                        EndPoint remote = new IPEndPoint(IPAddress.Any, 0);
                        int count = multicastDns.ReceiveFrom(buffer, ref remote);
                        // A query (not a response) whose first question is the service type.
                        if (count > 12 + type.Length && (buffer[2] & 0x80) == 0 && buffer.Skip(12).Take(type.Length).SequenceEqual(type))
                            multicastDns.SendTo(DnsAnswer(), ((IPEndPoint)remote).Port == 5353 ? group : remote);
                    }
                }
                catch (SocketException) { }
                catch (ObjectDisposedException) { }
            }) { IsBackground = true }.Start();
        }

        private byte[] DnsAnswer()
        {
            MemoryStream packet = new MemoryStream();
            // Identifier 0, an authoritative response, one answer and three additional records.
            packet.Write(new byte[] { 0, 0, 0x84, 0, 0, 0, 0, 1, 0, 0, 0, 3 }, 0, 12);
            string service = Name + "._rtsp._tcp.local", host = Name + ".local";
            DnsRecord(packet, "_rtsp._tcp.local", 12, 4500, DnsLabels(service));
            DnsRecord(packet, service, 33, 120, new byte[] { 0, 0, 0, 0, (byte)(RtspPort >> 8), (byte)RtspPort }.Concat(DnsLabels(host)).ToArray());
            DnsRecord(packet, service, 16, 4500, DnsStrings(TextRecord().Split(' ')).ToArray());
            DnsRecord(packet, host, 1, 120, address.GetAddressBytes());
            return packet.ToArray();
        }

        /// <summary>A name's labels, each after its length, then the empty root label.</summary>
        private static byte[] DnsLabels(string name)
        {
            List<byte> bytes = DnsStrings(name.Split('.'));
            bytes.Add(0);
            return bytes.ToArray();
        }

        /// <summary>Each string after its length (a TXT record's data, or a name's labels).</summary>
        private static List<byte> DnsStrings(IEnumerable<string> strings)
        {
            List<byte> bytes = new List<byte>();
            foreach (string text in strings)
            {
                bytes.Add((byte)text.Length);
                bytes.AddRange(Encoding.ASCII.GetBytes(text));
            }
            return bytes;
        }

        private static void DnsRecord(MemoryStream packet, string name, int type, int ttl, byte[] data)
        {
            byte[] owner = DnsLabels(name);
            packet.Write(owner, 0, owner.Length);
            packet.Write(new byte[] { 0, (byte)type, 0, 1, (byte)(ttl >> 24), (byte)(ttl >> 16), (byte)(ttl >> 8), (byte)ttl, (byte)(data.Length >> 8), (byte)data.Length }, 0, 10);
            packet.Write(data, 0, data.Length);
        }

        /// <summary>command.cgi: x-txt, generator=code, counters, crashlog.</summary>
        internal string Command(string query)
        {
            if (query == "x-txt")
                return "<pipeline pipeline=\"" + Name + "\">" + TextRecord() + "</pipeline>";
            if (query.StartsWith("generator="))
            {
                Generator = query.Substring(10);
                return "<pipeline>OK</pipeline>";
            }
            if (query == "counters")
                return "<counters><overruns><videoqueue>0</videoqueue><audioqueue>0</audioqueue><statusqueue>0</statusqueue></overruns>" +
                    "<frames>" + Interlocked.Read(ref sent) + "</frames></counters>";
            if (query == "crashlog")
                return "No crash since start.\r\n";
            return null;
        }

        internal string Sdp(string address)
        {
            string tc = String.Format("a=extmap:1 urn:ietf:params:rtp-hdrext:smpte-tc {0}/{1}{2}\r\n", Format.Duration, Format.Modulus, Format.Drop ? "/drop" : "");
            return "v=0\r\no=- 0 0 IN IP4 " + address + "\r\ns=" + Name + "\r\nt=0 0\r\n" +
                "m=video 0 TCP/RTP/AVP 96\r\na=rtpmap:96 x-" + Format.Video + "/" + Format.Clock + "\r\na=control:video\r\n" + tc +
                "a=extmap:2 urn:x-device-sony\r\na=extmap:3 urn:x-cc\r\n" +
                "m=audio 0 TCP/RTP/AVP 97\r\na=rtpmap:97 x-pcm/" + Format.Clock + "/" + Format.Channels + "\r\na=control:audio\r\n" + tc +
                "m=application 0 TCP/RTP/AVP 98\r\na=rtpmap:98 x-atom/" + Format.Clock + "\r\na=control:application\r\n" + tc;
        }

        public void Dispose()
        {
            if (multicastDns != null)
                multicastDns.Close();
            foreach (TcpListener listener in listeners)
                listener.Stop();
            Session[] open;
            lock (sessions)
                open = sessions.ToArray();
            foreach (Session session in open)
                session.Close();
        }
    }

    /// <summary>One control connection: an RTSP session, or one HTTP request.</summary>
    internal class Session
    {
        private readonly Device device;
        private readonly TcpClient control;
        private readonly NetworkStream io;
        private readonly string id;
        private readonly Media[] media = new Media[3];
        private Thread ticker;
        private volatile bool running;
        /// <summary>PLAY or RECORD once the session runs.</summary>
        public volatile string Mode;
        private string range;

        public Session(Device device, TcpClient control)
        {
            this.device = device;
            this.control = control;
            io = control.GetStream();
            id = ((uint)Guid.NewGuid().GetHashCode()).ToString("X8");
        }

        private string ReadLine()
        {
            StringBuilder line = new StringBuilder();
            for (int c = io.ReadByte(); c != '\n'; c = io.ReadByte())
            {
                if (c < 0)
                    return null;
                if (c != '\r')
                    line.Append((char)c);
            }
            return line.ToString();
        }

        public void Run()
        {
            try
            {
                for (string line = ReadLine(); line != null; line = ReadLine())
                {
                    if (line.Length == 0)
                        continue;
                    Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    for (string header = ReadLine(); !String.IsNullOrEmpty(header); header = ReadLine())
                    {
                        int colon = header.IndexOf(':');
                        if (colon > 0)
                            headers[header.Substring(0, colon).Trim()] = header.Substring(colon + 1).Trim();
                    }
                    string length;
                    byte[] body = new byte[headers.TryGetValue("Content-Length", out length) ? Int32.Parse(length) : 0];
                    for (int n = 0; n < body.Length; )
                    {
                        int count = io.Read(body, n, body.Length - n);
                        if (count <= 0)
                            throw new IOException();
                        n += count;
                    }
                    string[] request = line.Split(' ');
                    if (request[0] == "GET")
                    {
                        Http(request[1]);
                        break;
                    }
                    Rtsp(request[0], new Uri(request[1]), headers, body);
                }
            }
            catch (IOException) { }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
            finally
            {
                Close();
            }
        }

        private void Http(string target)
        {
            int query = target.IndexOf('?');
            string body = target.StartsWith("/command.cgi?") ? device.Command(Uri.UnescapeDataString(target.Substring(query + 1))) : null;
            byte[] content = Encoding.UTF8.GetBytes(body ?? "Not Found");
            Send((body == null ? "HTTP/1.1 404 Not Found" : "HTTP/1.1 200 OK") + "\r\nContent-Type: " + (body != null && body.StartsWith("<") ? "text/xml" : "text/plain") +
                "\r\nContent-Length: " + content.Length + "\r\nConnection: close\r\n\r\n", content);
        }

        private void Send(string head, byte[] body)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(head);
            lock (io)
            {
                io.Write(bytes, 0, bytes.Length);
                if (body != null)
                    io.Write(body, 0, body.Length);
            }
        }

        private void Reply(Dictionary<string, string> request, string status, string headers, string type, byte[] body)
        {
            string cseq;
            request.TryGetValue("CSeq", out cseq);
            Send("RTSP/1.0 " + status + "\r\nCSeq: " + cseq + "\r\nSession: " + id + "\r\n" + headers +
                (body == null ? "" : "Content-Type: " + type + "\r\nContent-Length: " + body.Length + "\r\n") + "\r\n", body);
        }

        private void Rtsp(string method, Uri uri, Dictionary<string, string> headers, byte[] body)
        {
            switch (method)
            {
                case "DESCRIBE":
                    Reply(headers, "200 OK", "", "application/sdp", Encoding.ASCII.GetBytes(device.Sdp(((IPEndPoint)control.Client.LocalEndPoint).Address.ToString())));
                    break;
                case "SETUP":
                    int index = Array.IndexOf(Media.Names, uri.Segments[uri.Segments.Length - 1]);
                    string transport;
                    if (index < 0 || !headers.TryGetValue("Transport", out transport))
                    {
                        Reply(headers, "404 Not Found", "", null, null);
                        break;
                    }
                    device.Transport = transport;
                    if (media[index] != null)
                        media[index].Close();
                    media[index] = new Media(device, index, ((IPEndPoint)control.Client.LocalEndPoint).Address, transport.Contains("mode=\"RECORD\""));
                    Reply(headers, "200 OK", "Transport: " + transport + ";server_port=" + media[index].Port + "\r\n", null, null);
                    break;
                case "PLAY":
                case "RECORD":
                    headers.TryGetValue("Range", out range);
                    Mode = method;
                    Reply(headers, "200 OK", "", null, null);
                    if (ticker == null)
                    {
                        running = true;
                        ticker = new Thread(Tick) { IsBackground = true };
                        ticker.Start();
                    }
                    break;
                case "GET_PARAMETER":
                    Reply(headers, "200 OK", "", "application/x-external-sony", body.Length >= 2 ? device.Deck.Execute(body) : new byte[] { 0x11, 0x12, 0x00 });
                    break;
                case "TEARDOWN":
                    Stop();
                    Reply(headers, "200 OK", "", null, null);
                    break;
                default:
                    Reply(headers, "501 Not Implemented", "", null, null);
                    break;
            }
        }

        private string Parameter(string name)
        {
            foreach (string part in (range ?? "").Split(';'))
                if (part.StartsWith(name + "="))
                    return part.Substring(name.Length + 1);
            return null;
        }

        /// <summary>
        /// Frame count of the time base chosen in the Range of PLAY/RECORD, for the nth frame of the
        /// session at a frame of the device's clock: the tape's time code (auto, device, reference,
        /// input); with timebase=clock the UTC time of day, or the given now= (all zeros: 0), onwards;
        /// with timebase=channel1 the given local= onwards.
        /// </summary>
        private Func<long, long, long> TimeBase()
        {
            string timebase = Parameter("timebase"), start = timebase == "channel1" ? Parameter("local") : Parameter("now");
            if (timebase != "clock" && timebase != "channel1")
                return (n, frame) => device.Deck.PositionAt(frame);
            DateTime time;
            long first = start == null ? device.Format.FromTime(DateTime.UtcNow.TimeOfDay) :
                DateTime.TryParseExact(start, "yyyyMMdd'T'HHmmss'Z'", null, System.Globalization.DateTimeStyles.None, out time) ? device.Format.FromTime(time.TimeOfDay) : 0;
            return (n, frame) => first + n;
        }

        /// <summary>
        /// One frame period after another on the device's frame clock: a PLAY session sends a video,
        /// an audio and an application frame; a RECORD session sends each stream a control frame whose
        /// SSRC is the state: wait first, then fill while the time code moves on by one, idle while it
        /// stands, sync where it jumps.
        /// </summary>
        private void Tick()
        {
            Func<long, long, long> timebase = TimeBase();
            long first = device.Deck.Frame, last = -1;
            for (long frame = first; running; frame++)
            {
                for (TimeSpan due = device.Deck.Due(frame); due > TimeSpan.Zero; due = device.Deck.Due(frame))
                    Thread.Sleep((int)Math.Ceiling(due.TotalMilliseconds));
                if (device.Silent)
                    continue;
                long n = frame - first, time = timebase(n, frame);
                byte[] sony = device.TakeRelay() ?? device.Deck.Status();
                string state = Mode == "PLAY" ? null : n == 0 ? "wait" : time == last + 1 ? "fill" : time == last ? "idle" : "sync";
                last = time;
                try
                {
                    foreach (Media stream in media)
                        if (stream != null)
                            stream.Send(n, time, sony, state, frame);
                    Interlocked.Increment(ref device.sent);
                }
                catch (SocketException) { }
                catch (ObjectDisposedException) { }
            }
        }

        private void Stop()
        {
            running = false;
            if (ticker != null && ticker != Thread.CurrentThread)
                ticker.Join(2000);
            ticker = null;
            Mode = null;
            for (int i = 0; i < media.Length; i++)
            {
                if (media[i] != null)
                    media[i].Close();
                media[i] = null;
            }
        }

        public void Close()
        {
            Stop();
            control.Close();
            device.Closed(this);
        }
    }
}
