using System.IO;

namespace Obratia.Soa.Media.Mp4.Apple
{
	/// <summary>
	/// Time code sample description <c>tmcd</c>: the samples are 32-bit frame numbers
	/// </summary>
	public class TimeCodeDescription : SampleDescription
	{
		private const uint DropFrameFlag = 0x1;

		private uint flags;
		private int scale;
		private uint duration;
		private byte frames;

		/// <param name="modulus">number of frames in a second, e.g. 30 for 29.97</param>
		public TimeCodeDescription (int scale, uint duration, byte modulus, bool dropFrame) : base (BoxType.tmcd)
		{
			this.scale = scale;
			this.duration = duration;
			this.frames = modulus;
			this.flags = dropFrame ? DropFrameFlag : 0;
		}

		public TimeCodeDescription (long position, uint size) : base (position, size, BoxType.tmcd)
		{
		}

		public override FourCharacterCode MediaType {
			get {
				return Media.TimeCodeMediaType;
			}
		}

		public int TimeScale {
			get { return scale; }
		}

		public uint FrameDuration {
			get { return duration; }
		}

		public byte Modulus {
			get { return frames; }
		}

		public bool DropFrame {
			get { return (flags & DropFrameFlag) != 0; }
		}

		internal protected override uint GetSize ()
		{
			return base.GetSize () + 4 + 4 + 4 + 4 + 1 + 1;
		}

		public override void Read (BinaryReader reader)
		{
			base.Read (reader);
			reader.ReadUInt32 ();			// reserved
			flags = reader.ReadUInt32 ();
			scale = reader.ReadInt32 ();
			duration = reader.ReadUInt32 ();
			frames = reader.ReadByte ();
			// the reserved byte and any extensions (the source name)
			reader.BaseStream.Seek (GetNextPosition (), SeekOrigin.Begin);
		}

		public override void Write (BinaryWriter writer)
		{
			base.Write (writer);
			writer.Write ((uint)0);			// reserved
			writer.Write (flags);
			writer.Write (scale);
			writer.Write (duration);
			writer.Write (frames);
			writer.Write ((byte)0);			// reserved
		}
	}
}
