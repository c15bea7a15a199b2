/*
 * Holds one essence KLV as a key, a byte buffer and a count of valid bytes. Read fills a new
 * buffer, the two-argument Read fills a buffer the caller supplies, and Write emits key, length
 * and the bytes.
 */
using System;
using System.IO;

namespace Obratia.Soa.Media.Mxf
{
	/// <summary>
	/// Essence KLV block.
	/// </summary>
	public class EssenceElement : KLV
	{
		private byte[] buffer;
		private int length;

		public EssenceElement(UL key)
			: base(key)
		{
			this.buffer = null;
			this.length = 0;
		}

		public EssenceElement(UL key, byte[] buffer, int length)
			: base(key)
		{
			this.buffer = buffer;
			this.length = length;
		}

		public EssenceElement(UL key, byte[] buffer)
			: this(key, buffer, buffer.Length)
		{
		}

		public override long Length
		{
			get
			{
				return length;
			}
		}

		public virtual byte[] Value
		{
			get
			{
				return buffer;
			}
		}

		public override void Read(Stream stream)
		{
			// Convert.ToInt32 throws OverflowException for a length above int.MaxValue.
			int size = Convert.ToInt32(ReadLength(stream));
			// Rejects the length before allocating. With stream length 100 and position 90, a size
			// of 20 throws. Non-seekable streams skip this bound.
			if (size < 0 || (stream.CanSeek && size > stream.Length - stream.Position))
			{
				throw new InvalidDataException();
			}
			length = size;
			buffer = new byte[length];
			ReadFully(stream, buffer, length);
		}

		/// <summary>
		/// Reads into the caller's buffer and returns the byte count. This element's own buffer and
		/// length stay unchanged.
		/// </summary>
		public int Read(Stream stream, byte[] buffer)
		{
			int size = Convert.ToInt32(ReadLength(stream));
			if (buffer.Length < size)
			{
				throw new InvalidOperationException();
			}
			ReadFully(stream, buffer, size);
			return size;
		}

		public override void Write(Stream stream)
		{
			Key.Write(stream);
			WriteLength(stream, length);
			// After the key-only constructor, the length written is 0 and no value bytes follow.
			if (buffer != null)
			{
				stream.Write(buffer, 0, length);
			}
		}
	}
}
