/*
 * Reads small iCalendar texts and checks what survives. UTC start and end times must be written
 * back with their Z suffix, and a DURATION must stay on a cloned event.
 */
using System;
using System.IO;
using System.Text;
using Obratia.Soa.Calendar;
using Xunit;

namespace PipelineControl.Tests.Soa
{
    public class CalendarTests
    {
        /// <summary>
        /// Wraps the given property lines, each ending in CRLF, in a one-event VCALENDAR, so each
        /// test supplies only what it checks.
        /// </summary>
        static VCalendar Read(string properties)
        {
            VCalendar calendar = new VCalendar();
            calendar.Read(new MemoryStream(Encoding.UTF8.GetBytes("BEGIN:VCALENDAR\r\nVERSION:2.0\r\nBEGIN:VEVENT\r\nUID:news-1\r\n" + properties + "END:VEVENT\r\nEND:VCALENDAR\r\n")));
            return calendar;
        }

        [Fact]
        public void UtcTimesAreWrittenBackInUtc()
        {
            MemoryStream stream = new MemoryStream();
            Read("DTSTART:20240301T100000Z\r\nDTEND:20240301T110000Z\r\n").Write(stream);

            string text = Encoding.UTF8.GetString(stream.ToArray());
            Assert.Contains("DTSTART:20240301T100000Z\r\n", text);
            Assert.Contains("DTEND:20240301T110000Z\r\n", text);
        }

        [Fact]
        public void DurationIsKeptByACopy()
        {
            // PT45M is 45 minutes; it is the clone, not the event that was read, whose Duration is
            // checked.
            VEvent copy = (VEvent)Read("DTSTART:20240301T100000Z\r\nDURATION:PT45M\r\n").FirstEvent.Clone();

            Assert.Equal(TimeSpan.FromMinutes(45), copy.Duration);
        }
    }
}
