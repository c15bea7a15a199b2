// Stand-in for the Pipeline capture/playout device, written from the client code (Obratia.Soa.Pipeline Client, Engine,
// PlayoutEngine, profiles; Obratia.Soa RtpClient, RtpFrame, SdpDocument): not a rebuilt device. This file holds
// the format the stand-in streams and its time code arithmetic.
using System;

namespace PipelineDevice
{
    /// <summary>
    /// What the stand-in sends: one video kind at one frame rate, PCM audio, and an atom container as
    /// application data. The rate is the rtpmap clock over the frame duration; the same clock is the
    /// time-code scale of all three streams (30000/1001 for 29.97).
    /// </summary>
    public class Format
    {
        /// <summary>dv (DIF header, then FrameSize bytes), plain (FrameSize bytes) or jpeg (RFC 2435).</summary>
        public string Video = "dv";
        public int FrameSize = 120000;
        public int Width = 720, Height = 480;
        public long Clock = 30000, Duration = 1001;
        public int Modulus = 30;
        public bool Drop = true;
        public int Channels = 2, SampleSize = 2, SampleRate = 48000;

        public TimeSpan Period
        {
            get { return TimeSpan.FromTicks(Duration * TimeSpan.TicksPerSecond / Clock); }
        }

        /// <summary>Frames dropped from the count at each minute not divisible by ten (2 at 30, 4 at 60).</summary>
        private int Dropped
        {
            get { return Drop ? Modulus / 15 : 0; }
        }

        public int FramesPerDay
        {
            get { return 24 * (Modulus * 3600 - Dropped * 54); }
        }

        /// <summary>Hours, minutes, seconds, frames of a frame count from midnight.</summary>
        public int[] ToDigits(long count)
        {
            long f = ((count % FramesPerDay) + FramesPerDay) % FramesPerDay;
            int drop = Dropped, perMinute = Modulus * 60 - drop, perTen = Modulus * 600 - drop * 9;
            long tens = f / perTen, rest = f % perTen;
            f += drop * 9 * tens + (rest > drop ? drop * ((rest - drop) / perMinute) : 0);
            return new int[] { (int)(f / (Modulus * 3600L)), (int)(f / (Modulus * 60) % 60), (int)(f / Modulus % 60), (int)(f % Modulus) };
        }

        public int FromDigits(int hours, int minutes, int seconds, int frames)
        {
            int total = hours * 60 + minutes;
            return ((hours * 3600 + minutes * 60 + seconds) * Modulus + frames) - Dropped * (total - total / 10);
        }

        public string ToText(long count)
        {
            int[] d = ToDigits(count);
            return String.Format("{0:00}:{1:00}:{2:00}{4}{3:00}", d[0], d[1], d[2], d[3], Drop ? ';' : ':');
        }

        /// <summary>Frames of a wall-clock time of day.</summary>
        public long FromTime(TimeSpan time)
        {
            return time.Ticks * Clock / (Duration * TimeSpan.TicksPerSecond);
        }

        /// <summary>
        /// The smpte-tc element: one BCD digit per byte, units then tens of frames, seconds, minutes,
        /// hours; 0x04 with the frame tens marks drop frame; at 40 frames a second and more the frame
        /// field is halved and 0x08 with the second tens marks the odd frame.
        /// </summary>
        public byte[] ToElement(long count)
        {
            int[] d = ToDigits(count);
            int frames = Modulus >= 40 ? d[3] / 2 : d[3];
            return new byte[] {
                (byte)(frames % 10), (byte)(frames / 10 | (Drop ? 4 : 0)),
                (byte)(d[2] % 10), (byte)(d[2] / 10 | (Modulus >= 40 && d[3] % 2 == 1 ? 8 : 0)),
                (byte)(d[1] % 10), (byte)(d[1] / 10), (byte)(d[0] % 10), (byte)(d[0] / 10) };
        }

        public int FromElement(byte[] e)
        {
            int frames = (e[1] & 3) * 10 + (e[0] & 15);
            if (Modulus >= 40)
                frames = frames * 2 + ((e[3] & 8) != 0 ? 1 : 0);
            return FromDigits((e[7] & 3) * 10 + (e[6] & 15), (e[5] & 7) * 10 + (e[4] & 15), (e[3] & 7) * 10 + (e[2] & 15), frames);
        }

        /// <summary>Audio samples sent with video frame n: the whole samples up to its end, less those sent before.</summary>
        public int Samples(long n)
        {
            return (int)((n + 1) * Duration * SampleRate / Clock - n * Duration * SampleRate / Clock);
        }
    }
}
