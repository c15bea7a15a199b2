using System;
using System.IO;

namespace Obratia.Soa.Media.Mxf
{
    /// <summary>
    /// SMPTE 377M time stamp in UTC: year (16 bits), month, day, hours, minutes, seconds and
    /// milliseconds / 4, one byte each.
    /// </summary>
    public struct TimeStamp
    {
        DateTime time;

        public TimeStamp(DateTime time)
        {
            this.time = time.ToUniversalTime();
        }

        public static TimeStamp Now()
        {
            return new TimeStamp(DateTime.UtcNow);
        }

        public DateTime Time { get { return time; } }

        public void Read(BinaryReader reader)
        {
            int year = reader.ReadUInt16();
            byte month = reader.ReadByte(), day = reader.ReadByte(), hour = reader.ReadByte();
            byte minute = reader.ReadByte(), second = reader.ReadByte(), quarter = reader.ReadByte();
            // An unset (all zero) stamp reads as DateTime.MinValue.
            time = (year == 0 || month == 0 || day == 0) ? DateTime.MinValue :
                new DateTime(year, month, day, hour, minute, second, Math.Min(quarter * 4, 999), DateTimeKind.Utc);
        }

        public void Write(BinaryWriter writer)
        {
            writer.Write((ushort)time.Year);
            writer.Write((byte)time.Month);
            writer.Write((byte)time.Day);
            writer.Write((byte)time.Hour);
            writer.Write((byte)time.Minute);
            writer.Write((byte)time.Second);
            writer.Write((byte)(time.Millisecond / 4));
        }
    }
}
