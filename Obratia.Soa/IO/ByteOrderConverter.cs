/*
 * Converts integers and floating-point values between the host's native byte order, as reported by
 * BitConverter.IsLittleEndian, and a fixed target order held by each ByteOrderConverter instance.
 * The static Swap overloads always reverse the bytes of a value. The instance Convert, GetBytes
 * and ToXxx methods first compare host and target order and reverse only when the two differ, so
 * on a matching host they return what BitConverter gives. Shared instances are created lazily by
 * static properties, and BigEndian and NetworkOrder hand out the same cached object. The ToXxx
 * readers do their reversal inside the caller's buffer.
 */
using System;
using System.Text;

namespace Obratia.Soa.IO
{
    public class ByteOrderConverter
    {
        /// <summary>
        /// Cache behind both BigEndian and NetworkOrder; it stays null until either getter is first
        /// read.
        /// </summary>
        private static ByteOrderConverter big;
        /// <summary>
        /// Big-endian converter, created on first access and reused after that.
        /// </summary>
        public static ByteOrderConverter BigEndian
        {
            get
            {
                if (big == null)
                {
                    big = new ByteOrderConverter(ByteOrder.BigEndian);
                }
                return big;
            }
        }

        /// <summary>
        /// Network order is big-endian, so this getter fills and returns the same cached field as
        /// BigEndian, and the two properties return the same reference.
        /// </summary>
        public static ByteOrderConverter NetworkOrder
        {
            get
            {
                if (big == null)
                {
                    big = new ByteOrderConverter(ByteOrder.BigEndian);
                }
                return big;
            }
        }

        /// <summary>
        /// Separate cache for LittleEndian, also filled on first read.
        /// </summary>
        private static ByteOrderConverter little;
        public static ByteOrderConverter LittleEndian
        {
            get
            {
                if (little == null)
                {
                    little = new ByteOrderConverter(ByteOrder.LittleEndian);
                }
                return little;
            }
        }

        /// <summary>
        /// Reverses the two bytes through a temporary array from BitConverter, whatever the host
        /// order; 0x0102 becomes 0x0201. Applying Swap twice gives back the original value.
        /// </summary>
        public static short Swap(short value)
        {
            byte[] data = BitConverter.GetBytes(value);
            byte b = data[0];
            data[0] = data[1];
            data[1] = b;
            return BitConverter.ToInt16(data, 0);
        }

        /// <summary>
        /// Mirrors the four bytes by exchanging positions 0 with 3 and 1 with 2, so 0x01020304
        /// becomes 0x04030201.
        /// </summary>
        public static int Swap(int value)
        {
            byte[] data = BitConverter.GetBytes(value);
            byte b = data[0];
            data[0] = data[3];
            data[3] = b;
            b = data[1];
            data[1] = data[2];
            data[2] = b;
            return BitConverter.ToInt32(data, 0);
        }

        /// <summary>
        /// Exchanges the pairs 0/7, 1/6, 2/5 and 3/4, which fully reverses the eight bytes:
        /// 0x0102030405060708 becomes 0x0807060504030201.
        /// </summary>
        public static long Swap(long value)
        {
            byte[] data = BitConverter.GetBytes(value);
            byte b = data[0];
            data[0] = data[7];
            data[7] = b;
            b = data[1];
            data[1] = data[6];
            data[6] = b;
            b = data[2];
            data[2] = data[5];
            data[5] = b;
            b = data[3];
            data[3] = data[4];
            data[4] = b;
            return BitConverter.ToInt64(data, 0);
        }

        /// <summary>
        /// Same two-byte exchange as the short overload, for unsigned values; 0xFF00 becomes
        /// 0x00FF.
        /// </summary>
        public static ushort Swap(ushort value)
        {
            byte[] data = BitConverter.GetBytes(value);
            byte b = data[0];
            data[0] = data[1];
            data[1] = b;
            return BitConverter.ToUInt16(data, 0);
        }

        /// <summary>
        /// Unsigned counterpart of the four-byte reversal in Swap(int).
        /// </summary>
        public static uint Swap(uint value)
        {
            byte[] data = BitConverter.GetBytes(value);
            byte b = data[0];
            data[0] = data[3];
            data[3] = b;
            b = data[1];
            data[1] = data[2];
            data[2] = b;
            return BitConverter.ToUInt32(data, 0);
        }

        /// <summary>
        /// Unsigned counterpart of the eight-byte reversal in Swap(long).
        /// </summary>
        public static ulong Swap(ulong value)
        {
            byte[] data = BitConverter.GetBytes(value);
            byte b = data[0];
            data[0] = data[7];
            data[7] = b;
            b = data[1];
            data[1] = data[6];
            data[6] = b;
            b = data[2];
            data[2] = data[5];
            data[5] = b;
            b = data[3];
            data[3] = data[4];
            data[4] = b;
            return BitConverter.ToUInt64(data, 0);
        }

        /// <summary>
        /// Reverses the four raw bytes of the IEEE 754 representation and reinterprets them as a
        /// float, so the result is the byte-reversed bit pattern, not an arithmetic transform of
        /// the input.
        /// </summary>
        public static float Swap(float value)
        {
            byte[] data = BitConverter.GetBytes(value);
            byte b = data[0];
            data[0] = data[3];
            data[3] = b;
            b = data[1];
            data[1] = data[2];
            data[2] = b;
            return BitConverter.ToSingle(data, 0);
        }

        /// <summary>
        /// Same bit-pattern reversal as the float overload, over the eight bytes of a double.
        /// </summary>
        public static double Swap(double value)
        {
            byte[] data = BitConverter.GetBytes(value);
            byte b = data[0];
            data[0] = data[7];
            data[7] = b;
            b = data[1];
            data[1] = data[6];
            data[6] = b;
            b = data[2];
            data[2] = data[5];
            data[5] = b;
            b = data[3];
            data[3] = data[4];
            data[4] = b;
            return BitConverter.ToDouble(data, 0);
        }
        
        /// <summary>
        /// Target byte order of this instance; the constructor always replaces this little-endian
        /// default.
        /// </summary>
        private ByteOrder order = ByteOrder.LittleEndian;
        /// <summary>
        /// IsLittleEndian treats every ByteOrder value other than LittleEndian as big-endian.
        /// </summary>
        public ByteOrderConverter(ByteOrder order)
        {
            this.order = order;
        }

        /// <summary>
        /// Describes the target order, not the host; each conversion compares it with
        /// BitConverter.IsLittleEndian.
        /// </summary>
        public bool IsLittleEndian
        {
            get { return order == ByteOrder.LittleEndian; }
        }

        /// <summary>
        /// Returns the value unchanged when host and target orders agree, otherwise byte-reversed
        /// via Swap. With BigEndian on a little-endian host, 0x0102 becomes 0x0201; because
        /// reversal undoes itself, the same call both encodes and decodes.
        /// </summary>
        public short Convert(short value)
        {
            if (BitConverter.IsLittleEndian == IsLittleEndian)
            {
                return value;
            }
            else
            {
                return Swap(value);
            }
        }

        /// <summary>
        /// Calling this twice gives back the original value in either branch, so one method serves
        /// both reading and writing.
        /// </summary>
        public int Convert(int value)
        {
            if (BitConverter.IsLittleEndian == IsLittleEndian)
            {
                return value;
            }
            else
            {
                return Swap(value);
            }
        }

        public long Convert(long value)
        {
            if (BitConverter.IsLittleEndian == IsLittleEndian)
            {
                return value;
            }
            else
            {
                return Swap(value);
            }
        }

        public ushort Convert(ushort value)
        {
            if (BitConverter.IsLittleEndian == IsLittleEndian)
            {
                return value;
            }
            else
            {
                return Swap(value);
            }
        }

        public uint Convert(uint value)
        {
            if (BitConverter.IsLittleEndian == IsLittleEndian)
            {
                return value;
            }
            else
            {
                return Swap(value);
            }
        }

        public ulong Convert(ulong value)
        {
            if (BitConverter.IsLittleEndian == IsLittleEndian)
            {
                return value;
            }
            else
            {
                return Swap(value);
            }
        }

        /// <summary>
        /// When the orders differ, the result is the reversed bit pattern produced by Swap(float),
        /// not a rescaled number.
        /// </summary>
        public float Convert(float value)
        {
            if (BitConverter.IsLittleEndian == IsLittleEndian)
            {
                return value;
            }
            else
            {
                return Swap(value);
            }
        }

        public double Convert(double value)
        {
            if (BitConverter.IsLittleEndian == IsLittleEndian)
            {
                return value;
            }
            else
            {
                return Swap(value);
            }
        }

        /// <summary>
        /// Returns a new two-byte array laid out in the target order; with BigEndian, 0x0102 gives
        /// {0x01, 0x02} on any host.
        /// </summary>
        public byte[] GetBytes(short value)
        {
            byte[] data = BitConverter.GetBytes(value);
            // BitConverter's array is already in host order, so it is returned as is when host and
            // target agree, and reversed in place otherwise.
            if (BitConverter.IsLittleEndian == IsLittleEndian)
            {
                return data;
            }
            else
            {
                byte b = data[0];
                data[0] = data[1];
                data[1] = b;
                return data;
            }
        }

        /// <summary>
        /// Four-byte layout in target order: value 1 yields {0, 0, 0, 1} with BigEndian and {1, 0,
        /// 0, 0} with LittleEndian.
        /// </summary>
        public byte[] GetBytes(int value)
        {
            byte[] data = BitConverter.GetBytes(value);
            if (BitConverter.IsLittleEndian == IsLittleEndian)
            {
                return data;
            }
            else
            {
                byte b = data[0];
                data[0] = data[3];
                data[3] = b;
                b = data[1];
                data[1] = data[2];
                data[2] = b;
                return data;
            }
        }

        /// <summary>
        /// Eight bytes, reversed by the same pair exchanges as Swap(long) when the orders differ.
        /// </summary>
        public byte[] GetBytes(long value)
        {
            byte[] data = BitConverter.GetBytes(value);
            if (BitConverter.IsLittleEndian == IsLittleEndian)
            {
                return data;
            }
            else
            {
                byte b = data[0];
                data[0] = data[7];
                data[7] = b;
                b = data[1];
                data[1] = data[6];
                data[6] = b;
                b = data[2];
                data[2] = data[5];
                data[5] = b;
                b = data[3];
                data[3] = data[4];
                data[4] = b;
                return data;
            }
        }

        /// <summary>
        /// Unsigned two-byte layout, handled exactly like the short overload.
        /// </summary>
        public byte[] GetBytes(ushort value)
        {
            byte[] data = BitConverter.GetBytes(value);
            if (BitConverter.IsLittleEndian == IsLittleEndian)
            {
                return data;
            }
            else
            {
                byte b = data[0];
                data[0] = data[1];
                data[1] = b;
                return data;
            }
        }

        /// <summary>
        /// Unsigned four-byte layout, handled exactly like the int overload.
        /// </summary>
        public byte[] GetBytes(uint value)
        {
            byte[] data = BitConverter.GetBytes(value);
            if (BitConverter.IsLittleEndian == IsLittleEndian)
            {
                return data;
            }
            else
            {
                byte b = data[0];
                data[0] = data[3];
                data[3] = b;
                b = data[1];
                data[1] = data[2];
                data[2] = b;
                return data;
            }
        }

        /// <summary>
        /// Unsigned eight-byte layout, handled exactly like the long overload.
        /// </summary>
        public byte[] GetBytes(ulong value)
        {
            byte[] data = BitConverter.GetBytes(value);
            if (BitConverter.IsLittleEndian == IsLittleEndian)
            {
                return data;
            }
            else
            {
                byte b = data[0];
                data[0] = data[7];
                data[7] = b;
                b = data[1];
                data[1] = data[6];
                data[6] = b;
                b = data[2];
                data[2] = data[5];
                data[5] = b;
                b = data[3];
                data[3] = data[4];
                data[4] = b;
                return data;
            }
        }

        /// <summary>
        /// Reads two bytes at offset that are stored in the target order. When the orders differ,
        /// the bytes are swapped inside the caller's array before decoding, so the buffer stays
        /// modified and a second read at the same position returns the swapped value. At least two
        /// bytes must remain after offset.
        /// </summary>
        public short ToInt16(byte[] value, int offset)
        {
            // Reversing in place lets BitConverter decode the slice directly in host order without
            // a copy.
            if (BitConverter.IsLittleEndian != IsLittleEndian)
            {
                byte b = value[offset];
                value[offset] = value[offset + 1];
                value[offset + 1] = b;
            }
            return BitConverter.ToInt16(value, offset);
        }

        /// <summary>
        /// With BigEndian and bytes {0, 0, 1, 0} at offset, returns 256 on any host; on a
        /// little-endian host those bytes are left as {0, 1, 0, 0}.
        /// </summary>
        public int ToInt32(byte[] value, int offset)
        {
            if (BitConverter.IsLittleEndian != IsLittleEndian)
            {
                byte b = value[offset];
                value[offset] = value[offset + 3];
                value[offset + 3] = b;
                b = value[offset + 1];
                value[offset + 1] = value[offset + 2];
                value[offset + 2] = b;
            }
            return BitConverter.ToInt32(value, offset);
        }

        /// <summary>
        /// Requires offset + 8 to be within the array, and rewrites those eight bytes when the
        /// orders differ.
        /// </summary>
        public long ToInt64(byte[] value, int offset)
        {
            if (BitConverter.IsLittleEndian != IsLittleEndian)
            {
                byte b = value[offset];
                value[offset] = value[offset + 7];
                value[offset + 7] = b;
                b = value[offset + 1];
                value[offset + 1] = value[offset + 6];
                value[offset + 6] = b;
                b = value[offset + 2];
                value[offset + 2] = value[offset + 5];
                value[offset + 5] = b;
                b = value[offset + 3];
                value[offset + 3] = value[offset + 4];
                value[offset + 4] = b;
            }
            return BitConverter.ToInt64(value, offset);
        }

        /// <summary>
        /// Unsigned two-byte read with the same in-place swap as ToInt16.
        /// </summary>
        public ushort ToUInt16(byte[] value, int offset)
        {
            if (BitConverter.IsLittleEndian != IsLittleEndian)
            {
                byte b = value[offset];
                value[offset] = value[offset + 1];
                value[offset + 1] = b;
            }
            return BitConverter.ToUInt16(value, offset);
        }

        /// <summary>
        /// Unsigned four-byte read with the same in-place swap as ToInt32.
        /// </summary>
        public uint ToUInt32(byte[] value, int offset)
        {
            if (BitConverter.IsLittleEndian != IsLittleEndian)
            {
                byte b = value[offset];
                value[offset] = value[offset + 3];
                value[offset + 3] = b;
                b = value[offset + 1];
                value[offset + 1] = value[offset + 2];
                value[offset + 2] = b;
            }
            return BitConverter.ToUInt32(value, offset);
        }

        /// <summary>
        /// Unsigned eight-byte read with the same in-place swap as ToInt64.
        /// </summary>
        public ulong ToUInt64(byte[] value, int offset)
        {
            if (BitConverter.IsLittleEndian != IsLittleEndian)
            {
                byte b = value[offset];
                value[offset] = value[offset + 7];
                value[offset + 7] = b;
                b = value[offset + 1];
                value[offset + 1] = value[offset + 6];
                value[offset + 6] = b;
                b = value[offset + 2];
                value[offset + 2] = value[offset + 5];
                value[offset + 5] = b;
                b = value[offset + 3];
                value[offset + 3] = value[offset + 4];
                value[offset + 4] = b;
            }
            return BitConverter.ToUInt64(value, offset);
        }
    }
}
