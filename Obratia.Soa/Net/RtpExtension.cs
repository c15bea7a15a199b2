/*
 * Holds an RTP header extension as a 16-bit identifier plus a view into a byte array, given by
 * buffer, offset and length. Read parses the extension from a big-endian stream positioned just
 * after the fixed header, and Write emits it in the same layout. Both do nothing unless the packet
 * is flagged as extended. SetExtension lets callers point the view at their own data and enforces
 * the 32-bit word alignment that Write's word count relies on.
 */
using System;
using Obratia.Soa.IO;

namespace Obratia.Soa.Net
{
    public class RtpExtension
    {
        private ushort identifier;
        private byte[] buffer;
        private int offset;
        private int length;

        public RtpExtension()
        {
        }

        public ushort Identifier
        {
            get { return identifier; }
            set { identifier = value; }
        }

        public virtual byte[] Buffer
        {
            get
            {
                return buffer;
            }
        }

        public virtual int Offset
        {
            get
            {
                return offset;
            }
        }

        public virtual int Length
        {
            get
            {
                return length;
            }
        }

        public void SetExtension(byte[] buffer, int offset, int length)
        {
            if (buffer == null)
            {
                throw new ArgumentNullException();
            }

            if (length < 0)
            {
                throw new ArgumentOutOfRangeException();
            }

            if (length % 4 != 0)
            {
                // Length must be whole 32-bit words because the wire format counts the extension
                // in words, not bytes.
                throw new ArgumentOutOfRangeException();
            }

            if (offset + length > buffer.Length)
            {
                throw new ArgumentOutOfRangeException();
            }

            this.buffer = buffer;
            this.offset = offset;
            this.length = length;
        }

        public void Read(RtpPacket packet, System.IO.MemoryStream stream)
        {
            // Cleared first, so reading a packet without an extension leaves no data from an
            // earlier read.
            buffer = null;
            offset = 0;
            length = 0;

            if (!packet.IsExtended)
            {
                return;
            }

            System.IO.BinaryReader reader = new Obratia.Soa.IO.BinaryReader(stream, ByteOrder.BigEndian);
            identifier = reader.ReadUInt16();
            // The second field counts 32-bit words; a count of 3 means 12 bytes of data.
            int size = reader.ReadUInt16() * 4;

            if (size > stream.Length - stream.Position)
            {
                throw new System.IO.EndOfStreamException();
            }

            length = size;
            // The data is not copied: buffer is the stream's underlying array and offset is the
            // current position, so the view stays meaningful only while that array is not reused.
            buffer = stream.GetBuffer();
            offset = (int) stream.Position;
            // Skips past the extension data, leaving the stream at the start of whatever follows.
            stream.Seek(length, System.IO.SeekOrigin.Current);
        }

        public void Write(RtpPacket packet, System.IO.Stream stream)
        {
            if (!packet.IsExtended)
            {
                return;
            }

            System.IO.BinaryWriter writer = new Obratia.Soa.IO.BinaryWriter(stream, ByteOrder.BigEndian);
            writer.Write(identifier);
            // Converts back to words; SetExtension and Read both keep length a multiple of 4, so
            // 12 bytes writes a count of 3.
            ushort count = (ushort) (length/4);
            writer.Write(count);
            writer.Write(buffer, offset, length);
        }
    }
}
