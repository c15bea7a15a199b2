/*
 * Writes multichannel PCM sound as one AES frame-wrapped element per channel, each padded to a
 * fixed size. GetElement pulls one channel out of the interleaved input buffer, and Write emits
 * that element plus fill for each channel in turn. Length is the padded size of one channel's
 * element. AddIndexTableDeltaEntries steps through the channels by that same size, so the index
 * matches the written layout only while both use Length.
 */
using System;
using System.IO;

namespace Obratia.Soa.Media.Mxf
{
	public class AesSoundItem : SoundItem
	{
		#region Constructors

		public AesSoundItem(GenericContainerWriter writer) :
			base(writer)
		{
		}

		#endregion

		#region Overrides

		public override UL Container
		{
			get { return UL.MXF_GC_AES_FRAME_ESSENCE_CONTAINER; }
		}

		public override UL Element
		{
			get { return UL.MXF_GC_AES_FRAME_SOUND_ELEMENT; }
		}

		public override int Channels
		{
			get { return base.Channels; }
			set
			{
				// Counts above 16 are refused; the count is also written as a single byte into
				// each element key.
				if (value > 16)
				{
					throw new NotSupportedException();
				}

				base.Channels = value;
			}
		}

		public override long Length
		{
			get
			{
				// Samples per edit unit at 48 kHz, rounded up. For 25/1 this is 48000/25 = 1920
				// with no remainder; for 30000/1001 it is 48048000/30000 = 1601, remainder 18000,
				// so 1602.
				long frameSize = EditRate.Denominator * 48000 / EditRate.Numerator;
				int remainder = EditRate.Denominator * 48000 % EditRate.Numerator;

				if (remainder > 0)
				{
					frameSize += 1;
				}

				// Turns the sample count into bytes for one mono channel, e.g. 1920 16-bit samples
				// give 3840 bytes.
				switch (AudioFormat)
				{
					case Obratia.Soa.Media.AudioFormat.Int16Little:
					case Obratia.Soa.Media.AudioFormat.Int16Big:
						frameSize *= sizeof(short);
						break;
					case Obratia.Soa.Media.AudioFormat.Int24Little:
					case Obratia.Soa.Media.AudioFormat.Int24Big:
						frameSize *= 3;
						break;
				}

				frameSize += 20; // KLV

				// Need to add any extra space to make this an even number of KAGs
				if (Writer.KeyAlignmentGrid > 0)
				{
					frameSize += 20; // Fill
					frameSize += Writer.KeyAlignmentGrid - frameSize % Writer.KeyAlignmentGrid;
				}
				else if (remainder > 0)
				{
					frameSize += 20; // Fill
				}

				return frameSize;
			}
		}

		public override void AddMaterialPackageTracks(Segment header, MaterialPackage material, UMID source, ref uint identifier)
		{
			// Each channel has its own track
			for (int i = 0; i < Channels; i++)
			{
				// The material track and the source track it points to share one identifier value,
				// which then advances by one per channel.
				SourceClip clip = AddSourceClipTrack(header, material, identifier, 0, UL.SOUND_ESSENCE_TRACK, EditRate, Duration);

				clip.SetSourcePackageUID(source);
				clip.SetSourceTrackID(identifier++);
			}
		}

		public override void AddSourcePackageTracks(Segment header, SourcePackage source, ref uint identifier)
		{
			// Each channel has its own track
			for (int i = 0; i < Channels; i++)
			{
				// Packs, from high byte to low, byte 13 of the element key, the channel count,
				// byte 15 of the key and the channel index.
				uint specifier = (uint) UL.MXF_GC_AES_FRAME_SOUND_ELEMENT[13];
				specifier = specifier << 8 | (uint) Channels; 
				specifier = specifier << 8 | UL.MXF_GC_AES_FRAME_SOUND_ELEMENT[15];
				specifier = specifier << 8 | (uint) i;

				AddSourceClipTrack(header, source, identifier++, specifier, UL.SOUND_ESSENCE_TRACK, EditRate, Duration);
			}
		}

		public override void AddEssenceDescriptors(Segment header, MultipleDescriptor descriptor, ref uint identifier)
		{
			for (int i = 0; i < Channels; i++)
			{
				// One mono descriptor per channel, linked to the next track identifier and
				// registered as a sub-descriptor.
				Aes3AudioEssenceDescriptor sound = new Aes3AudioEssenceDescriptor(UL.MXF_GC_AES3_AUDIO_ESSENCE_DESCRIPTOR);
				
				sound.Initialize(Writer.Timestamp);
				sound.SetInstanceUID(UUID.NewUUID());
				sound.SetLinkedTrackID(identifier++);
				sound.SetSampleRate(EditRate);
				sound.SetEssenceContainer(UL.MXF_GC_AES_FRAME_ESSENCE_CONTAINER);
				sound.SetAudioSamplingRate(48000, 1);
				sound.SetLocked(true);
				sound.SetAudioReferenceLevel(0);
				sound.SetChannelCount(1);
				// ChannelCoding must hold at least Channels entries, or the list indexer throws
				// ArgumentOutOfRangeException.
				sound.SetSoundEssenceCompression(ChannelCoding[i]);

				switch (AudioFormat)
				{
					case Obratia.Soa.Media.AudioFormat.Int16Little:
					case Obratia.Soa.Media.AudioFormat.Int16Big:
						sound.SetQuantizationBits(16);
						sound.SetBlockAlign(2);
						// One 48 kHz channel: 48000 × 2 = 96000 bytes per second here, and 48000 ×
						// 3 = 144000 for 24-bit.
						sound.SetAverageBytesPerSecond(96000);
						break;

					case Obratia.Soa.Media.AudioFormat.Int24Little:
					case Obratia.Soa.Media.AudioFormat.Int24Big:
						sound.SetQuantizationBits(24);
						sound.SetBlockAlign(3);
						sound.SetAverageBytesPerSecond(144000);
						break;
					}

				sound.AddChannelStatusMode(0);

				header.Add(sound);

				descriptor.AddSubDescriptor(sound.GetInstanceUID());
			}
		}

		public override void AddIndexTableDeltaEntries(IndexTable table, ref uint delta)
		{
			// For each channel add an index entry
			for (int i = 0; i < Channels; i++)
			{
				// Each channel's entry starts one padded Length after the previous one, e.g. 0,
				// 4096, 8192 for three channels.
				table.AddDeltaEntry(delta);

				delta += (uint) Length;
			}
		}

		public override void Write(Stream stream, byte[] buffer, int length)
		{
			// Write each channel
			for (int i = 0; i < Channels; i++)
			{
				Write(stream, i, buffer, length);
			}
		}

		#endregion

		#region Implementation

		void Write(Stream stream, int channel, byte[] buffer, int length)
		{
			EssenceElement element = GetElement(channel, buffer, length);

			// Write it
			element.Write(stream);

			// Write fill for extra space
			long extra = Length - 20 - element.Length;
			if (extra > 0)
			{
				Fill fill = new Fill();

				// The fill's own 20-byte header comes out of the spare space, so its value length
				// is 20 less.
				fill.SetLength(extra - 20);

				fill.Write(stream);
			}
		}

		// Breaks buffer out into a channel's buffer
		public EssenceElement GetElement(int channel, byte[] buffer, int length)
		{
			// The reader spans the whole interleaved buffer, while Samples is the number of
			// samples read for one channel.
			AudioReader reader = AudioReader.GetReader(AudioFormat, Channels, buffer, length);
			if (reader == null)
			{
				throw new NotSupportedException();
			}

			AudioFormat format = AudioFormat;

			if (format == AudioFormat.Int16Big)
			{
				format = AudioFormat.Int16Little;
			}

			if (format == AudioFormat.Int24Big)
			{
				format = AudioFormat.Int24Little;
			}

			int samples = reader.Samples;

			AudioWriter writer = AudioWriter.GetWriter(format, 1, samples);
			if (writer == null)
			{
				throw new NotSupportedException();
			}

			// Starts at this channel's slot, then skips the other channels after each sample to
			// reach the same slot in the next frame.
			reader.Skip(channel);

			for (int i = 0; i < samples; i++)
			{
				int sample = reader.ReadInt32();
				reader.Skip(reader.Channels - 1);

				writer.Write(sample);
			}

			// Writes the channel count and channel index into a copy of the element key, so each
			// channel's key differs.
			UL ul = new UL(UL.MXF_GC_AES_FRAME_SOUND_ELEMENT);
			ul[14] = (byte) Channels;
			ul[16] = (byte) channel;

			return new EssenceElement(ul, writer.Buffer);
		}

		#endregion
	}
}
