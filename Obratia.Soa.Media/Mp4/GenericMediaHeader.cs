using System.IO;

namespace Obratia.Soa.Media.Mp4
{
	/// <summary>
	/// Generic media header <c>gmhd</c> of time code and closed caption tracks: the generic media
	/// info <c>gmin</c> and, for time code, a <c>tmcd</c> box holding the time code media info
	/// <c>tcmi</c>
	/// </summary>
	public class GenericMediaHeader : Box
	{
		private GenericMediaInfo info;
		private TimeCodeMediaInfo timeCode;

		public GenericMediaHeader () : base (BoxType.gmhd)
		{
			info = new GenericMediaInfo ();
		}

		public GenericMediaHeader (long position, uint size) : base (position, size, BoxType.gmhd)
		{
		}

		public GenericMediaInfo GenericMediaInfo {
			get {
				return info;
			}
			set {
				info = value;
			}
		}

		public TimeCodeMediaInfo TimeCodeMediaInfo {
			get {
				return timeCode;
			}
			set {
				timeCode = value;
			}
		}

		internal protected override uint GetSize ()
		{
			uint size = base.GetSize ();
			if (info != null) {
				size += info.GetSize ();
			}
			if (timeCode != null) {
				size += 8 + timeCode.GetSize ();
			}
			return size;
		}

		public override void Read (BinaryReader reader)
		{
			base.Read (reader);
			long end = GetNextPosition ();
			for (long position = reader.BaseStream.Position; position < end; position = reader.BaseStream.Position) {
				uint size = reader.ReadUInt32 ();
				BoxType type = (BoxType)FourCharacterCode.ReadUInt32 (reader);
				switch (type) {
				case BoxType.gmin:
					info = new GenericMediaInfo (position, size);
					info.Read (reader);
					break;
				case BoxType.tmcd:
					// only a container: its tcmi child is read next
					break;
				case BoxType.tcmi:
					timeCode = new TimeCodeMediaInfo (position, size);
					timeCode.Read (reader);
					break;
				default:
					SkipBox.Skip (position, size, type, reader);
					break;
				}
			}
		}

		public override void Write (BinaryWriter writer)
		{
			base.Write (writer);
			if (info != null) {
				info.Write (writer);
			}
			if (timeCode != null) {
				writer.Write (8 + timeCode.GetSize ());
				writer.Write (FourCharacterCode.ToByteArray ((uint)BoxType.tmcd));
				timeCode.Write (writer);
			}
		}
	}

	/// <summary>
	/// A full box whose fields are kept as read and written back unchanged
	/// </summary>
	public class OpaqueFullBox : FullBox
	{
		private byte[] data;

		protected OpaqueFullBox (BoxType type, byte[] data) : base (type, 0, 0)
		{
			this.data = data;
		}

		protected OpaqueFullBox (long position, uint size, BoxType type) : base (position, size, type)
		{
		}

		internal protected override uint GetSize ()
		{
			return base.GetSize () + (uint)data.Length;
		}

		public override void Read (BinaryReader reader)
		{
			base.Read (reader);
			data = reader.ReadBytes ((int)(GetNextPosition () - reader.BaseStream.Position));
		}

		public override void Write (BinaryWriter writer)
		{
			base.Write (writer);
			writer.Write (data);
		}
	}

	/// <summary>
	/// Generic media info <c>gmin</c>
	/// </summary>
	public class GenericMediaInfo : OpaqueFullBox
	{
		/// <summary>
		/// Graphics mode dither copy, opcolor 0x8000 x 3, balance 0, reserved
		/// </summary>
		public GenericMediaInfo () : base (BoxType.gmin, new byte[] { 0x00, 0x40, 0x80, 0x00, 0x80, 0x00, 0x80, 0x00, 0, 0, 0, 0 })
		{
		}

		public GenericMediaInfo (long position, uint size) : base (position, size, BoxType.gmin)
		{
		}
	}

	/// <summary>
	/// Time code media info <c>tcmi</c>: how a player shows the time code text
	/// </summary>
	public class TimeCodeMediaInfo : OpaqueFullBox
	{
		/// <summary>
		/// System font, plain, 12 point, black text on white, no font name
		/// </summary>
		public TimeCodeMediaInfo () : base (BoxType.tcmi, new byte[] { 0, 0, 0, 0, 0, 12, 0, 0, 0, 0, 0, 0, 0, 0, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0 })
		{
		}

		public TimeCodeMediaInfo (long position, uint size) : base (position, size, BoxType.tcmi)
		{
		}
	}
}
