/*
 * Writes uncompressed 48 kHz PCM as a BWF frame-wrapped generic container sound item. Interleaved
 * input is split into one mono essence element per channel. Length fixes the size of each
 * channel's packet from the edit rate, the sample width and the key alignment grid; Write,
 * AddIndexTableDeltaEntries and the filler logic all depend on that one figure. The header methods
 * build matching per-channel tracks and descriptors by taking consecutive numbers from the shared
 * identifier counter, so the channel loop order is what links source tracks, material tracks and
 * descriptors. GetElement de-interleaves the input and writes little-endian output.
 */
#pragma warning disable 1591
namespace Obratia.Soa.Media.Mxf
{
    using System;
    using System.IO;

    /// <summary>
    /// Represents a <value>BwfFrameGenericContainer</value> sound item.
    /// </summary>
    public class BwfSoundItem : SoundItem
    {
        /// <summary>
        /// Constructs a <c ref="BwfSoundItem" /> instance.
        /// </summary>
        public BwfSoundItem(GenericContainerWriter writer)
            : base(writer)
        {
        }

        /// <summary>
        /// Returns the container type.
        /// </summary>
        public override UL Container
        {
            get
            {
                return UL.MXF_GC_BWF_FRAME_ESSENCE_CONTAINER;
            }
        }

        /// <summary>
        /// Returns the essence element type.
        /// </summary>
        public override UL Element
        {
            get
            {
                return UL.MXF_GC_BWF_FRAME_SOUND_ELEMENT;
            }
        }

        /// <summary>
        /// Gets and sets the number of audio channels.
        /// </summary>
        public override int Channels
        {
            get
            {
                return base.Channels;
            }

            // Values above 8 throw before the base value changes.
            set
            {
                if (value > 8)
                {
                    throw new NotSupportedException();
                }

                base.Channels = value;
            }
        }

        /// <summary>
        /// Gets the element length.
        /// </summary>
        public override long Length
        {
            get
            {
                long length;
                int remainder;

                // Samples per frame at 48 kHz, rounded up below. For example, 25/1 gives exactly
                // 1920, while 30000/1001 gives 48048000 / 30000 = 1601 remainder 18000, so 1602.
                length = (EditRate.Denominator * 48000) / EditRate.Numerator;

                remainder = (EditRate.Denominator * 48000) % EditRate.Numerator;
                if (remainder > 0)
                {
                    length++;
                }

                // Converts samples to bytes for one mono channel; any other format leaves the
                // sample count unscaled.
                switch (AudioFormat)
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

                // Adds 20 bytes for the element's key and length. Example at 25/1, 16-bit: 1920 ×
                // 2 = 3840, plus 20 gives 3860.
                length = 20 + length;

                // With a grid, 20 more bytes are reserved for a filler's key and length and the
                // total is rounded up to the next grid multiple: 3860 + 20 = 3880, and with a 512
                // grid 3880 % 512 = 296, so 3880 + 216 = 4096. Without a grid, a rate whose sample
                // count varies per frame still gets room for a filler, so 16-bit 30000/1001 gives
                // 3204 + 20 + 20 = 3244.
                if (Writer.KeyAlignmentGrid > 0)
                {
                    length += 20;
                    length = length + Writer.KeyAlignmentGrid - (length % Writer.KeyAlignmentGrid);
                }
                else if (remainder > 0)
                {
                    length += 20;
                }

                return length;
            }
        }

        /// <summary>
        /// Adds material package tracks.
        /// </summary>
        public override void AddMaterialPackageTracks(
            Mxf.Segment header,
            Mxf.MaterialPackage material,
            UMID source,
            ref uint identifier)
        {
            // One material track per channel. Each track's ID and the source track ID it
            // references are the same number, so they only match the tracks from
            // AddSourcePackageTracks when both calls start from the same identifier value.
            for (int i = 0; i < this.Channels; ++i)
            {
                SourceClip sourceClip = AddSourceClipTrack(header, material, identifier, 0, UL.SOUND_ESSENCE_TRACK, EditRate, Duration);
                sourceClip.SetSourcePackageUID(source);
                sourceClip.SetSourceTrackID(identifier++);
            }
        }

        /// <summary>
        /// Add source package tracks.
        /// </summary>
        public override void AddSourcePackageTracks(Mxf.Segment header, Mxf.SourcePackage source, ref uint identifier)
        {
            for (int i = 0; i < this.Channels; ++i)
            {
                // The track number packs four bytes, high to low: UL byte 13, the channel count,
                // UL byte 15 and the channel index. The count and index are the same values
                // GetElement writes into each element key.
                uint linkedTrackId = UL.MXF_GC_BWF_FRAME_SOUND_ELEMENT[13];
                linkedTrackId = ((linkedTrackId << 8) | (uint)this.Channels);
                linkedTrackId = ((linkedTrackId << 8) | UL.MXF_GC_BWF_FRAME_SOUND_ELEMENT[15]);
                linkedTrackId = ((linkedTrackId << 8) | (uint)i);

                this.AddSourceClipTrack(header, source, identifier++, linkedTrackId, UL.SOUND_ESSENCE_TRACK, this.EditRate, this.Duration);
            }
        }
        
        /// <summary>
        /// Adds essence descriptors.
        /// </summary>
        public override void AddEssenceDescriptors(
            Mxf.Segment header,
            Mxf.MultipleDescriptor descriptor,
            ref uint identifier)        
        {
            // multiple descriptor sub-descriptor is required, so must generate multiple descriptors for multiple channels
            for (int i = 0; i < this.Channels; ++i)
            {
                // Each descriptor covers a single channel (channel count 1) and takes the next
                // identifier as its linked track ID, in the same channel order as the source
                // tracks.
                WaveAudioEssenceDescriptor waveAudioDescriptor = new WaveAudioEssenceDescriptor(UL.MXF_GC_WAVE_AUDIO_ESSENCE_DESCRIPTOR);
                waveAudioDescriptor.Initialize(Writer.Timestamp);
                waveAudioDescriptor.SetInstanceUID(UUID.NewUUID());
                waveAudioDescriptor.SetLinkedTrackID(identifier++);
                waveAudioDescriptor.SetSampleRate(this.EditRate);
                waveAudioDescriptor.SetEssenceContainer(UL.MXF_GC_BWF_FRAME_ESSENCE_CONTAINER);
                waveAudioDescriptor.SetAudioSamplingRate(48000, 1);
                waveAudioDescriptor.SetLocked(true);
                waveAudioDescriptor.SetAudioReferenceLevel(0);
                waveAudioDescriptor.SetChannelCount(1);
                waveAudioDescriptor.SetSoundEssenceCompression(ChannelCoding[i]);

                // Average bytes per second is 48000 times the block align: 96000 for 16-bit and
                // 144000 for 24-bit. Any other format leaves these three fields unset.
                switch (this.AudioFormat)
                {
                    case AudioFormat.Int16Little:
                    case AudioFormat.Int16Big:
                        waveAudioDescriptor.SetQuantizationBits(16);
                        waveAudioDescriptor.SetBlockAlign(2);
                        waveAudioDescriptor.SetAverageBytesPerSecond(96000);
                        break;
                    case AudioFormat.Int24Little:
                    case AudioFormat.Int24Big:
                        waveAudioDescriptor.SetQuantizationBits(24);
                        waveAudioDescriptor.SetBlockAlign(3);
                        waveAudioDescriptor.SetAverageBytesPerSecond(144000);
                        break;
                }

                header.Add(waveAudioDescriptor);
                descriptor.AddSubDescriptor(waveAudioDescriptor.GetInstanceUID());
            }
        }

        /// <summary>
        /// Adds index table delta entries.
        /// </summary>
        public override void AddIndexTableDeltaEntries(IndexTable table, ref uint delta)
        {
            // Each channel element, with its filler, takes exactly Length bytes, so the entries
            // step by Length. With Length 3860 and delta starting at 0, two channels give entries
            // 0 and 3860 and leave delta at 7720 for the next item.
            for (int i = 0; i < this.Channels; ++i)
            {
                table.AddDeltaEntry(delta);
                delta += (uint)this.Length;
            }
        }

        /// <summary>
        /// Writes one essence item.
        /// </summary>
        public override void Write(Stream stream, byte[] buffer, int length)
        {
            // Channels are written one after another, each as its own element plus filler, in the
            // order the index deltas assume.
            for (int i = 0; i < this.Channels; ++i)
            {
                this.Write(stream, i, buffer, length);
            }
        }

        /// <summary>
        /// Writes one channel of one essence item.
        /// </summary>
        private void Write(Stream stream, int channel, byte[] buffer, int length)
        {
            EssenceElement element = GetElement(channel, buffer, length);
            element.Write(stream);
            // Bytes left after the element value and the 20 reserved for its key and length. At
            // 30000/1001, 16-bit, with no grid, Length is 3244: a 1601-sample frame leaves 3244 -
            // 20 - 3202 = 22, written as a filler with 2 value bytes plus its 20-byte header. A
            // 1602-sample frame leaves 20, giving a filler with an empty value; at 25/1 the fill
            // is 0 and nothing is written.
            long fill = Length - 20 - element.Length;
            if (fill > 0)
            {
                Fill filler = new Fill();
                filler.SetLength(fill - 20);
                filler.Write(stream);
            }
        }

        public EssenceElement GetElement(int channel, byte[] buffer, int length)
        {
            // The reader covers the whole interleaved buffer; a null reader means the format or
            // channel count is not handled.
            AudioReader reader = AudioReader.GetReader(this.AudioFormat, this.Channels, buffer, length);
            if (reader == null)
            {
                throw new NotSupportedException();
            }

            // The output keeps the input's sample width but is always little-endian, so big-endian
            // formats are mapped to their little-endian counterparts for the writer.
            AudioFormat format = this.AudioFormat;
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

            // Skips to this channel's first sample, then after each read skips the other channels.
            // For channel 1 of 2, samples 1, 3, 5 and so on are taken into a mono writer.
            reader.Skip(channel);
            for (int i = 0; i < samples; ++i)
            {
                int sample = reader.ReadInt32();
                reader.Skip(reader.Channels - 1);
                writer.Write(sample);
            }

            // The key is the sound element UL with the channel count and this channel's index
            // written into it, so each channel's element has a distinct key.
            return new EssenceElement(new UL(UL.MXF_GC_BWF_FRAME_SOUND_ELEMENT) { [14] = (byte)Channels, [16] = (byte)channel }, writer.Buffer);
        }
    }
}
