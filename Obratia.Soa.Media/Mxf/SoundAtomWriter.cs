/*
 * Writes one channel of interleaved audio as a mono AES clip-wrapped MXF sound atom, filling the
 * hooks that OperationalPatternAtomWriter calls while it builds packages, descriptors, index
 * tables and partitions. Coding and AudioFormat should be set before those hooks run, because the
 * AudioFormat setter fixes the per-sample byte size that the index table and essence length use.
 * WriteEssence then pulls the selected channel out of each buffer and writes it little-endian.
 */
using System.IO;

namespace Obratia.Soa.Media.Mxf
{
	public class SoundAtomWriter : OperationalPatternAtomWriter
	{
		private UL coding;
		private int channel;
		private AudioFormat format;
		/// <summary>
		/// Bytes per sample for the current AudioFormat (2 or 3); zero until AudioFormat is set.
		/// </summary>
		private int size;

		/// <param name="channel">Channel used for source package.</param>
		/// <param name="umids"></param>
		/// <param name="tapeSourcePackageID"></param>
		public SoundAtomWriter(int channel, UMID[] umids, UMID tapeSourcePackageID)
			: base(umids, tapeSourcePackageID)
		{
			coding = UL.UNCOMPRESSED_SOUND_CODING_UNDEFINED_SOURCE;
			this.channel = channel;
		}

		/// <summary>
		/// Gets sound container.
		/// </summary>
		override public UL Container
		{
			get { return UL.MXF_GC_AES_CLIP_ESSENCE_CONTAINER; }
		}

		/// <summary>
		/// Gets sound element.
		/// </summary>
		override public UL Element
		{
			get { return UL.MXF_GC_AES_CLIP_SOUND_ELEMENT; }
		}

		override public UL Coding
		{
			get { return coding; }
			// Only uncompressed sound coding and Dolby E are accepted; any other value throws
			// NotSupportedException.
			set
			{
				coding = value;

				if (coding == UL.UNCOMPRESSED_SOUND_CODING_UNDEFINED_SOURCE)
					return;

				if (coding == UL.DOLBY_E_COMPRESSED_AUDIO)
					return;

				throw new System.NotSupportedException();
			}
		}

		/// <summary>
		/// Get or set AudioFormat.
		/// </summary>
		public AudioFormat AudioFormat
		{
			get { return format; }
			set
			{
				// Size is assigned before format, so an unsupported value throws and leaves the
				// stored format unchanged.
				switch (value)
				{
					case AudioFormat.Int16Little:
					case AudioFormat.Int16Big:
						size = 2;
						break;
					case AudioFormat.Int24Little:
					case AudioFormat.Int24Big:
						size = 3;
						break;
					default:
						throw new System.NotSupportedException();
				}

				format = value;
			}
		}

		/// <param name="header"></param>
		/// <param name="material"></param>
		/// <param name="source"></param>
		protected override void AddMaterialPackageTracks(Segment header, MaterialPackage material,
			out UMID source)
		{
			// sound package
			source = sourcePackageIDs[2 + channel];
			AddPackageTracks(header, material);
		}

		/// <param name="header"></param>
		/// <param name="source"></param>
		protected override void AddSourcePackageTracks(Segment header, SourcePackage source)
		{
			// The track number packs byte 13 of the sound element key, kind 0x01, byte 15 (element
			// count) and element type 0x01, one byte each, from high to low.
			var t1 = UL.MXF_GC_AES_CLIP_SOUND_ELEMENT;
			var t2 = (uint)t1[13];                   // item designator SS
			t2 = (t2 << 8) | 0x01U;                    // kind
			t2 = (t2 << 8) | UL.MXF_GC_AES_CLIP_SOUND_ELEMENT[15]; // element count
			t2 = (t2 << 8) | 0x01U;                    // element type

			// track number

			var tn = 2U;
			// Track IDs start at 2, or at 3 when ancillary data takes a track, and the channel
			// index is added on top.
			if (HasAncillaryData)
				tn++;

			// Converts the starting timecode, counted in alternate-rate frames, into edit-rate
			// units using long arithmetic; e.g. 100 frames at 25/1 with a 48000/1 edit rate gives
			// 100*48000*1/(25*1) = 192000.
			var position = ((((long)StartingTimeCode.TotalFrames * EditRate.Numerator) *
					Alternate.EditRate.Denominator) /
				(Alternate.EditRate.Numerator * (long)EditRate.Denominator));

			var clip = AddSourceClipTrack(header, source, (uint)(tn + channel), t2,
				UL.SOUND_ESSENCE_TRACK, EditRate, Duration, position);

			// The clip points at the tape source package, on the same track ID as this track.
			clip.SetSourcePackageUID(tapeSourcePackageID);
			clip.SetSourceTrackID((uint)(tn + channel));
		}

		/// <param name="header"></param>
		/// <param name="source"></param>
		protected override void AddEssenceDescriptors(Segment header, SourcePackage source)
		{
			// The descriptor is fixed to 48 kHz mono, so bytes per second is 48000 times the block
			// align: 2 gives 96000, 3 gives 144000.
			var md = new Aes3AudioEssenceDescriptor(UL.MXF_GC_AES3_AUDIO_ESSENCE_DESCRIPTOR);
			md.Initialize(Timestamp);
			md.SetInstanceUID(UUID.NewUUID());
			md.SetSampleRate(EditRate);
			md.SetContainerDuration(Duration);
			md.SetEssenceContainer(UL.MXF_GC_AES_CLIP_ESSENCE_CONTAINER);
			md.SetAudioSamplingRate(48000, 1);
			md.SetLocked(true);
			md.SetSoundEssenceCompression(coding);
			md.SetAudioReferenceLevel(0);
			md.SetChannelCount(1);

			switch (format)
			{
				case AudioFormat.Int16Little:
				case AudioFormat.Int16Big:
					md.SetQuantizationBits(16);
					md.SetBlockAlign(2);
					md.SetAverageBytesPerSecond(96000);
					break;
				case AudioFormat.Int24Little:
				case AudioFormat.Int24Big:
					md.SetQuantizationBits(24);
					md.SetBlockAlign(3);
					md.SetAverageBytesPerSecond(144000);
					break;
			}

			md.AddChannelStatusMode(1);	// no AES3 valid

			header.Add(md);
			// Links the source package to the descriptor just added to the header, through its
			// instance UID.
			source.SetDescriptorUID(md.GetInstanceUID());
		}

		/// <param name="table"></param>
		protected override void AddIndexTableItems(IndexTable table)
		{
			// Each edit unit is one mono sample, so the byte count per edit unit is constant.
			table.SetEditUnitByteCount((uint)size);
		}

		/// <param name="partition"></param>
		protected override void AddEssenceContainer(Partition partition)
		{
			// Essence goes only into body partitions; header and footer partitions get none.
			if (partition.Kind != PartitionKind.Body)
				return;

			base.AddEssenceContainer(partition);

			// For example, a Duration of 48000 with 24-bit samples gives 144000 bytes.
			var length = Duration * size;

			var et = UL.MXF_GC_AES_CLIP_SOUND_ELEMENT;
			// Bytes 14 and 16 of the element key are set to 0x01 before the key labels the
			// essence.
			et[14] = 0x01;
			et[16] = 0x01;

			partition.EssenceContainer = new EssenceContainer(et, length);
		}

		/// <param name="stream"></param>
		/// <param name="buffer"></param>
		/// <param name="length"></param>
		public override void WriteEssence(Stream stream, byte[] buffer, int length)
		{
			var reader = AudioReader.GetReader(format, Channels, buffer, length);

			if (reader == null)
				throw new System.NotSupportedException();

			var filteredFormat = format;

			// Output is always little-endian, whatever the byte order of the input.
			if (filteredFormat == AudioFormat.Int16Big)
				filteredFormat = AudioFormat.Int16Little;

			if (filteredFormat == AudioFormat.Int24Big)
				filteredFormat = AudioFormat.Int24Little;

			var samples = reader.Samples;
			var writer = AudioWriter.GetWriter(filteredFormat, 1, samples);

			if (writer == null)
				throw new System.NotSupportedException();

			// Moves to the selected channel; each loop step reads one sample, then skips the other
			// channels to land on the same channel of the next frame (e.g. 4 channels, channel 1:
			// skip 1, read, skip 3).
			reader.Skip(channel);

			for (var sample = 0; sample < samples; sample++)
			{
				var data = reader.ReadInt32();
				reader.Skip(reader.Channels - 1);

				writer.Write(data);
			}

			// The converted samples are written to the stream in a single call.
			stream.Write(writer.Buffer, 0, writer.Buffer.Length);
		}
	}
}
