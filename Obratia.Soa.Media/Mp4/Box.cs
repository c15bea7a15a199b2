using System.IO;

namespace Obratia.Soa.Media.Mp4
{
	/// <summary>
	/// Box type: the big-endian value of the box's four-character code.
	/// </summary>
	public enum BoxType : uint
	{
		Zero = 0x00000000,
		ACLR = 0x41434C52,
		APRG = 0x41505247,
		ARES = 0x41524553,
		alis = 0x616C6973,
		cios = 0x63696F73,
		clap = 0x636C6170,
		clef = 0x636C6566,
		co64 = 0x636F3634,
		colr = 0x636F6C72,
		ctts = 0x63747473,
		data = 0x64617461,
		dinf = 0x64696E66,
		dref = 0x64726566,
		dvcp = 0x64766370,
		edts = 0x65647473,
		elst = 0x656C7374,
		enda = 0x656E6461,
		enof = 0x656E6F66,
		fiel = 0x6669656C,
		frma = 0x66726D61,
		ftyp = 0x66747970,
		gmhd = 0x676D6864,
		gmin = 0x676D696E,
		hdlr = 0x68646C72,
		hndl = 0x686E646C,
		ilst = 0x696C7374,
		keys = 0x6B657973,
		load = 0x6C6F6164,
		mdat = 0x6D646174,
		mdhd = 0x6D646864,
		mdia = 0x6D646961,
		mdta = 0x6D647461,
		mehd = 0x6D656864,
		meta = 0x6D657461,
		mfhd = 0x6D666864,
		minf = 0x6D696E66,
		moof = 0x6D6F6F66,
		moov = 0x6D6F6F76,
		mvex = 0x6D766578,
		mvhd = 0x6D766864,
		nmhd = 0x6E6D6864,
		pasp = 0x70617370,
		prof = 0x70726F66,
		sdtp = 0x73647470,
		skip = 0x736B6970,
		smhd = 0x736D6864,
		sowt = 0x736F7774,
		stbl = 0x7374626C,
		stco = 0x7374636F,
		stsc = 0x73747363,
		stsd = 0x73747364,
		stsz = 0x7374737A,
		stts = 0x73747473,
		tapt = 0x74617074,
		tcmi = 0x74636D69,
		tfhd = 0x74666864,
		tkhd = 0x746B6864,
		tmcd = 0x746D6364,
		traf = 0x74726166,
		trak = 0x7472616B,
		tref = 0x74726566,
		trex = 0x74726578,
		trun = 0x7472756E,
		udta = 0x75647461,
		url = 0x75726C20, // 'url '
		vmhd = 0x766D6864,
		wave = 0x77617665,
		wide = 0x77696465,
	}

	/// <summary>
	/// A box: 32-bit size, four-character type and, when the size is 1, a 64-bit size. A box read
	/// from a file is built with its position and size after the parent has read those 8 bytes;
	/// a box to write gets its position when written.
	/// </summary>
	public class Box
	{
		private long position;
		private uint size;
		private long extendedSize;
		private BoxType type;

		/// <summary>
		/// Create a box to write
		/// </summary>
		public Box (BoxType type)
		{
			this.type = type;
		}

		/// <summary>
		/// Create a box with the position and size of an existing box
		/// </summary>
		public Box (long position, uint size, BoxType type)
		{
			this.position = position;
			this.size = size;
			this.type = type;
		}

		/// <summary>
		/// Offset of the box header, from the constructor or the last Write
		/// </summary>
		public long Position {
			get {
				return position;
			}
		}

		public BoxType Type {
			get {
				return type;
			}
		}

		/// <summary>
		/// Offset just past the box, from the size read or written (a size of 0 runs to the end of
		/// the stream once read)
		/// </summary>
		protected long GetNextPosition ()
		{
			return position + (size == 1 ? extendedSize : size);
		}

		/// <summary>
		/// Size of the box header; derived boxes add their contents
		/// </summary>
		internal protected virtual uint GetSize ()
		{
			return 4 + 4;
		}

		/// <summary>
		/// Size written as 64 bits when GetSize returns 1
		/// </summary>
		internal protected virtual long GetExtendedSize ()
		{
			return GetSize ();
		}

		/// <summary>
		/// Read the rest of the header; the size and type were read by the parent
		/// </summary>
		public virtual void Read (BinaryReader reader)
		{
			if (size == 1) {
				extendedSize = reader.ReadInt64 ();
			} else if (size == 0) {
				size = 1;
				extendedSize = reader.BaseStream.Length - position;
			}
		}

		/// <summary>
		/// Write the header at the current position
		/// </summary>
		public virtual void Write (BinaryWriter writer)
		{
			position = writer.BaseStream.Position;
			size = GetSize ();
			writer.Write (size);
			writer.Write (FourCharacterCode.ToByteArray ((uint)type));
			if (size == 1) {
				extendedSize = GetExtendedSize ();
				writer.Write (extendedSize);
			}
		}
	}

	/// <summary>
	/// A box whose header adds an 8-bit version and 24 bits of flags
	/// </summary>
	public class FullBox : Box
	{
		private byte version;
		private uint flags;

		public FullBox (BoxType type, byte version, uint flags) : base (type)
		{
			this.version = version;
			this.flags = flags;
		}

		public FullBox (long position, uint size, BoxType type) : base (position, size, type)
		{
		}

		public byte Version {
			get {
				return version;
			}
			set {
				version = value;
			}
		}

		public uint Flags {
			get {
				return flags;
			}
			set {
				flags = value & 0xffffff;
			}
		}

		protected bool GetFlag (uint flag)
		{
			return (flags & flag) != 0;
		}

		protected void SetFlag (uint flag, bool value)
		{
			Flags = value ? flags | flag : flags & ~flag;
		}

		internal protected override uint GetSize ()
		{
			return base.GetSize () + 4;
		}

		public override void Read (BinaryReader reader)
		{
			base.Read (reader);
			uint value = reader.ReadUInt32 ();
			version = (byte)(value >> 24);
			flags = value & 0xffffff;
		}

		public override void Write (BinaryWriter writer)
		{
			base.Write (writer);
			writer.Write (((uint)version << 24) | flags);
		}
	}
}
