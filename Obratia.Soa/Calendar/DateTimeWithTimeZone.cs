/*
 * Holds a DateTime together with an optional VTimeZone and derives UTC and local times from the
 * pair. With a zone, UniversalTime converts the stored value through the zone's TimeZoneInfo, and
 * LocalTime builds on that result. Without a zone, both fall back on the DateTime's own Kind.
 */
using System;

namespace Obratia.Soa.Calendar
{
    public class DateTimeWithTimeZone
    {
        DateTime      dateTime;
        VTimeZone     timeZone;

        public DateTimeWithTimeZone(DateTime dateTime, VTimeZone timeZone)
        {
            this.dateTime = dateTime;
            this.timeZone = timeZone;
        }
        public DateTime LocalTime
        {
            get
            {
                // Without a zone, conversion relies on the DateTime kind; an unspecified kind is
                // treated as local by ToUniversalTime and is kept as local time here.
                if (timeZone == null)
                {
                    if (dateTime.Kind == DateTimeKind.Unspecified)
                    {
                        return DateTime.SpecifyKind(dateTime, DateTimeKind.Local);
                    }
                    return dateTime.ToLocalTime();
                }
                return UniversalTime.ToLocalTime();
            }
        }
        public DateTime UniversalTime
        {
            get
            {
                if (timeZone == null)
                {
                    return dateTime.ToUniversalTime();
                }
                // The stored value is read as wall-clock time in the zone. VCalendar.StringToDate
                // supplies this when it resolves a TZID, because it then parses with
                // DateTimeStyles.None and the value's Kind stays Unspecified.
                DateTime universalTime = TimeZoneInfo.ConvertTimeToUtc(dateTime, timeZone.TimeZoneInfo);
                return universalTime;
            }
        }
        public DateTime DateTime
        {
            get { return dateTime; }
        }
        public VTimeZone TimeZone
        {
            get { return timeZone; }
        }
    }
}
