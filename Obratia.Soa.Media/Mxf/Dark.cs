/*
 * Holds a KLV packet whose value is kept as raw, uninterpreted bytes, so it can be read from a
 * stream and written back unchanged, key, length and value.
 */
using System.IO;

namespace Obratia.Soa.Media.Mxf
{
    public class Dark : KLV
    {
        byte[] value;

        public Dark(UL key) : base(key) { }

        public override long Length
        {
            get
            {
                if (value == null)
                    return 0;
                return value.LongLength;
            }
        }

        public virtual byte[] Value { get { return value; } }

        public override void Read(Stream stream)
        {
            // Read starts at the length field, because the key was already given to the
            // constructor.
            long value = ReadLength(stream);
            // A negative length is rejected before any allocation, and so is a length past the
            // remaining bytes on a seekable stream.
            if (value < 0 || (stream.CanSeek && value > stream.Length - stream.Position))
                throw new InvalidDataException();
            this.value = new byte[value];
            if (ReadFully(stream, this.value, this.value.Length) < this.value.Length)
                throw new EndOfStreamException();
        }

        public override void Write(Stream stream)
        {
            Key.Write(stream);

            long len = Length;
            WriteLength(stream, len);

            if(value != null)
                stream.Write(value, 0, value.Length);
        }
    }
}
