using System;
using System.IO;

namespace Obratia.Soa.Net
{
    /// <summary>
    /// The data of one packet, kept as a window into a buffer it does not own: the packet's
    /// buffer after Read, the frame's buffer after SetPayload. Formats with a payload header read
    /// it first and then call the base Read.
    /// </summary>
    [CLSCompliant(false)]
    public class RtpPayload
    {
        private byte[] buffer;
        private int offset;
        private int length;

        public RtpPayload()
        {
        }

        public byte[] Buffer
        {
            get { return buffer; }
        }

        public int Offset
        {
            get { return offset; }
        }

        public int Length
        {
            get { return length; }
        }

        /// <summary>
        /// Takes the rest of the stream, less the padding whose count is the packet's last byte
        /// when the padding bit is set.
        /// </summary>
        public virtual void Read(RtpPacket packet, MemoryStream stream)
        {
            int size = (int)(stream.Length - stream.Position);

            if (packet.IsPadded && size > 0)
            {
                size -= stream.GetBuffer()[stream.Length - 1];
            }

            if (size < 0)
            {
                throw new EndOfStreamException();
            }

            buffer = stream.GetBuffer();
            offset = (int)stream.Position;
            length = size;
            stream.Seek(stream.Length, SeekOrigin.Begin);
        }

        public virtual void Write(RtpPacket packet, Stream stream)
        {
            if (length > 0)
            {
                stream.Write(buffer, offset, length);
            }
        }

        /// <summary>
        /// Points the payload at up to count bytes of the first length bytes of buffer, from
        /// offset on, and returns how many it took.
        /// </summary>
        public int SetPayload(byte[] buffer, int length, int offset, int count)
        {
            this.buffer = buffer;
            this.offset = offset;
            this.length = Math.Max(0, Math.Min(count, length - offset));
            return this.length;
        }
    }
}
