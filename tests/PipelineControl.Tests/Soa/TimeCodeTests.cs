/*
 * Checks TimeCode frame counting at drop-frame and non-drop rates, its text forms, arithmetic that
 * wraps at a day's frame count (Midnight), and building a time code from BCD fields.
 */
using System;
using Obratia.Soa.Media;
using Xunit;

namespace PipelineControl.Tests.Soa
{
    public class TimeCodeTests
    {
        [Fact]
        public void DropFrameSkipsTwoFrameNumbersEachMinuteButTheTenth()
        {
            TimeCode time = new TimeCode(29.97, true);
            time.FromString("00:00:59;29");
            // The frame after 00:00:59;29 is labelled 00:01:00;02 because labels 00 and 01 are
            // skipped in this minute, yet TotalFrames moves by one.
            TimeCode next = time + 1;

            Assert.Equal("00:01:00;02", next.ToString("00:00:00;00"));
            Assert.Equal(time.TotalFrames + 1, next.TotalFrames);
            time.FromString("00:10:00;00");
            // Ten minutes are 10 × 1800 nominal frames minus 2 skipped labels in each of 9
            // minutes, 18000 − 18 = 17982. A day is 144 such blocks, 2589408 frames.
            Assert.Equal(17982, time.TotalFrames);
            Assert.Equal(2589408, time.Midnight);
        }

        [Theory]
        [InlineData(29.97, false, "10:20:30:15@29.97")]
        [InlineData(29.97, true, "10:20:30;15@29.97")]
        [InlineData(25.0, false, "23:59:59:24@25")]
        [InlineData(59.94, true, "01:09:00;04@59.94")]
        public void ToStringAndParseRoundTrip(double rate, bool drop, string text)
        {
            TimeCode time = TimeCode.Parse(text);

            Assert.Equal(rate, time.FrameRate);
            Assert.Equal(drop, time.DropFrame);
            Assert.Equal(text, time.ToString());
            Assert.Equal(time, TimeCode.Parse(time.ToString()));
        }

        [Fact]
        public void FormatsFillEachRunOfZeros()
        {
            // 500 ms at 25 fps is 12.5 frames; the time code holds frame 12, which shows as 12 ×
            // 40 ms = 480 ms.
            TimeCode time = TimeCode.FromTimeSpan(new TimeSpan(0, 1, 2, 3, 500), 25, false);

            Assert.Equal("01-02-03-12", time.ToString("00-00-00-00"));
            Assert.Equal("01:02:03.480", time.ToString("00:00:00.000"));
            Assert.Equal(new TimeSpan(0, 1, 2, 3, 480), time.ToTimeSpan());
        }

        [Fact]
        public void ArithmeticWrapsAtMidnight()
        {
            TimeCode start = new TimeCode(25.0, false) { TotalFrames = 10 };
            TimeCode handle = TimeCode.FromTimeSpan(TimeSpan.FromSeconds(2), 25, false);

            // 10 − 50 frames drops below zero and wraps to Midnight − 40, which is 2160000 − 40 at
            // 25 fps. Adding the 50 back gives 10, and start − before is 50.
            TimeCode before = start - handle;
            Assert.Equal(start.Midnight - 40, before.TotalFrames);
            Assert.Equal(10, (before + handle).TotalFrames);
            Assert.True(start - before < 51);
            before.AddSeconds(3600);
            // 23:59:58:10 plus one hour wraps past midnight to 00:59:58:10.
            Assert.Equal("00:59:58:10", before.ToString(TimeCode.ShortTimeCodeFormat));

            TimeCode dropFrame = new TimeCode(29.97, true) { TotalFrames = 1799 };
            dropFrame.AddSeconds(0);
            Assert.Equal(1799, dropFrame.TotalFrames);
            // Frame 1799 is the last of minute zero, just before the skipped labels. Neither a
            // zero-second add nor a round trip through TimeSpan may move it.
            Assert.Equal(1799, TimeCode.FromTimeSpan(dropFrame.ToTimeSpan(), 29.97, true).TotalFrames);
        }

        [Fact]
        public void BinaryCodedDecimalFieldsDecode()
        {
            TimeCodeTime bcd = new TimeCodeTime { Hours = 0x10, Minutes = 0x20, Seconds = 0x30, Frames = 0x15 };
            // Each hex nibble holds one decimal digit, so 0x10, 0x20, 0x30 and 0x15 read as 10,
            // 20, 30 and 15.
            TimeCode time = TimeCode.FromDecimal(bcd, 30000, 1001, 30, true);

            Assert.Equal("10:20:30;15", time.ToString("00:00:00;00"));
            // BinaryToDecimal packs 59 into BCD 0x59, and DecimalToBinary unpacks it.
            Assert.Equal(0x59, TimeCode.BinaryToDecimal(59));
            Assert.Equal(59, TimeCode.DecimalToBinary(0x59));
            Assert.Equal(15, time.ToTimeCodeTime().Frames);
        }
    }
}
