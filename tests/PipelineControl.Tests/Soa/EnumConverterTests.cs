/*
 * Checks the converters that TypeDescriptor finds for several enums. Each member shows as its
 * display text and parses back from it in any letter case. A member without display text uses its
 * member name, and an unknown name throws.
 */
using System.ComponentModel;
using Obratia.Soa;
using Obratia.Soa.Vocabulary;
using Xunit;
using TypeCode = Obratia.Soa.Vocabulary.TypeCode;

namespace PipelineControl.Tests.Soa
{
    public class EnumConverterTests
    {
        [Theory]
        [InlineData(ExecutionState.Pending, "Waiting for Resource")]
        [InlineData(ExecutionState.StoppedByUser, "Stopped by user")]
        [InlineData(TransactionState.Active, "In Process")]
        [InlineData(TypeCode.Int32, "Integer Number")]
        public void EnumIsShownAndParsedByItsName(object value, string name)
        {
            // GetConverter returns the converter named by the enum type's TypeConverter attribute.
            TypeConverter converter = TypeDescriptor.GetConverter(value.GetType());

            Assert.Equal(name, converter.ConvertToString(value));
            Assert.Equal(value, converter.ConvertFromString(name));
            // Upper-case input must parse too, so the lookup ignores case.
            Assert.Equal(value, converter.ConvertFromString(name.ToUpperInvariant()));
        }

        [Fact]
        public void MemberWithoutNameIsShownAndParsedByItsMemberName()
        {
            Assert.Equal("Color", TypeCodeConverter.ToString(TypeCode.Color));
            Assert.Equal(TypeCode.Color, TypeCodeConverter.Parse("Color"));
        }

        [Fact]
        public void UnknownNameThrows()
        {
            // ThrowsAny passes for any exception type, derived types included.
            Assert.ThrowsAny<System.Exception>(() => ExecutionStateConverter.Parse("Running"));
        }
    }
}
