/*
 * Holds a 16-byte identifier in a fixed buffer. It is compared, hashed, read and written byte by
 * byte in stored order.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Obratia.Soa.Media.Mxf
{
    /// <summary>
    /// 16-byte identifier, kept in network byte order (SMPTE 377M UUID).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public unsafe struct UUID
    {
        public static readonly UUID Empty = new UUID();

        fixed byte data[16];

        /// <summary>
        /// Copies at most 16 bytes. A shorter array leaves the remaining bytes zero, and bytes past
        /// 16 are ignored.
        /// </summary>
        public UUID(byte[] bytes)
        {
            this = default(UUID);
            for (int i = 0; i < 16 && i < bytes.Length; i++)
                data[i] = bytes[i];
        }

        /// <summary>
        /// A random (version 4) UUID; the Guid's first three fields are turned big-endian.
        /// </summary>
        public static UUID NewUUID()
        {
            byte[] bytes = Guid.NewGuid().ToByteArray();
            Array.Reverse(bytes, 0, 4);
            Array.Reverse(bytes, 4, 2);
            Array.Reverse(bytes, 6, 2);
            return new UUID(bytes);
        }

        /// <summary>
        /// At end of stream ReadBytes returns fewer than 16 bytes; the constructor then zero-fills
        /// the rest rather than failing.
        /// </summary>
        public void Read(BinaryReader reader)
        {
            this = new UUID(reader.ReadBytes(16));
        }

        public void Write(BinaryWriter writer)
        {
            byte[] bytes = new byte[16];
            for (int i = 0; i < 16; i++)
                bytes[i] = data[i];
            writer.Write(bytes);
        }

        public static bool operator ==(UUID a, UUID b)
        {
            for (int i = 0; i < 16; i++)
                if (a.data[i] != b.data[i])
                    return false;
            return true;
        }

        public static bool operator !=(UUID a, UUID b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is UUID && this == (UUID)obj;
        }

        /// <summary>
        /// Folds the bytes as hash * 31 + byte, so UUIDs that are equal under == get the same hash.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 0;
            for (int i = 0; i < 16; i++)
                hash = hash * 31 + data[i];
            return hash;
        }
    }
}
