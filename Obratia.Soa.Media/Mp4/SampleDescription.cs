using System.IO;
using System.Collections.Generic;

namespace Obratia.Soa.Media.Mp4
{
	/// <summary>
	/// An entry of the sample description list <c>stsd</c>: the box type is the data format,
	/// followed by 6 reserved bytes and the data reference index
	/// </summary>
	public class SampleDescription : Box
	{
		/// <summary>
		/// Boxes that follow the fields of a derived description
		/// </summary>
		protected List<Box> extensions = new List<Box> ();
		private ushort dataReference = 1;

		public SampleDescription (BoxType type) : base (type)
		{
		}

		public SampleDescription (long position, uint size, BoxType type) : base (position, size, type)
		{
		}

		/// <summary>
		/// Continue a generic description already read, keeping its header and fields
		/// </summary>
		protected SampleDescription (long position, SampleDescription generic) : base (position, (uint)(generic.GetNextPosition () - generic.Position), generic.Type)
		{
			this.dataReference = generic.dataReference;
		}

		public virtual FourCharacterCode MediaType {
			get {
				return new FourCharacterCode ();
			}
		}

		public FourCharacterCode DataFormat {
			get {
				return new FourCharacterCode ((uint)Type);
			}
		}

		public List<Box> Extensions {
			get {
				return extensions;
			}
		}

		internal protected override uint GetSize ()
		{
			return base.GetSize () + 6 + 2;
		}

		public override void Read (BinaryReader reader)
		{
			base.Read (reader);
			reader.ReadBytes (6);			// reserved
			dataReference = reader.ReadUInt16 ();
		}

		public override void Write (BinaryWriter writer)
		{
			base.Write (writer);
			writer.Write (new byte[6]);		// reserved
			writer.Write (dataReference);
		}
	}

	/// <summary>
	/// Sound sample description, version 0 of the QuickTime layout
	/// </summary>
	public class SoundDescription : SampleDescription
	{
		private ushort channels;
		private uint bits;
		private uint rate;

		public SoundDescription (BoxType type) : base (type)
		{
		}

		/// <summary>
		/// Continue a generic description whose header and version field were read
		/// </summary>
		public SoundDescription (long position, SampleDescription generic) : base (position, generic)
		{
		}

		public override FourCharacterCode MediaType {
			get {
				return Media.SoundMediaType;
			}
		}

		public ushort Channels {
			get {
				return channels;
			}
			set {
				channels = value;
			}
		}

		public uint BitsPerSample {
			get {
				return bits;
			}
			set {
				bits = value;
			}
		}

		/// <summary>
		/// Samples per second (the integer part of the 16.16 value on disk)
		/// </summary>
		public uint SampleRate {
			get {
				return rate;
			}
			set {
				rate = value;
			}
		}

		protected virtual ushort Version {
			get {
				return 0;
			}
		}

		internal protected override uint GetSize ()
		{
			uint size = base.GetSize ();
			size += 2 + 2 + 4;				// version, revision level, vendor
			size += 2 + 2 + 2 + 2 + 4;		// channels, sample size, compression id, packet size, sample rate
			foreach (Box box in extensions) {
				size += box.GetSize ();
			}
			return size;
		}

		/// <summary>
		/// Read the fields after the version, then the extensions to the end of the box
		/// </summary>
		public override void Read (BinaryReader reader)
		{
			ReadFields (reader);

			long position = reader.BaseStream.Position;
			long end = GetNextPosition ();
			while (position + 8 <= end) {
				uint size = reader.ReadUInt32 ();
				if (size == 0) {
					break;
				}
				BoxType type = (BoxType)FourCharacterCode.ReadUInt32 (reader);
				if (type == BoxType.wave) {
					Box box = new Apple.AudioDecompressionParams (position, size);
					box.Read (reader);
					extensions.Add (box);
				} else {
					SkipBox.Skip (position, size, type, reader);
				}
				position = reader.BaseStream.Position;
			}
			reader.BaseStream.Seek (end, SeekOrigin.Begin);
		}

		protected virtual void ReadFields (BinaryReader reader)
		{
			reader.ReadUInt16 ();			// revision level
			reader.ReadUInt32 ();			// vendor
			channels = reader.ReadUInt16 ();
			bits = reader.ReadUInt16 ();
			reader.ReadUInt16 ();			// compression id
			reader.ReadUInt16 ();			// packet size
			rate = reader.ReadUInt32 () >> 16;
		}

		public override void Write (BinaryWriter writer)
		{
			base.Write (writer);
			writer.Write (Version);
			writer.Write ((ushort)0);		// revision level
			writer.Write ((uint)0);			// vendor
			writer.Write (channels);
			writer.Write ((ushort)bits);
			writer.Write ((ushort)0);		// compression id
			writer.Write ((ushort)0);		// packet size
			writer.Write (rate << 16);
			WriteFields (writer);
			foreach (Box box in extensions) {
				box.Write (writer);
			}
		}

		/// <summary>
		/// Fields a later version adds after the version 0 fields
		/// </summary>
		protected virtual void WriteFields (BinaryWriter writer)
		{
		}
	}
}
