/*
 * Writes DV video with AES3 audio into MXF generic container content packages, each made of a
 * system item, one picture item and one sound element per audio channel. SDTIWriter writes the
 * system item and keeps a continuity counter that moves forward on every write. DVWriter's
 * PictureCoding setter picks the essence container label, edit rate and package rate, and the
 * later sizes, headers and descriptors all read these, so it must be set first. Each item is
 * padded with a filler up to a length computed by the matching length property, so packages land
 * at the offsets the index table records. AESEncoder splits one interleaved audio buffer into a
 * little-endian element per channel.
 */
using System;
using System.IO;

namespace Obratia.Soa.Media.Mxf
{
	#region SDTI writer
	public abstract class SDTIWriter : GenericContainerWriter
	{
		/// <summary>
		/// System and package metadata elements are created once in the constructor and reused for
		/// every content package; derived writers change them only through the properties below.
		/// </summary>
		protected CPSystemMetadataElement	system;
		protected CPPackageMetadataElement	package;
		/// <summary>
		/// Continuity counter copied into each system item. As a ushort under the default unchecked
		/// arithmetic it wraps from 65535 back to 0.
		/// </summary>
		private ushort count;

		public SDTIWriter(uint alignment)
			: base(alignment)
		{		
			system = new CPSystemMetadataElement();
			package = new CPPackageMetadataElement();
		}

		public byte PackageRate
		{
			get
			{
				return system.PackageRate;
			}
			set
			{
				system.PackageRate = value;
			}
		}

		public UL UniversalLabel
		{
			get
			{
				return system.UniversalLabel;
			}
			set
			{
				system.UniversalLabel = value;
			}
		}

		/// <summary>
		/// Each of the two elements is counted as its length plus a 20-byte KLV header. With an
		/// alignment grid, room for a filler header is added and the total is rounded up to the
		/// grid. Example: elements totalling 140 bytes with headers, plus 20, gives 160; with a
		/// grid of 512 that adds 352, for 512.
		/// </summary>
		protected long SystemItemLength
		{
			get
			{
				long length = 20 + system.Length;
				length += 20 + package.Length;
				if (KeyAlignmentGrid > 0)
				{
					length += 20;
					length += KeyAlignmentGrid - length % KeyAlignmentGrid;
				}
				return length;
			}
		}
		
		public virtual void WriteSystemItem(Stream stream)
		{
			// Post-increment, so the first package carries 0, then 1, and so on.
			system.ContinuityCount = count++;
			system.Write(stream);
			package.Write(stream);

			// Space left after the two elements and their headers. Another 20 is taken off below
			// for the filler's own header, matching the filler allowance in SystemItemLength.
			long length = SystemItemLength - 20 - system.Length - 20 - package.Length;
			if (length > 0)
			{
				Fill filler = new Fill();
				length -= 20;
				filler.SetLength(length);
				filler.Write(stream);
			}
		}
	}
	#endregion
	#region DVWriter
	public class DVWriter : SDTIWriter
	{
		/// <summary>
		/// Picture payload sizes in bytes per frame, chosen by PictureItemLength from the picture
		/// coding. The two 720p values equal the DV 50 ones.
		/// </summary>
		public  const uint DV_25_525	 = 120000;
		public  const uint DV_25_625	 = 144000;
		public  const uint DV_50_525	 = 240000;
		public	const uint DV_50_625	 = 288000;
		public	const uint DV_100_60I	 = 480000;
		public	const uint DV_100_50I	 = 576000;
		public	const uint DV_100_60P	 = 240000;
		public	const uint DV_100_50P	 = 288000;

		private UL pictureEssence;
		private UL pictureCoding;
		/// <summary>
		/// Holds the audio format and channel count; both AudioFormat and Channels pass straight
		/// through to it.
		/// </summary>
		private AESEncoder audio = null;

		public DVWriter(uint alignment) : base(alignment)
		{
			audio = new AESEncoder();
		}
		
		public override UL PictureCoding
		{
			get
			{
				return pictureCoding;
			}
			// Each supported coding sets three linked values together: the frame-wrapped essence
			// container label later written to the partition, preface, descriptor and system item,
			// the EditRate used for audio sizing and descriptors, and the PackageRate stored in
			// the system metadata. Any other coding throws NotSupportedException.
			set
			{
				pictureCoding = value;
				if (pictureCoding == UL.IEC_DV_25_525_PICTURE_CODING)
				{
					pictureEssence = UL.MXF_GC_IEC_DV_25_525_FRAME_ESSENCE_CONTAINER;
					EditRate = new Rational(30000,1001);
					PackageRate	= 7;
				}
				else if (pictureCoding == UL.IEC_DV_25_625_PICTURE_CODING)
				{
					pictureEssence = UL.MXF_GC_IEC_DV_25_625_FRAME_ESSENCE_CONTAINER;
					EditRate = new Rational(2500,100);
					PackageRate	= 4;
				}
				else if (pictureCoding == UL.DV_BASED_25_525_PICTURE_CODING)
				{
					pictureEssence = UL.MXF_GC_DV_BASED_25_525_FRAME_ESSENCE_CONTAINER;
					EditRate = new Rational(30000,1001);
					PackageRate	= 7;
				}
				else if (pictureCoding == UL.DV_BASED_25_625_PICTURE_CODING)
				{
					pictureEssence = UL.MXF_GC_DV_BASED_25_625_FRAME_ESSENCE_CONTAINER;
					EditRate = new Rational(2500,100);
					PackageRate	= 4;
				}
				else if (pictureCoding == UL.DV_BASED_50_525_PICTURE_CODING)
				{
					pictureEssence = UL.MXF_GC_DV_BASED_50_525_FRAME_ESSENCE_CONTAINER;
					EditRate = new Rational(30000,1001);
					PackageRate	= 7;
				}
				else if (pictureCoding == UL.DV_BASED_50_625_PICTURE_CODING)
				{
					pictureEssence = UL.MXF_GC_DV_BASED_50_625_FRAME_ESSENCE_CONTAINER;
					EditRate = new Rational(2500,100);
					PackageRate	= 4;
				}
				else if (pictureCoding == UL.DV_BASED_100_1080I60_PICTURE_CODING)
				{
					pictureEssence = UL.MXF_GC_DV_BASED_100_1080I60_FRAME_ESSENCE_CONTAINER;
					EditRate = new Rational(30000,1001);
					PackageRate	= 7;
				}
				else if (pictureCoding == UL.DV_BASED_100_1080I50_PICTURE_CODING)
				{
					pictureEssence = UL.MXF_GC_DV_BASED_100_1080I50_FRAME_ESSENCE_CONTAINER;
					EditRate = new Rational(2500,100);
					PackageRate	= 4;
				}
				else if (pictureCoding == UL.DV_BASED_100_720P60_PICTURE_CODING)
				{
					pictureEssence = UL.MXF_GC_DV_BASED_100_720P60_FRAME_ESSENCE_CONTAINER;
					EditRate = new Rational(60000,1001);
					PackageRate	= 13;
				}
				else if (pictureCoding == UL.DV_BASED_100_720P50_PICTURE_CODING)
				{
					pictureEssence = UL.MXF_GC_DV_BASED_100_720P50_FRAME_ESSENCE_CONTAINER;
					EditRate = new Rational(5000,100);
					PackageRate	= 10;
				}
				else
				{
					throw new NotSupportedException();
				}
			}
		}
		
		public override AudioFormat AudioFormat
		{
			set
			{
				audio.Format		= value;
			}
			get
			{
				return audio.Format;
			}
		}

		public override Int32 Channels
		{
			set
			{
				audio.Channels		= value;
			}
			get
			{
				return audio.Channels;
			}
		}

		/// <summary>
		/// Fixed size the picture item is padded to. Example with DV 25 625 and a grid of 512:
		/// 144000 + 20 header = 144020, plus 20 for a filler = 144040; 144040 % 512 is 168, so 344
		/// is added, giving 144384.
		/// </summary>
		public long PictureItemLength 
		{
			get
			{
				// A coding that matches none of the checks below leaves the payload at 0. The result
				// is then only the KLV header and any padding.
				long length = 0;
				if (pictureCoding == UL.IEC_DV_25_525_PICTURE_CODING || pictureCoding == UL.DV_BASED_25_525_PICTURE_CODING)
				{
					length = DV_25_525;
				}
				if (pictureCoding == UL.IEC_DV_25_625_PICTURE_CODING || pictureCoding == UL.DV_BASED_25_625_PICTURE_CODING)
				{
					length = DV_25_625;
				}
				if (pictureCoding == UL.DV_BASED_50_525_PICTURE_CODING)
				{
					length = DV_50_525;
				}
				if (pictureCoding == UL.DV_BASED_50_625_PICTURE_CODING)
				{
					length = DV_50_625;
				}
				if (pictureCoding == UL.DV_BASED_100_1080I50_PICTURE_CODING)
				{
					length = DV_100_50I;
				}
				if (pictureCoding == UL.DV_BASED_100_1080I60_PICTURE_CODING)
				{
					length = DV_100_60I;
				}
				if (pictureCoding == UL.DV_BASED_100_720P50_PICTURE_CODING)
				{
					length = DV_100_50P;
				}
				if (pictureCoding == UL.DV_BASED_100_720P60_PICTURE_CODING)
				{
					length = DV_100_60P;
				}
				// KLV header
				length += 20;
				if (KeyAlignmentGrid > 0)
				{
					// filler + length
					length += 20;
					length += KeyAlignmentGrid - length % KeyAlignmentGrid;
				}
				return length;
			}
		}

		/// <summary>
		/// Samples per frame at 48 kHz are EditRate.Denominator * 48000 / EditRate.Numerator,
		/// rounded up. At 2500/100 that is exactly 1920. At 30000/1001 it is 48048000 / 30000 =
		/// 1601 with remainder 18000, so 1602. The count is then multiplied by the sample width in
		/// bytes.
		/// </summary>
		public long SoundElementLength 
		{
			get
			{
				long length;
				Int32 remainingSamples;
				length = (EditRate.Denominator * 48000 / EditRate.Numerator);
				remainingSamples = (EditRate.Denominator * 48000) % EditRate.Numerator;
				if (remainingSamples > 0)
				{
					length++;
				}
				switch(audio.Format)
				{
					case AudioFormat.Int16Little:
					case AudioFormat.Int16Big:
						length *= 2;
						break;
					case AudioFormat.Int24Little:
					case AudioFormat.Int24Big:
						length *= 3;
						break;
				}
				// KLV header
				length += 20;
				if (KeyAlignmentGrid > 0)
				{
					// filler + length
					length += 20;
					length += KeyAlignmentGrid - length % KeyAlignmentGrid;
				}
				else if (remainingSamples > 0)
				{
					length += 20;
				}
				return length;
			}
		}

		protected override void AddPartitionItems(Partition partition)
		{
			partition.AddEssenceContainer(UL.MXF_GC_MULTIPLE_MAPPING_ESSENCE_CONTAINER);	
			partition.AddEssenceContainer(pictureEssence);	
			partition.AddEssenceContainer(UL.MXF_GC_AES_FRAME_ESSENCE_CONTAINER);	
		}

		protected override void AddPrefaceItems(Preface preface)
		{
			preface.AddEssenceContainer(pictureEssence);	
			preface.AddEssenceContainer(UL.MXF_GC_AES_FRAME_ESSENCE_CONTAINER);	
		}

		/// <summary>
		/// Track 1 is timecode, track 2 the picture and tracks 3 and up one per audio channel.
		/// These IDs must match the linked track IDs set in AddEssenceDescriptors. The picture code
		/// packs key byte 13, then 1, then key byte 15 into the top three bytes and leaves the low
		/// byte at 0.
		/// </summary>
		protected override void AddPackageTracks(Segment header, GenericPackage package, UMID? sourcePackageID)
		{
			AddTimeCodeTrack(header, package, 1, 0);
			uint coding;
			UL k;
			k		  = UL.MXF_GC_DV_FRAME_COMPOUND_ELEMENT;
			coding	  = k[13];
			coding	<<= 8;
			coding   |= 1;
			coding	<<= 8;
			coding   |= UL.MXF_GC_DV_FRAME_COMPOUND_ELEMENT[15];
			coding	<<= 8;
		
			AddSourceClipTrack(header, package, 2, coding, UL.PICTURE_ESSENCE_TRACK, sourcePackageID);

			// Each sound track code is key byte 13, the channel count, key byte 15 and the channel
			// index, one byte each from high to low. Example: with 2 channels, channel 1 gets 2 in
			// the second byte and 1 in the low byte.
			for (int i = 0; i < audio.Channels; i++)
			{
				UL k2;
				k2		  = UL.MXF_GC_AES_FRAME_SOUND_ELEMENT;
				coding	  = k2[13];
				coding	<<= 8;
				coding   |= (uint)audio.Channels;
				coding	<<= 8;
				coding   |= UL.MXF_GC_AES_FRAME_SOUND_ELEMENT[15];
				coding	<<= 8;
				coding   |= (uint)i;
				AddSourceClipTrack(header, package, (uint)(3 + i), coding, UL.SOUND_ESSENCE_TRACK, sourcePackageID);
			}
		}

		/// <summary>
		/// Builds a multiple descriptor holding one picture sub-descriptor and one AES3
		/// sub-descriptor per channel. Each sub-descriptor gets a fresh UUID, which is registered
		/// with the parent before the sub-descriptor itself is added to the header.
		/// </summary>
		protected override void AddEssenceDescriptors(Segment header, MultipleDescriptor descriptor)
		{
			descriptor.SetEssenceContainer(UL.MXF_GC_MULTIPLE_MAPPING_ESSENCE_CONTAINER);
			UUID id = UUID.NewUUID();
			descriptor.AddSubDescriptor(id);
			
			// Video descriptor
			CDCIEssenceDescriptor pictureDescriptor;
			pictureDescriptor	=	new CDCIEssenceDescriptor(UL.MXF_CDCI_PICTURE_ESSENCE_DESCRIPTOR);	
			pictureDescriptor.Initialize(Timestamp);
			pictureDescriptor.SetInstanceUID(id);
			pictureDescriptor.SetLinkedTrackID(2);
			pictureDescriptor.SetSampleRate(EditRate);
			pictureDescriptor.SetEssenceContainer(pictureEssence);

			// Geometry is chosen by line standard: 525 and 625 codings share one layout each,
			// whatever their bit rate. A coding not matched by any branch keeps only the common
			// settings that follow.
			if (pictureCoding == UL.IEC_DV_25_525_PICTURE_CODING || pictureCoding == UL.DV_BASED_25_525_PICTURE_CODING || pictureCoding == UL.DV_BASED_50_525_PICTURE_CODING)
			{
				pictureDescriptor.SetSignalStandard(GenericPictureEssenceDescriptor.SignalStandard.SMPTE125M);
				pictureDescriptor.SetFrameLayout(GenericPictureEssenceDescriptor.FrameLayout.SeparateFields);
				pictureDescriptor.SetStoredWidth(720);
				pictureDescriptor.SetStoredHeight(256);
				pictureDescriptor.SetStoredF2Offset(0);
				pictureDescriptor.SetSampledWidth(720);
				pictureDescriptor.SetSampledHeight(256);
				pictureDescriptor.SetSampledXOffset(0);
				pictureDescriptor.SetSampledYOffset(0);
				pictureDescriptor.SetDisplayWidth(720);
				pictureDescriptor.SetDisplayHeight(243);
				pictureDescriptor.SetDisplayXOffset(0);
				pictureDescriptor.SetDisplayYOffset(13);
				pictureDescriptor.SetDisplayF2Offset(0);
				pictureDescriptor.AddVideoLineMap(23);
				pictureDescriptor.AddVideoLineMap(285);
				pictureDescriptor.SetAspectRatio(4,3);
			}
			if (pictureCoding == UL.IEC_DV_25_625_PICTURE_CODING || pictureCoding == UL.DV_BASED_25_625_PICTURE_CODING || pictureCoding == UL.DV_BASED_50_625_PICTURE_CODING)
			{
				pictureDescriptor.SetSignalStandard(GenericPictureEssenceDescriptor.SignalStandard.SMPTE125M);
				pictureDescriptor.SetFrameLayout(GenericPictureEssenceDescriptor.FrameLayout.SeparateFields);
				pictureDescriptor.SetStoredWidth(720);
				pictureDescriptor.SetStoredHeight(304);
				pictureDescriptor.SetStoredF2Offset(0);
				pictureDescriptor.SetSampledWidth(720);
				pictureDescriptor.SetSampledHeight(304);
				pictureDescriptor.SetSampledXOffset(0);
				pictureDescriptor.SetSampledYOffset(0);
				pictureDescriptor.SetDisplayWidth(720);
				pictureDescriptor.SetDisplayHeight(288);
				pictureDescriptor.SetDisplayXOffset(0);
				pictureDescriptor.SetDisplayYOffset(16);
				pictureDescriptor.SetDisplayF2Offset(0);
				pictureDescriptor.AddVideoLineMap(7);
				pictureDescriptor.AddVideoLineMap(320);
				pictureDescriptor.SetAspectRatio(4,3);
			}
			if (pictureCoding == UL.DV_BASED_100_1080I60_PICTURE_CODING)
			{
				pictureDescriptor.SetSignalStandard(GenericPictureEssenceDescriptor.SignalStandard.SMPTE274M);
				pictureDescriptor.SetFrameLayout(GenericPictureEssenceDescriptor.FrameLayout.SeparateFields);
				pictureDescriptor.SetStoredWidth(1280);
				pictureDescriptor.SetStoredHeight(540);
				pictureDescriptor.SetStoredF2Offset(0);
				pictureDescriptor.SetSampledWidth(1280);
				pictureDescriptor.SetSampledHeight(540);
				pictureDescriptor.SetSampledXOffset(0);
				pictureDescriptor.SetSampledYOffset(0);
				pictureDescriptor.SetDisplayWidth(1920);
				pictureDescriptor.SetDisplayHeight(540);
				pictureDescriptor.SetDisplayXOffset(0);
				pictureDescriptor.SetDisplayYOffset(0);
				pictureDescriptor.SetDisplayF2Offset(0);
				pictureDescriptor.AddVideoLineMap(1);
				pictureDescriptor.AddVideoLineMap(541);
				pictureDescriptor.SetAspectRatio(16,9);
			}
			if (pictureCoding == UL.DV_BASED_100_1080I50_PICTURE_CODING)
			{
				pictureDescriptor.SetSignalStandard(GenericPictureEssenceDescriptor.SignalStandard.SMPTE274M);
				pictureDescriptor.SetFrameLayout(GenericPictureEssenceDescriptor.FrameLayout.SeparateFields);
				pictureDescriptor.SetStoredWidth(1440);
				pictureDescriptor.SetStoredHeight(540);
				pictureDescriptor.SetStoredF2Offset(0);
				pictureDescriptor.SetSampledWidth(1440);
				pictureDescriptor.SetSampledHeight(540);
				pictureDescriptor.SetSampledXOffset(0);
				pictureDescriptor.SetSampledYOffset(0);
				pictureDescriptor.SetDisplayWidth(1920);
				pictureDescriptor.SetDisplayHeight(540);
				pictureDescriptor.SetDisplayXOffset(0);
				pictureDescriptor.SetDisplayYOffset(0);
				pictureDescriptor.SetDisplayF2Offset(0);
				pictureDescriptor.AddVideoLineMap(1);
				pictureDescriptor.AddVideoLineMap(541);
				pictureDescriptor.SetAspectRatio(16,9);
			}
			if (pictureCoding == UL.DV_BASED_100_720P60_PICTURE_CODING || pictureCoding == UL.DV_BASED_100_720P50_PICTURE_CODING)
			{
				pictureDescriptor.SetSignalStandard(GenericPictureEssenceDescriptor.SignalStandard.SMPTE296M);
				pictureDescriptor.SetFrameLayout(GenericPictureEssenceDescriptor.FrameLayout.FullFrame);
				pictureDescriptor.SetStoredWidth(1280);
				pictureDescriptor.SetStoredHeight(720);
				pictureDescriptor.SetStoredF2Offset(0);
				pictureDescriptor.SetSampledWidth(1280);
				pictureDescriptor.SetSampledHeight(720);
				pictureDescriptor.SetSampledXOffset(0);
				pictureDescriptor.SetSampledYOffset(0);
				pictureDescriptor.SetDisplayWidth(1280);
				pictureDescriptor.SetDisplayHeight(720);
				pictureDescriptor.SetDisplayXOffset(0);
				pictureDescriptor.SetDisplayYOffset(0);
				pictureDescriptor.SetDisplayF2Offset(0);
				pictureDescriptor.AddVideoLineMap(1);
				pictureDescriptor.AddVideoLineMap(0);
				pictureDescriptor.SetAspectRatio(16,9);
			}
			pictureDescriptor.SetCaptureGamma(UL.ITU_BT709_TRANSFER_CHARACTERISTIC);
			pictureDescriptor.SetImageAlignmentOffset(0);
			pictureDescriptor.SetImageStartOffset(0);
			pictureDescriptor.SetImageEndOffset(0);
			pictureDescriptor.SetFieldDominance(1);
			pictureDescriptor.SetPictureEssenceCoding(pictureCoding);
			pictureDescriptor.SetComponentDepth(8);
			pictureDescriptor.SetHorizontalSubsampling(2);
			pictureDescriptor.SetVerticalSubsampling(1);
			pictureDescriptor.SetColorSiting(CDCIEssenceDescriptor.ColorSiting.Rec601);
			pictureDescriptor.SetReversedByteOrder(false);
			pictureDescriptor.SetPaddingBits(0);
			pictureDescriptor.SetBlackReferenceLevel(16);
			pictureDescriptor.SetWhiteReferenceLevel(235);
			pictureDescriptor.SetColorRange(255);
			header.Add(pictureDescriptor);

			// Each channel is described as a separate mono stream (channel count 1) linked to its
			// own track, 3 + i. Its sample rate is the video edit rate, while the audio sampling
			// rate is 48000.
			for (int i = 0; i < audio.Channels; i++)
			{
				UUID aid = UUID.NewUUID();
				descriptor.AddSubDescriptor(aid);

				Aes3AudioEssenceDescriptor aesDesc;
				aesDesc = new Aes3AudioEssenceDescriptor(UL.MXF_GC_AES3_AUDIO_ESSENCE_DESCRIPTOR);
				aesDesc.Initialize(Timestamp);
				aesDesc.SetInstanceUID(aid);
				aesDesc.SetLinkedTrackID((uint)(3 + i));
				aesDesc.SetSampleRate(EditRate);
				aesDesc.SetEssenceContainer(UL.MXF_GC_AES_FRAME_ESSENCE_CONTAINER);
				aesDesc.SetAudioSamplingRate(48000,1);
				aesDesc.SetLocked(true);
				aesDesc.SetAudioReferenceLevel(0);
				aesDesc.SetChannelCount(1);
				switch(audio.Format)
				{
					case AudioFormat.Int16Little:
					case AudioFormat.Int16Big:
						aesDesc.SetQuantizationBits(16);
						aesDesc.SetBlockAlign(2);
						aesDesc.SetAverageBytesPerSecond(96000);
						break;
					case AudioFormat.Int24Little:
					case AudioFormat.Int24Big:
						aesDesc.SetQuantizationBits(24);
						aesDesc.SetBlockAlign(3);
						aesDesc.SetAverageBytesPerSecond(DV_25_625);
						break;
				}
				aesDesc.AddChannelStatusMode(1);
				header.Add(aesDesc);
			}
		}

		/// <summary>
		/// Offsets within one edit unit: 0 for the system item, then the system item length for the
		/// picture, then one entry per channel. Example with 2 channels: 0, S, S+P, S+P+A, with an
		/// edit unit byte count of S+P+2A. Values are cast to uint.
		/// </summary>
		protected override void AddIndexTableItems(IndexTable indexTable)
		{
			long offset = 0;
			indexTable.AddDeltaEntry((uint)offset);
			offset += SystemItemLength;
			indexTable.AddDeltaEntry((uint)offset);
			offset += PictureItemLength;
			for (int i = 0; i < audio.Channels; i++)
			{
				indexTable.AddDeltaEntry((uint)offset);
				offset += SoundElementLength;
			}
			indexTable.SetEditUnitByteCount((uint)offset);
		}

		/// <summary>
		/// The essence container label chosen by PictureCoding is copied into the system metadata
		/// before each write, so PictureCoding must already be set.
		/// </summary>
		public override void WriteSystemItem(Stream stream)
		{
			UniversalLabel = pictureEssence;
			base.WriteSystemItem(stream);
		}

		public void WritePictureItem(Stream stream, byte[] buffer)
		{
			// Starts from the DV compound element key and overwrites bytes 14 and 16 with 1 and 0.
			UL elementKey = new UL(UL.MXF_GC_DV_FRAME_COMPOUND_ELEMENT);
			elementKey[14] = 1;
			elementKey[16] = 0;
			
			EssenceElement video = new EssenceElement(elementKey, buffer);
			video.Write(stream);

			// If the buffer is at least as large as the planned payload, length is zero or less
			// and no filler is written, so the item is not padded back down to PictureItemLength.
			long length = PictureItemLength - 20 - video.Length;
			if (length > 0)
			{
				Fill filler = new Fill();
				length -= 20;
				filler.SetLength(length);
				filler.Write(stream);
			}
		}
		
		private void WriteSoundElement(Stream stream, byte[] buffer, int channel)
		{
			EssenceElement element;
			element = audio.GetSoundElement(buffer, channel);
			element.Write(stream);

			// Same padding rule as the picture item: the 20 taken off twice stand for the
			// element's KLV header and the filler's own header.
			long length = SoundElementLength - 20 - element.Length;
			if (length > 0)
			{
				Fill filler = new Fill();
				length -= 20;
				filler.SetLength(length);
				filler.Write(stream);
			}
		}

		/// <summary>
		/// The audio parameter hides the audio field, so the channel count is read through
		/// this.audio. Every channel is cut from the same interleaved buffer, in channel order
		/// after the system and picture items, matching the index table entries.
		/// </summary>
		public override void WriteContentPackage(Stream stream, byte[] video, byte[] audio)
		{
			WriteSystemItem(stream);
			WritePictureItem(stream, video);
			for (int i = 0; i < this.audio.Channels; i++)
			{
				WriteSoundElement(stream, audio, i);
			}
		}
	}
	#endregion

	#region AES audio encoder
	public class AESEncoder
	{
		private AudioFormat format;
		private int			channels;

		public AESEncoder()
		{
			// Defaults are 16-bit big-endian samples and two channels.
			format		= AudioFormat.Int16Big;
			channels	= 2;
		}

		public AudioFormat Format
		{
			get 
			{
				return format;
			}
			set
			{
				// Only the four 16- and 24-bit integer formats are accepted; anything else throws
				// and leaves the previous format in place.
				switch(value) 
				{
					case AudioFormat.Int16Little:
					case AudioFormat.Int16Big:
					case AudioFormat.Int24Little:
					case AudioFormat.Int24Big:
						format = value;
						break;
					default:
						throw new NotSupportedException();
				}					
			}
		}

		public Int32 Channels
		{
			get
			{
				return channels;
			}
			set
			{
				// Values above 8 throw NotSupportedException.
				if (value > 8)
				{
					throw new NotSupportedException();
				}
				channels = value;
			}
		}

		/// <summary>
		/// The input buffer is read as interleaved frames of channels samples in the configured
		/// format. The result is one channel's samples rewritten little-endian in an element whose
		/// key carries the channel count and channel index.
		/// </summary>
		public EssenceElement GetSoundElement(byte[] buffer, int channel)
		{	
			AudioReader reader = AudioReader.GetReader(format, buffer);
			if (reader == null)
			{
				throw new NotSupportedException();
			}
			
			// Total samples in the buffer divided by the channel count gives the per-channel
			// count. Example: 3840 samples over 2 channels gives 1920.
			int samples = reader.Samples / channels;
			// The output is little-endian, with the same sample width as the input format.
			AudioWriter writer = AudioWriter.GetWriter((format == AudioFormat.Int24Little || format == AudioFormat.Int24Big) ? AudioFormat.Int24Little : AudioFormat.Int16Little, samples);
			if (writer == null)
			{
				throw new NotSupportedException();
			}
			// Skipping channel samples first puts the reader on this channel's first sample. Each
			// later read is followed by skipping the other channels - 1 samples of the same frame.
			// Example: channel 1 of 2 reads samples 1, 3, 5 and so on.
			reader.Skip(channel);
			for (int i = 0; i < samples; i++)
			{
				int sample = reader.ReadInt32();
				writer.Write(sample);
				reader.Skip(channels - 1);
			}
			UL elementKey = new UL(UL.MXF_GC_AES_FRAME_SOUND_ELEMENT);
			elementKey[14] = (byte)channels;
			elementKey[16] = (byte)channel;
			return new EssenceElement(elementKey, writer.Buffer);
		}
	}
	#endregion
}
