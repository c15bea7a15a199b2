// Stand-in for the Pipeline capture/playout device, written from the client code (Obratia.Soa RtpClient,
// RtpFrame, RtpPacket, RtpHeaderExtension; Obratia.Soa.Pipeline profiles, JpegVideoFrame, PlayoutEngine): not a rebuilt
// device. This file is one media stream of a session: RTP over its own TCP connection, each packet after
// a 2-byte length; frames out for PLAY, control frames out and frames in for RECORD (the pull model).
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace PipelineDevice
{
    internal class Media
    {
        /// <summary>The a=control names, in SETUP order; the index is the stream's.</summary>
        public static readonly string[] Names = { "video", "audio", "application" };
        /// <summary>Payload bytes of a packet, so that header, extension and payload stay within 65,000.</summary>
        private const int Chunk = 64000;
        private const int TimeCodeElement = 1, SonyElement = 2;

        public readonly int Port;
        private readonly Device device;
        private readonly int index;
        private readonly bool record;
        private readonly TcpListener listener;
        private readonly byte[] frame;
        /// <summary>The control frames sent, each to be completed by the frame that answers it.</summary>
        private readonly System.Collections.Generic.Queue<ReceivedFrame> requests = new System.Collections.Generic.Queue<ReceivedFrame>();
        private volatile Socket socket;
        private ushort sequence;

        /// <summary>Listens at once on a port of its own: the client connects to it right after the SETUP reply.</summary>
        public Media(Device device, int index, IPAddress address, bool record)
        {
            this.device = device;
            this.index = index;
            this.record = record;
            listener = new TcpListener(address, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            // The application frame is an empty atom container: 'atom', then its length 8, big-endian.
            frame = index == 0 ? VideoFrame(device.Format) : index == 2 ? new byte[] { 0x61, 0x74, 0x6F, 0x6D, 0, 0, 0, 8 } : null;
            new Thread(Accept) { IsBackground = true }.Start();
        }

        /// <summary>
        /// A video frame of the format: dv and plain frames are FrameSize bytes, dv beginning with a DIF
        /// header block ID (1F 07 00, then 3F at 525 lines or BF at 625); jpeg is the entropy-coded scan of
        /// a grey 4:2:2 picture with the default Huffman tables (per 16x8 block: two luma blocks of DC 0,
        /// EOB, and two chroma blocks of DC 0, EOB), which the client puts behind JPEG headers.
        /// </summary>
        private static byte[] VideoFrame(Format format)
        {
            if (format.Video != "jpeg")
            {
                byte[] bytes = new byte[format.FrameSize];
                if (format.Video == "dv")
                    new byte[] { 0x1F, 0x07, 0x00, (byte)(format.Modulus == 25 ? 0xBF : 0x3F) }.CopyTo(bytes, 0);
                return bytes;
            }
            int blocks = (format.Width / 16) * (format.Height / 8), bits = blocks * 20;
            byte[] scan = new byte[(bits + 7) / 8];
            const int pattern = 0x28A00;	// 0010 1000 1010 0000 0000 (20 bits)
            for (int i = 0; i < bits; i++)
                if ((pattern >> (19 - i % 20) & 1) != 0)
                    scan[i / 8] |= (byte)(0x80 >> i % 8);
            for (int i = bits; i < scan.Length * 8; i++)
                scan[i / 8] |= (byte)(0x80 >> i % 8);
            return scan;
        }

        private void Accept()
        {
            try
            {
                socket = listener.AcceptSocket();
                socket.NoDelay = true;
                if (record)
                    Receive();
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
            catch (IOException) { }
            finally
            {
                listener.Stop();
            }
        }

        /// <summary>The 0xBEDE header extension with the smpte-tc element and, on video, x-device-sony.</summary>
        private byte[] Extension(long time, byte[] sony)
        {
            MemoryStream elements = new MemoryStream();
            elements.WriteByte(TimeCodeElement << 4 | 7);
            elements.Write(device.Format.ToElement(time), 0, 8);
            if (sony != null)
            {
                elements.WriteByte((byte)(SonyElement << 4 | sony.Length - 1));
                elements.Write(sony, 0, sony.Length);
            }
            int words = (int)(elements.Length + 3) / 4;
            byte[] extension = new byte[4 + words * 4];
            extension[0] = 0xBE;
            extension[1] = 0xDE;
            extension[3] = (byte)words;
            elements.ToArray().CopyTo(extension, 4);
            return extension;
        }

        /// <summary>
        /// Sends frame n of this stream with the given time code, or (for a RECORD session, state set) a
        /// single-packet control frame whose SSRC is the state's four letters; the deck says whether
        /// the frame that answers it goes on tape (at this frame of its clock).
        /// </summary>
        public void Send(long n, long time, byte[] sony, string state, long tick)
        {
            Socket to = socket;
            if (to == null)
                return;
            byte[] extension = Extension(time, index == 0 ? sony : null);
            uint stamp = (uint)(n * device.Format.Duration);
            if (state != null)
            {
                lock (requests)
                    requests.Enqueue(new ReceivedFrame { Media = Names[index], State = state, Requested = device.Format.ToText(time), Recorded = device.Deck.Recording(tick, index) });
                byte[] s = Encoding.ASCII.GetBytes(state);
                Packet(to, extension, (uint)(s[0] << 24 | s[1] << 16 | s[2] << 8 | s[3]), stamp, null, null, 0, 0, true);
                return;
            }
            byte[] payload = index == 1 ? new byte[device.Format.Samples(n) * device.Format.Channels * device.Format.SampleSize] : frame;
            bool jpeg = index == 0 && device.Format.Video == "jpeg";
            for (int offset = 0; offset == 0 || offset < payload.Length; offset += Chunk)
            {
                int count = Math.Min(Chunk, payload.Length - offset);
                // RFC 2435 main header: type-specific, fragment offset, type 0 (4:2:2), Q 50, width/8, height/8.
                byte[] head = jpeg ? new byte[] { 0, (byte)(offset >> 16), (byte)(offset >> 8), (byte)offset, 0, 50,
                    (byte)(device.Format.Width / 8), (byte)(device.Format.Height / 8) } : null;
                Packet(to, offset == 0 ? extension : null, 0, stamp, head, payload, offset, count, offset + count >= payload.Length);
            }
        }

        private void Packet(Socket to, byte[] extension, uint source, uint stamp, byte[] head, byte[] payload, int offset, int count, bool marker)
        {
            int length = 12 + (extension == null ? 0 : extension.Length) + (head == null ? 0 : head.Length) + count;
            byte[] packet = new byte[2 + length];
            packet[0] = (byte)(length >> 8);
            packet[1] = (byte)length;
            packet[2] = (byte)(extension == null ? 0x80 : 0x90);
            packet[3] = (byte)((marker ? 0x80 : 0) | 96 + index);
            packet[4] = (byte)(sequence >> 8);
            packet[5] = (byte)sequence++;
            byte[] words = { (byte)(stamp >> 24), (byte)(stamp >> 16), (byte)(stamp >> 8), (byte)stamp,
                (byte)(source >> 24), (byte)(source >> 16), (byte)(source >> 8), (byte)source };
            words.CopyTo(packet, 6);
            int at = 14;
            if (extension != null)
            {
                extension.CopyTo(packet, at);
                at += extension.Length;
            }
            if (head != null)
            {
                head.CopyTo(packet, at);
                at += head.Length;
            }
            if (count > 0)
                Buffer.BlockCopy(payload, offset, packet, at, count);
            for (int sent = 0; sent < packet.Length; )
                sent += to.Send(packet, sent, packet.Length - sent, SocketFlags.None);
        }

        private static void Read(Socket from, byte[] buffer, int count)
        {
            for (int n = 0; n < count; )
            {
                int read = from.Receive(buffer, n, count - n, SocketFlags.None);
                if (read <= 0)
                    throw new IOException("end of stream");
                n += read;
            }
        }

        /// <summary>
        /// Reads the client's answers, packets up to the marker, and keeps each with the control frame
        /// it answers (they come in the order the control frames went out).
        /// </summary>
        private void Receive()
        {
            byte[] buffer = new byte[65536];
            MemoryStream payload = new MemoryStream();
            byte[] extension = null;
            while (true)
            {
                Read(socket, buffer, 2);
                int length = buffer[0] << 8 | buffer[1];
                if (length == 0)
                    return;
                Read(socket, buffer, length);
                int at = 12 + 4 * (buffer[0] & 15);
                if ((buffer[0] & 0x10) != 0)
                {
                    int size = 4 * (buffer[at + 2] << 8 | buffer[at + 3]);
                    if (payload.Length == 0 && extension == null && buffer[at] == 0xBE && buffer[at + 1] == 0xDE)
                    {
                        extension = new byte[size];
                        Buffer.BlockCopy(buffer, at + 4, extension, 0, size);
                    }
                    at += 4 + size;
                }
                payload.Write(buffer, at, length - at);
                if ((buffer[1] & 0x80) == 0)
                    continue;
                ReceivedFrame received;
                lock (requests)
                    received = requests.Count > 0 ? requests.Dequeue() : new ReceivedFrame { Media = Names[index] };
                received.Payload = payload.ToArray();
                byte[] time = Element(extension, TimeCodeElement), sony = Element(extension, SonyElement);
                if (time != null && time.Length >= 8)
                    received.TimeCode = device.Format.ToText(device.Format.FromElement(time));
                if (sony != null)
                    Array.Resize(ref sony, Math.Min(sony.Length, 2 + (sony[0] & 15)));
                received.Sony = sony;
                device.Keep(received);
                payload.SetLength(0);
                extension = null;
            }
        }

        /// <summary>The data of the first one-byte-form element with the id; zero bytes are padding.</summary>
        private static byte[] Element(byte[] extension, int id)
        {
            for (int i = 0; extension != null && i < extension.Length; )
            {
                int b = extension[i++];
                if (b == 0)
                    continue;
                int size = (b & 15) + 1;
                if (i + size > extension.Length)
                    break;
                if (b >> 4 == id)
                {
                    byte[] data = new byte[size];
                    Buffer.BlockCopy(extension, i, data, 0, size);
                    return data;
                }
                i += size;
            }
            return null;
        }

        public void Close()
        {
            listener.Stop();
            Socket s = socket;
            if (s != null)
                s.Close();
        }
    }
}
