using System;
using System.Text;
using System.IO;

namespace Obratia.Soa.IO
{
	/// <summary>
	/// Writes out binary data with a specific byte order.
	/// </summary>
	[CLSCompliant(false)]
	public class BinaryWriter : System.IO.BinaryWriter
	{
		/// <summary>
		/// Set once in the constructor; the byte order cannot be changed afterwards.
		/// </summary>
		private ByteOrderConverter converter;

		/// <summary>
		/// Constructs a binary writer with with the provided order.
		/// </summary>
		/// <param name="output">The stream to write to.</param>
		/// <param name="order">The order to write with.</param>
		public BinaryWriter(Stream output, ByteOrder order)
			: base(output)
		{
			// The converter is fixed for the writer's lifetime; every multi-byte write passes
			// through it.
			this.converter = new ByteOrderConverter(order);
		}

		/// <summary>
		/// Constructs a binary writer with the provided encoding and byte order.
		/// </summary>
		/// <param name="output">The stream to write to.</param>
		/// <param name="encoding">The encoding to write with.</param>
		/// <param name="order">The order to write in.</param>
		public BinaryWriter(Stream output, Encoding encoding, ByteOrder order)
			: base(output, encoding)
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
				return this.BaseStream.Position;
			}
		}

		/// <summary>
		/// Seek the stream to the specified position using the specifief origin.
		/// </summary>
		/// <param name="offset">The number of bytes from the specified origin to move to.</param>
		/// <param name="origin">The origin for the seek.</param>
		/// <returns>The resulting position.</returns>
		public long Seek(long offset, SeekOrigin origin)
		{
			// OutStream is flushed by the base class only on Flush, so seeking here does not write
			// pending buffered data first.
			long position = this.OutStream.Seek(offset, origin);
			return position;
		}

		/// <summary>
		/// See System.IO.BinaryWriter.Write(Int16).
		/// </summary>
		public override void Write(System.Int16 value)
		{
			// The value is reordered before the base writer lays its bytes out in machine order,
			// so the stream gets the order chosen at construction.
			base.Write(this.converter.Convert(value));
		}

		/// <summary>
		/// See System.IO.BinaryWriter.Write(UInt16).
		/// </summary>
		public override void Write(System.UInt16 value)
		{
			base.Write(this.converter.Convert(value));
		}

		/// <summary>
		/// See System.IO.BinaryWriter.Write(Int32).
		/// </summary>
		public override void Write(System.Int32 value)
		{
			base.Write(this.converter.Convert(value));
		}

		/// <summary>
		/// See System.IO.BinaryWriter.Write(UInt32).
		/// </summary>
		public override void Write(System.UInt32 value)
		{
			base.Write(this.converter.Convert(value));
		}

		/// <summary>
		/// Writes a 4 byte value as if it were a string (little => big endian conversion).
		/// </summary>
		public void WriteFour(System.UInt32 value)
		{
			// Like ReadFour, this ignores the chosen order and always yields big-endian bytes on
			// the stream, so four characters are written in their natural order.
			if (BitConverter.IsLittleEndian)
				value = ByteOrderConverter.Swap(value);
			base.Write(value);
		}

		/// <summary>
		/// See System.IO.BinaryWriter.Write(Int64).
		/// </summary>
		public override void Write(System.Int64 value)
		{
			base.Write(this.converter.Convert(value));
		}

		/// <summary>
		/// See System.IO.BinaryWriter.Write(UInt64).
		/// </summary>
		public override void Write(System.UInt64 value)
		{
			base.Write(this.converter.Convert(value));
		}

		/// <summary>
		/// See System.IO.BinaryWriter.Write(Single).
		/// </summary>
		public override void Write(System.Single value)
		{
			// Floating values are reordered like integers so the matching reader with the same
			// order restores them exactly.
			base.Write(this.converter.Convert(value));
		}

		/// <summary>
		/// See System.IO.BinaryWriter.Write(Double).
		/// </summary>
		public override void Write(System.Double value)
		{
			base.Write(this.converter.Convert(value));
		}
	}
}
