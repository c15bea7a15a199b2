using System;
using System.Text;

namespace Obratia.Soa.Media
{
	/// <summary>
	/// A four-character code ('moov', 'dvc ', ...) held as the big-endian value of its characters,
	/// the order in which files store it.
	/// </summary>
	public struct FourCharacterCode
	{
		public const int Size = 4;

		private uint value;

		public FourCharacterCode(uint value)
		{
			this.value = value;
		}

		/// <summary>
		/// Shorter text is padded with spaces.
		/// </summary>
		public FourCharacterCode(string text)
		{
			this.value = ToUInt32(Encoding.ASCII.GetBytes(text.PadRight(Size).Substring(0, Size)));
		}

		public uint Value
		{
			get { return this.value; }
		}

		public static FourCharacterCode Parse(string text)
		{
			return new FourCharacterCode(text);
		}

		public static uint ToUInt32(byte[] bytes)
		{
			return (uint)(bytes[0] << 24 | bytes[1] << 16 | bytes[2] << 8 | bytes[3]);
		}

		public static byte[] ToByteArray(uint value)
		{
			return new byte[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
		}

		/// <summary>
		/// Reads four bytes in stream order, whatever the reader's byte order.
		/// </summary>
		public static uint ReadUInt32(System.IO.BinaryReader reader)
		{
			return ToUInt32(reader.ReadBytes(Size));
		}

		public void Read(System.IO.BinaryReader reader)
		{
			this.value = ReadUInt32(reader);
		}

		public void Write(System.IO.BinaryWriter writer)
		{
			writer.Write(ToByteArray(this.value));
		}

		public override string ToString()
		{
			return Encoding.ASCII.GetString(ToByteArray(this.value));
		}

		public override bool Equals(object obj)
		{
			return obj is FourCharacterCode && ((FourCharacterCode)obj).value == this.value;
		}

		public override int GetHashCode()
		{
			return (int)this.value;
		}

		public static bool operator ==(FourCharacterCode a, FourCharacterCode b)
		{
			return a.value == b.value;
		}

		public static bool operator !=(FourCharacterCode a, FourCharacterCode b)
		{
			return a.value != b.value;
		}
	}
}
