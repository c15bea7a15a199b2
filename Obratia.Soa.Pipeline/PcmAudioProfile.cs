/*
 * Describes a PCM audio stream by format, channel count, bytes per sample and sample rate, on top
 * of the base time scale and frame duration. It derives the byte size of one frame and frame start
 * times in sample units, and it creates PcmAudioFrame instances.
 */
using System;

using Obratia.Soa.Net;
using Obratia.Soa.Media;

namespace Obratia.Soa.Pipeline
{
    [CLSCompliant(false)]
    public class PcmAudioProfile :
        Profile
    {
        private AudioFormat format;
        private int channels;
        private int size;
        private int rate;

        public PcmAudioProfile(AudioFormat format, int channels, int size, int rate, long scale, long duration) :
            base(scale, duration)
        {
            this.format = format;
            this.channels = channels;
            this.size = size;
            this.rate = rate;
        }
        
        public override SdpMediaType MediaType
        {
            get { return SdpMediaType.Audio; }
        }

        /// <summary>
        /// Returns the sample rate, while base.TimeScale still holds the scale passed to the
        /// constructor.
        /// </summary>
        public long TimeScale
        {
            get { return rate; }
        }

        public override int FrameSize
        {
            get 
            {
                // Rounds up so a whole frame always fits. With duration 1001, scale 30000 and rate
                // 48000, 1601.6 becomes 1602 samples, which is 9612 bytes at 2 channels of 3
                // bytes.
                int samples = (int)Math.Ceiling((double)FrameDuration * rate / base.TimeScale);
                return samples * channels * size; 
            }
         }

        public AudioFormat AudioFormat
        {
            get { return format; }
        }

        public int Channels
        {
            get { return channels; }
        }

        public int SampleSize
        {
            get { return size; }
        }

        protected override RtpFrame NewFrame()
        {
            return new PcmAudioFrame(this);
        }

        public override long GetTime(int frame)
        {
            // Gives the start time in samples, truncated: frame 1 with the numbers above gives
            // 1601.
            return frame * FrameDuration * rate / base.TimeScale;
        }
    }
}
