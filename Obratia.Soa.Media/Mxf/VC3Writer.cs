/*
 * Writes VC-3 picture and per-channel BWF sound as MXF content packages by filling in
 * SystemScheme1Writer's hooks. Each package holds a system item, one picture element and one sound
 * element per channel. The picture and sound elements are padded with fill elements to the sizes
 * given by PictureItemLength and SoundElementLength. The index table therefore records fixed delta
 * offsets and one byte count per edit unit. Track IDs are shared between tracks and descriptors: 1
 * is timecode, 2 is the picture and 3 + i is channel i.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Obratia.Soa.Media;

namespace Obratia.Soa.Media.Mxf
{
	public class VC3Writer : SystemScheme1Writer
	{
		/// <summary>
		/// Fixed picture payload sizes in bytes, which PictureItemLength picks according to the
		/// picture coding.
		/// </summary>
		public const uint VC3_HQ_1080	= 917504;
		public const uint VC3_SQ_1080	= 606208;
		public const uint VC3_LQ_1080	= 188416;

		public const uint VC3_HQ_720	= 458752;
		public const uint VC3_SQ_720	= 303104;

		UL				pictureCoding;
		BWFEncoder		audio;

		public VC3Writer(uint alignment) : base(alignment)
		{
			audio = new BWFEncoder();
		}

		/// <summary>
		/// The setter accepts only the eleven codings listed and throws NotSupportedException for
		/// any other.
		/// </summary>
		public override UL PictureCoding
		{
			get { return pictureCoding; }
			set
			{
				pictureCoding = value;

				if (pictureCoding == UL.VC3_10_1080P_PICTURE_CODING)			return;
				if (pictureCoding == UL.VC3_8H_1080P_PICTURE_CODING)			return;
				if (pictureCoding == UL.VC3_8S_1080P_PICTURE_CODING)			return;
				if (pictureCoding == UL.VC3_8L_1080P_PICTURE_CODING)			return;

				if (pictureCoding == UL.VC3_10_1080I_PICTURE_CODING)			return;
				if (pictureCoding == UL.VC3_8H_1080I_PICTURE_CODING)			return;
				if (pictureCoding == UL.VC3_8S_1080I_PICTURE_CODING)			return;
				if (pictureCoding == UL.VC3_8S_TR_1080I_PICTURE_CODING)			return;

				if (pictureCoding == UL.VC3_10_720P_PICTURE_CODING)				return;
				if (pictureCoding == UL.VC3_8H_720P_PICTURE_CODING)				return;
				if (pictureCoding == UL.VC3_8S_720P_PICTURE_CODING)				return;

				throw new NotSupportedException();
			}
		}

		/// <summary>
		/// Forwarded to the encoder, so its checks apply: only 16/24-bit formats and at most 8
		/// channels.
		/// </summary>
		public override AudioFormat AudioFormat
		{
			get { return audio.Format; }
			set { audio.Format = value; }
		}

		public override int Channels
		{
			get { return audio.Channels; }
			set { audio.Channels = value; }
		}

		public long PictureItemLength
		{
			get
			{
				long length = 0;

				if (pictureCoding == UL.VC3_10_1080P_PICTURE_CODING) { length = VC3_HQ_1080; }
				if (pictureCoding == UL.VC3_8H_1080P_PICTURE_CODING) { length = VC3_HQ_1080; }
				if (pictureCoding == UL.VC3_8S_1080P_PICTURE_CODING) { length = VC3_SQ_1080; }
				if (pictureCoding == UL.VC3_8L_1080P_PICTURE_CODING) { length = VC3_LQ_1080; }

				if (pictureCoding == UL.VC3_10_1080I_PICTURE_CODING) { length = VC3_HQ_1080; }
				if (pictureCoding == UL.VC3_8H_1080I_PICTURE_CODING) { length = VC3_HQ_1080; }
				if (pictureCoding == UL.VC3_8S_1080I_PICTURE_CODING) { length = VC3_SQ_1080; }
				if (pictureCoding == UL.VC3_8S_TR_1080I_PICTURE_CODING) { length = VC3_SQ_1080; }

				if (pictureCoding == UL.VC3_10_720P_PICTURE_CODING) { length = VC3_HQ_720; }
				if (pictureCoding == UL.VC3_8H_720P_PICTURE_CODING) { length = VC3_HQ_720; }
				if (pictureCoding == UL.VC3_8S_720P_PICTURE_CODING) { length = VC3_SQ_720; }

				// WritePictureItem subtracts these 20 bytes again when it sizes its fill.
				length += 20;

				if (KeyAlignmentGrid > 0)
				{
					length += 20;
					// Rounds up to the next grid multiple, and adds a whole grid when the length
					// is already aligned. Example: HQ 1080 with a 512 grid gives 917504 + 20 + 20
					// = 917544, which leaves remainder 40, so 472 is added for a total of 918016.
					length += KeyAlignmentGrid - (length % KeyAlignmentGrid);
				}

				return length;
			}
		}

		/// <summary>
		/// Takes the 48 kHz samples per edit unit, rounded up, times 2 or 3 bytes, plus 20. At
		/// 30000/1001 this is 48048000 / 30000 = 1601 remainder 18000, so 1602 samples, 3204 bytes
		/// at 16 bits and 3224 with the 20.
		/// </summary>
		public long SoundElementLength
		{
			get
			{
				long length;

				length = EditRate.Denominator * 48000 / EditRate.Numerator;

				int remainder = EditRate.Denominator * 48000 % EditRate.Numerator;

				if (remainder > 0)
					length++;

				switch (audio.Format)
				{
					case AudioFormat.Int16Little: case AudioFormat.Int16Big: length *= 2; break;
					case AudioFormat.Int24Little: case AudioFormat.Int24Big: length *= 3; break;
				}

				length += 20;

				if (KeyAlignmentGrid > 0)
				{
					length += 20;
					length += KeyAlignmentGrid - (length % KeyAlignmentGrid);
				}
				else if (remainder > 0)
				{
					length += 20;
				}

				return length;
			}
		}

		protected override void AddPartitionItems(Partition partition)
		{
			partition.AddEssenceContainer(UL.MXF_GC_MULTIPLE_MAPPING_ESSENCE_CONTAINER);
			partition.AddEssenceContainer(UL.MXF_GC_VC3_FRAME_ESSENCE_CONTAINER);
			partition.AddEssenceContainer(UL.MXF_GC_BWF_FRAME_ESSENCE_CONTAINER);
		}

		protected override void AddPrefaceItems(Preface preface)
		{
			preface.AddEssenceContainer(UL.MXF_GC_VC3_FRAME_ESSENCE_CONTAINER);
			preface.AddEssenceContainer(UL.MXF_GC_BWF_FRAME_ESSENCE_CONTAINER);
		}

		protected override void AddPackageTracks(Segment header, GenericPackage package, UMID? sourcePackageID)
		{
			AddTimeCodeTrack(header, package, 1, 0);
			uint trackType;

			// Packs four bytes from high to low: key byte 13, the element count, key byte 15 and
			// the element number. The picture track uses count 1 and a zero low byte.
			trackType =	(uint)UL.MXF_GC_VC3_FRAME_PICTURE_ELEMENT[13];
			trackType = (trackType << 8) | 0x01;
			trackType = (trackType << 8) | (uint)UL.MXF_GC_VC3_FRAME_PICTURE_ELEMENT[15];
			trackType = (trackType << 8);

			AddSourceClipTrack(header, package, 2, trackType, UL.PICTURE_ESSENCE_TRACK, sourcePackageID);

			for (int i=0; i<audio.Channels; i++)
			{
				trackType = (uint)UL.MXF_GC_BWF_FRAME_SOUND_ELEMENT[13];
				trackType = (trackType << 8) | (uint)audio.Channels;
				trackType = (trackType << 8) | (uint)UL.MXF_GC_BWF_FRAME_SOUND_ELEMENT[15];
				// For sound, the count is the channel total and the number is i; channel 1 of 2
				// gets bytes 2 and 1.
				trackType = (trackType << 8) | (uint)i;
				
				AddSourceClipTrack(header, package, (uint)(3 + i), trackType, UL.SOUND_ESSENCE_TRACK, sourcePackageID);
			}
		}

		/// <summary>
		/// Adds one sub-descriptor UUID for the picture and one per channel, and links each
		/// descriptor to the matching track ID from AddPackageTracks.
		/// </summary>
		protected override void AddEssenceDescriptors(Segment header, MultipleDescriptor descriptor)
		{
			descriptor.SetEssenceContainer(UL.MXF_GC_MULTIPLE_MAPPING_ESSENCE_CONTAINER);

			UUID instanceUID;

			instanceUID = UUID.NewUUID();

			descriptor.AddSubDescriptor(instanceUID);

			CDCIEssenceDescriptor video = new CDCIEssenceDescriptor(UL.MXF_CDCI_PICTURE_ESSENCE_DESCRIPTOR);

			video.Initialize(this.Timestamp);
			video.SetInstanceUID(instanceUID);
			video.SetLinkedTrackID(2);
			video.SetSampleRate(EditRate);
			video.SetEssenceContainer(UL.MXF_GC_VC3_FRAME_ESSENCE_CONTAINER);

			if (pictureCoding == UL.VC3_10_1080I_PICTURE_CODING ||
				pictureCoding == UL.VC3_8H_1080I_PICTURE_CODING ||
				pictureCoding == UL.VC3_8S_1080I_PICTURE_CODING)
			{
				video.SetSignalStandard(GenericPictureEssenceDescriptor.SignalStandard.SMPTE274M);
				video.SetFrameLayout(GenericPictureEssenceDescriptor.FrameLayout.SeparateFields);

				video.SetStoredWidth(1920);
				video.SetStoredHeight(540);
				video.SetDisplayWidth(1920);
				video.SetDisplayHeight(540);

				video.AddVideoLineMap(1);
				video.AddVideoLineMap(541);

				video.SetAspectRatio(16, 9);
			}

			// Uses the same field layout, but stores 1440 samples per line while still displaying
			// 1920.
			if (pictureCoding == UL.VC3_8S_TR_1080I_PICTURE_CODING) // true resolution
			{
				video.SetSignalStandard(GenericPictureEssenceDescriptor.SignalStandard.SMPTE274M);
				video.SetFrameLayout(GenericPictureEssenceDescriptor.FrameLayout.SeparateFields);

				video.SetStoredWidth(1440);
				video.SetStoredHeight(540);
				video.SetDisplayWidth(1920);	
				video.SetDisplayHeight(540);	

				video.AddVideoLineMap(1);
				video.AddVideoLineMap(541);

				video.SetAspectRatio(16, 9);
			}

			if (pictureCoding == UL.VC3_10_1080P_PICTURE_CODING ||
				pictureCoding == UL.VC3_8H_1080P_PICTURE_CODING ||
				pictureCoding == UL.VC3_8S_1080P_PICTURE_CODING ||
				pictureCoding == UL.VC3_8L_1080P_PICTURE_CODING)
			{
				video.SetSignalStandard(GenericPictureEssenceDescriptor.SignalStandard.SMPTE274M);
				video.SetFrameLayout(GenericPictureEssenceDescriptor.FrameLayout.FullFrame);

				video.SetStoredWidth(1920);
				video.SetStoredHeight(1080);
				video.SetDisplayWidth(1920);
				video.SetDisplayHeight(1080);

				video.AddVideoLineMap(1);
				video.AddVideoLineMap(0);

				video.SetAspectRatio(16, 9);
			}

			if (pictureCoding == UL.VC3_10_720P_PICTURE_CODING ||
				pictureCoding == UL.VC3_8H_720P_PICTURE_CODING ||
				pictureCoding == UL.VC3_8S_720P_PICTURE_CODING)
			{
				video.SetSignalStandard(GenericPictureEssenceDescriptor.SignalStandard.SMPTE296M);
				video.SetFrameLayout(GenericPictureEssenceDescriptor.FrameLayout.FullFrame);

				video.SetStoredWidth(1280);
				video.SetStoredHeight(720);
				video.SetDisplayWidth(1280);
				video.SetDisplayHeight(720);

				video.AddVideoLineMap(1);
				video.AddVideoLineMap(0);

				video.SetAspectRatio(16, 9);
			}
			
			video.SetCaptureGamma(UL.ITU_BT709_TRANSFER_CHARACTERISTIC);
			video.SetPictureEssenceCoding(pictureCoding);
			// Only the three 10-bit codings get depth 10 and the 10-bit reference levels; every
			// other accepted coding is treated as 8-bit.
			if (pictureCoding == UL.VC3_10_1080P_PICTURE_CODING ||
				pictureCoding == UL.VC3_10_1080I_PICTURE_CODING ||
				pictureCoding == UL.VC3_10_720P_PICTURE_CODING)
				video.SetComponentDepth(10);
			else
				video.SetComponentDepth(8);
			video.SetHorizontalSubsampling(2);
			video.SetVerticalSubsampling(1);
			video.SetColorSiting(CDCIEssenceDescriptor.ColorSiting.Rec601);
			video.SetReversedByteOrder(false);
			video.SetPaddingBits(0);
			if (pictureCoding == UL.VC3_10_1080P_PICTURE_CODING ||
				pictureCoding == UL.VC3_10_1080I_PICTURE_CODING ||
				pictureCoding == UL.VC3_10_720P_PICTURE_CODING)
			{
				video.SetBlackReferenceLevel(64);
				video.SetWhiteReferenceLevel(940);
				video.SetColorRange(897);
			}
			else
			{
				video.SetBlackReferenceLevel(16);
				video.SetWhiteReferenceLevel(235);
				video.SetColorRange(255);
			}

			header.Add(video);

			// Each channel gets its own mono 48 kHz descriptor linked to track 3 + i. Block align
			// and byte rate follow the sample width, so 24-bit gives 3 and 144000.
			for (int i=0; i<audio.Channels; i++)
			{
				instanceUID = UUID.NewUUID();

				descriptor.AddSubDescriptor(instanceUID);

				WaveAudioEssenceDescriptor sound = new WaveAudioEssenceDescriptor(UL.MXF_GC_WAVE_AUDIO_ESSENCE_DESCRIPTOR);

				sound.Initialize(this.Timestamp);
				sound.SetInstanceUID(instanceUID);
				sound.SetLinkedTrackID((uint)(3 + i));
				sound.SetSampleRate(EditRate);
				sound.SetEssenceContainer(UL.MXF_GC_BWF_FRAME_ESSENCE_CONTAINER);
				sound.SetAudioSamplingRate(48000, 1);
				sound.SetLocked(true);
				sound.SetAudioReferenceLevel(0);
				sound.SetChannelCount(1);

				switch (audio.Format)
				{
					case AudioFormat.Int16Little: case AudioFormat.Int16Big:
						sound.SetQuantizationBits(16);
						sound.SetBlockAlign(2);
						sound.SetAverageBytesPerSecond(48000 * 2);
						break;
					case AudioFormat.Int24Little: case AudioFormat.Int24Big:
						sound.SetQuantizationBits(24);
						sound.SetBlockAlign(3);
						sound.SetAverageBytesPerSecond(48000 * 3);
						break;
				}

				header.Add(sound);
			}
		}
		
		/// <summary>
		/// Entries mark where each element starts within an edit unit, in the order
		/// WriteContentPackage writes them. With 2 channels the entries are 0, S, S+P and S+P+A,
		/// and the byte count is S+P+2A.
		/// </summary>
		protected override void AddIndexTableItems(IndexTable indexTable)
		{
			long offset;

			offset = 0;

			indexTable.AddDeltaEntry((uint)offset);
			
			offset += this.SystemItemLength;

			indexTable.AddDeltaEntry((uint)offset);

			offset += PictureItemLength;

			for (int i=0; i < audio.Channels; i++)
			{
				indexTable.AddDeltaEntry((uint)offset);
				
				offset += this.SoundElementLength;
			}
	
			indexTable.SetEditUnitByteCount((uint)offset);			
		}

		public void WritePictureItem(System.IO.Stream stream, byte[] buffer)
		{
			UL key = new UL(UL.MXF_GC_VC3_FRAME_PICTURE_ELEMENT);

			key[14] = 0x01;
			key[16] = 0x00;

			EssenceElement picture = new EssenceElement(key, buffer);

			picture.Write(stream);

			// No fill is written when the element plus 20 already reaches PictureItemLength, and
			// nothing trims a larger frame.
			long fill = PictureItemLength - 20 - picture.Length;

			if (fill > 0)
			{
				Fill emptiness = new Fill();

				emptiness.SetLength(fill - 20);

				emptiness.Write(stream);
			}
		}

		/// <summary>
		/// Pads the same way as WritePictureItem, but to SoundElementLength.
		/// </summary>
		void WriteSoundElement(System.IO.Stream stream, byte[] buffer, int channel)
		{
			EssenceElement sound = audio.GetSoundElement(buffer, channel);

			sound.Write(stream);

			long fill = this.SoundElementLength - 20 - sound.Length;

			if (fill > 0)
			{
				Fill emptiness = new Fill();

				emptiness.SetLength(fill - 20);

				emptiness.Write(stream);
			}
		}

		public override void WriteContentPackage(Stream stream, byte[] video, byte[] audio)
		{
			WriteSystemItem(stream);
			
			WritePictureItem(stream, video);

			// Each pass pulls one channel from the same interleaved audio buffer. this.audio is
			// the encoder field, which the audio parameter hides.
			for (int i=0; i < this.audio.Channels; i++)
			{
				WriteSoundElement(stream, audio, i);
			}
		}
	}
}
