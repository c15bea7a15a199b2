/*
 * Checks that Parameter values of several types survive being written as ValueString text and
 * parsed back using only the type code. It also checks that cloning a Track copies its values
 * rather than sharing them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using Obratia.Soa.Media;
using Obratia.Soa.Vocabulary;
using Xunit;
using TypeCode = Obratia.Soa.Vocabulary.TypeCode;

namespace PipelineControl.Tests.Soa
{
    public class ValueTests
    {
        public static IEnumerable<object[]> Values()
        {
            yield return new object[] { TypeCode.ByteArray, new byte[] { 0, 1, 254, 255 } };
            // 107892 frames is six drop-frame ten-minute blocks of 17982, one hour.
            yield return new object[] { TypeCode.TimeCode, new TimeCode(29.97, true) { TotalFrames = 107892 } };
            yield return new object[] { TypeCode.MailAddressCollection, new MailAddressCollection { "a@example.org", "b@example.org" } };
            yield return new object[] { TypeCode.Priority, new Priority(7) };
            yield return new object[] { TypeCode.Complex, new Complex { Name = "Pass" } };
        }

        [Theory]
        [MemberData(nameof(Values))]
        public void ValueReadsBackFromItsTextAsItsType(TypeCode code, object value)
        {
            Parameter written = new Parameter(Guid.NewGuid(), value.GetType());
            written.Value = value;

            // This parameter has only the type code and the text, so parsing must recover the CLR
            // type from the code alone.
            Parameter read = new Parameter { TypeCode = code, ValueString = written.ValueString };
            Parameter again = new Parameter(Guid.NewGuid(), value.GetType());
            again.Value = read.Value;

            Assert.Equal(code, written.TypeCode);
            Assert.IsType(value.GetType(), read.Value);
            // Writing the parsed value again must give identical text, so nothing is lost in the
            // round trip.
            Assert.Equal(written.ValueString, again.ValueString);
        }

        [Fact]
        public void ClonedTrackHoldsCopiesOfTheValues()
        {
            Track source = new Track(typeof(int));
            Track.TrackValue value = source.AddValue();
            value.SetValue(5);
            value.Start = 10;

            Track clone = new Track();
            clone.CloneChildren(source);
            // Changing and adding values on the clone leaves the source with its single value 5;
            // the added value starts as null.
            clone.Values[0].SetValue(6);
            clone.AddValue();

            Assert.Same(source, value.Track);
            Assert.Equal(new object[] { 5 }, source.Values.Select(v => v.GetValue()));
            Assert.Equal(new object[] { 6, null }, clone.Values.Select(v => v.GetValue()));
            Assert.Equal(10, clone.Values[0].Start);
        }
    }
}
