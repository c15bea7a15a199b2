/*
 * Models one VEVENT of an iCalendar file and moves it between a stream and typed properties. Read
 * consumes lines until END:VEVENT, hands nested VALARM blocks to VAlarm, and passes date, duration
 * and zone-aware values to the owning VCalendar for conversion. Write emits the values back in a
 * fixed order through the same VCalendar. Clone depends on that pair: it writes the event to
 * memory and reads it into a new instance with the same parent. The end of an event is derived
 * from its start plus a duration taken from DURATION, from DTEND, or from a one-minute default.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;

namespace Obratia.Soa.Calendar
{
    public class VEvent : ICloneable
    {
        public const String VEVENT = "VEVENT";
        public const String UID = "UID";
        public const String DTSTAMP = "DTSTAMP";
        public const String ORGANIZER = "ORGANIZER";
        public const String DTSTART = "DTSTART";
        public const String DTEND = "DTEND";
        public const String DURATION = "DURATION";
        public const String SUMMARY = "SUMMARY";
        public const String DESCRIPTION = "DESCRIPTION";
        public const String LOCATION = "LOCATION";
        public const String RRULE = "RRULE";
        public const String SEQUENCE = "SEQUENCE";
        public const String STATUS = "STATUS";
        public const String TRANSP = "TRANSP";
        public const String RECURRENCEID = "RECURRENCE-ID";
        public const String ATTENDEE = "ATTENDEE";

        private String uid;
        private DateTimeWithTimeZone stamp;
        private String organizer;
        private DateTimeWithTimeZone start;
        private DateTimeWithTimeZone end;
        private TimeSpan? duration = null;
        private String summary;
        private String description;
        private String location;
        private String rrule;
        private int sequence;
        private String status;
        private String transp;
        private DateTimeWithTimeZone recurrenceId;
        private String attendee;
        private Boolean accepted;

        /// <summary>
        /// Used when there is no DURATION and start and end are not both known.
        /// </summary>
        private readonly TimeSpan defaultDuration = TimeSpan.FromMinutes(1);

        /// <summary>
        /// Owning calendar; Read and Write call its date and duration conversion methods.
        /// </summary>
        private VCalendar parent;

        private List<VAlarm> alarms = new List<VAlarm>();

        public VEvent(VCalendar parent)
        {
            this.parent = parent;
        }

        /// <summary>
        /// The rewind is needed because Write leaves the position at the end. The copy gets its own
        /// alarms, since VAlarm objects are rebuilt from the text.
        /// </summary>
        public object Clone()
        {
            MemoryStream ms = new MemoryStream();
            this.Write(ms);
            ms.Seek(0, SeekOrigin.Begin);
            VEvent c = new VEvent(this.parent);
            c.Read(ms);
            return c;
        }

        public String Summary
        {
            get { return summary; }
            set { summary = value; }
        }

        /// <summary>
        /// Set by Read from the last ATTENDEE line; it is true only when that key's parameters
        /// contain PARTSTAT=ACCEPTED.
        /// </summary>
        public Boolean Accepted
        {
            get 
            {
                return accepted;
            }
        }

        public String Attendee
        {
            get
            {
                return attendee;
            }
        }

        public String Description
        {
            get { return description; }
            set { description = value; }
        }

        public String Status
        {
            get { return status; }
            set { status = value; }
        }

        public String Transp
        {
            get { return transp; }
            set { transp = value;  }
        }

        public String Location
        {
            get { return location; }
            set { location = value; }
        }

        public String Uid
        {
            get { return uid; }
            set { uid = value; }
        }

        public DateTimeWithTimeZone Start
        {
            get { return start; }
            set { start = value; }
        }

        public TimeSpan Duration
        {
            get {
                // Order of preference: an explicit DURATION, then DTEND minus DTSTART, then the
                // one-minute default. Example: a start of 10:00 and an end of 11:30 with no
                // DURATION give 1:30:00.
                TimeSpan t = defaultDuration;
                if (!duration.HasValue)
                {
                    if(start != null && end != null)
                    {
                        t = end.DateTime.Subtract(start.DateTime);
                    } 
                }
                else
                {
                    t = duration.Value;
                }
                return t;
            }
            private set
            {
                duration = value;
            }
        }

        public DateTimeWithTimeZone End
        {
            get {
                // Always rebuilt as start plus Duration in the start's zone, not the stored end.
                // When DTEND was read, Duration equals end minus start, so the clock time matches
                // the DTEND value.
                return new DateTimeWithTimeZone(start.DateTime.Add(Duration), start.TimeZone);
            }
            private set { end = value;  }
        }

        public String RRule
        {
            get { return rrule; }
            set { rrule = value;  }
        }

        public DateTimeWithTimeZone RecurrenceId
        {
            get { return recurrenceId; }
            set { recurrenceId = value;  }
        }

        public int Sequence
        {
            get { return sequence; }
            set { sequence = value; }
        }

        public void Read(Stream stream)
        {
            // Each line is tested against every key in turn; a line that matches none, such as the
            // opening BEGIN:VEVENT that Clone reads, is ignored.
            while (stream.CanRead)
            {
                String key;
                String value;
                VCalendar.ReadLine(stream, out key, out value);

                if (key == null)
                {
                    break;
                }

                if (key == "END" && value == VEVENT)
                {
                    break;
                }

                // VAlarm.Read consumes lines through END:VALARM, so properties inside the alarm
                // never reach the checks below.
                if (key == "BEGIN" && value == "VALARM")
                {
                    VAlarm alarm = new VAlarm();
                    alarm.Read(stream);
                    alarms.Add(alarm);
                }

                if (key == UID)
                {
                    uid = value;
                }

                // Keys tested with StartsWith may carry parameters after a semicolon, such as a
                // TZID. The full key goes to the parent so those parameters can shape the
                // conversion.
                if (key.StartsWith(DTSTAMP))
                {
                    stamp = parent.StringToDate(key, value);
                }

                if (key == ORGANIZER)
                {
                    organizer = value;
                }

                if (key.StartsWith(DTSTART))
                {
                    start = parent.StringToDate(key, value);
                }

                if (key.StartsWith(DURATION))
                {
                    // Goes through the private setter, so an explicit duration takes priority over
                    // DTEND in Duration.
                    Duration = this.parent.StringToTimeSpan(key, value);
                }
                if (key.StartsWith(DTEND))
                {
                    End = parent.StringToDate(key, value);
                }

                if (key == SUMMARY)
                {
                    summary = value;
                }

                if (key == DESCRIPTION)
                {
                    description = value;
                }

                if (key == LOCATION)
                {
                    location = value;
                }

                if (key == RRULE)
                {
                    rrule = value;
                }

                if (key == SEQUENCE)
                {
                    // Int32.Parse throws FormatException when the value is not a whole number.
                    sequence = Int32.Parse(value);
                }

                if (key == STATUS)
                {
                    status = value;
                }

                if (key == TRANSP)
                {
                    transp = value;
                }

                if (key.StartsWith(RECURRENCEID))
                {
                    recurrenceId = parent.StringToDate(key, value);
                }

                // Only one attendee is kept: each ATTENDEE line replaces both the address and the
                // accepted flag.
                if (key.StartsWith(ATTENDEE))
                {
                    accepted = key.Contains("PARTSTAT=ACCEPTED");
                    attendee = value;
                }
            }
        }


        public void Write(Stream stream)
        {
            TextWriter w = new StreamWriter(stream);

            VCalendar.WriteLine(stream, "BEGIN", VEVENT);

            VCalendar.WriteLine(stream, UID, uid);
            VCalendar.WriteLine(stream, parent.DateToString(DTSTAMP, stamp));
            VCalendar.WriteLine(stream, ORGANIZER, organizer);
            VCalendar.WriteLine(stream, parent.DateToString(DTSTART, start));
            // When only DURATION was read, the computed End is written as DTEND, so the copy read
            // back holds an end instead of a duration.
            VCalendar.WriteLine(stream, parent.DateToString(DTEND, end == null && duration.HasValue && start != null ? End : end));

            VCalendar.WriteLine(stream, SUMMARY, summary);
            VCalendar.WriteLine(stream, DESCRIPTION, description);
            VCalendar.WriteLine(stream, LOCATION, location);
            VCalendar.WriteLine(stream, RRULE, rrule);
            VCalendar.WriteLine(stream, SEQUENCE, sequence.ToString());
            VCalendar.WriteLine(stream, STATUS, status);
            VCalendar.WriteLine(stream, TRANSP, transp);
            if (attendee != null)
            {
                // The PARTSTAT parameter is written only for an accepted attendee, which matches
                // how Read derives the flag from the key.
                VCalendar.WriteLine(stream, accepted ? ATTENDEE + ";PARTSTAT=ACCEPTED" : ATTENDEE, attendee);
            }
            
            VCalendar.WriteLine(stream, parent.DateToString(RECURRENCEID, recurrenceId));

            // Alarms are written last, just before END:VEVENT, in the order they were read.
            foreach (VAlarm alarm in alarms)
            {
                alarm.Write(stream);
            }

            VCalendar.WriteLine(stream, "END", VEVENT);

        }
    }
}
