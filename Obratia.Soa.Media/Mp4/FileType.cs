using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;

namespace Obratia.Soa.Media.Mp4
{
	/// <summary>
	/// The MP4 file type box <c>ftyp</c> must be the first box in an MP4 file.
	/// </summary>
	public class FileType : Box
	{
		/// <summary>
		/// QuickTime file type <c>qt  </c>
		/// </summary>
		public static FourCharacterCode QuickTimeFileType = new FourCharacterCode ("qt  ");

		/// <summary>
		/// MP4 file type <c>isom</c>
		/// </summary>
		public static FourCharacterCode IsoFileType = new FourCharacterCode ("isom");
		
		private FourCharacterCode brand;
		private uint version;
		private List<FourCharacterCode> compatible;

		/// <summary>
		/// Create an ISO mp4 file type box
		/// </summary>
		public FileType () : base (BoxType.ftyp)
		{
			// The primary brand is also listed as the first compatible brand.
			brand = IsoFileType;
			version = 0;
			compatible = new List<FourCharacterCode> ();
			compatible.Add (brand);
		}

		/// <summary>
		/// Create a file type box with given brand and version
		/// </summary>
		/// <param name="brand">primary brand</param>
		/// <param name="version">version</param>
		public FileType (FourCharacterCode brand, uint version) : base (BoxType.ftyp)
		{
			this.brand = brand;
			this.version = version;
			compatible = new List<FourCharacterCode> ();
			compatible.Add (this.brand);
		}

		/// <summary>
		/// Create a box with the position and size of an existing box
		/// </summary>
		/// <param name="position">Position</param>
		/// <param name="size">Size</param>
		public FileType (long position, uint size) : base (position, size, BoxType.ftyp)
		{
			// Brand and version stay unset until Read fills them.
			compatible = new List<FourCharacterCode> ();
		}

		/// <summary>
		/// Primary brand
		/// </summary>
		public FourCharacterCode Brand {
			get {
				return brand;
			}
			set {
				brand = value;
			}
		}

		/// <summary>
		/// Version of the primary brand
		/// </summary>
		public uint Version {
			get {
				return version;
			}
			set {
				version = value;
			}
		}

		/// <summary>
		/// List of compatible brands
		/// </summary>
		public List<FourCharacterCode> CompatibleBrands {
			get {
				return compatible;
			}
		}

		/// <summary>
		/// Get the size of this box
		/// </summary>
		/// <returns>Size</returns>
		internal protected override uint GetSize ()
		{
			uint size = base.GetSize ();
			// Fixed part: 4-byte major brand plus 4-byte version, then 4 bytes per compatible
			// brand; with one brand and an 8-byte header that is 8+4+4+4 = 20.
			size += 4;
			size += sizeof (uint);
			size += (uint)(compatible.Count * 4);

			return size;
		}
		
		/// <summary>
		/// Read a box from an input stream
		/// </summary>
		/// <param name="reader">Input stream</param>
		public override void Read (BinaryReader reader)
		{
			base.Read (reader);
			
			brand = new FourCharacterCode ();
			brand.Read (reader);
			version = reader.ReadUInt32 ();
			Trace.WriteLineIf (Namespace.TraceVerbose, string.Format ("brand: {0}, version: {1}\n", brand, version), "FileType.Read");
		
			// Everything after brand and version up to the box end is the list of compatible
			// brands.
			int remaining = (int)(GetNextPosition () - reader.BaseStream.Position);
			// The remainder must be whole four-character codes; for example 10 bytes left is
			// rejected.
			if (remaining % 4 > 0) {
				Trace.WriteLineIf (Namespace.TraceError, "box size incorrect", "FileType.Read");
				throw new InvalidOperationException ();
			}
			
			// Caps the list at 255 brands (1020 bytes), bounding the work done on a corrupt size.
			if (remaining >= 1024) {
				Trace.WriteLineIf (Namespace.TraceError, "too many compatible brands", "FileType.Read");
				throw new InvalidOperationException ();
			}
			
			int count = remaining / 4;
			for (int i = 0; i < count; i ++) {
				FourCharacterCode four = new FourCharacterCode ();
				four.Read (reader);
				compatible.Add (four);
				Trace.WriteLineIf (Namespace.TraceVerbose, string.Format ("compatible brand: {0}\n", four), "FileType.Read");
			}
		}

		/// <summary>
		/// Write a box to an output stream
		/// </summary>
		/// <param name="writer">Output stream</param>
		public override void Write (BinaryWriter writer)
		{
			base.Write (writer);
			brand.Write (writer);
			writer.Write (version);
			foreach (FourCharacterCode four in compatible) {
				four.Write (writer);
			}
		}
	}
}
