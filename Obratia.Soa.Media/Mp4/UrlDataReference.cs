using System;
using System.IO;
using System.Text;

namespace Obratia.Soa.Media.Mp4
{
	/// <summary>
	/// URL data reference.
	/// </summary>
	public class UrlDataReference : DataReference
	{
		/// <summary>
		/// Null means no location bytes at all, which is not the same as an empty string.
		/// </summary>
		private string location;

		/// <summary>
		/// Construct a URL data reference.
		/// </summary>
		/// <param name="location">URL.</param>
		public UrlDataReference(string location)
            : base(BoxType.url, 0, 0)
		{
			this.location = location;
		}
		
		/// <summary>
		/// Construct a URL data reference from an existing position, size.
		/// </summary>
		/// <param name="position">Absolute position of box in the file.</param>
		/// <param name="size">Size of box, in bytes.</param>
		public UrlDataReference(long position, uint size)
            : base(position, size, BoxType.url)
		{
			location = null;
		}

		/// <summary>
		/// Box size.
		/// </summary>
		/// <returns>Size of the box, including atom header and all sub-atoms.</returns>
		protected internal override uint GetSize()
		{
			uint size = base.GetSize();

			if (null != location)
			{
				// Length + 1 counts the trailing zero byte. This matches the ASCII bytes only
				// while every character is single-byte ASCII.
				size += (uint)(location.Length + 1);
			}
			
			return size;
		}
		
		/// <summary>
		/// Read the box from either a file or a block of bytes.
		/// </summary>
		/// <param name="reader">Read from this reader.</param>
		public override void Read(BinaryReader reader)
		{
			base.Read(reader);

			// All bytes up to the declared end of the box are taken as the location text.
			int size = (int)(GetNextPosition() - reader.BaseStream.Position);
			if (0 < size)
			{
				byte[] bytes = reader.ReadBytes(size);
				// Trailing zero bytes are trimmed, so a box whose text is only a terminator reads
				// back as an empty string, not null.
				location = Encoding.ASCII.GetString(bytes).TrimEnd('\0');
			}
		}
		
		/// <summary>
		/// Write the box out to a file.
		/// </summary>
		/// <param name="writer">Write to this writer.</param>
		public override void Write(BinaryWriter writer)
		{
			base.Write(writer);

			if (null != location)
			{
				// Non-ASCII characters become '?' in ASCII, so the byte count still matches
				// Length.
				byte[] bytes = Encoding.ASCII.GetBytes(location);
				writer.Write(bytes);
				writer.Write((byte)0);
			}
		}
	}
}
