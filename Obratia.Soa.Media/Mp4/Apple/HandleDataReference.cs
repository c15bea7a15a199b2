/*
 * Reads and writes an alis data reference box whose payload is an opaque byte array placed after
 * the base fields. The size adds the payload length, reading takes every byte left before the box
 * ends, and writing appends the payload after the base fields.
 */
using System;
using System.IO;
using Obratia.Soa.Media.Mp4;

namespace Obratia.Soa.Media.Mp4.Apple
{
    public class HandleDataReference : DataReference
    {
        byte[] alias;

        FileStream stream;

        public HandleDataReference(byte[] alias)
            : base(BoxType.alis, 0, 0)
        {
            this.alias = alias;
            this.stream = null;
        }

        /// <summary>
        /// Used when parsing: the payload stays null until Read runs.
        /// </summary>
        public HandleDataReference(long position, uint size)
            : base(position, size, BoxType.alis)
        {
            this.alias = null;
            this.stream = null;
        }

        protected internal override uint GetSize()
        {
            uint result = base.GetSize();
            if (alias != null)
            {
                result += (uint)alias.Length;
            }

            return result;
        }

        public override void Read(BinaryReader reader)
        {
            base.Read(reader);
            // The payload size is the box's end minus the reader's position; a box ending at 120
            // with the reader at 100 gives 20 bytes, and with no bytes left, alias is unchanged.
            int leftToRead = (int)(GetNextPosition() - reader.BaseStream.Position);
            if (leftToRead > 0)
            {
                alias = reader.ReadBytes(leftToRead);
            }
        }

        public override void Write(BinaryWriter writer)
        {
            base.Write(writer);
            if (alias != null)
            {
                writer.Write(alias);
            }
        }

        public override byte[] ReadBytes(long position, int length)
        {
            if (alias == null)
            {
                throw new NotSupportedException();
            }

            stream.Seek(position, SeekOrigin.Begin);
            var buffer = new byte[length];
            // A short read throws instead of returning a partial buffer.
            if (stream.Read(buffer, 0, length) != length)
            {
                throw new EndOfStreamException();
            }

            return buffer;
        }
    }
}
