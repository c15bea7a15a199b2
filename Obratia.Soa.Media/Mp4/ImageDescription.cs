using System;
using System.IO;
using System.Text;
using System.Diagnostics;

namespace Obratia.Soa.Media.Mp4
{
	/// <summary>
	/// Image description for a video track sample description
	/// </summary>
	/// <remarks>
	/// From QuickTime doc equivalent to <c>VisualSampleEntry</c> in ISO 14496-12.
	/// </remarks>
	public class ImageDescription : SampleDescription
	{
		private ushort width;
		private ushort height;
		private FourCharacterCode vendor;
		private string name = string.Empty;

		/// <summary>
		/// Create an uninitalized image description
		/// </summary>
		public ImageDescription (BoxType type) : base (type)
		{
			// Default vendor code used when writing; Read overwrites it from the file.
			vendor = new FourCharacterCode ("TELE");
		}

		/// <summary>
		/// Create a box with the position and size of an existing box
		/// </summary>
		/// <param name="position">Position</param>
		/// <param name="size">Size</param>
		/// <param name="type">Original box type</param>
		/// <remarks>This can be used to preserve the type of the unrecognized box so it doesn't need to be discovered again later.</remarks>
		public ImageDescription (long position, uint size, BoxType type) : base (position, size, type)
		{
			vendor = new FourCharacterCode ("TELE");
		}
		
		/// <summary>
		/// Media type
		/// </summary>
		public override FourCharacterCode MediaType {
			get {
				return Media.VideoMediaType;
			}
		}
		
		/// <summary>
		/// Width of the image in pixel units
		/// </summary>
		public ushort Width {
			get {
				return width;
			}
			set {
				width = value;
			}
		}

		/// <summary>
		/// Height of the image in pixel units
		/// </summary>
		public ushort Height {
			get {
				return height;
			}
			set {
				height = value;
			}
		}

		/// <summary>
		/// Vendor that created this sample
		/// </summary>
		public FourCharacterCode Vendor {
			get {
				return vendor;
			}
			set {
				vendor = value;
			}
		}
		
		/// <summary>
		/// Name of compressor, for example, "jpeg", "mjpa", "png "
		/// </summary>
		public string CompressorName {
			get {
				return name;
			}
			set {
				// The name is stored as a length byte plus up to 31 ASCII bytes in a fixed 32-byte
				// field.
				if (System.Text.Encoding.ASCII.GetByteCount (value) > 31) {
					throw new ArgumentOutOfRangeException ("Compressor name must be less than 32 characters");
				}
				name = value;
			}
		}
		
		/// <summary>
		/// Get the size of this box
		/// </summary>
		/// <returns>Size</returns>
		internal protected override uint GetSize ()
		{
			// Fixed fields total 70 bytes after the base header, plus each extension box and a
			// 4-byte zero terminator.
			uint size = base.GetSize ();
			size += 2;						// version
			size += 2;						// revision level
			size += 12;						// vendor, temporal quality, spatial quality
			size += 2;						// width
			size += 2;						// height
			size += 4;						// horizontal resolution
			size += 4;						// vertical resoluton
			size += 4;						// data size
			size += 2;						// frame count
			size += 32;						// compressor name
			size += 2;						// color depth
			size += 2;						// color table
			foreach (Box box in extensions) {
				size += box.GetSize ();
			}
			size += 4;						// terminator

			return size;
		}
		
		/// <summary>
		/// Read a box from an input stream
		/// </summary>
		/// <param name="reader">Input stream</param>
		public override void Read (BinaryReader reader)
		{
			base.Read (reader);

			reader.ReadUInt16 ();			// version
			reader.ReadUInt16 ();			// revision level
			vendor.Read (reader);			// vendor
			reader.ReadUInt32 ();			// temporal quality
			reader.ReadUInt32 ();			// spatial quality
			width = reader.ReadUInt16 ();	// width
			height = reader.ReadUInt16 ();	// height
			reader.ReadUInt32 ();			// horizonal resolution
			reader.ReadUInt32 ();			// vertical resolution
			reader.ReadUInt32 ();			// data size
			reader.ReadUInt16 ();			// frame count
			// Fixed 32-byte field: the first byte gives the name length, the rest holds the
			// characters.
			byte[] bytes = reader.ReadBytes (32);
			if (bytes.Length < 32) {
				throw new EndOfStreamException ();
			}
			// The length byte is clamped to 31 so a bad value cannot read past the field.
			int nameLength = Math.Min ((int)bytes[0], bytes.Length - 1);
			name = System.Text.Encoding.ASCII.GetString (bytes, 1, nameLength);
											// compressorName
			reader.ReadUInt16 ();			// color depth
			reader.ReadInt16 ();			// color table

			// read extensions until the terminator or the end of the box
			long position = reader.BaseStream.Position;
			long end = GetNextPosition ();
			while (position < end) {
				uint size = reader.ReadUInt32 ();
				// A zero size marks the terminator written by Write, ending the extension list
				// early.
				if (size == 0) {
					break;
				}
				// The type is read only after the zero check, so the terminator consumes just 4
				// bytes.
				BoxType type = (BoxType)FourCharacterCode.ReadUInt32 (reader);

				Box box = null;
				switch (type) {
				case BoxType.pasp:
					box = new Apple.PixelAspectRatio (position, size);
					break;
				case BoxType.clap:
					box = new Apple.CleanAperture (position, size);
					break;
				case BoxType.fiel:
					box = new Apple.FieldInfo (position, size);
					break;
				case BoxType.colr:
					box = new Apple.ColorParameters (position, size);
					break;
				case BoxType.ARES:
					box = new Avid.Resolution (position, size);
					break;
				case BoxType.ACLR:
					box = new Avid.Color (position, size);
					break;
				case BoxType.APRG:
					box = new Avid.Program (position, size);
					break;
				default:
					// Unrecognised extensions are skipped and are not written back.
					SkipBox.Skip (position, size, type, reader);
					break;
				}

				if (box != null) {
					box.Read (reader);
					extensions.Add (box);
				}

				// Each extension leaves the stream at its end, so the next one is read from there.
				position = reader.BaseStream.Position;
			}

			Trace.WriteLineIf (Namespace.TraceVerbose, string.Format ("width: {0}, height: {1}, compressor: {2}", width, height, name), "ImageDescription.Read");
		}
		
		/// <summary>
		/// Write a box to an output stream
		/// </summary>
		/// <param name="writer">Output stream</param>
		public override void Write (BinaryWriter writer)
		{
			base.Write (writer);
			
			writer.Write ((ushort)0);		// version
			writer.Write ((ushort)0);		// revision level
			vendor.Write (writer);			// vendor
			writer.Write ((uint)0);			// temporal quality
			writer.Write ((uint)1023);		// spatial quality
			writer.Write (width);			// width
			writer.Write (height);			// height
			// 72 dots per inch as 16.16 fixed point: 0x0048 = 72 integer part, 0 fraction.
			writer.Write ((uint)0x00480000); // horizontal resolution
			writer.Write ((uint)0x00480000); // vertical resolution
			writer.Write ((uint)0);			// data size
			writer.Write ((ushort)1);		// frame count
			byte[] name = new byte[32];
			// The length byte counts ASCII bytes; the setter ensures it is at most 31, so it and
			// the text fit in 32 bytes.
			name[0] = (byte)Encoding.ASCII.GetByteCount (this.name);
			Encoding.ASCII.GetBytes (this.name, 0, this.name.Length, name, 1);
			writer.Write (name);			// compressorName
			writer.Write ((UInt16)24);		// color depth
			writer.Write ((Int16)(-1));		// color table
			foreach (Box box in extensions) {
				box.Write (writer);
			}
			// Zero terminator after the extensions, also counted in GetSize and used by Read to
			// stop.
			writer.Write ((UInt32)0);		// terminator
		}
	}
}
