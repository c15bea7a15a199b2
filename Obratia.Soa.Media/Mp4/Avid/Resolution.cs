using System.IO;

using Obratia.Soa.Media.Mp4;

namespace Obratia.Soa.Media.Mp4.Avid
{
	/// <summary>
	/// The payload is 8 words followed by 80 bytes, 112 bytes in all after the header.
	/// </summary>
	public class Resolution : Box
	{
		private uint identifier;
		private uint width;
		private uint height;
		private uint frame;
		private uint unknown1;
		private uint unknown2;

		/// <summary>
		/// Construct a resolution box.
		/// </summary>
		public Resolution()
            : base(BoxType.ARES)
        {
        }
		
		/// <summary>
		/// Construct a resolution box from an existing position, size.
		/// </summary>
		/// <param name="position">Absolute position of box in the file.</param>
		/// <param name="size">Size of box, in bytes.</param>
		public Resolution(long position, uint size)
            : base(position, size, BoxType.ARES)
        {
        }

		/// <summary>
		/// Identifier.
		/// </summary>
		public uint Identifier
		{
			get
			{
				return this.identifier;
			}
			set
			{
				this.identifier = value;
			}
		}
		
		/// <summary>
		/// Width.
		/// </summary>
		public uint Width
		{
			get
			{
				return this.width;
			}
			set
			{
				this.width = value;
			}
		}
		
		/// <summary>
		/// Height.
		/// </summary>
		public uint Height
		{
			get
			{
				return this.height;
			}
			set
			{
				this.height = value;
			}
		}
		
		/// <summary>
		/// Frame.
		/// </summary>
		public uint Frame
		{
			get
			{
				return this.frame;
			}
			set
			{
				this.frame = value;
			}
		}
		
		/// <summary>
		/// Unknown.
		/// </summary>
		public uint Unknown1
		{
			get
			{
				return this.unknown1;
			}
			set
			{
				this.unknown1 = value;
			}
		}
		
		/// <summary>
		/// Unknown.
		/// </summary>
		public uint Unknown2
		{
			get
			{
				return this.unknown2;
			}
			set
			{
				this.unknown2 = value;
			}
		}
		
		/// <summary>
		/// Box size.
		/// </summary>
		/// <returns>Size of the box, including atom header and all sub-atoms.</returns>
		protected internal override uint GetSize()
		{
			// 8 words of 4 bytes plus 80 bytes gives 112 bytes after the header.
			uint size = base.GetSize();
			size += sizeof(uint);
			size += sizeof(uint);
			size += sizeof(uint);
			size += sizeof(uint);
			size += sizeof(uint);
			size += sizeof(uint);
			size += sizeof(uint);
			size += sizeof(uint);
			size += (ushort)80;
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
			reader.ReadUInt32(); // ARES
			reader.ReadUInt32(); // 0001
			this.identifier = reader.ReadUInt32();
			this.width = reader.ReadUInt32();
			this.height = reader.ReadUInt32();
			this.frame = reader.ReadUInt32();
			this.unknown1 = reader.ReadUInt32();
			this.unknown2 = reader.ReadUInt32();
			// The 80 trailing bytes are dropped when read and written back as zeros.
			reader.ReadBytes(80);
		}
		
		/// <summary>
		/// Write the box out to a file.
		/// </summary>
		/// <param name="writer">Write to this writer.</param>
		public override void Write(BinaryWriter writer)
		{
			base.Write(writer);
			
			FourCharacterCode chars = new FourCharacterCode("ARES");
			chars.Write(writer);
			FourCharacterCode vers = new FourCharacterCode("0001");
			vers.Write(writer);
			writer.Write(this.identifier);
			writer.Write(this.width);
			writer.Write(this.height);
			writer.Write(this.frame);
			writer.Write(this.unknown1);
			writer.Write(this.unknown2);
			byte[] unknown3 = new byte[80];
			writer.Write(unknown3);
		}
	}
}
