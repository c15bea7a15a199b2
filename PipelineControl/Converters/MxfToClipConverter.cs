/*
 * Reads an MXF file with an OperationalPattern1AReader and fills in a clip's video parameters,
 * audio parameters, start timecode and duration. Video parameters start from what is decoded from
 * the first essence frame. The descriptor's stored and display sizes and its picture coding label
 * then refine the resolution and format. Audio adds up channel counts across the sound tracks. The
 * file stream is open only while partitions, descriptors and essence are read; the start timecode
 * is requested after it closes and falls back to frame zero.
 */
using System;
using System.IO;
using System.Linq;
using Obratia.Soa.Media;
using Obratia.Soa.Media.Mxf;
using Obratia.Soa.Pipeline;
using Obratia.Soa.Application.Pipeline.Vocabulary;
using System.ComponentModel;

namespace Obratia.Soa.Application.Pipeline.Converters
{
	[Description("TODO: Split the utility methods into a separate, static class")]
	public class MxfToClipConverter : BaseClipConverter
	{
		public MxfToClipConverter()
		{
		}

		/// <summary>
		/// Each out value is assigned inside the try block, so if any step there throws, the caller
		/// gets the exception and no results. Video and audio stay null when no matching picture or
		/// sound track is found.
		/// </summary>
		public override void GetParamsFromFile(string filePath, out Video video, out Audio audio, out TimeCode startTimeCode, out long duration)
		{
			// A null, empty or nonexistent path is rejected before any file is opened.
			if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
			{
				throw new ArgumentException(string.Format("filePath does not exist: {0}", filePath));
			}

			var reader = new OperationalPattern1AReader();

			// FileShare.ReadWrite lets other handles keep reading and writing the file while it is
			// open here.
			var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
			try
			{
			reader.ReadHeaderPartition(stream);
			// The footer partition is read only when the header records a footer offset and the
			// header's index table has no entries.
			if (reader.Header.FooterPartition != 0 && reader.Header.IndexTable.Count == 0)
			{
				stream.Seek(reader.Header.FooterPartition, SeekOrigin.Begin);
				reader.ReadFooterPartition(stream);
			}

			int deltaIndex = reader.GetPictureDeltaEntryIndex(stream);
			video = null;
			audio = null;
			startTimeCode = null;
			duration = reader.GetDuration();

			// Get all the source package tracks.
			var tracks = reader.GetSourcePackageTracks();

			// We're interested in the sources linked to this clip.
			var sources = reader.GetSourcePackageFileDescriptors();

			// Estimate the picture track params.
			foreach (var pictureDescriptor in sources.OfType<GenericPictureEssenceDescriptor>())
			{
				// Only the first track whose ID matches the descriptor's linked track ID is used;
				// a descriptor with no such track is skipped.
				var track = tracks.Where(t => t.GetTrackID() == pictureDescriptor.GetLinkedTrackID()).FirstOrDefault();
				if (track != null)
				{
					try
					{
						// Reads essence element 0 using the delta entry index found earlier. With
						// several picture descriptors, each matching one rebuilds video from this
						// frame, so the last one processed wins.
						var element = reader.GetEssenceElement(stream, 0, deltaIndex);
						video = GetVideoParamsFromFrame(element.Value);
						if (video == null)
						{
							video = new Video();
						}
						video.FrameRate = reader.GetFrameRate();

						if (video.FrameRate == 23.98)
						{
							// SOA rounds down from as soon as it reads frame rate from the Mxf file.
							// This is a quick hack to mitigate it.
							video.FrameRate = 23.976;
						}
					}
					catch (Exception)
					{
						// The exception is rethrown unchanged, so a failed frame read ends the
						// call; the outer finally still closes the stream.
						throw;
					}

					var sequence = reader.GetTrackSequence(track);
					// Resolution and format are refined only when the track's sequence is picture
					// essence; otherwise video keeps the frame-derived values and frame rate.
					if (sequence != null && sequence.GetDataDefinition() == UL.PICTURE_ESSENCE_TRACK)
					{
						var height = pictureDescriptor.GetStoredHeight();
						var width1 = pictureDescriptor.GetStoredWidth();
						var width2 = pictureDescriptor.GetDisplayWidth();

						// Any stored width other than 720 defaults to anamorphic 540; the
						// display-width checks below may override it. For example, stored 1440
						// with display 1920 first gets the 540 default, then becomes anamorphic
						// 1440x1080.
						if (width1 == 720)
						{
							// Set the default in the case where we don't have other resolution info.
							video.HorizontalResolution = HorizontalResolution.Horizontal_standard_definition_720x480_or_720x576;
						}
						else
						{
							// Set the default in the case where we don't have other resolution info.
							video.HorizontalResolution = HorizontalResolution.Horizontal_anamorphic_standard_definition_540x480_or_540x576;
						}

						if (width2 == 1920)
						{
							if (width1 == 1920)
							{
								video.HorizontalResolution = HorizontalResolution.Horizontal_high_definition_1920x1080_or_1280x720_or_Letterbox_1280x534;
							}
							else if (width1 == 1440)
							{
								video.HorizontalResolution = HorizontalResolution.Horizontal_anamorphic_high_definition_1440x1080_or_960x720;
							}
							else if (width1 == 1280)
							{
								video.HorizontalResolution = HorizontalResolution.Horizontal_anamorphic_high_definition_1280x540_or_960x540;
							}
						}

						// A height matching none of these branches, such as 1080, leaves
						// VerticalResolution as the frame parse or a new Video set it.
						if (height == 540)
						{
							video.VerticalResolution = VerticalResolution.Vertical_anamorphic_high_definition_720x1080;
						}
						else if (height == 720)
						{
							video.VerticalResolution = VerticalResolution.Vertical_high_definition_1920x1080_or_1280x720_or_720x1080;
						}
						else if (height == 486 || height == 512)
						{
							video.VerticalResolution = VerticalResolution.Vertical_standard_definition_720x486_or_720x512;
						}
						else if (height == 480)
						{
							video.VerticalResolution = VerticalResolution.Vertical_standard_definition_720x480;
						}
						else if (height == 576)
						{
							video.VerticalResolution = VerticalResolution.Vertical_standard_definition_720x576;
						}

						// Runs after the vertical checks and overrides the horizontal value for
						// 1280-wide displays; stored 960 with display 1280 gives anamorphic
						// 960x720.
						if (width2 == 1280)
						{
							if (width1 == 1280)
							{
								video.HorizontalResolution = HorizontalResolution.Horizontal_high_definition_1280x720;
							}
							else if (width1 == 960)
							{
								video.HorizontalResolution = HorizontalResolution.Horizontal_anamorphic_high_definition_960x720;
							}
						}

						var coding = pictureDescriptor.GetPictureEssenceCoding();
						// Byte 8 of the coding label is set to 0xff, so every comparison below
						// sees that value instead of the byte read from the file.
						coding[8] = 0xff;

						// These checks are independent ifs in sequence, so when several match, the
						// last one wins. Each matching coding overwrites the vertical resolution
						// chosen from the stored height.
						if (coding == UL.IEC_DV_25_525_PICTURE_CODING)
						{
							video.Format = VideoFormat.dvsd;
							video.VerticalResolution = VerticalResolution.Vertical_standard_definition_720x480;
						}

						if (coding == UL.IEC_DV_25_625_PICTURE_CODING)
						{
							video.Format = VideoFormat.dvsd_625;
							video.VerticalResolution = VerticalResolution.Vertical_standard_definition_720x576;
						}

						if (coding == UL.DV_BASED_25_525_PICTURE_CODING)
						{
							video.Format = VideoFormat.dvsd;
							video.VerticalResolution = VerticalResolution.Vertical_standard_definition_720x480;
						}

						if (coding == UL.DV_BASED_25_625_PICTURE_CODING)
						{
							video.Format = VideoFormat.dvsd_625;
							video.VerticalResolution = VerticalResolution.Vertical_standard_definition_720x576;
						}

						if (coding == UL.DV_BASED_50_525_PICTURE_CODING)
						{
							video.Format = VideoFormat.dv50;
							video.VerticalResolution = VerticalResolution.Vertical_standard_definition_720x480;
						}

						if (coding == UL.DV_BASED_50_625_PICTURE_CODING)
						{
							video.Format = VideoFormat.dv50_625;
							video.VerticalResolution = VerticalResolution.Vertical_standard_definition_720x576;
						}

						// The DV 100 codings also override the horizontal resolution chosen from
						// the widths above.
						if (coding == UL.DV_BASED_100_1080I60_PICTURE_CODING)
						{
							video.Format = VideoFormat.dvhd;
							video.VerticalResolution = VerticalResolution.Vertical_anamorphic_high_definition_720x1080;
							video.HorizontalResolution = HorizontalResolution.Horizontal_anamorphic_high_definition_1280x540_or_960x540;
						}

						if (coding == UL.DV_BASED_100_1080I50_PICTURE_CODING)
						{
							video.Format = VideoFormat.dvhd_625;
							video.VerticalResolution = VerticalResolution.Vertical_anamorphic_high_definition_720x1080;
							video.HorizontalResolution = HorizontalResolution.Horizontal_anamorphic_high_definition_1440x1080_or_960x720;
						}

						if (coding == UL.DV_BASED_100_720P60_PICTURE_CODING)
						{
							video.Format = VideoFormat.dvh1;
							video.VerticalResolution = VerticalResolution.Vertical_high_definition_1920x1080_or_1280x720_or_720x1080;
							video.HorizontalResolution = HorizontalResolution.Horizontal_anamorphic_high_definition_960x720;
						}

						if (coding == UL.DV_BASED_100_720P50_PICTURE_CODING)
						{
							video.Format = VideoFormat.dvh1_625;
							video.VerticalResolution = VerticalResolution.Vertical_high_definition_1920x1080_or_1280x720_or_720x1080;
							video.HorizontalResolution = HorizontalResolution.Horizontal_anamorphic_high_definition_960x720;
						}

						// This branch tests the descriptor's type, not its coding. A stored height
						// of 256 gives apn2 with 486/512 lines, and any other height gives
						// apn2_625; a matching D10 coding below then overrides both.
						if (pictureDescriptor is MPEG2VideoDescriptor)
						{

							if (pictureDescriptor.GetStoredHeight() == 256)
							{
								video.Format = VideoFormat.apn2;
								video.VerticalResolution = VerticalResolution.Vertical_standard_definition_720x486_or_720x512;
							}
							else
							{
								video.Format = VideoFormat.apn2_625;
								video.VerticalResolution = VerticalResolution.Vertical_standard_definition_720x576;
							}
						}

						if (coding == UL.D10_30_525_PICTURE_CODING)
						{
							video.Format = VideoFormat.apn0;
							video.VerticalResolution = VerticalResolution.Vertical_standard_definition_720x486_or_720x512;
						}

						if (coding == UL.D10_40_525_PICTURE_CODING)
						{
							video.Format = VideoFormat.apn1;
							video.VerticalResolution = VerticalResolution.Vertical_standard_definition_720x486_or_720x512;
						}

						if (coding == UL.D10_50_525_PICTURE_CODING)
						{
							video.Format = VideoFormat.apn2;
							video.VerticalResolution = VerticalResolution.Vertical_standard_definition_720x486_or_720x512;
						}

						if (coding == UL.D10_30_625_PICTURE_CODING)
						{
							video.Format = VideoFormat.apn0_625;
							video.VerticalResolution = VerticalResolution.Vertical_standard_definition_720x576;
						}

						if (coding == UL.D10_40_625_PICTURE_CODING)
						{
							video.Format = VideoFormat.apn1_625;
							video.VerticalResolution = VerticalResolution.Vertical_standard_definition_720x576;
						}

						if (coding == UL.D10_50_625_PICTURE_CODING)
						{
							video.Format = VideoFormat.apn2_625;
							video.VerticalResolution = VerticalResolution.Vertical_standard_definition_720x576;
						}

						// The VC3 codings set only format and vertical resolution; the horizontal
						// value stays as the width checks left it.
						if (coding == UL.VC3_10_1080I_PICTURE_CODING)
						{
							video.Format = VideoFormat.AVdv;
							video.VerticalResolution = VerticalResolution.Vertical_anamorphic_high_definition_720x1080;
						}

						if (coding == UL.VC3_10_720P_PICTURE_CODING)
						{
							video.Format = VideoFormat.AVdv;
							video.VerticalResolution = VerticalResolution.Vertical_high_definition_1920x1080_or_1280x720_or_720x1080;
						}

						if (coding == UL.VC3_10_1080P_PICTURE_CODING)
						{
							video.Format = VideoFormat.AVdv;
							video.VerticalResolution = VerticalResolution.Vertical_high_definition_1080x1920_or_1080x1280;
						}

						if (coding == UL.VC3_8H_1080I_PICTURE_CODING)
						{
							video.Format = VideoFormat.AVd1;
							video.VerticalResolution = VerticalResolution.Vertical_anamorphic_high_definition_720x1080;
						}

						if (coding == UL.VC3_8H_1080P_PICTURE_CODING)
						{
							video.Format = VideoFormat.AVd1;
							video.VerticalResolution = VerticalResolution.Vertical_high_definition_1080x1920_or_1080x1280;
						}

						if (coding == UL.VC3_8H_720P_PICTURE_CODING)
						{
							video.Format = VideoFormat.AVd1;
							video.VerticalResolution = VerticalResolution.Vertical_high_definition_1920x1080_or_1280x720_or_720x1080;
						}

						if (coding == UL.VC3_8S_TR_1080I_PICTURE_CODING)
						{
							video.Format = VideoFormat.AVdn;
							video.VerticalResolution = VerticalResolution.Vertical_anamorphic_high_definition_720x1080;
						}

						if (coding == UL.VC3_8S_1080I_PICTURE_CODING)
						{
							video.Format = VideoFormat.AVdn;
							video.VerticalResolution = VerticalResolution.Vertical_anamorphic_high_definition_720x1080;
						}

						if (coding == UL.VC3_8S_1080P_PICTURE_CODING)
						{
							video.Format = VideoFormat.AVdn;
							video.VerticalResolution = VerticalResolution.Vertical_high_definition_1080x1920_or_1080x1280;
						}

						if (coding == UL.VC3_8S_720P_PICTURE_CODING)
						{
							video.Format = VideoFormat.AVdn;
							video.VerticalResolution = VerticalResolution.Vertical_high_definition_1920x1080_or_1280x720_or_720x1080;
						}

						if (coding == UL.VC3_8L_1080P_PICTURE_CODING)
						{
							video.Format = VideoFormat.AVdl;
							video.VerticalResolution = VerticalResolution.Vertical_high_definition_1080x1920_or_1080x1280;
						}
					}
				}
			}

			// Estimate the sound track params.
			var soundDescriptors = sources.OfType<GenericSoundEssenceDescriptor>();
			// Channels add up over every matching sound track, but sample rate and quantization
			// bits come from the last one processed.
			int channels = 0;
			Rational sampleRateR = new Rational();
			uint quantizationBits = 0;
			foreach (var descriptor in soundDescriptors)
			{
				var track = tracks.Where(t => t.GetTrackID() == descriptor.GetLinkedTrackID()).FirstOrDefault();
				if (track != null)
				{
					var sequence = reader.GetTrackSequence(track);
					if (sequence != null && sequence.GetDataDefinition() == UL.SOUND_ESSENCE_TRACK)
					{
						channels += (int)descriptor.GetChannelCount();
						sampleRateR = descriptor.GetAudioSamplingRate();
						quantizationBits = descriptor.GetQuantizationBits();
					}
				}
			}

			// Audio is built only when channels, the rate's denominator and the bit depth are all
			// positive. For example, 2 channels at 48000/1 with 16 bits gives 2 channels, 48000 Hz
			// and pcm; 24 bits, or any other nonzero depth, gives pcm24.
			if (channels > 0)
			{
				if (sampleRateR.Denominator > 0)
				{
					if (quantizationBits > 0)
					{
						audio = new Audio()
						{
							Channels = channels,
							SampleRate = (int)(((double)sampleRateR.Numerator) / sampleRateR.Denominator),
							Format = quantizationBits == 16
								? AudioFormat.pcm
								: AudioFormat.pcm24
						};
					}
				}
			}

			}
			finally
			{
				// The stream is closed on every path, including when an exception is thrown.
				stream.Close();
			}

			// Any exception from the reader is discarded here, leaving startTimeCode null for the
			// fallback below.
			try
			{
				startTimeCode = reader.GetStartingTimeCode();
			}
			catch (Exception)
			{
			}

			if (startTimeCode == null)
			{
				// Uses the video frame rate; with no video, the material package's edit rate.
				double frameRate;
				if (video != null)
				{
					frameRate = video.FrameRate;
				}
				else
				{
					// First() throws when there are no material package tracks. The rate is
					// rounded to three decimals, so 24000/1001 gives 23.976 and 30000/1001 gives
					// 29.97.
					Rational editRate = reader.GetMaterialPackageTracks().First().GetEditRate();
					frameRate = Math.Round((double)editRate.Numerator / editRate.Denominator, 3);
				}
				// The fallback timecode starts at frame 0 at the chosen frame rate.
				startTimeCode = new TimeCode(frameRate, false) { TotalFrames = 0 };
			}

		}
	}
}
