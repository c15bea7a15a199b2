/*
 * Writes a packet index entry as an 8-byte offset followed by two 4-byte values, 16 bytes in all,
 * in the byte order of the writer passed in.
 */
using Obratia.Soa.IO;

namespace Obratia.Soa.Media.SV3
{
    public class VpiEntry
    {
        private ulong offset;
        private uint first;
        private uint size;

        public VpiEntry(ulong offset, uint first, uint size)
        {
            this.offset = offset;
            this.first = first;
            this.size = size;

        }

        public virtual void Write(BinaryWriter writer)
        {
            writer.Write(offset);
            writer.Write (first);
            writer.Write (size);
        }
        
    }
}
