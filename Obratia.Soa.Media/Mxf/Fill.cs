/*
 * Represents a padding KLV packet whose content is never kept: reading skips its bytes and records
 * only their count, and writing emits that many zero bytes after the key and length.
 */
using System.IO;

namespace Obratia.Soa.Media.Mxf
{
    public class Fill : KLV
    {
        long length;
        public Fill() : base(UL.MXF_FILL_V2)
        {
            length = 0;
        }

        public Fill(UL key) : base(key)
        {
            length = 0;
        }

        public override long Length { get { return length; } }

        public void SetLength(long length)
        {
            this.length = length;
        }

        public override void Read(Stream stream)
        {
            length = ReadLength(stream);
            // The value is skipped by seeking, so Read needs a seekable stream.
            stream.Seek(length, SeekOrigin.Current);
        }

        public override void Write(Stream stream)
        {
            Key.Write(stream);
            WriteLength(stream, length);

            byte[] value = new byte[length];
            stream.Write(value, 0, value.Length);
        }
    }
}
