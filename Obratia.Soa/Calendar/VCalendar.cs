/*
 * Reads and writes iCalendar text: key:value lines grouped into BEGIN/END blocks. Read takes one
 * logical line at a time through ReadLine and keeps the top-level properties. When a VEVENT or
 * VTIMEZONE block begins, Read hands the same stream to a new VEvent or VTimeZone, which reads on
 * from the current position. Write emits the properties, then the zones, then the events, through
 * WriteLine overloads that fold long lines. The conversion helpers turn date, duration and
 * key-parameter text into DateTime, TimeSpan and DateTimeWithTimeZone values and back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Globalization;

namespace Obratia.Soa.Calendar
{
    public class VCalendar
    {
        /// <summary>
        /// Property names that Read matches exactly and case-sensitively and that Write uses as
        /// keys.
        /// </summary>
        public const string VCALENDAR = "VCALENDAR";
        public const string VERSION = "VERSION";
        public const string PRODID = "PRODID";
        public const string CALSCALE = "CALSCALE";
        public const string XWRCALNAME = "X-WR-CALNAME";
        public const string XWRTIMEZONE = "X-WR-TIMEZONE";
        public const string BEGIN = "BEGIN";
        public const string END = "END";

        /// <summary>
        /// Neither field is read from or written to the stream; callers set them through ETag and
        /// HRef.
        /// </summary>
        private string eTag;
        private string href;
        //Version
        private string version;
        /// <summary>
        /// Header properties kept as raw text and written back unchanged; of these, only xWrCalName
        /// is exposed, through DisplayName.
        /// </summary>
        private string prodid;
        private string calScale;
        private string xWrCalName;
        private string xWrTimeZone;
        /// <summary>
        /// Read fills both lists in document order, and Write emits them in that same order.
        /// </summary>
        private List<VEvent> events = new List<VEvent>();
        private List<VTimeZone> timeZones = new List<VTimeZone>();

        public VCalendar()
        {
        }

        public string ETag
        {
            get { return eTag; }
            set { eTag = value; }
        }
        public string HRef
        {
            get { return href; }
            set { href = value; }
        }
        public string DisplayName
        {
            get
            {
                return xWrCalName;
            }
        }
        public List<VEvent> Events
        {
            get { return events; }
        }
        /// <summary>
        /// An event counts as recurring when its RRule is non-empty; the property returns null when
        /// no event is recurring.
        /// </summary>
        public VEvent FirstRecurringEvent
        {
            get
            {
                if (events == null) return null;
                return events.Where<VEvent>(e => !string.IsNullOrEmpty(e.RRule)).FirstOrDefault();
            }
        }
        public VEvent FirstEventInstance
        {
            get
            {
                if (events == null) return null;
                return events.Where<VEvent>(e => string.IsNullOrEmpty(e.RRule)).FirstOrDefault();
            }
        }
        /// <summary>
        /// A single instance is preferred over a recurring event: with events [recurring A, single
        /// B], this returns B.
        /// </summary>
        public VEvent FirstEvent
        {
            get
            {
                VEvent evt = FirstEventInstance;
                if (evt == null) evt = FirstRecurringEvent;
                return evt;
            }
        }

        //Read a (possibly folded) line and split it into the key (with its parameters) and the value
        public static void ReadLine(Stream stream, out string key, out string value)
        {
            key = null;
            value = null;
            // Bytes are read one at a time into a buffer that starts at 2048 bytes and doubles
            // when full, so a line of any length fits.
            byte[] line = new byte[2048];
            int index = 0;
            byte[] peek;
            while (true)
            {
                if (index == line.Length)
                {
                    Array.Resize(ref line, line.Length * 2);
                }
                // End of stream also ends the line. If nothing was read, the empty text has no
                // colon and key stays null, which Read takes as the end.
                if (stream.Read(line, index, 1) == 0) break;
                index++;
                if (line[index - 1] == (byte)10)
                {
                    // After a line feed, a one-byte peek decides folding. A leading space means
                    // the next physical line continues this one, so the trailing CR/LF are dropped
                    // and the space, consumed by the peek, is never stored. For example,
                    // "SUMMARY:Long", CRLF, " text" reads as "SUMMARY:Longtext".
                    peek = new byte[1] { 0 };
                    stream.Read(peek, 0, 1);
                    if (peek[0] == 32)
                    {
                        while (index > 0 && (line[index - 1] == 10 || line[index - 1] == 13))
                        {
                            index--;
                        }
                        continue;
                    }
                    // The peeked byte is stepped back over so the next call starts on it, which
                    // needs a seekable stream. At end of stream the peek reads nothing, so the
                    // seek lands on the line feed; the next call then reads only that byte, finds
                    // no colon and returns a null key.
                    stream.Seek(-1, SeekOrigin.Current);
                    break;
                }
            }
            // Trim removes the CR/LF of an unfolded line as well as any surrounding spaces.
            string keyWithParams = Encoding.UTF8.GetString(line, 0, index).Trim();
            // The split is at the first colon only, so values such as times keep their colons, and
            // parameters stay in the key, as in DTSTART;TZID=X.
            string[] kv = keyWithParams.Split(":".ToCharArray(), 2);
            if (kv.Length != 2)
            {
                return;
            }

            key = kv[0];
            value = kv[1];
        }
        //Write out a Key/SubKey/Value
        public static void WriteLine(Stream stream, string key, string subKey, string value)
        {
            // The subKey becomes a parameter joined with a semicolon: key DTSTART and subKey
            // TZID=X give DTSTART;TZID=X.
            if (string.IsNullOrEmpty(subKey))
            {
                WriteLine(stream, key, value);
                return;
            }
            WriteLine(stream, key + ";" + subKey, value);
        }
        //Write out a Key/Value
        public static void WriteLine(Stream stream, string key, string value)
        {
            // An empty or null value writes nothing, so unset properties are left out of the
            // output.
            if (string.IsNullOrEmpty(value)) return;
            WriteLine(stream, key + ":" + value);
        }
        //Write out a value
        public static void WriteLine(Stream stream, string value)
        {
            if (string.IsNullOrEmpty(value)) return;
            byte[] data = Encoding.UTF8.GetBytes(value + "\r\n");
            int index = 0;
            while (index < data.Length)
            {
                // Folding counts UTF-8 bytes. The first chunk is 75 bytes, and each later chunk
                // starts with CR LF space and carries 74 more. A 100-byte line is written as 75
                // bytes, then the break and 25 bytes.
                int cc = 75;
                if (index != 0)
                {
                    byte[] wrap = new byte[] {(byte)13, (byte)10, (byte)32 };
                    stream.Write(wrap, 0, 3);
                    cc--;
                }
                int next = Math.Min(data.Length - index, cc);
                stream.Write(data, index, next);
                index += next;
            }
        }
        public static DateTime StringToDate(string value)
        {
            DateTime date = DateTime.MinValue;
            // The floating wall-clock form is tried first and gives a Local value; the Z form
            // gives a Utc value. If neither matches, date ends as DateTime.MinValue, which
            // DateToString turns back into null.
            if (!DateTime.TryParseExact(value, "yyyyMMddTHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out date))
            {
                DateTime.TryParseExact(value, "yyyyMMddTHHmmssZ", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out date);
            }
            return date;
        }
        public static string KeyToTimezone(string key)
        {
            // The text after the single semicolon is returned with its parameter name:
            // DTSTART;TZID=X gives TZID=X. A key with no parameter, or with several, gives null.
            string[] parts = key.Split(";".ToCharArray());;
            if (parts.Length != 2)
            {
               return null;
            }
            return parts[1];
        }
        public static string DateToString(DateTime value)
        {
            // MinValue stands for "no date" and yields null, which the key/value WriteLine then
            // skips.
            if (value == DateTime.MinValue) return null;
            string result;
            // Only Local values are written without Z. Utc and Unspecified values both get the Z
            // suffix, with no conversion applied.
            if (value.Kind == DateTimeKind.Local)
            {
                result = value.ToString("yyyyMMddTHHmmss", CultureInfo.InvariantCulture);
            }
            else
            {
                result = value.ToString("yyyyMMddTHHmmssZ", CultureInfo.InvariantCulture);
            }
            return result;
        }

        public void Read(Stream stream)
        {
            // Each pass consumes one logical line. Keys that match none of the checks below are
            // ignored.
            while (stream.CanRead)
            {
                string key;
                string value;
                ReadLine(stream, out key, out value);
                // A null key comes from end of stream or from a line without a colon, and either
                // one stops reading.
                if (key == null)
                {
                    break;
                }
                if (key == END && value == VCALENDAR)
                {
                    break;
                }
                if (key == BEGIN && value == "VEVENT")
                {
                    VEvent evt = new VEvent(this);
                    evt.Read(stream);
                    events.Add(evt);
                }

                if (key == BEGIN && value == "VTIMEZONE")
                {
                    VTimeZone tz = new VTimeZone();
                    tz.Read(stream);
                    timeZones.Add(tz);
                }

                if (key == PRODID)
                {
                    prodid = value;
                }
                if (key == VERSION)
                {
                    version = value;
                }
                if (key == CALSCALE)
                {
                    calScale = value;
                }
                if (key == XWRCALNAME)
                {
                    xWrCalName = value;
                }
                if (key == XWRTIMEZONE)
                {
                    xWrTimeZone = value;
                }
            }
        }
        public void Write(Stream stream)
        {
            // Unset properties produce no line. Zones are written before events, so on reading
            // they are already in timeZones before any event that follows them.
            WriteLine(stream, BEGIN, VCALENDAR);
            WriteLine(stream, PRODID, prodid);
            WriteLine(stream, VERSION, version);
            WriteLine(stream, CALSCALE, calScale);
            WriteLine(stream, XWRCALNAME, xWrCalName);
            WriteLine(stream, XWRTIMEZONE, xWrTimeZone);
            foreach (VTimeZone timeZone in timeZones)
            {
                timeZone.Write(stream);
            }
            foreach (VEvent evt in events)
            {
                evt.Write(stream);
            }
            WriteLine(stream, END, VCALENDAR);
        }

        #region Misc
        public DateTimeWithTimeZone StringToDate(string key, string value)
        {
            // Without a TZID the parsed time is marked Local. With one, DateTimeStyles.None leaves
            // Kind as Unspecified, so DateTimeWithTimeZone treats the value as wall-clock time in
            // that zone.
            DateTimeStyles styles = DateTimeStyles.AssumeLocal;
            VTimeZone timeZone = null;
            string[] parts = key.Split(";".ToCharArray());;
            //Find the time zone
            if (parts.Length >= 2)
            {
                string[] kv = parts[1].Split("=".ToCharArray());
                if (kv.Length >= 2)
                {
                    if (kv[0] == "TZID")
                    {
                        string tzid = kv[1].Trim(new char[] { '"' });
                        // Lookup is by exact Id among the zones already read. An unknown TZID
                        // leaves timeZone null but still switches styles to None, so the value
                        // ends up Unspecified with no zone, and DateTimeWithTimeZone then treats
                        // it as local.
                        timeZone = timeZones.Find(delegate(VTimeZone z) {return (z.Id == tzid);});
                        styles = DateTimeStyles.None;
                    }
                }
            }

            DateTime dateTime = DateTime.MinValue;
            if (!DateTime.TryParseExact(value, "yyyyMMddTHHmmss", CultureInfo.InvariantCulture, styles, out dateTime))
            {
                // A trailing Z yields a Utc value; if neither form parses, dateTime stays
                // DateTime.MinValue.
                DateTime.TryParseExact(value, "yyyyMMddTHHmmssZ", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out dateTime);
            }
            DateTimeWithTimeZone dttz = new DateTimeWithTimeZone(dateTime, timeZone);
            return dttz;
        }
        public TimeSpan StringToTimeSpan(string key, string value)
        {
            // This five-minute default is kept when the value has no P or nothing usable follows
            // it; for example, PT leaves only "T" and keeps the default.
            TimeSpan ts = TimeSpan.FromMinutes(5.0);
            bool plus = true;
            // Splitting on P separates an optional sign from the duration: -PT15M gives "-" and
            // "T15M".
            string[] timebits = value.Split("P".ToCharArray());
            if (timebits != null && timebits.Length > 1)
            {
                if (timebits[0].Length == 1 && timebits[0] == "-")
                {
                    plus = false;
                }
                uint uWeeks = 0;
                uint uDays = 0;
                uint uHours = 0;
                uint uMins = 0;
                uint uSecs = 0;
                string timeSpanString = timebits[1];
                if (timeSpanString.Length > 1)
                {
                    System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"(\d+)(W)", System.Text.RegularExpressions.RegexOptions.None);
                    string[] parts;
                    System.Text.RegularExpressions.Match match = regex.Match(timeSpanString);
                    // A week count takes precedence: P2W gives 14 days, and any other component is
                    // ignored.
                    if (match.Success && UInt32.TryParse(match.Groups[1].Value, out uWeeks))
                    {
                        ts = TimeSpan.FromDays(uWeeks * 7);
                    }
                    else
                    {
                        regex = new System.Text.RegularExpressions.Regex(@"(\d+)(D)", System.Text.RegularExpressions.RegexOptions.None);
                        match = regex.Match(timeSpanString);
                        if (match.Success)
                        {
                            UInt32.TryParse(match.Groups[1].Value, out uDays);
                        }

                        // Regex.Split also returns the groups that matched, so 1DT2H30M splits
                        // into 1D, T, 2H, 30M and empty strings, and each piece is classified by
                        // its unit letter.
                        regex = new System.Text.RegularExpressions.Regex(@"(T)(\d+H)?(\d+M)?(\d+S)?", System.Text.RegularExpressions.RegexOptions.None);
                        parts = regex.Split(timeSpanString);
                        foreach (string part in parts)
                        {
                            if (part == "T") continue;
                            if (part.EndsWith("H") && part.Length > 1)
                            {
                                UInt32.TryParse(part.Substring(0, part.Length - 1), out uHours);
                            }
                            else if (part.EndsWith("M") && part.Length > 1)
                            {
                                UInt32.TryParse(part.Substring(0, part.Length - 1), out uMins);
                            }
                            else if (part.EndsWith("S"))
                            {
                                UInt32.TryParse(part.Substring(0, part.Length - 1), out uSecs);
                            }
                        }
                        // Components that are missing or fail to parse stay zero, so -P1DT2H30M
                        // becomes 1 day, 2 hours and 30 minutes before the sign is applied.
                        ts = new TimeSpan((int)uDays, (int)uHours, (int)uMins, (int)uSecs);
                    }
                }
            }
            // The sign applies to whichever value was chosen, including the default, so both -PT5M
            // and -P give minus five minutes.
            if (!plus)
            {
                ts = ts.Negate();
            }
            return ts;
        }

        public string DateToString(string key, DateTimeWithTimeZone value)
        {
            // Builds a full content line: the key, an optional ;TZID=Id parameter, a colon, then
            // the time.
            if (value == null) return null;
            string result = key;
            if (value.TimeZone != null)
            {
                result += ";TZID=" + value.TimeZone.Id;
            }
            result += ":";

            // Z is added only for Utc Kind, so a value parsed under a resolved TZID is written
            // back without Z. Unlike the static DateToString, Unspecified values get no Z here,
            // and MinValue is still written.
            if (value.DateTime.Kind == DateTimeKind.Utc)
            {
                result += value.DateTime.ToString("yyyyMMddTHHmmssZ", CultureInfo.InvariantCulture);
            }
            else
            {
                result += value.DateTime.ToString("yyyyMMddTHHmmss", CultureInfo.InvariantCulture);
            }
            return result;
        }

        #endregion
    }
}
