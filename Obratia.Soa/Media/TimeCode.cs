using System;
using System.ComponentModel;
using System.Globalization;
using System.Text;

namespace Obratia.Soa.Media
{
    /// <summary>
    /// SMPTE time code held as a frame count since 00:00:00:00. Modulus is the whole number of
    /// frames per second (30 for 29.97), Midnight the number of frames per day. In drop-frame
    /// mode (a modulus of 30 or 60) frame numbers 0 and 1 (0 to 3 at 60) are skipped at the start
    /// of every minute except each tenth. Arithmetic with the operators wraps at midnight.
    /// </summary>
    [TypeConverter(typeof(TimeCodeConverter))]
    public class TimeCode : IComparable<TimeCode>
    {
        /// <summary>
        /// Hours, minutes, seconds and frames; a field of zeros is filled with the field's value.
        /// </summary>
        public const string ShortTimeCodeFormat = "00:00:00:00";

        /// <summary>
        /// The short format followed by '@' and the frame rate, e.g. 01:00:00:00@29.97. This is
        /// the format of ToString() and Parse.
        /// </summary>
        public const string LongTimeCodeFormat = "00:00:00:00@0.###";

        private double frameRate;
        private long timeScale;
        private long frameDuration;
        private int modulus;
        private bool dropFrame;
        private int totalFrames;

        public TimeCode(double frameRate, bool dropFrame)
        {
            this.frameRate = frameRate;
            this.modulus = (int)Math.Round(frameRate);
            this.dropFrame = dropFrame;
            // Fractional rates (29.97, 23.976, 59.94) are kept as 1001 ticks at 1000 per frame.
            if (Math.Abs(frameRate - modulus) > 0.001)
            {
                this.timeScale = modulus * 1000;
                this.frameDuration = 1001;
            }
            else
            {
                this.timeScale = modulus;
                this.frameDuration = 1;
            }
        }

        public TimeCode(long timeScale, long frameDuration, int modulus, bool dropFrame)
        {
            this.timeScale = timeScale;
            this.frameDuration = frameDuration;
            this.frameRate = (double)timeScale / frameDuration;
            this.modulus = modulus;
            this.dropFrame = dropFrame;
        }

        public static TimeCode NtscNonDropFrame
        {
            get { return new TimeCode(29.97, false); }
        }

        public int TotalFrames
        {
            get { return totalFrames; }
            set { totalFrames = value; }
        }

        public double FrameRate
        {
            get { return frameRate; }
        }

        public bool DropFrame
        {
            get { return dropFrame; }
        }

        /// <summary>
        /// Whole frames per second.
        /// </summary>
        public int Modulus
        {
            get { return modulus; }
        }

        /// <summary>
        /// Frames in 24 hours.
        /// </summary>
        public int Midnight
        {
            get { return 24 * (3600 * modulus - 54 * Dropped); }
        }

        public long TimeScale
        {
            get { return timeScale; }
        }

        public long FrameDuration
        {
            get { return frameDuration; }
        }

        public byte Hours
        {
            get { return (byte)(Labelled / (3600 * modulus)); }
        }

        public byte Minutes
        {
            get { return (byte)(Labelled / (60 * modulus) % 60); }
        }

        public byte Seconds
        {
            get { return (byte)(Labelled / modulus % 60); }
        }

        public byte Frames
        {
            get { return (byte)(Labelled % modulus); }
        }

        /// <summary>
        /// Frame numbers skipped at the start of a minute: 2 at 30, 4 at 60, none otherwise.
        /// </summary>
        private int Dropped
        {
            get { return (dropFrame && modulus % 30 == 0) ? modulus / 15 : 0; }
        }

        /// <summary>
        /// The frame count as it would be without dropped frame numbers.
        /// </summary>
        private int Labelled
        {
            get
            {
                int drop = Dropped;
                if (drop == 0)
                    return totalFrames;
                int perMinute = 60 * modulus - drop;
                int perTenMinutes = 10 * perMinute + drop;
                int tens = totalFrames / perTenMinutes;
                int rest = totalFrames % perTenMinutes;
                int skipped = 9 * drop * tens;
                if (rest > drop)
                    skipped += drop * ((rest - drop) / perMinute);
                return totalFrames + skipped;
            }
        }

        private void SetTime(int hours, int minutes, int seconds, int frames)
        {
            int totalSeconds = (60 * hours + minutes) * 60 + seconds;
            int totalMinutes = totalSeconds / 60;
            totalFrames = totalSeconds * modulus + frames - Dropped * (totalMinutes - totalMinutes / 10);
        }

        public TimeCode Clone()
        {
            return (TimeCode)MemberwiseClone();
        }

        public int CompareTo(TimeCode other)
        {
            return totalFrames.CompareTo(other.totalFrames);
        }

        public override bool Equals(object obj)
        {
            TimeCode other = obj as TimeCode;
            return other != null && other.totalFrames == totalFrames && other.modulus == modulus && other.dropFrame == dropFrame;
        }

        public override int GetHashCode()
        {
            return totalFrames;
        }

        public void FromTime(TimeCodeTime time)
        {
            SetTime(time.Hours, time.Minutes, time.Seconds, time.Frames);
        }

        public static TimeCode FromTime(TimeCodeTime time, long timeScale, long frameDuration, int modulus, bool dropFrame)
        {
            TimeCode timeCode = new TimeCode(timeScale, frameDuration, modulus, dropFrame);
            timeCode.FromTime(time);
            return timeCode;
        }

        /// <summary>
        /// Like FromTime, with each field in binary-coded decimal (0x59 for 59).
        /// </summary>
        public static TimeCode FromDecimal(TimeCodeTime time, long timeScale, long frameDuration, int modulus, bool dropFrame)
        {
            time.Hours = DecimalToBinary(time.Hours);
            time.Minutes = DecimalToBinary(time.Minutes);
            time.Seconds = DecimalToBinary(time.Seconds);
            time.Frames = DecimalToBinary(time.Frames);
            return FromTime(time, timeScale, frameDuration, modulus, dropFrame);
        }

        public TimeCodeTime ToTimeCodeTime()
        {
            return new TimeCodeTime { Hours = Hours, Minutes = Minutes, Seconds = Seconds, Frames = Frames };
        }

        /// <summary>
        /// Binary to binary-coded decimal: 59 gives 0x59.
        /// </summary>
        public static byte BinaryToDecimal(byte value)
        {
            return (byte)(((value / 10) << 4) | (value % 10));
        }

        /// <summary>
        /// Binary-coded decimal to binary: 0x59 gives 59.
        /// </summary>
        public static byte DecimalToBinary(byte value)
        {
            return (byte)((value >> 4) * 10 + (value & 0x0F));
        }

        /// <summary>
        /// The time the labels show: hours, minutes, seconds and the frames as a fraction of a
        /// second.
        /// </summary>
        public TimeSpan ToTimeSpan()
        {
            int labelled = Labelled;
            return new TimeSpan(0, 0, 0, labelled / modulus, labelled % modulus * 1000 / modulus);
        }

        /// <summary>
        /// Today at the time of day the labels show.
        /// </summary>
        public DateTime ToDateTime()
        {
            return DateTime.Today + ToTimeSpan();
        }

        public static TimeCode FromTimeSpan(TimeSpan time, double frameRate, bool dropFrame)
        {
            TimeCode timeCode = new TimeCode(frameRate, dropFrame);
            timeCode.SetTime(0, 0, (int)Math.Floor(time.TotalSeconds), (int)Math.Round(time.Milliseconds * timeCode.modulus / 1000.0));
            return timeCode;
        }

        public static TimeCode FromDateTime(DateTime time, double frameRate, bool dropFrame)
        {
            return FromTimeSpan(time.TimeOfDay, frameRate, dropFrame);
        }

        /// <summary>
        /// Moves the labels by the seconds given, wrapping at midnight.
        /// </summary>
        public void AddSeconds(double seconds)
        {
            int day = 86400 * modulus;
            int labelled = (Labelled + (int)Math.Round(seconds * modulus)) % day;
            if (labelled < 0)
                labelled += day;
            SetTime(0, 0, labelled / modulus, labelled % modulus);
        }

        /// <summary>
        /// Reads "hh:mm:ss:ff" (';' or '.' also separate the fields; "hh:mm:ss" means frame 0).
        /// A frame rate after '@' is ignored: rate and drop-frame mode stay as they are.
        /// </summary>
        public void FromString(string text)
        {
            int at = text.IndexOf('@');
            if (at >= 0)
                text = text.Substring(0, at);
            string[] fields = text.Trim().Split(':', ';', '.');
            if (fields.Length < 3 || fields.Length > 4)
                throw new FormatException(String.Format("'{0}' is not a time code.", text));
            SetTime(Int32.Parse(fields[0], CultureInfo.InvariantCulture), Int32.Parse(fields[1], CultureInfo.InvariantCulture),
                Int32.Parse(fields[2], CultureInfo.InvariantCulture), fields.Length == 4 ? Int32.Parse(fields[3], CultureInfo.InvariantCulture) : 0);
        }

        /// <summary>
        /// Reads the ToString() form: ';' before the frames means drop frame, the rate follows '@'
        /// (29.97 without one).
        /// </summary>
        public static TimeCode Parse(string text)
        {
            int at = text.IndexOf('@');
            double rate = at < 0 ? 29.97 : Double.Parse(text.Substring(at + 1), CultureInfo.InvariantCulture);
            TimeCode timeCode = new TimeCode(rate, text.IndexOf(';') >= 0);
            timeCode.FromString(text);
            return timeCode;
        }

        /// <summary>
        /// The long format, with ';' before the frames in drop-frame mode.
        /// </summary>
        public override string ToString()
        {
            return ToString(dropFrame ? LongTimeCodeFormat.Replace(":00@", ";00@") : LongTimeCodeFormat);
        }

        /// <summary>
        /// Each run of '0' takes the next field, as wide as the run: hours, minutes, seconds, then
        /// frames, or milliseconds when the run follows a '.'. What follows '@' formats the frame
        /// rate. Other characters are copied. "00-00-00-00" gives 01-02-03-04.
        /// </summary>
        public string ToString(string format)
        {
            StringBuilder text = new StringBuilder();
            int labelled = Labelled;
            int field = 0;
            for (int i = 0; i < format.Length; i++)
            {
                char c = format[i];
                if (c == '@')
                {
                    text.Append(c).Append(frameRate.ToString(format.Substring(i + 1), CultureInfo.InvariantCulture));
                    break;
                }
                if (c != '0' || field > 3)
                {
                    text.Append(c);
                    continue;
                }
                int width = 1;
                while (i + width < format.Length && format[i + width] == '0')
                    width++;
                int value;
                switch (field++)
                {
                    case 0: value = labelled / (3600 * modulus); break;
                    case 1: value = labelled / (60 * modulus) % 60; break;
                    case 2: value = labelled / modulus % 60; break;
                    default:
                        value = labelled % modulus;
                        if (i > 0 && format[i - 1] == '.')
                            value = value * (int)Math.Pow(10, width) / modulus;
                        break;
                }
                text.Append(value.ToString(new string('0', width), CultureInfo.InvariantCulture));
                i += width - 1;
            }
            return text.ToString();
        }

        private int Wrap(int frames)
        {
            int midnight = Midnight;
            return ((frames % midnight) + midnight) % midnight;
        }

        private static TimeCode WithFrames(TimeCode a, int frames)
        {
            TimeCode result = a.Clone();
            result.totalFrames = a.Wrap(frames);
            return result;
        }

        public static TimeCode operator +(TimeCode a, int frames)
        {
            return WithFrames(a, a.totalFrames + frames);
        }

        public static TimeCode operator -(TimeCode a, int frames)
        {
            return WithFrames(a, a.totalFrames - frames);
        }

        public static TimeCode operator +(TimeCode a, TimeCode b)
        {
            return WithFrames(a, a.totalFrames + b.totalFrames);
        }

        public static TimeCode operator -(TimeCode a, TimeCode b)
        {
            return WithFrames(a, a.totalFrames - b.totalFrames);
        }

        public static bool operator ==(TimeCode a, TimeCode b)
        {
            return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
        }

        public static bool operator !=(TimeCode a, TimeCode b)
        {
            return !(a == b);
        }

        public static bool operator <(TimeCode a, TimeCode b)
        {
            return a.totalFrames < b.totalFrames;
        }

        public static bool operator >(TimeCode a, TimeCode b)
        {
            return a.totalFrames > b.totalFrames;
        }

        public static bool operator <=(TimeCode a, TimeCode b)
        {
            return a.totalFrames <= b.totalFrames;
        }

        public static bool operator >=(TimeCode a, TimeCode b)
        {
            return a.totalFrames >= b.totalFrames;
        }

        public static bool operator <(TimeCode a, int frames)
        {
            return a.totalFrames < frames;
        }

        public static bool operator >(TimeCode a, int frames)
        {
            return a.totalFrames > frames;
        }
    }
}
