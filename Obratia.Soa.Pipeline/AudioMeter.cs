/*
 * Measures the level of each channel of interleaved PCM frames and reports it in decibels.
 * MeterFrame reads every sample and turns the channel sums into a root-mean-square value per
 * channel. It also keeps a peak per channel that holds for a while and then slowly falls.
 * GetAverageLevels and GetPeakLevels only convert the stored values, so MeterFrame must run first.
 * The average, peak and hold arrays are public and shared by all three methods, each sized to the
 * presentation's channel count.
 */
using System;

using Obratia.Soa.Media;

namespace Obratia.Soa.Pipeline
{
    public class AudioMeter
    {
        private Presentation presentation;
        public float[] average;
        public float[] peak;
        /// <summary>
        /// Countdown in samples per channel: while it is above zero the peak holds, and once it
        /// reaches zero the peak decays.
        /// </summary>
        public int[] hold;
        
        public AudioMeter(Presentation presentation)
        {
            this.presentation = presentation;
            average = new float[presentation.Channels];
            hold = new int[presentation.Channels];
            peak = new float[presentation.Channels];
        }

        /// <summary>
        /// If the buffer is null, the averages stay zero and peak and hold are left unchanged. A
        /// format outside the four cases throws NotSupportedException. When Samples is zero the
        /// division below gives 0/0, which is NaN; NaN fails the peak comparison and maps to
        /// negative infinity in GetAverageLevels.
        /// </summary>
        public void MeterFrame(PcmAudioFrame frame)
        {
            // calculate averages;
            int i;
            for (i = 0; i < average.Length; i++)
                average[i] = 0;

            var buffer = frame.Buffer;
            if (buffer == null)
                return;
            int free = 0;
            byte[] temp = new byte[4];

            switch (presentation.AudioFormat)
            {
                // Two bytes per sample, high byte first: on a little-endian host, writing the
                // first stream byte to temp[1] makes it the high byte.
                case AudioFormat.Lpcm16S:
                    for (i = 0; i < frame.Samples; i++)
                    {
                        for (int j = 0; j < average.Length; j++)
                        {
                            temp[1] = buffer[free++];
                            temp[0] = buffer[free++];
                            short value = BitConverter.ToInt16(temp, 0);
                            // Scales to [-1, 1), so 16384 becomes 0.5 and adds 0.25 to the
                            // channel's sum of squares.
                            float dvalue = value / 32768f;
                            average[j] += dvalue * dvalue;
                            }
                        }
                    break;
                case AudioFormat.Lpcm16L:
                    for (i = 0; i < frame.Samples; i++)
                    {
                        for (int j = 0; j < average.Length; j++)
                        {
                            temp[0] = buffer[free++];
                            temp[1] = buffer[free++];
                            short value = BitConverter.ToInt16(temp, 0);
                            float dvalue = value / 32768f;
                            average[j] += dvalue * dvalue;
                        }
                    }
                    break;
                // Each sample uses three bytes, high first, written to temp[3..1]; temp[0] is
                // never written and stays zero, so the value fills the top 24 bits of the Int32
                // before scaling by 2^31.
                case AudioFormat.Lpcm32S:
                    for (i = 0; i < frame.Samples; i++)
                    {
                        for (int j = 0; j < average.Length; j++)
                        {
                            temp[3] = buffer[free++];
                            temp[2] = buffer[free++];
                            temp[1] = buffer[free++];
                            int value = BitConverter.ToInt32(temp, 0);
                            float dvalue = value / 2147483648f;
                            average[j] += dvalue * dvalue;
                        }
                    }
                    break;
                // Same three-byte layout low byte first, written to temp[1..3] with temp[0] left
                // zero.
                case AudioFormat.Lpcm32L:
                    for (i = 0; i < frame.Samples; i++)
                    {
                        for (int j = 0; j < average.Length; j++)
                        {
                            temp[1] = buffer[free++];
                            temp[2] = buffer[free++];
                            temp[3] = buffer[free++];
                            int value = BitConverter.ToInt32(temp, 0);
                            float dvalue = value / 2147483648f;
                            average[j] += dvalue * dvalue;
                        }
                    }
                    break;
                default:
                    throw new NotSupportedException();
             }

            // db average, hold and peak;
            for (i = 0; i < average.Length; i++)
            {
                // Mean square, then square root, gives the RMS: a constant 0.5 amplitude yields
                // 0.5.
                average[i] /= frame.Samples; 
                average[i] = (float)Math.Sqrt(average[i]);
                
                // Hold counts down by the samples in this frame. When it runs out, the peak drops
                // by 10% and hold is reset to a tenth of a second, 4800 samples at 48000 Hz, so
                // the decay repeats about ten times a second.
                hold[i] -= frame.Samples;
                if (hold[i] <= 0)
                {
                    peak[i] *= 0.9f;
                    hold[i] += presentation.SampleRate / 10;
                }
                // A new higher level replaces the peak and holds it for two seconds (2 ×
                // SampleRate samples) before decay resumes.
                if (average[i] > peak[i])
                {
                    peak[i] = average[i];
                    hold[i] = presentation.SampleRate * 2;
                }
            }
        }

        /// <summary>
        /// Multiplying by √2 puts a full-scale sine (RMS 0.707) at 0 dB. For example, RMS 0.5
        /// becomes 0.707, which gives about -3 dB. Levels of zero or less report negative infinity.
        /// </summary>
        public float[] GetAverageLevels()
        {
            double scale = Math.Sqrt(2.0);
            float[] db = new float[average.Length];
            for (int i = 0; i < average.Length; i++)
            {
                db[i] = float.NegativeInfinity;
                if (average[i] > 0)
                    db[i] = (float)(20 * Math.Log10(average[i] * scale));
            }
            return db;
        }

        /// <summary>
        /// Same conversion as GetAverageLevels, applied to the held peaks.
        /// </summary>
        public float[] GetPeakLevels()
        {
            double scale = Math.Sqrt(2.0);
            float[] db = new float[peak.Length];
            for (int i = 0; i < peak.Length; i++)
            {
                db[i] = float.NegativeInfinity;
                if (peak[i] > 0)
                    db[i] = (float)(20 * Math.Log10(peak[i] * scale));
            }
            return db;
        }
    }
}
