/*
 * Holds one RTP audio frame of interleaved PCM whose layout comes from its PcmAudioProfile. The
 * per-channel sample count is set when the frame is assembled, and later calls use it as their
 * loop length. Reader and writer objects over the frame's buffer step through samples channel by
 * channel. PutChannel copies one channel in from another interleaved buffer. GetMonitorAudio mixes
 * all selected channels down to a stereo 16-bit little-endian buffer.
 */
using System;

using Obratia.Soa.Net;
using Obratia.Soa.Media;

namespace Obratia.Soa.Pipeline
{
    [CLSCompliant(false)]
    public class PcmAudioFrame :
        RtpAudioFrame
    {
        private PcmAudioProfile profile;
        private int samples;

        public PcmAudioFrame(PcmAudioProfile profile) :
            base(profile)
        {
            this.profile = profile;
            samples = 0;
        }

        public AudioFormat AudioFormat
        {
            get { return profile.AudioFormat; }
        }

        public int Channels
        {
            get { return profile.Channels; }
        }

        public int SampleSize
        {
            get { return profile.SampleSize; }
        }

        public override int Samples
        {
            get { return samples; }
            set { samples = value; }
        }

        protected override void Assemble(int length)
        {
            // Counts per-channel samples: 1920 bytes with 2 channels of 3 bytes gives 320. Integer
            // division drops any partial trailing bytes.
            samples = length / (profile.Channels * profile.SampleSize);
            base.Assemble(length);
        }

        public AudioReader GetReader()
        {
            return AudioReader.GetReader(profile.AudioFormat, profile.Channels, Buffer, Length);
        }

        public AudioWriter GetWriter()
        {
            return AudioWriter.GetWriter(profile.AudioFormat, profile.Channels, Buffer, Length);
        }

        public void PutChannel(int channel, byte[] buffer)
        {
            // Treats the source as a single-channel buffer and reads its channel 0.
            PutChannel(channel, 0, 1, buffer);
        }

        public void PutChannel(int channel, int sourceChannel, short sourceChannels, byte[] sourceBuffer)
        {
            PutChannel(channel, sourceChannel, sourceChannels, sourceBuffer, AudioFormat);
        }

        /// <summary>
        /// Returns without writing if the target channel is out of range, the frame has no samples,
        /// or no reader exists for the source format. The loop runs for this frame's sample count,
        /// not the source's length. After each value, both sides skip the other channels so they
        /// stay on the same channel of their interleaved layouts.
        /// </summary>
        public void PutChannel(int channel, int sourceChannel, short sourceChannels, byte[] sourceBuffer, AudioFormat format)
        {
            if (channel >= profile.Channels)
                return;
            if (samples == 0)
                return;
            var writer = GetWriter();
            var reader = AudioReader.GetReader(format, sourceChannels, sourceBuffer, sourceBuffer.Length);
            if (reader == null)
                return;
            writer.Skip(channel);
            reader.Skip(sourceChannel);
            for (int i = 0; i < samples; i++)
            {
                writer.Write(reader.ReadInt32());
                writer.Skip(profile.Channels - 1);
                reader.Skip(sourceChannels - 1);
            }
        }

        /// <summary>
        /// Even channels are summed into the left output and odd ones into the right, so four
        /// channels give left = 0 + 2 and right = 1 + 3. A null mask includes every channel;
        /// otherwise it is indexed by channel number.
        /// </summary>
        public byte[] GetMonitorAudio(bool[] audioChannelsToInclude)
        {
            float[] lc = new float[samples];
            float[] rc = new float[samples];
            for (int c = 0; c < profile.Channels; c++)
            {
                var channel = c % 2 == 0 ? lc : rc;
                if (audioChannelsToInclude == null || audioChannelsToInclude[c])
                {
                    // A new reader per channel starts again at the beginning of the buffer.
                    var reader = GetReader();
                    reader.Skip(c);
                    for (int i = 0; i < samples; i++)
                    {
                        channel[i] += reader.ReadFloat();
                        reader.Skip(profile.Channels - 1);
                    }
                }
            }
            AudioWriter writer = AudioWriter.GetWriter(AudioFormat.Lpcm16L, 2, samples);
            for (int i = 0; i < samples; i++)
            {
                writer.Write(lc[i]);
                writer.Write(rc[i]);
            }
            return writer.Buffer;
        }
    }
}
