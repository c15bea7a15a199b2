/*
 * Holds the four 32-bit packet and frame sizes that a version 1 sound description stores after the
 * version 0 fields. SoundDescription.Read calls ReadFields, which reads the base fields and then
 * these four in order. SoundDescription.Write emits the version 0 fields, with the Version of 1
 * given here, and then calls WriteFields for the same four values. GetSize adds 16 bytes so the
 * size matches the bytes written.
 */
using System.IO;

namespace Obratia.Soa.Media.Mp4.Apple
{
	/// <summary>
	/// Sound sample description, version 1: adds the packet and frame sizes
	/// </summary>
	public class SoundDescriptionV1 : SoundDescription
	{
		private uint samplesPerPacket;
		private uint bytesPerPacket;
		private uint bytesPerFrame;
		private uint bytesPerSample;

		public SoundDescriptionV1 (BoxType type) : base (type)
		{
		}

		public SoundDescriptionV1 (long position, SampleDescription generic) : base (position, generic)
		{
		}

		public uint SamplesPerPacket {
			get { return samplesPerPacket; }
			set { samplesPerPacket = value; }
		}

		/// <summary>
		/// Bytes per packet for one channel
		/// </summary>
		public uint BytesPerPacket {
			get { return bytesPerPacket; }
			set { bytesPerPacket = value; }
		}

		/// <summary>
		/// Bytes per packet for all channels
		/// </summary>
		public uint BytesPerFrame {
			get { return bytesPerFrame; }
			set { bytesPerFrame = value; }
		}

		public uint BytesPerSample {
			get { return bytesPerSample; }
			set { bytesPerSample = value; }
		}

		protected override ushort Version {
			get {
				return 1;
			}
		}

		internal protected override uint GetSize ()
		{
			return base.GetSize () + 4 * 4;
		}

		protected override void ReadFields (BinaryReader reader)
		{
			// The base fields must come first, because on disk the four values follow them.
			base.ReadFields (reader);
			samplesPerPacket = reader.ReadUInt32 ();
			bytesPerPacket = reader.ReadUInt32 ();
			bytesPerFrame = reader.ReadUInt32 ();
			bytesPerSample = reader.ReadUInt32 ();
		}

		protected override void WriteFields (BinaryWriter writer)
		{
			writer.Write (samplesPerPacket);
			writer.Write (bytesPerPacket);
			writer.Write (bytesPerFrame);
			writer.Write (bytesPerSample);
		}
	}
}
