/*
 * Holds one STANDARD or DAYLIGHT block of an iCalendar VTIMEZONE and turns it into .NET time zone
 * pieces. Read takes one key/value pair at a time and stores the start, recurrence rule, offsets
 * and name. The Standard and Daylight subclasses feed it from a stream, stop at their own END
 * line, and wrap Write with matching BEGIN and END lines. TransitionTime parses the stored RRULE
 * into a floating-date rule, and TimeSpanFrom and TimeSpanTo parse the stored offsets, so Read
 * must have filled those fields first.
 */
using System;
using System.Linq;
using System.IO;

namespace Obratia.Soa.Calendar
{
    /// <summary>
    /// Base for Standard and Daylight; the fields are protected so both subclasses share one
    /// parsing and writing path.
    /// </summary>
    public class TimeZoneComponent
    {
        public const String DTSTART = "DTSTART";
        public const String RRULE = "RRULE";
        public const String TZOFFSETFROM = "TZOFFSETFROM";
        public const String TZOFFSETTO = "TZOFFSETTO";
        public const String TZNAME = "TZNAME";


        /// <summary>
        /// Stays MinValue when no DTSTART line was read, and TransitionTime then uses a time of day
        /// of midnight.
        /// </summary>
        protected DateTime start = DateTime.MinValue;
        protected String rrule;
        protected String offsetFrom;
        protected String offsetTo;
        protected String name;


        

        /// <summary>
        /// A later line with the same key overwrites an earlier one, and keys that match none of
        /// the five names are ignored.
        /// </summary>
        public void Read(String key, String value)
        {
            // StartsWith rather than equality, so a key carrying parameters after a semicolon,
            // such as a TZID, still matches; the other four keys must match exactly.
            if (key.StartsWith(DTSTART))
            {
                start = VCalendar.StringToDate(value);
            }

            if (key == RRULE)
            {
                rrule = value;
            }

            if (key == TZOFFSETFROM)
            {
                offsetFrom = value;
            }

            if (key == TZOFFSETTO)
            {
                offsetTo = value;
            }

            if (key == TZNAME)
            {
                name = value;
            }
        }

        public String Name
        {
            get { return name; }
        }

        public TimeZoneInfo.TransitionTime TransitionTime
        {
            get
            {
                // TransitionTime requires the date part to be 1 January of year 1, so only the
                // hour, minute and second of DTSTART are carried over.
                DateTime transitionDateTime = new DateTime(1, 1, 1, start.Hour, start.Minute, start.Second);

                int month = 0;
                int week = 0;
                DayOfWeek dayofweek = DayOfWeek.Sunday;

                //    eg FREQ=YEARLY;BYMONTH=10;BYDAY=-1SU
                String[] parts = rrule.Split(";".ToCharArray());
                // Each part is split at '=' into a name and a value; parts other than BYMONTH and
                // BYDAY, such as FREQ, are skipped.
                foreach (String part in parts)
                {
                    String[] keyValue = part.Split("=".ToCharArray());
                    if (keyValue[0] == "BYMONTH")
                    {
                        month = Int32.Parse(keyValue[1]);
                    }
                    if (keyValue[0] == "BYDAY")
                    {
                        // Only the first character is read as the week. '2SU' gives week 2, while
                        // '-1SU' starts with '-', so the parse fails and week becomes 5, which
                        // CreateFloatingDateRule treats as the last such weekday of the month.
                        if (!Int32.TryParse(keyValue[1].Substring(0,1), out week)) // case of -1 will fail, go for last
                        {
                            week = 5;
                        }

                        // The day is found by searching the BYDAY value for each two-letter code
                        // in turn; when several codes match, the last test wins, so the order of
                        // these tests decides the result.
                        if (keyValue[1].Contains("SU"))
                        {
                            dayofweek = DayOfWeek.Sunday;
                        }
                        if (keyValue[1].Contains("MO"))
                        {
                            dayofweek = DayOfWeek.Monday;
                        }
                        if (keyValue[1].Contains("TU"))
                        {
                            dayofweek = DayOfWeek.Tuesday;
                        }
                        if (keyValue[1].Contains("WE"))
                        {
                            dayofweek = DayOfWeek.Wednesday;
                        }
                        if (keyValue[1].Contains("TH"))
                        {
                            dayofweek = DayOfWeek.Thursday;
                        }
                        if (keyValue[1].Contains("FR"))
                        {
                            dayofweek = DayOfWeek.Friday;
                        }
                        if (keyValue[1].Contains("SA"))
                        {
                            dayofweek = DayOfWeek.Saturday;
                        }
                    }

                }

                // Example: FREQ=YEARLY;BYMONTH=10;BYDAY=-1SU with DTSTART at 03:00 gives month 10,
                // week 5, Sunday at 03:00, which is the last Sunday in October.
                TimeZoneInfo.TransitionTime result = TimeZoneInfo.TransitionTime.CreateFloatingDateRule(transitionDateTime, month, week, dayofweek);
                return result;

            }

        }

        //cannot use conventional parse, format of [+-]hhmm[ss] where ss optional and does not have separators
        private TimeSpan OffsetToTimeSpan(String offset)
        {
            // The first character is the sign, and anything other than '-' counts as positive; the
            // digits start at index 1 either way.
            bool negate = (offset.Substring(0,1) == "-");

            int hours = Int32.Parse(offset.Substring(1, 2));
            int minutes = Int32.Parse(offset.Substring(3, 2));
            int seconds = 0;

            // Seconds are read only when the string has at least seven characters: '+0530' gives
            // 5:30:00, '-0800' gives -8:00:00, and '+013045' gives 1:30:45.
            if (offset.Length >= 7)
            {
                seconds = Int32.Parse(offset.Substring(5, 2));
            }

            TimeSpan result = new TimeSpan(hours, minutes, seconds );
            if(negate)
            {
                result = result.Negate();
            }


            return result;
        }

        /// <summary>
        /// Offset in effect before this transition, parsed from TZOFFSETFROM.
        /// </summary>
        public TimeSpan TimeSpanFrom
        {
            get
            {
                return OffsetToTimeSpan(offsetFrom);
            }
        }

        /// <summary>
        /// Offset in effect after this transition; VTimeZone uses it as the base offset and to
        /// compute the daylight delta.
        /// </summary>
        public TimeSpan TimeSpanTo
        {
            get
            {
                return OffsetToTimeSpan(offsetTo);
            }
        }

        /// <summary>
        /// Emits the five properties in a fixed order; Standard and Daylight wrap this output with
        /// their BEGIN and END lines.
        /// </summary>
        public virtual void Write(Stream stream)
        {
            TextWriter w = new StreamWriter(stream);

            VCalendar.WriteLine(stream, DTSTART, VCalendar.DateToString(this.start));
            VCalendar.WriteLine(stream, RRULE, rrule);
            VCalendar.WriteLine(stream, TZOFFSETFROM, offsetFrom);
            VCalendar.WriteLine(stream, TZOFFSETTO, offsetTo);
            VCalendar.WriteLine(stream, TZNAME, name);
        }
    }

    /// <summary>
    /// Reads a STANDARD block whose BEGIN line the caller has already consumed.
    /// </summary>
    public class Standard : TimeZoneComponent
    {
        public const String STANDARD = "STANDARD";


        public void Read(Stream stream)
        {
            // Stops at a null key, which marks the end of the input, or at END:STANDARD. Every
            // other line, unknown keys included, goes to the base Read.
            while (stream.CanRead)
            {
                String key;
                String value;
                VCalendar.ReadLine(stream, out key, out value);

                if (key == null)
                {
                    break;
                }

                if (key == "END" && value == STANDARD)
                {
                    break;
                }

                base.Read(key, value);
            }
        }

        /// <summary>
        /// BEGIN and END surround the base properties so the block can be read back once a caller
        /// matches BEGIN:STANDARD.
        /// </summary>
        public override void Write(Stream stream)
        {
            TextWriter w = new StreamWriter(stream);

            VCalendar.WriteLine(stream, "BEGIN", STANDARD);
            base.Write(stream);
            VCalendar.WriteLine(stream, "END", STANDARD);
        }
    }

    /// <summary>
    /// Works like Standard but for a DAYLIGHT block; its loop ends at END:DAYLIGHT.
    /// </summary>
    public class Daylight : TimeZoneComponent
    {
        public const String DAYLIGHT = "DAYLIGHT";
        public void Read(Stream stream)
        {
            while (stream.CanRead)
            {
                String key;
                String value;
                VCalendar.ReadLine(stream, out key, out value);

                if (key == null)
                {
                    break;
                }

                if (key == "END" && value == DAYLIGHT)
                {
                    break;
                }

                base.Read(key, value);
            }
        }

        public override void Write(Stream stream)
        {
            TextWriter w = new StreamWriter(stream);

            VCalendar.WriteLine(stream, "BEGIN", DAYLIGHT);
            base.Write(stream);
            VCalendar.WriteLine(stream, "END", DAYLIGHT);
        }
    }
}
