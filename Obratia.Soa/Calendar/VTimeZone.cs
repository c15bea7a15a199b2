/*
 * Holds a VTIMEZONE block and turns it into a .NET TimeZoneInfo. Read collects the zone id,
 * location and modification time, and hands each nested STANDARD or DAYLIGHT block to its own
 * reader, keeping the blocks in order. Write emits the same pieces back in that order. The
 * TimeZoneInfo is built on first access from the first Standard and first Daylight component and
 * then cached, so Read must run before it is requested.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace Obratia.Soa.Calendar
{
    public class VTimeZone
    {
        public const String VTIMEZONE = "VTIMEZONE";
        public const String TZID = "TZID";
        public const String XLICLOCATION = "X-LIC-LOCATION";
        public const String LASTMODIFIED = "LAST-MODIFIED";

        private String tzid;
        protected String xLicLocation;
        private DateTime lastModified = DateTime.MinValue;
        private TimeZoneInfo timeZoneInfo;

        /// <summary>
        /// Standard and Daylight blocks in the order they appeared; Write reproduces this order.
        /// </summary>
        List<TimeZoneComponent> components = new List<TimeZoneComponent>();

        public VTimeZone()
        {
        }

        public TimeZoneInfo TimeZoneInfo
        {
            get
            {
                // Built only once; components read after the first access do not change the cached
                // zone.
                if (this.timeZoneInfo == null)
                {
                    TimeZoneComponent standard = this.components.OfType<Standard>().FirstOrDefault();
                    TimeZoneComponent daylight = this.components.OfType<Daylight>().FirstOrDefault();

                    // Without a Daylight block the zone has a fixed base offset, equal to the
                    // standard TZOFFSETTO, and no adjustment rules.
                    if (daylight == null)
                    {
                        timeZoneInfo = TimeZoneInfo.CreateCustomTimeZone(tzid, standard.TimeSpanTo, tzid, standard.Name);
                    } 
                    else
                    {
                        // One rule spans all dates, so the same transitions apply every year. The
                        // daylight delta is the difference of the two TZOFFSETTO values: +0200
                        // against +0100 gives one hour. Daylight time starts at the Daylight
                        // transition and ends at the Standard one.
                        TimeZoneInfo.AdjustmentRule[] adjustments =
                        {
                            TimeZoneInfo.AdjustmentRule.CreateAdjustmentRule(
                                               DateTime.MinValue.Date,
                                               DateTime.MaxValue.Date,
                                               daylight.TimeSpanTo - standard.TimeSpanTo,
                                               daylight.TransitionTime,
                                               standard.TransitionTime)
                        };
                        timeZoneInfo = TimeZoneInfo.CreateCustomTimeZone(tzid, standard.TimeSpanTo, tzid, standard.Name, daylight.Name, adjustments); //just a TimeZoneInfo wrapper round the props of Day and Standard
                    }
                }
                return this.timeZoneInfo;
            }
        }

        public String Id
        {
            get { return tzid; }
        }

        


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

                if (key == "END" && value == VTIMEZONE)
                {
                    break;
                }

                if (key == TZID)
                {
                    tzid = value;
                }

                if (key == XLICLOCATION)
                {
                    xLicLocation = value;
                }

                // StartsWith lets a LAST-MODIFIED key that carries parameters still match.
                if (key.StartsWith(LASTMODIFIED))
                {
                    lastModified = VCalendar.StringToDate(value);
                }

                // The child reader consumes lines through its END line, so this loop resumes after
                // the nested block.
                if (key == "BEGIN" && value == "STANDARD")
                {
                    Standard standard = new Standard();
                    standard.Read(stream);
                    components.Add(standard);
                }

                if (key == "BEGIN" && value == "DAYLIGHT")
                {
                    Daylight daylight = new Daylight();
                    daylight.Read(stream);
                    components.Add(daylight);
                }
            }
        }


        public void Write(Stream stream)
        {
            TextWriter w = new StreamWriter(stream);

            VCalendar.WriteLine(stream, "BEGIN", VTIMEZONE);

            VCalendar.WriteLine(stream, TZID, tzid);
            VCalendar.WriteLine(stream, XLICLOCATION, xLicLocation);
            VCalendar.WriteLine(stream, LASTMODIFIED, VCalendar.DateToString(lastModified));

            foreach (TimeZoneComponent component in components)
            {
                component.Write(stream);
            }

            VCalendar.WriteLine(stream, "END", VTIMEZONE);

        }
    }
}
