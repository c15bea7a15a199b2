using System.IO;

using Obratia.Soa.Media.Mp4;

namespace Obratia.Soa.Media.Mp4.Avid
{
	/// <summary>
	/// The payload is a fixed 16 bytes: a tag, a version, the color value and a trailing zero word.
	/// </summary>
	public class Color : Box
	{
		private uint color;

		/// <summary>
		/// Construct a color box.
		/// </summary>
		public Color()
            : base(BoxType.ACLR)
		{
			color = 0;
		}
		
		/// <summary>
		/// Construct a color box from an existing position, size.
		/// </summary>
		/// <param name="position">Absolute position of box in the file.</param>
		/// <param name="size">Size of box, in bytes.</param>
		public Color(long position, uint size)
            : base(position, size, BoxType.ACLR)
		{
		}

		/// <summary>
		/// Color.
		/// </summary>
		public uint Value
		{
			get
			{
				return this.color;
			}
			set
			{
				this.color = value;
			}
		}
		
		/// <summary>
		/// Box size.
		/// </summary>
		/// <returns>Size of the box, including atom header and all sub-atoms.</returns>
		protected internal override uint GetSize()
		{
			// The four words after the header make the payload 16 bytes.
			uint size = base.GetSize();
			size += sizeof(uint);
			size += sizeof(uint);
			size += sizeof(uint);
			size += sizeof(uint);
			return size;
		}
		
		/// <summary>
		/// Read the box from either a file or a block of bytes.
		/// </summary>
		/// <param name="reader">Read from this reader.</param>
		public override void Read(BinaryReader reader)
		{
			base.Read(reader);
			
			// The tag and version words are read and discarded without checking, so any values are
			// accepted.
			reader.ReadUInt32(); // "ACLR"
			reader.ReadUInt32(); // 0001
			color = reader.ReadUInt32();
			reader.ReadUInt32();
		}
		
		/// <summary>
		/// Write the box out to a file.
		/// </summary>
		/// <param name="writer">Write to this writer.</param>
		public override void Write(BinaryWriter writer)
		{
			base.Write(writer);
			
			FourCharacterCode chars = new FourCharacterCode("ACLR");
			chars.Write(writer);
			FourCharacterCode vers = new FourCharacterCode("0001");
			vers.Write(writer);
			// The trailing word is always written as zero, whatever was read.
			writer.Write(color);
			writer.Write((uint)0);
		}
	}
}
