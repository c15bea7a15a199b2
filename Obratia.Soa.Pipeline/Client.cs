/*
 * Implements an RTSP client over one TCP connection: Open resolves and connects, then sends
 * DESCRIBE to load the SDP document, and ReceiveMedia or SendMedia opens an RtpClient for one
 * media type and sends SETUP for it. StartReceiving or StartSending then sends PLAY or RECORD with
 * a Range header built from the chosen TimeBase, and Stop sends TEARDOWN and closes everything.
 * The calls must come in that order, since setup reads the SDP document and PLAY/RECORD need the
 * session id from SETUP. The Insert/Extract methods read and write RTP header extensions
 * (timecode, device messages, caption bytes), using element ids parsed from the SDP extmap lines.
 * All requests share the connection, the CSeq counter and the session id, and lock(this) keeps
 * each request paired with its reply; the event-args classes at the end only carry data.
 */
using System;
using System.IO;
using System.Threading;
using System.Net.Sockets;
using System.Net;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Runtime.CompilerServices;

using Obratia.Soa;
using Obratia.Soa.Media;
using Obratia.Soa.Net;

namespace Obratia.Soa.Pipeline
{
    /// <summary>
    /// Instances act as their own monitor: every RTSP exchange and the device command thread lock
    /// on the Client object, so outside code that locks it can stall requests.
    /// </summary>
    public class Client
    {
        private ProtocolType       protocol;
        private Uri                uri;
        private TimeBase           timebase;
        /// <summary>
        /// TCP connection carrying all RTSP traffic; a timed-out Open sets it back to null, and
        /// Stop closes it but does not clear it.
        /// </summary>
        private TcpClient          client;
        /// <summary>
        /// CSeq value for the next request; starts at 0 and only SendRequest increments it.
        /// </summary>
        private int                sequence;
        /// <summary>
        /// Offset in whole time added to every timecode that ExtractTimeCode(frame) returns;
        /// StartReceiving and StartSending reset it to zero, and only the clock-based timebases set
        /// it to something else.
        /// </summary>
        private TimeSpan           timezone = TimeSpan.Zero;
        /// <summary>
        /// Session id copied from the first SETUP reply and added to every later request; Stop
        /// sends TEARDOWN only when it is set, and nothing clears it.
        /// </summary>
        private String             session;
        /// <summary>
        /// SDP description from DESCRIBE; null until Open has finished, so ReceiveMedia and
        /// SendMedia fail if called before Open.
        /// </summary>
        private SdpDocument        document;
        /// <summary>
        /// Set only after a PLAY succeeds in StartReceiving and cleared by Stop; StartSending does
        /// not touch it.
        /// </summary>
        private bool               receiving;
        /// <summary>
        /// One entry per media type set up by ReceiveMedia or SendMedia; the Insert/Extract methods
        /// look up their element ids here by media type.
        /// </summary>
        private StreamList         streams = new StreamList();

        public Client(ProtocolType protocol)
        {
            this.protocol = protocol;
        }

        public TimeBase TimeBase
        {
            get
            {
                return timebase;
            }

            set
            {
                timebase = value;
            }
        }

        public bool IsReceiving
        {
            get
            {
                return receiving;
            }
        }

        public void Open(Uri uri)
        {
            // A timeout of 0 selects the blocking connect path with no socket timeouts set.
            this.Open(uri, 0);
        }

        public void Open(Uri uri, int timeout)
        {
            IPAddress[]           addresses;
            string                host;
            int                   port;

            this.uri = uri;

            // DnsSafeHost strips IPv6 brackets, so the value can go straight to DNS resolution.
            host  = this.uri.DnsSafeHost;

            addresses = Dns.GetHostAddresses(host);
            // All resolved addresses are given to Connect/BeginConnect, which tries them in turn;
            // an empty result is turned into an IOException here.
            if (addresses == null || addresses.Length == 0)
                throw new IOException("Unable to resolve host '" + host + "'");

            // Uri.Port is -1 when the URI gives no port and its scheme has no known default, so
            // the RTSP default port is used instead.
            port = this.uri.Port;
            if (port < 0)
                port = RtspWebRequest.DefaultPort;

            client = new TcpClient();

            if (0 == timeout)
            {
                client.Connect(addresses, port);
            }
            else
            {
                // Signalled by OnConnect when the async connect completes, whether it succeeded or
                // failed.
                AutoResetEvent opened = new AutoResetEvent(false);

                // The same value, in milliseconds, bounds each socket send and receive and the
                // wait for the connection below.
                client.ReceiveTimeout = timeout;
                client.SendTimeout    = timeout;
                client.BeginConnect(addresses, port, new AsyncCallback(OnConnect), opened);

                // A false result means the timeout expired before OnConnect ran.
                if (false == opened.WaitOne(timeout, false))
                {
                    // Closing and nulling under the lock means a late OnConnect either finishes
                    // before the close or finds client null and does nothing.
                    lock (this)
                    {
                        client.Close();
                        client = null;
                        throw new IOException("Unable to connect");
                    }
                }
            }
            
            // DESCRIBE is sent as soon as the connection exists, so a successful Open always
            // leaves the SDP document loaded.
            this.Describe();
        }

        /// <summary>
        /// Completion callback for BeginConnect; AsyncState carries the AutoResetEvent that Open is
        /// waiting on.
        /// </summary>
        private void OnConnect(IAsyncResult result)
        {
            lock (this)
            {
                // Null only after Open gave up on the wait, in which case the event is not set and
                // nobody is waiting.
                if (null != client)
                {
                    try
                    {
                        // A connect error is swallowed here and the event is still set, so Open
                        // moves on to Describe either way.
                        client.EndConnect(result);
                    }
                    catch ( Exception )
                    {
                    }
                    (result.AsyncState as AutoResetEvent).Set();
                }
            }
        }
        
        /// <summary>
        /// Order matters: each RtpClient is told it is closing, then the server gets TEARDOWN while
        /// the TCP connection is still open, and only then are the RTP clients and the connection
        /// closed.
        /// </summary>
        public void Stop()
        {
            for (int i = 0; i < streams.Count; i++)
            {
                streams[i].Client.Closing();
            }

            // Teardown catches and traces its own errors, so a failed TEARDOWN does not stop the
            // streams from being closed below.
            if (session != null)
                this.Teardown();

            for (int i = 0; i < streams.Count; i++)
            {
                streams[i].Client.Close();
            }

            // After Clear, Find returns null for every media type, so the Extract methods return
            // null and InsertTimeCode does nothing.
            streams.Clear();
            receiving = false;
            if (client != null)
            {
                client.Close();
            }
        }

        /// <summary>
        /// The stream joins the list only after SETUP and StartReceiving have succeeded; if setup
        /// throws, the list stays unchanged.
        /// </summary>
        [CLSCompliantAttribute(false)]
        public void ReceiveMedia(RtpProfile profile, RtpFrameReceived callback)
        {
            Stream        stream = new Stream(profile.MediaType);

            this.ReceiveMedia(stream, profile, callback);
            streams.Add(stream);
        }

        /// <summary>
        /// Precondition: Open has run, so the SDP document exists and the server has a media
        /// section for profile.MediaType. The SDP "control" attribute of that section is resolved
        /// against the Open URI to address the SETUP.
        /// </summary>
        [CLSCompliantAttribute(false)]
        protected void ReceiveMedia(Stream stream, RtpProfile profile, RtpFrameReceived callback)
        {
            SdpMediaSection        media = document.GetMediaSection(profile.MediaType);
            string                 path  = media.GetAttributeValue("control");
            string                 transport; 
            IPEndPoint             local;
            IPEndPoint             remote;
            Uri                    uri;

            // Protocol chosen at construction picks the transport token for the Transport header;
            // anything but TCP or UDP is refused before any socket is opened.
            switch (protocol)
            {
                case ProtocolType.Tcp: transport = "TCP/RTP/AVP"; break;
                case ProtocolType.Udp: transport = "RTP/AVP"; break;
                default: throw new NotSupportedException("Unsupported protocol");
            }

            // Port 0 lets the system pick a free local port, which is read back after Open.
            local  = new IPEndPoint(IPAddress.Any, 0);
            stream.Client = new RtpClient(profile, 0xFFFFFFFE);
            stream.Client.Open(protocol, local);
            // Video streams get a 1 MiB (0x100000) receive buffer, all others 128 KiB (0x020000).
            stream.Client.SetReceiveBufferSize(profile is VideoProfile ? 0x100000 : 0x020000);
            // The actual bound port is advertised in SETUP; with local port 50000 the header
            // carries client_port=50000-50001.
            local  = stream.Client.LocalEndPoint as IPEndPoint;

            if (null == local)
                throw new ApplicationException();

            uri    = new Uri(this.uri, path);
            // Returns the server address taken from the TCP connection plus the server_port from
            // the reply, or null if the reply has no such parameter.
            remote = this.Setup(uri, transport, "PLAY", local.Port);

            stream.Client.StartReceiving(remote, callback);

            // Element ids must be parsed into the stream before frames are handled by the
            // Insert/Extract methods.
            this.ExtractTimeCode(stream, media);
            this.ExtractSonyDevice(stream, media);
            this.ExtractCaptionData(stream, media);
        }

        /// <summary>
        /// Sends a single PLAY for the whole session, covering every stream set up so far; a second
        /// call while receiving does nothing.
        /// </summary>
        public void StartReceiving()
        {
            String              range;
            DateTime            now;

            if (receiving)
                return;

            // Cleared first so that timebases with no clock offset leave extracted timecodes
            // unshifted.
            timezone = TimeSpan.Zero;
            now      = DateTime.Now;

            // Each TimeBase maps to one Range value that starts at "npt=now-"; the clock-based
            // cases also append now/local stamps or set the timezone offset.
            switch (timebase)
            {
                case TimeBase.Auto:           range = String.Format("npt=now-;timebase=auto");  break;
                case TimeBase.Device:         range = String.Format("npt=now-;timebase=device"); break;
                case TimeBase.Reference:      range = String.Format("npt=now-;timebase=reference"); break;
                case TimeBase.Input:          range = String.Format("npt=now-;timebase=input");  break;
                case TimeBase.InternalClock:  
                    range = String.Format("npt=now-;timebase=clock"); 
                    // GetUtcOffset includes daylight saving, so in a UTC+1 zone in summer the
                    // offset is 2 hours.
                    timezone = TimeZoneInfo.Local.GetUtcOffset(now);
                    break;
                case TimeBase.Channel1:
                    // Example: local 14:30:00 in a UTC+1 zone during daylight saving; the added
                    // hour gives 15:30 local, ToUniversalTime gives now=...T133000Z, while local=
                    // carries DateTime.Now as ...T143000Z because the Z in the format is a literal
                    // character.
                    if (now.IsDaylightSavingTime())
                        now = now.AddHours(1);
                    now   = now.ToUniversalTime();
                    range = String.Format("npt=now-;timebase=channel1;now={0};local={1}", now.ToString("yyyyMMdd'T'HHmmss'Z'"), DateTime.Now.ToString("yyyyMMdd'T'HHmmss'Z'"));
                    break;
                case TimeBase.ComputerClock:
                    if (now.IsDaylightSavingTime())
                        now = now.AddHours(1);
                    now   = now.ToUniversalTime();
                    range = String.Format("npt=now-;timebase=clock;now={0};local={1}", now.ToString("yyyyMMdd'T'HHmmss'Z'"), DateTime.Now.ToString("yyyyMMdd'T'HHmmss'Z'"));
                    // Unlike InternalClock, BaseUtcOffset ignores daylight saving, so the UTC+1
                    // zone gives 1 hour all year.
                    timezone = TimeZoneInfo.Local.BaseUtcOffset;
                    break;
                case TimeBase.Zero:           
                    // Fixed all-zero stamps with a zero offset, so extracted timecodes are not
                    // shifted.
                    range = String.Format("npt=now-;timebase=clock;now=00000000T000000Z;local=00000000T000000Z");
                    timezone = new TimeSpan(0);
                    break;
                default: throw new NotSupportedException();
            }

            // Play throws on any non-OK reply, and then receiving stays false so the call can be
            // repeated.
            this.Play(range);
            receiving = true;
        }
 

        /// <summary>
        /// Sending counterpart of ReceiveMedia; the stream is added only after its SETUP in RECORD
        /// mode succeeds.
        /// </summary>
        [CLSCompliantAttribute(false)]
        public void SendMedia(RtpProfile profile, RtpSendFrame callback)
        {
            Stream        stream = new Stream(profile.MediaType);

            this.SendMedia(stream, profile, callback);
            streams.Add(stream);
        }

        /// <summary>
        /// Same steps as the receiving overload, except that the send buffer is sized, SETUP uses
        /// mode RECORD and the RtpClient starts sending to the server port.
        /// </summary>
        [CLSCompliantAttribute(false)]
        protected void SendMedia(Stream stream, RtpProfile profile, RtpSendFrame callback)
        {
            SdpMediaSection        media = document.GetMediaSection(profile.MediaType);
            string                 path = media.GetAttributeValue("control");
            string                 transport;
            IPEndPoint             local;
            IPEndPoint             remote;
            Uri                    uri;

            switch (protocol)
            {
                case ProtocolType.Tcp: transport = "TCP/RTP/AVP"; break;
                case ProtocolType.Udp: transport = "RTP/AVP"; break;
                default: throw new NotSupportedException("Unsupported protocol");
            }

            local  = new IPEndPoint(IPAddress.Any, 0);
            stream.Client = new RtpClient(profile, 0xFFFFFFFE);
            stream.Client.Open(protocol, local);
            stream.Client.SetSendBufferSize(profile is VideoProfile ? 0x100000 : 0x020000);
            local  = stream.Client.LocalEndPoint as IPEndPoint;

            if (null == local)
                throw new ApplicationException();

            uri    = new Uri(this.uri, path);
            remote = this.Setup(uri, transport, "RECORD", local.Port);

            stream.Client.StartSending(remote, callback);

            ExtractTimeCode(stream, media);
            ExtractSonyDevice(stream, media);
            ExtractCaptionData(stream, media);
        }

        /// <summary>
        /// Builds the same Range values and timezone offsets as StartReceiving but sends RECORD;
        /// there is no guard against a second call and the receiving flag is not set.
        /// </summary>
        public void StartSending()
        {
            String              range;
            DateTime            now;

            timezone = TimeSpan.Zero;
            now = DateTime.Now;

            switch (timebase)
            {
                case TimeBase.Auto:           range = String.Format("npt=now-;timebase=auto"); break;
                case TimeBase.Device:         range = String.Format("npt=now-;timebase=device"); break;
                case TimeBase.Reference:      range = String.Format("npt=now-;timebase=reference"); break;
                case TimeBase.Input:          range = String.Format("npt=now-;timebase=input"); break;
                case TimeBase.InternalClock:  
                    range = String.Format("npt=now-;timebase=clock"); 
                    timezone = TimeZoneInfo.Local.GetUtcOffset(now);
                    break;
                case TimeBase.Channel1:
                    if (now.IsDaylightSavingTime())
                        now = now.AddHours(1);
                    now   = now.ToUniversalTime();
                    range = String.Format("npt=now-;timebase=channel1;now={0};local={1}", now.ToString("yyyyMMdd'T'HHmmss'Z'"), DateTime.Now.ToString("yyyyMMdd'T'HHmmss'Z'"));
                    break;
                case TimeBase.ComputerClock:  
                    if (now.IsDaylightSavingTime())
                        now = now.AddHours(1);
                    now   = now.ToUniversalTime();
                    range = String.Format("npt=now-;timebase=clock;now={0};local={1}", now.ToString("yyyyMMdd'T'HHmmss'Z'"), DateTime.Now.ToString("yyyyMMdd'T'HHmmss'Z'"));
                    timezone = TimeZoneInfo.Local.BaseUtcOffset;
                    break;
                case TimeBase.Zero:           
                    range = String.Format("npt=now-;timebase=clock;now=00000000T000000Z;local=00000000T000000Z");
                    timezone = new TimeSpan(0);
                    break;
                default: throw new NotSupportedException();
            }

            this.Record(range);
        }

        
        /// <summary>
        /// Sends the command bytes in a GET_PARAMETER body and wraps the reply body. The lock
        /// serialises device commands with each other, with the async path and with the other
        /// requests.
        /// </summary>
        public DeviceMessage SendDeviceCommand(DeviceCommand command)
        {
            Byte []                 request;
            DeviceMessage           message;

            lock (this)
            {
                request  = this.GetParameter(command.Message, "application/x-external-sony");
                message  = new DeviceMessage(request);
            }
 
            return message;
        }

        /// <summary>
        /// Returns false without doing anything when another thread holds the client lock at this
        /// moment; otherwise the command runs on a new thread and true means only that the thread
        /// was started.
        /// </summary>
        public Boolean SendDeviceCommandAsync(DeviceCommand command)
        {
            if (!Monitor.TryEnter(this))
                return false;
            try
            {
                // The lock is released right after Start, so the new thread competes for it again
                // in SendDeviceCommandThread.
                System.Threading.Thread thread = new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(SendDeviceCommandThread));
                thread.Start(command);
            }
            finally
            {
                Monitor.Exit(this);
            }
            return true;
        }

        /// <summary>
        /// Runs on the thread started by SendDeviceCommandAsync and reports through
        /// command.Callback: the reply on success, null on any exception, and nothing when there is
        /// no callback.
        /// </summary>
        private void SendDeviceCommandThread(Object parameter)
        {            
            DeviceCommand           command;
            DeviceMessageReceived   callback;

            // Monitor is re-entrant, so the nested lock inside SendDeviceCommand succeeds on this
            // thread; the callback is also invoked while the lock is held.
            Monitor.Enter(this);
            try
            {
                command  = parameter as DeviceCommand;
                if (null == command)
                    return;
                callback = command.Callback;
                try
                {
                    DeviceMessage message = this.SendDeviceCommand(command);
                    if (null == callback)
                        return;
                    callback(message);
                }
                catch (Exception)
                {
                    // Any failure in the exchange is reported as a null message rather than
                    // rethrown, because nothing on this thread could catch it.
                    if (null == callback)
                        return;
                    callback(null);
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }


        /// <summary>
        /// Reads the RTP clock rate from rtpmap and the timecode element id, duration, modulus and
        /// drop flag from the smpte-tc extmap. Without an rtpmap the method returns before the -1
        /// reset, so TimeCodeElement keeps the new Stream's default of 0.
        /// </summary>
        private void ExtractTimeCode(Stream stream, SdpMediaSection media)
        {
            String            map;
            int               start;
            int               finish;

            map    = media.GetAttributeValue("rtpmap");
            if (null == map)
                return;
            // Example: "96 H264/90000" gives start at the character after '/', finish at the end
            // of the string, and Scale 90000; "97 L16/48000/2" stops at the second '/' and gives
            // 48000.
            start  = map.IndexOf('/');
            if (-1 == start)
                throw new FormatException("rtpmap: attribute not formatted according to RFC.");
            finish = map.IndexOf('/', ++start);
            if (-1 == finish)
                finish = map.Length;
            stream.Scale = Int64.Parse(map.Substring(start, finish - start));

            List<SdpRecord>   maps = media.GetAttributes("extmap");

            stream.TimeCodeElement = -1;
            // Every matching extmap overwrites the values, so with several timecode entries the
            // last one wins.
            for (int i = 0; i < maps.Count; i++)
            {
                map = maps[i].GetAttributeValue();
                if (map != null && map.Contains("urn:ietf:params:rtp-hdrext:smpte-tc"))
                {
                    // Example: "1 urn:ietf:params:rtp-hdrext:smpte-tc 3003/30/drop" gives element
                    // 1 (text before the first space), Duration 3003 (from after the last space up
                    // to '/'), Modulus 30, and Drop true.
                    finish = map.IndexOf(' ');
                    if (-1 == finish)
                        throw new FormatException("extmap: attribute not formatted according to draft-ietf-avt-smpte.");
                    stream.TimeCodeElement =  Int32.Parse(map.Substring(0, finish));

                    start  = map.LastIndexOf(' ');
                    if (-1 == start)
                        throw new FormatException("extmap: attribute not formatted according to draft-ietf-avt-smpte.");
                    finish = map.IndexOf('/', ++start);
                    if (-1 == finish)
                        throw new FormatException("extmap: attribute not formatted according to draft-ietf-avt-smpte.");
                    stream.Duration = Int64.Parse(map.Substring(start, finish - start));

                    start  = finish;
                    finish = map.IndexOf('/', ++start);
                    if (-1 == finish)
                        finish = map.Length;
                    stream.Modulus  = Int32.Parse(map.Substring(start, finish - start));

                    // Only the initial drop setting comes from SDP; ExtractTimeCode(frame)
                    // overwrites it whenever a frame signals otherwise.
                    stream.Drop     = map.Contains("/drop");
                    System.Diagnostics.Trace.WriteLineIf(Namespace.TraceVerbose, String.Format("{0}/{1}/{2}/{3}", stream.Scale, stream.Duration, stream.Modulus, stream.Drop ? "drop" : "non-drop"), "Client.ExtractTimeCode");
                }
            }
        }

        /// <summary>
        /// Precondition: a stream for the frame's media type has been set up; unlike the timecode
        /// methods, the result of Find is used without a null check.
        /// </summary>
        public void InsertDeviceMessage(RtpFrame frame, DeviceMessage deviceMessage)
        {
            Stream          stream = streams.Find(frame.MediaType);
            frame.HeaderExtension.AddExtension(deviceMessage.Message, stream.SonyDeviceElement);
        }

        /// <summary>
        /// Packs the frame's timecode into eight bytes, two per field (frames, seconds, minutes,
        /// hours), with the low four bits in the first byte of each pair and the remaining bits in
        /// the second.
        /// </summary>
        public void InsertTimeCode(RtpFrame frame)
        {
            // A clone is used so that reading the timecode's fields here leaves the frame's own
            // TimeCode unchanged.
            TimeCode        tmp    = frame.TimeCode.Clone();
            Stream          stream = streams.Find(frame.MediaType);

            // Frames whose media type has no set-up stream are left without a timecode extension.
            if (null == stream)
                return;

            TimeCodeTime    time   = tmp.ToTimeCodeTime();
            bool            even   = false;

            // At 40 or more frames per modulus only half the frame number fits, so it is halved
            // and the dropped low bit travels in a flag; for example frame 49 at modulus 50 sends
            // 24 with the flag set, and ExtractTimeCode(frame) rebuilds 24*2+1 = 49.
            if (stream.Modulus >= 40)
            {
                even              = (time.Frames & 1) == 1;
                time.Frames       = (Byte)(tmp.Frames / 2);
            }

            // Fields are converted with BinaryToDecimal before packing, and ExtractTimeCode(frame)
            // reverses this.
            time.Frames       = TimeCode.BinaryToDecimal(time.Frames);
            time.Seconds      = TimeCode.BinaryToDecimal(time.Seconds);
            time.Hours        = TimeCode.BinaryToDecimal(time.Hours);
            time.Minutes      = TimeCode.BinaryToDecimal(time.Minutes);

            byte[] bits = new byte[8];
            // A converted value of 0x23 is split into 0x03 in the first byte and 0x02 in the
            // second; frames and hours keep two high bits, seconds and minutes three.
            bits[0 * 2 + 0] =                (Byte)((((time.Frames                ) & 0x000F)       )); 
            bits[0 * 2 + 1] =                (Byte)((((time.Frames  >>  4         ) & 0x0003) | 0x0) );
            // Bit value 4 in the second frames byte carries the drop-frame flag and is read back
            // in ExtractTimeCode(frame).
            if (tmp.DropFrame)
                bits[0 * 2 + 1] |= 4;

            bits[1 * 2 + 0] =                (Byte)((((time.Seconds               ) & 0x000F)       ));
            bits[1 * 2 + 1] =                (Byte)((((time.Seconds >>  4         ) & 0x0007) | 0x0) );
            // Bit value 8 in the second seconds byte carries the low frame bit removed by the
            // halving above.
            if (even)
                bits[1 * 2 + 1] |= 8;

            bits[2 * 2 + 0] =                (Byte)((((time.Minutes               ) & 0x000F)       ));
            bits[2 * 2 + 1] =                (Byte)((((time.Minutes >>  4         ) & 0x0007) | 0x0) );

            bits[3 * 2 + 0] =                (Byte)((((time.Hours                 ) & 0x000F)       ));
            bits[3 * 2 + 1] =                (Byte)((((time.Hours   >>  4         ) & 0x0003) | 0x0) );

            frame.HeaderExtension.AddExtension(bits, stream.TimeCodeElement);
        }

        /// <summary>
        /// Unpacks the eight-byte layout written by InsertTimeCode; returns null when the media
        /// type has no stream or the frame lacks the timecode element.
        /// </summary>
        public TimeCode ExtractTimeCode(RtpFrame frame)
        {
            Stream          stream = streams.Find(frame.MediaType);

            if (null == stream)
                return null;

            Byte []         bits   = frame.HeaderExtension.GetExtension(stream.TimeCodeElement);

            if (null == bits)
                return null;

            TimeCodeTime          tmp    = new TimeCodeTime();
            TimeCode              time;
                                  // Each field is rebuilt from its two bytes using the same bit
                                  // widths as InsertTimeCode, so 0x03 and 0x02 give 0x23.
                                  tmp.Frames  = (Byte)(((bits[0 * 2 + 1] & 0x3) << 4) | ((bits[0 * 2 + 0] & 0xF)));
                                  tmp.Seconds = (Byte)(((bits[1 * 2 + 1] & 0x7) << 4) | ((bits[1 * 2 + 0] & 0xF)));
                                  tmp.Minutes = (Byte)(((bits[2 * 2 + 1] & 0x7) << 4) | ((bits[2 * 2 + 0] & 0xF)));
                                  tmp.Hours   = (Byte)(((bits[3 * 2 + 1] & 0x3) << 4) | ((bits[3 * 2 + 0] & 0xF)));

            // The drop flag carried in a frame overrides the SDP setting and stays in the stream
            // for later frames.
            Boolean               drop   = (bits[0 * 2 + 1] & 0x4) != 0 ? true : false;
            if (drop != stream.Drop)
            {
                System.Diagnostics.Trace.WriteLineIf(Namespace.TraceVerbose, String.Format("stream now signaling {0} frame format.", drop ? "drop" : "non-drop"), "Client.ExtractTimeCode");
                stream.Drop = drop;
            }

            // Reverses the halving done in InsertTimeCode: converted back, doubled, plus one when
            // the flag bit is set, then converted again.
            if (stream.Modulus >= 40)
            {
                tmp.Frames  = TimeCode.DecimalToBinary(tmp.Frames);
                tmp.Frames  = (Byte)(tmp.Frames * 2);
                Boolean even = (bits[1 * 2 + 1] & 0x8) != 0 ? true : false;
                if (even)
                    tmp.Frames  = (Byte)(tmp.Frames + 1);
                tmp.Frames  = TimeCode.BinaryToDecimal(tmp.Frames);
            }

            // Hours past 23 wrap by subtracting 24 once, so 25 becomes 1.
            tmp.Hours       = TimeCode.DecimalToBinary(tmp.Hours);
            if (tmp.Hours > 23)
                tmp.Hours   = (Byte)(tmp.Hours - 24);
            tmp.Hours       = TimeCode.BinaryToDecimal(tmp.Hours);

            // Scale, duration and modulus come from the stream's SDP values, and drop from the
            // latest frame.
            time            = TimeCode.FromDecimal(tmp, stream.Scale, stream.Duration, stream.Modulus, stream.Drop);
            // The offset set by StartReceiving/StartSending is applied in seconds; a BaseUtcOffset
            // of 1 hour passes 3600.
            time.AddSeconds(timezone.TotalSeconds);

            return time;
        }

        /// <summary>
        /// Finds the device-message element id from the device extmap; -1 remains when no line
        /// matches, and the last matching line wins.
        /// </summary>
        private void ExtractSonyDevice(Stream stream, SdpMediaSection media)
        {
            List<SdpRecord>   maps = media.GetAttributes("extmap");

            stream.SonyDeviceElement = -1;
            for (int i = 0; i < maps.Count; i++)
            {
                String       map    = maps[i].GetAttributeValue();
                if (map != null && map.Contains("x-device-sony"))
                {
                    int    start  = map.IndexOf(' ');
                    if (-1 == start)
                        throw new FormatException();
                    // The element id is the number before the first space of the extmap value, as
                    // in "3 x-device-..." giving 3.
                    stream.SonyDeviceElement = Int32.Parse(map.Substring(0, start));
                    System.Diagnostics.Trace.WriteLineIf(Namespace.TraceVerbose, String.Format("{0}", stream.SonyDeviceElement), "Client.ExtractSonyDevice");
                }
            }
        }

        /// <summary>
        /// Returns the raw device-message extension wrapped in a DeviceMessage, or null when there
        /// is no stream or the frame lacks that element.
        /// </summary>
        public DeviceMessage ExtractSonyDevice(RtpFrame frame)
        {
            Stream          stream = streams.Find(frame.MediaType);

            if (null == stream)
                return null;

            Byte []         bits   = frame.HeaderExtension.GetExtension(stream.SonyDeviceElement);

            if (null == bits)
                return null;

            DeviceMessage   message = new DeviceMessage(bits);

            return message;
        }

        /// <summary>
        /// Same parsing as for the device element, but matching "x-cc" and storing the caption
        /// element id; -1 when none is found.
        /// </summary>
        private void ExtractCaptionData(Stream stream, SdpMediaSection media)
        {
            List<SdpRecord>   maps = media.GetAttributes("extmap");

            stream.ClosedCaptionElement = -1;
            for (int i = 0; i < maps.Count; i++)
            {
                String       map    = maps[i].GetAttributeValue();
                if (map != null && map.Contains("x-cc"))
                {
                    int    start  = map.IndexOf(' ');
                    if (-1 == start)
                        throw new FormatException();
                    stream.ClosedCaptionElement = Int32.Parse(map.Substring(0, start));
                    System.Diagnostics.Trace.WriteLineIf(Namespace.TraceVerbose, String.Format("{0}", stream.ClosedCaptionElement), "Client.ExtractClosedCaption");
                }
            }
        }

        /// <summary>
        /// Returns the caption extension bytes unchanged, or null when the media type has no
        /// stream; no decoding is done here.
        /// </summary>
        public Byte [] ExtractCaptionData(RtpFrame frame)
        {
            Stream          stream = streams.Find(frame.MediaType);

            if (null == stream)
                return null;

            Byte []         bits   = frame.HeaderExtension.GetExtension(stream.ClosedCaptionElement);

            return bits;
        }

        /// <summary>
        /// Runs under the lock so the DESCRIBE and its reply are not mixed with another thread's
        /// request; the SDP document is replaced only when the reply is 200 OK.
        /// </summary>
        protected void Describe()
        {
            lock (this)
            {
                RtspWebRequest      request = new RtspWebRequest(RtspRequestMethod.DESCRIBE, uri, client);

                request.AddRequestHeader("Accept", "application/sdp");

                this.SendRequest(request);

                RtspWebResponse     response = this.ReceiveResponse(request);
                document = response.GetSdpDocument();
            }
        }

        /// <summary>
        /// Builds the Transport header before taking the lock, then sends the SETUP and reads the
        /// reply under it; the lock is not held while the reply headers are parsed.
        /// </summary>
        protected IPEndPoint Setup(Uri uri, String transport, String mode, int port)
        {
            RtspWebRequest      request = new RtspWebRequest(RtspRequestMethod.SETUP, uri, client);
            RtspWebResponse     response;

            // Example: TCP, PLAY and port 50000 give
            // TCP/RTP/AVP;unicast;mode="PLAY";client_port=50000-50001;extmap=urn:ietf:params:rtp-hdrext:smpte-tc.
            request.AddRequestHeader("Transport", "{0};unicast;mode=\"{1}\";client_port={2}-{3};extmap=urn:ietf:params:rtp-hdrext:smpte-tc",  transport, mode, port, port + 1);

            lock (this)
            {
                this.SendRequest(request);

                response = this.ReceiveResponse(request);
                // Only the first SETUP sets the session, so all later streams join it and every
                // later request carries it.
                if (null == session)
                    session = response.GetResponseHeader("Session");
            }

            WebHeader           header   = response.GetWebHeader("Transport");
            if (null == header)
                return null;

            // The first Transport value that has a server_port parameter decides the result.
            for (int i = 0; i < header.ValueCount; i++)
            {
                WebHeader.WebHeaderParameter                serverPort = header[i].GetParameter("server_port");
                if (null != serverPort)
                {
                    // The server host is taken from the RTSP connection's remote end, not from the
                    // Transport header, so RTP goes to the same address as the control connection.
                    IPEndPoint          local = client.Client.RemoteEndPoint as IPEndPoint;
                    return new IPEndPoint(local.Address, serverPort.ToInt32());
                }
            }

            return null;
        }

        /// <summary>
        /// The PLAY reply is read and discarded; its only effect is the exception ReceiveResponse
        /// throws for a non-OK status.
        /// </summary>
        protected void Play(String range)
        {
            lock (this)
            {
                RtspWebRequest      request = new RtspWebRequest(RtspRequestMethod.PLAY, uri, client);
 
                request.AddRequestHeader("Range", range);

                this.SendRequest(request);

                this.ReceiveResponse(request);             
            }
        }

        /// <summary>
        /// Same exchange as Play but with the RECORD method, used by StartSending.
        /// </summary>
        protected void Record(String range)
        {
            lock (this)
            {
                RtspWebRequest      request = new RtspWebRequest(RtspRequestMethod.RECORD, uri, client);
 
                request.AddRequestHeader("Range", range);

                this.SendRequest(request);

                this.ReceiveResponse(request);             
            }
        }

        /// <summary>
        /// Sends the content as a GET_PARAMETER body and returns the reply body; it takes no lock
        /// itself and relies on the caller, as SendDeviceCommand does, to hold the client lock.
        /// </summary>
        protected Byte [] GetParameter(Byte [] content, String type)
        {
            RtspWebRequest      request = new RtspWebRequest(RtspRequestMethod.GET_PARAMETER, uri, client);
            System.IO.Stream    stream;
            
            request.ContentType         = type; 
            // A null content fails here with a NullReferenceException before anything is sent.
            request.ContentLength       = content.LongLength;
            this.SendRequest(request);

            // Headers are added by SendRequest first, and the body is written to the request
            // stream before the reply is read.
            stream = request.GetRequestStream();
            stream.Write(content, 0, content.Length);

            RtspWebResponse     response = this.ReceiveResponse(request);
           

            stream = response.GetResponseStream();
            using (MemoryStream received = new MemoryStream())
            {
                Byte []         buffer    = new Byte[4096];
                // Reads exactly ContentLength bytes in chunks of at most 4096; 10000 bytes arrive
                // as 4096, 4096 and 1808, and a length of 0 or less returns an empty array.
                long            remaining = response.ContentLength;

                while (remaining > 0)
                {
                    int         count     = stream.Read(buffer, 0, (int)Math.Min(buffer.Length, remaining));
                    // An early end of the stream stops the loop, so the result can be shorter than
                    // ContentLength.
                    if (count <= 0)
                        break;
                    received.Write(buffer, 0, count);
                    remaining -= count;
                }

                // The content parameter is reused to hold the reply bytes that are returned.
                content                   = received.ToArray();
            }

            return content;
        }

        /// <summary>
        /// Any failure, including a non-OK reply, is only traced, so Stop always goes on to close
        /// the streams.
        /// </summary>
        protected void Teardown()
        {
            try
            {
                lock (this)
                {
                    RtspWebRequest      request = new RtspWebRequest(RtspRequestMethod.TEARDOWN, uri, client);

                    this.SendRequest(request);

                    this.ReceiveResponse(request);
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLineIf(Namespace.TraceVerbose, String.Format("exception: {0}", ex), "Client.Teardown");
            }
        }

        /// <summary>
        /// The name is misleading: this only adds the Session and CSeq headers, and the request is
        /// actually sent by GetResponse or GetRequestStream. CSeq starts at 0 and goes up once per
        /// request. Callers hold the client lock from here until the reply is read, so requests
        /// from the device command thread and from the caller's thread do not interleave.
        /// </summary>
        private void SendRequest(RtspWebRequest request)
        {
            if (session != null)
                request.AddRequestHeader("Session", session);

            request.AddRequestHeader("CSeq", "{0}", sequence++);
        }

        /// <summary>
        /// Pairs with SendRequest: it sends the request and waits for the reply, then turns a reply
        /// of the wrong type into ReceiveFailure and any status but 200 OK into ProtocolError with
        /// the response attached.
        /// </summary>
        private RtspWebResponse ReceiveResponse(RtspWebRequest request)
        {
            RtspWebResponse     response = request.GetResponse() as RtspWebResponse;

            if (null == response)
                throw new WebException("RtspWebResponse", new NullReferenceException(), WebExceptionStatus.ReceiveFailure, null);

            if (response.StatusCode != HttpStatusCode.OK)
                throw new WebException(response.StatusMessage, null, WebExceptionStatus.ProtocolError, response);

            return response;
        }

        /// <summary>
        /// Per-media-type state: the RtpClient plus the SDP-derived values that the Insert/Extract
        /// methods need for header extensions.
        /// </summary>
        public class Stream
        {
            private SdpMediaType type;
            private RtpClient    client;
            /// <summary>
            /// Header-extension element ids for timecode, device messages and captions; the parsing
            /// methods set them to -1 when the SDP has no matching extmap.
            /// </summary>
            private int          timecode;
            private int          sony;
            private int          caption;
            /// <summary>
            /// Clock rate from rtpmap, for example 90000.
            /// </summary>
            private long         scale;
            /// <summary>
            /// Duration, modulus and drop come from the smpte-tc extmap value, as in 3003/30/drop;
            /// drop is later updated from incoming frames.
            /// </summary>
            private long         duration;
            private int          modulus;
            private bool         drop;

            public Stream(SdpMediaType type)
            {
                this.type = type;
            }

            public SdpMediaType MediaType
            {
                get
                {
                    return type;
                }
            }

            public RtpClient Client
            {
                get
                {
                    return client;
                }
                set
                {
                    client = value;
                }
            }

            public int TimeCodeElement
            {
                get
                {
                    return timecode;
                }
                set
                {
                    timecode = value;
                }
            }

            public int SonyDeviceElement
            {
                get
                {
                    return sony;
                }
                set
                {
                    sony = value;
                }
            }

            public int ClosedCaptionElement
            {
                get
                {
                    return caption;
                }
                set
                {
                    caption = value;
                }
            }

            public long Scale
            {
                get
                {
                    return scale;
                }
                set
                {
                    scale = value;
                }
            }

            public long Duration
            {
                get
                {
                    return duration;
                }
                set
                {
                    duration = value;
                }
            }

            public int Modulus
            {
                get
                {
                    return modulus;
                }
                set
                {
                    modulus = value;
                }
            }

            public bool Drop
            {
                get
                {
                    return drop;
                }
                set
                {
                    drop = value;
                }
            }
        }

        /// <summary>
        /// Keeps Client.Stream entries in the order they were set up.
        /// </summary>
        protected class StreamList : List<Client.Stream>
        {
            public StreamList()
            {
            }

            /// <summary>
            /// Linear search that returns the first stream of the type, or null; if a media type is
            /// set up twice, the first entry is the one used.
            /// </summary>
            public Client.Stream Find(SdpMediaType type)
            {
                foreach (Client.Stream stream in this)
                    if (stream.MediaType == type)
                        return stream;
                return null;
            }
        }
    }

    /// <summary>
    /// Carries an engine state and an operation; the parameterless constructor leaves both at their
    /// default values.
    /// </summary>
    public class EngineEventArgs : EventArgs
    {
        private EngineState             state;
        private EngineOperation         operation;

        public EngineEventArgs()
        {
        }

        public EngineEventArgs(EngineState state, EngineOperation operation)
        {
            this.state     = state;
            this.operation = operation;
        }

        public EngineState State
        {
            get
            {
                return state;
            }
            set
            {
                state = value;
            }
        }

        public EngineOperation Operation
        {
            get
            {
                return operation;
            }
            set
            {
                operation = value;
            }
        }
    }

    /// <summary>
    /// Derived event types build on this: the one-argument constructor leaves Time null, and both
    /// constructors leave State and Operation at their defaults.
    /// </summary>
    public class ClipEventArgs : EngineEventArgs
    {
        private Clip                clip;
        private TimeCode            time;

        public ClipEventArgs(Clip clip)
        {
            this.clip = clip;
        }

        public ClipEventArgs(Clip clip, TimeCode time)
        {
            this.clip = clip;
            this.time = time;
        }

        public Clip Clip
        {
            get
            {
                return clip;
            }
            set
            {
                clip = value;
            }
        }

        public TimeCode Time
        {
            get
            {
                return time;
            }
            set
            {
                time = value;
            }
        }
    }

    public class ClipOpenEventArgs : ClipEventArgs
    {
        public ClipOpenEventArgs(Clip clip, TimeCode time) : base(clip, time)
        {

        }
    }

    public class ClipCloseEventArgs : ClipEventArgs
    {
        public ClipCloseEventArgs(Clip clip, TimeCode time) : base(clip, time)
        {

        }
    }

    /// <summary>
    /// Adds the exception that caused the clip error to the clip and time.
    /// </summary>
    public class ClipErrorEventArgs : ClipEventArgs
    {
        private Exception exception;

        public ClipErrorEventArgs(Clip clip, TimeCode time, Exception exception) : base(clip, time)
        {
            this.exception = exception;
        }

        public Exception Exception
        {
            get
            {
                return exception;
            }
            set
            {
                exception = value;
            }
        }
    }

    /// <summary>
    /// Uses the clip-only base constructor, so Time is always null for this event.
    /// </summary>
    public class ClipModifiedEventArgs : ClipEventArgs
    {
        public ClipModifiedEventArgs(Clip clipModified) : base(clipModified)
        {

        }
    }

}
