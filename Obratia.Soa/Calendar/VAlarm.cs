/*
 * Holds one VALARM block nested in an event and keeps only its action, description and trigger as
 * raw strings. Read starts after the BEGIN:VALARM line, which the caller has already consumed, and
 * stops at END:VALARM or at a null key from VCalendar.ReadLine. Write emits the three properties
 * between BEGIN and END lines so the block can be read back.
 */
using System;
using System.IO;

namespace Obratia.Soa.Calendar
{
    public class VAlarm
    {
        public const String VALARM = "VALARM";
        public const String ACTION = "ACTION";
        public const String DESCRIPTION = "DESCRIPTION";
        public const String TRIGGER = "TRIGGER";

        private String action;
        private String description;
        private String trigger;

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

                if (key == "END" && value == VALARM)
                {
                    break;
                }

                // Other keys inside the alarm are dropped, so they do not appear again when Write
                // runs.
                if (key == ACTION)
                {
                    action = value;
                }

                if (key == DESCRIPTION)
                {
                    description = value;
                }

                if (key == TRIGGER)
                {
                    trigger = value;
                }
            }
        }

        public void Write(Stream stream)
        {
            TextWriter w = new StreamWriter(stream);

            VCalendar.WriteLine(stream, "BEGIN", VALARM);

            VCalendar.WriteLine(stream, ACTION, action);
            VCalendar.WriteLine(stream, DESCRIPTION, description);
            VCalendar.WriteLine(stream, TRIGGER, trigger);

            VCalendar.WriteLine(stream, "END", VALARM);

        }
    }
}
