/*
 * Repacks one frame of interleaved PCM audio into a D10 AES sound element: a 4-byte header, then
 * eight 32-bit words per sample, one for each channel slot. The instance keeps its place in the
 * five-frame sample cadence between calls, so it has to be reused across consecutive frames.
 */
using System;
using System.IO;

namespace Obratia.Soa.Media.Mxf
{
    public class D10AesEncoder
    {
        private AudioFormat format;
        private int channels;
        private int sequence;

        /// <summary>
        /// Per-frame sample counts of the 29.97 cadence; five frames sum to 8008 samples, which is
        /// 48000 * 1001 / 30000 = 1601.6 per frame on average.
        /// </summary>
        static readonly uint[] SampleSequence = new uint[5]
		{
			1602, 1601, 1602, 1601, 1602 // for 29.97
		};

        /// <summary>
        /// Indexed by channel count, giving a byte with that many low bits set, e.g. 2 channels
        /// gives 0x03 and 8 channels gives 0xff.
        /// </summary>
        static readonly byte[] ChannelValidFlags = new byte[17]
        {
            0x00, 0x01, 0x03, 0x07,
            0x0f, 0x1f, 0x3f, 0x7f,
            0xff, 0xff, 0xff, 0xff,
            0xff, 0xff, 0xff, 0xff,
            0xff
        };

        public D10AesEncoder()
        {
            format = AudioFormat.Int16Big;
            channels = 2;
            sequence = 0;
        }

        public AudioFormat Format
        {
            get { return format; }
            set
            {
                switch (value)
                {
                    case AudioFormat.Int16Big:
                    case AudioFormat.Int16Little:
                    case AudioFormat.Int24Big:
                    case AudioFormat.Int24Little:
                        this.format = value;
                        break;

                    default:
                        throw new NotSupportedException();
                }
            }
        }

        public int Channels
        {
            get { return channels; }
            set
            {
                if (value > 8)
                    throw new NotSupportedException();
                this.channels = value;
            }
        }

        public EssenceElement GetSoundElement(byte[] buffer)
        {
            AudioReader reader = AudioReader.GetReader(this.format, buffer);
            if (reader == null)
                throw new NotSupportedException();

            int samples = reader.Samples / this.Channels;
            byte[] sound = new byte[4 + samples * 4 * 8];
            BinaryWriter bw = new BinaryWriter(new MemoryStream(sound));
            byte count = 0;
            int sequence;

            // Advances the cadence position until its expected count equals this frame's samples;
            // count becomes that 1-based position, or stays 0 if none of the five matches, e.g.
            // 1920 samples at 25 fps.
            for (sequence = 0; sequence < 5; sequence++)
            {
                this.sequence = (this.sequence + 1) % 5;
                if (SampleSequence[this.sequence] == samples)
                {
                    count = (byte)(this.sequence + 1);
                    break;
                }
            }
            bw.Write((byte)count);
            bw.Write((ushort)samples);
            bw.Write(ChannelValidFlags[this.channels]);

            int i;
            int sample;
            for (i = 0; i < samples; i++)
            {
                for (sequence = 0; sequence < 8; sequence++)
                {
                    sample = 0;
                    if (sequence < this.channels)
                    {
                        sample = reader.ReadInt32();
                        // Keeps the upper 24 bits of the 32-bit sample in bits 4..27 and clears
                        // the top nibble left by the sign-extending shift, so the low nibble can
                        // hold the channel number.
                        sample = (sample >> 4) & 0x0ffffff0;
                    }
                    sample |= sequence;
                    bw.Write(sample);
                }
            }

            UL key = new UL(UL.MXF_GC_D10_AES_SOUND_ELEMENT);
            key[14] = 0x01;
            key[16] = 0x00;
            return new EssenceElement(key, sound);
        }
    }
}
