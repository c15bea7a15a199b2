using System.IO;

using Obratia.Soa.Media.Mp4;

namespace Obratia.Soa.Media.Mp4.Avid
{
	/// <summary>
	/// Same 16-byte layout as the color box: a tag, a version, one value and a trailing zero word.
	/// </summary>
	public class Program : Box
	{
		private uint unknown;

		/// <summary>
		/// Construct a program box.
		/// </summary>
		public Program()
            : base(BoxType.APRG)
		{
			unknown = 0;
		}
		
		/// <summary>
		/// Construct a program box from an existing position, size.
		/// </summary>
		/// <param name="position">Absolute position of box in the file.</param>
		/// <param name="size">Size of box, in bytes.</param>
		public Program(long position, uint size)
            : base(position, size, BoxType.APRG)
		{
		}

		/// <summary>
		/// Unknown.
		/// </summary>
		public uint Unknown
		{
			get
			{
				return this.unknown;
			}
			set
			{
				this.unknown = value;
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
			
			// The tag and version words are discarded without checking.
			reader.ReadUInt32(); // "APRG"
			reader.ReadUInt32(); // 0001
			unknown = reader.ReadUInt32();
			reader.ReadUInt32();
		}
		
		/// <summary>
		/// Write the box out to a file.
		/// </summary>
		/// <param name="writer">Write to this writer.</param>
		public override void Write(BinaryWriter writer)
		{
			base.Write(writer);
			
			FourCharacterCode chars = new FourCharacterCode("APRG");
			chars.Write(writer);
			FourCharacterCode vers = new FourCharacterCode("0001");
			vers.Write(writer);
			// The trailing word is always written as zero.
			writer.Write(unknown);
			writer.Write((uint)0);
		}
	}
}
