using System;
using System.Text;
using System.IO;

namespace Obratia.Soa.IO
{
	/// <summary>
	/// Reads in binary data with a specific byte order.
	/// </summary>
	[CLSCompliant(false)]
	public class BinaryReader : System.IO.BinaryReader
	{
		/// <summary>
		/// Set once in the constructor; the byte order cannot be changed afterwards.
		/// </summary>
		private ByteOrderConverter converter;

		/// <summary>
		/// Constructs a binary reader with with the provided order.
		/// </summary>
		/// <param name="input">The stream to read from.</param>
		/// <param name="order">The order to read with.</param>
		public BinaryReader(Stream input, ByteOrder order)
			: base(input)
		{
			// The converter is fixed for the reader's lifetime; every multi-byte read passes
			// through it.
			this.converter = new ByteOrderConverter(order);
		}

		/// <summary>
		/// Constructs a binary reader with the provided encoding and byte order.
		/// </summary>
		/// <param name="input">The stream to read from.</param>
		/// <param name="encoding">The encoding to read with.</param>
		/// <param name="order">The order to read in.</param>
		public BinaryReader(Stream input, Encoding encoding, ByteOrder order)
			: base(input, encoding)
		{
			this.converter = new ByteOrderConverter(order);
		}

		/// <summary>
		/// <c>true</c> if this stream is little endian, <c>false</c> otherwise.
		/// </summary>
		public bool IsLittleEndian
		{
			get
			{
				// Reports the order chosen for the stream, not the order of the host machine.
				return this.converter.IsLittleEndian;
			}
		}

		/// <summary>
		/// Gets the position within the current stream.
		/// </summary>
		public long Position
		{
			get
			{
				// This is the base stream position, which may differ from the logical read
				// position if the base reader has buffered ahead.
				return this.BaseStream.Position;
			}
		}

		/// <summary>
		/// Seek the stream to the specified position using the specified origin.
		/// </summary>
		/// <param name="offset">The number of bytes from the specified origin to move to.</param>
		/// <param name="origin">The origin for the seek.</param>
		/// <returns>The resulting position.</returns>
		public long Seek(long offset, SeekOrigin origin)
		{
			// Seeking moves the shared base stream; any bytes the base reader has buffered are not
			// discarded here.
			long position = this.BaseStream.Seek(offset, origin);
			return position;
		}

		/// <summary>
		/// See System.IO.BinaryReader.ReadInt16().
		/// </summary>
		public override System.Int16 ReadInt16()
		{
			// The base reader decodes the bytes in machine order, so the converter reorders them
			// to the order chosen at construction.
			return this.converter.Convert(base.ReadInt16());
		}

		/// <summary>
		/// See System.IO.BinaryReader.ReadUInt16().
		/// </summary>
		public override System.UInt16 ReadUInt16()
		{
			return this.converter.Convert(base.ReadUInt16());
		}

		/// <summary>
		/// See System.IO.BinaryReader.ReadInt32().
		/// </summary>
		public override System.Int32 ReadInt32()
		{
			return this.converter.Convert(base.ReadInt32());
		}

		/// <summary>
		/// See System.IO.BinaryReader.ReadUInt32().
		/// </summary>
		public override System.UInt32 ReadUInt32()
		{
			return this.converter.Convert(base.ReadUInt32());
		}

		/// <summary>
		/// Reads a 4 byte value as if it were a string (little => big endian conversion).
		/// </summary>
		public System.UInt32 ReadFour()
		{
			// The value is read in machine order and then forced to big-endian on little-endian
			// hosts, ignoring the order chosen at construction, so four characters keep their
			// stream order.
			UInt32 value = base.ReadUInt32();
			if (BitConverter.IsLittleEndian)
				value = ByteOrderConverter.Swap(value);
			return value;
		}
		/// <summary>
		/// See System.IO.BinaryReader.ReadInt64().
		/// </summary>
		public override System.Int64 ReadInt64()
		{
			return this.converter.Convert(base.ReadInt64());
		}

		/// <summary>
		/// See System.IO.BinaryReader.ReadUInt64().
		/// </summary>
		public override System.UInt64 ReadUInt64()
		{
			return this.converter.Convert(base.ReadUInt64());
		}

		/// <summary>
		/// See System.IO.BinaryReader.ReadSingle().
		/// </summary>
		public override System.Single ReadSingle()
		{
			// Floating values are reordered the same way as integers, so a float written by the
			// matching writer with the same order reads back unchanged.
			return this.converter.Convert(base.ReadSingle());
		}

		/// <summary>
		/// See System.IO.BinaryReader.ReadDouble().
		/// </summary>
		public override System.Double ReadDouble()
		{
			return this.converter.Convert(base.ReadDouble());
		}
	}
}
