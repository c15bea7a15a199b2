/*
 * Packs interleaved PCM into D10 AES3 sound elements and unpacks them again in Read. Each element
 * always carries eight 32-bit channel words per sample, whatever the configured channel count. The
 * item shares the picture item's essence container and adds no container label of its own, so in
 * the header it is one sound track and one generic sound descriptor covering all channels.
 * GetElement keeps a rotating position in the five-frame sample pattern across calls, so elements
 * must be produced in frame order for the header flag to follow the pattern. Write pads each
 * element to the fixed packet size given by Length.
 */
#pragma warning disable 1591
namespace Obratia.Soa.Media.Mxf
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    using Obratia.Soa.IO;

    /// <summary>
    /// Represents a <value>D10AES3FrameGenericContainer</value> sound item.
    /// </summary>
    public class D10AesSoundItem : SoundItem
    {
        /// <summary>
        /// Samples per frame over five frames. The total of 8008 averages 1601.6 per frame, which
        /// is 48000 × 1001 / 30000.
        /// </summary>
        private static readonly uint[] SampleSequence = { 1602, 1601, 1602, 1601, 1602 };

        /// <summary>
        /// Entry n has its lowest n bits set, one per valid channel, and stays at 255 from index 8
        /// up; it is indexed by Channels.
        /// </summary>
        private static readonly byte[] ChannelValidFlags = { 0, 1, 3, 7, 15, 31, 63, 127, 255, 255, 255, 255, 255, 255, 255, 255, 255 };

        /// <summary>
        /// Position in SampleSequence most recently matched; it carries over between GetElement
        /// calls.
        /// </summary>
        private int sequence;

        public D10AesSoundItem(GenericContainerWriter writer)
            : base(writer)
        {
            sequence = 0;
        }
        
        /// <summary>
        /// Returns the container type.
        /// </summary>
        public override UL Container
        {
            get
            {
                return this.Writer.Picture.Container;
            }
        }

        /// <summary>
        /// Returns the essence element type.
        /// </summary>
        public override UL Element
        {
            get
            {
                return UL.MXF_GC_8CHANNEL_AES3_SOUND_ELEMENT;
            }
        }

        /// <summary>
        /// Gets and sets the coding scheme.
        /// </summary>
        public override UL Coding
        {
            get
            {
                return UL.UNCOMPRESSED_SOUND_CODING_UNDEFINED_SOURCE;
            }

            // The coding is fixed, so any assigned value is ignored.
            set
            {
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

                length = (EditRate.Denominator * 48000) / EditRate.Numerator;

                remainder = (EditRate.Denominator * 48000) % EditRate.Numerator;
                if (remainder > 0)
                {
                    length++;
                }

                // A 4-byte header plus eight 4-byte words per sample, regardless of Channels. At
                // 25/1, 1920 samples give 4 + 61440 = 61444, plus 20 for key and length, 61464. At
                // 30000/1001 the rounded 1602 gives 51268 + 20, and the remainder adds another 20
                // for a filler, 51308.
                length = 4 + (length * 4 * 8);
                length = 20 + length;

                // With a key alignment grid, room for a filler's key and length is added and the
                // total is rounded up to the next grid multiple.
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
        /// Adds container labels.
        /// </summary>
        public override void AddEssenceContainer(List<UL> containers)
        {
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
            SourceClip sourceClip = AddSourceClipTrack(header, material, identifier, 0, UL.SOUND_ESSENCE_TRACK, EditRate, Duration);
            sourceClip.SetSourcePackageUID(source);
            sourceClip.SetSourceTrackID(identifier++);
        }

        /// <summary>
        /// Add source package tracks.
        /// </summary>
        public override void AddSourcePackageTracks(Mxf.Segment header, Mxf.SourcePackage source, ref uint identifier)
        {
            // One track covers all channels. Its number packs UL byte 13, a count of 1, UL byte 15
            // and index 0, matching the key GetElement builds with [14] = 1 and [16] = 0.
            uint linkedTrackId = UL.MXF_GC_8CHANNEL_AES3_SOUND_ELEMENT[13];
            linkedTrackId = ((linkedTrackId << 8) | 1);
            linkedTrackId = ((linkedTrackId << 8) | UL.MXF_GC_8CHANNEL_AES3_SOUND_ELEMENT[15]);
            linkedTrackId = ((linkedTrackId << 8) | 0);

            this.AddSourceClipTrack(header, source, identifier++, linkedTrackId, UL.SOUND_ESSENCE_TRACK, this.EditRate, this.Duration);
        }

        /// <summary>
        /// Adds essence descriptors.
        /// </summary>
        public override void AddEssenceDescriptors(
            Mxf.Segment header,
            Mxf.MultipleDescriptor descriptor,
            ref uint identifier)
        {
            GenericSoundEssenceDescriptor dataDescriptor = new GenericSoundEssenceDescriptor(UL.MXF_GENERIC_SOUND_ESSENCE_DESCRIPTOR);
            dataDescriptor.Initialize(Writer.Timestamp);
            dataDescriptor.SetInstanceUID(UUID.NewUUID());
            dataDescriptor.SetLinkedTrackID(identifier++);
            dataDescriptor.SetSampleRate(this.EditRate);
            dataDescriptor.SetEssenceContainer(this.Writer.Picture.Container);
            dataDescriptor.SetAudioSamplingRate(48000, 1);
            dataDescriptor.SetLocked(true);
            dataDescriptor.SetAudioReferenceLevel(0);
            // The channel count is always 8 because every element carries eight AES3 words per
            // sample, including unused ones.
            dataDescriptor.SetChannelCount(8);

            switch (this.AudioFormat)
            {
                case AudioFormat.Int16Little:
                case AudioFormat.Int16Big:
                    dataDescriptor.SetQuantizationBits(16);
                    break;
                case AudioFormat.Int24Little:
                case AudioFormat.Int24Big:
                    dataDescriptor.SetQuantizationBits(24);
                    break;
            }

            header.Add(dataDescriptor);
            descriptor.AddSubDescriptor(dataDescriptor.GetInstanceUID());
        }

        /// <summary>
        /// Write an essence item.
        /// </summary>
        public override void Write(Stream stream, byte[] buffer, int length)
        {
            EssenceElement element = GetElement(buffer, length);
            element.Write(stream);
            // Pads the element to Length. For example, at 30000/1001 a 1601-sample element has 4 +
            // 1601 × 32 = 51236 value bytes, leaving 51308 - 20 - 51236 = 52, written as a filler
            // with 32 value bytes.
            long fill = Length - 20 - element.Length;
            if (fill > 0)
            {
                Fill filler = new Fill();
                filler.SetLength(fill - 20);
                filler.Write(stream);
            }
        }

        public static byte[] Read(EssenceElement essenceElement, AudioFormat format, int channels)
        {
            // Reads the header in the layout GetElement writes it; the sequence flag and the
            // valid-channel byte are read only to move past them.
            System.IO.BinaryReader reader = new Obratia.Soa.IO.BinaryReader(new MemoryStream(essenceElement.Value), ByteOrder.LittleEndian);
            reader.ReadByte();
            short samples = reader.ReadInt16();
            reader.ReadByte();

            AudioWriter writer = AudioWriter.GetWriter(format, channels, (int)samples);
            for (int i = 0; i < samples; ++i)
            {
                for (int j = 0; j < 8; ++j)
                {
                    int sample = 0;
                    sample = reader.ReadInt32();
                    // Reverses the packing in GetElement: the left shift by 4 restores the
                    // sample's position and the mask clears the low 8 bits, dropping the channel
                    // number. Words for channels at or above the requested count are read and
                    // discarded, so each sample's eight words stay aligned.
                    sample = (sample << 4) & unchecked((int)0xffffff00);
                    if (j < channels)
                    {
                        writer.Write(sample);
                    }
                }
            }

            return writer.Buffer;
        }

        private EssenceElement GetElement(byte[] buffer, int length)
        {
            AudioReader reader = AudioReader.GetReader(this.AudioFormat, Channels, buffer, length);
            if (reader == null)
            {
                throw new NotSupportedException();
            }

            int samples = reader.Samples;
            byte[] essence = new byte[4 + (samples * 4 * 8)];
            System.IO.BinaryWriter writer = new System.IO.BinaryWriter(new MemoryStream(essence));

            // Advances the five-frame position until its entry equals this frame's sample count,
            // then uses position + 1 as the flag. Starting at 0, a 1601-sample frame matches
            // position 1 (flag 2) and a following 1602-sample frame matches position 2 (flag 3). A
            // count not in the table, such as 1920, gives flag 0, and the five steps bring the
            // position back to where it started.
            byte flag = 0;
            for (int i = 0; i < 5; ++i)
            {
                this.sequence = (this.sequence + 1) % 5;
                if (SampleSequence[this.sequence] == samples)
                {
                    flag = (byte)(this.sequence + 1);
                    break;
                }
            }

            // The header is the flag byte, the 16-bit sample count (little-endian through
            // BinaryWriter) and the valid-channel byte: 4 bytes, matching the 4 in Length.
            writer.Write(flag);
            writer.Write((short)samples);
            writer.Write(ChannelValidFlags[Channels]);

            for (int i = 0; i < samples; ++i)
            {
                for (int j = 0; j < 8; ++j)
                {
                    int sample = 0;
                    // Channels at or above Channels are written as silent words carrying only
                    // their channel number.
                    if (j < Channels)
                    {
                        sample = reader.ReadInt32();
                        // The sample is shifted right 4 bits and masked to bits 4 to 27; the low 4
                        // bits then receive the channel index j, 0 to 7.
                        sample = (sample >> 4) & 0x0ffffff0;
                    }

                    sample |= j;
                    writer.Write(sample);
                }
            }

            return new EssenceElement(new UL(UL.MXF_GC_8CHANNEL_AES3_SOUND_ELEMENT) { [14] = 1, [16] = 0 }, essence);
        }
    }
}
