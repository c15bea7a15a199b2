using System;
using System.IO;
using Obratia.Soa.IO;

namespace Obratia.Soa.Net
{
    /// <summary>
    /// One RTP packet (RFC 3550) in its own buffer: the fixed 12-byte header, contributing
    /// sources, the optional header extension and the payload. Read parses the first Length bytes
    /// of the buffer; Write serialises the fields into the buffer and sets Length.
    /// </summary>
    [CLSCompliant(false)]
    public class RtpPacket
    {
        private byte[] buffer;
        private int length;
        private int version = 2;
        private bool padded;
        private bool extended;
        private int contributions;
        private bool marker;
        private int type;
        private ushort sequence;
        private uint time;
        private uint source;
        private RtpExtension extension;
        private RtpPayload payload;

        public RtpPacket()
            : this(new RtpPayload())
        {
        }

        public RtpPacket(RtpPayload payload)
        {
            // Large enough for any packet whose 16-bit length prefix RtpClient reads.
            this.buffer = new byte[65536];
            this.extension = new RtpExtension();
            this.payload = payload;
        }

        public byte[] Buffer
        {
            get { return buffer; }
        }

        public int Length
        {
            get { return length; }
            set { length = value; }
        }

        public int ProtocolVersion
        {
            get { return version; }
            set { version = value; }
        }

        public bool IsPadded
        {
            get { return padded; }
            set { padded = value; }
        }

        public bool IsExtended
        {
            get { return extended; }
            set { extended = value; }
        }

        public int ContributionCount
        {
            get { return contributions; }
            set { contributions = value; }
        }

        public bool IsMarker
        {
            get { return marker; }
            set { marker = value; }
        }

        public int PayloadType
        {
            get { return type; }
            set { type = value; }
        }

        public ushort SequenceNumber
        {
            get { return sequence; }
            set { sequence = value; }
        }

        public uint TimeStamp
        {
            get { return time; }
            set { time = value; }
        }

        public uint SynchronizationSource
        {
            get { return source; }
            set { source = value; }
        }

        public RtpExtension Extension
        {
            get { return extension; }
        }

        public RtpPayload Payload
        {
            get { return payload; }
        }

        /// <summary>
        /// Bytes before the payload: 12, four per contributing source, and the extension with its
        /// 4-byte head when the extension bit is set.
        /// </summary>
        public int GetHeaderLength()
        {
            return 12 + 4 * contributions + (extended ? 4 + extension.Length : 0);
        }

        public void Read()
        {
            MemoryStream stream = new MemoryStream(buffer, 0, length, false, true);
            System.IO.BinaryReader reader = new Obratia.Soa.IO.BinaryReader(stream, ByteOrder.BigEndian);

            byte first = reader.ReadByte();
            byte second = reader.ReadByte();
            version = first >> 6;
            padded = (first & 0x20) != 0;
            extended = (first & 0x10) != 0;
            contributions = first & 0x0F;
            marker = (second & 0x80) != 0;
            type = second & 0x7F;
            sequence = reader.ReadUInt16();
            time = reader.ReadUInt32();
            source = reader.ReadUInt32();

            // The contributing sources are not kept.
            if (12 + 4 * contributions > length)
            {
                throw new EndOfStreamException();
            }
            stream.Seek(4 * contributions, SeekOrigin.Current);

            extension.Read(this, stream);
            payload.Read(this, stream);
        }

        public void Write()
        {
            MemoryStream stream = new MemoryStream(buffer, 0, buffer.Length, true, true);
            System.IO.BinaryWriter writer = new Obratia.Soa.IO.BinaryWriter(stream, ByteOrder.BigEndian);

            writer.Write((byte)((version << 6) | (padded ? 0x20 : 0) | (extended ? 0x10 : 0) | (contributions & 0x0F)));
            writer.Write((byte)((marker ? 0x80 : 0) | (type & 0x7F)));
            writer.Write(sequence);
            writer.Write(time);
            writer.Write(source);
            // No contributing sources are kept, so their slots go out as zeros.
            writer.Write(new byte[4 * contributions]);
            writer.Flush();

            extension.Write(this, stream);
            payload.Write(this, stream);
            length = (int)stream.Position;
        }
    }
}
