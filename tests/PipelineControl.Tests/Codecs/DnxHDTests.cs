/*
 * Tests the DnxHD header reader and quantization tables: a hand-built header is parsed from a
 * nonzero offset, headers with a corrupted fixed field must throw FormatException, and the tables
 * are looked up by compression ID.
 */
using System;
using Obratia.Soa.Codecs.DnxHD;
using Xunit;

namespace PipelineControl.Tests.Codecs
{
    public class DnxHDTests
    {
        // A 1920x1080 progressive 8-bit header with compression ID 1237, placed at offset 4.
        private static byte[] Header()
        {
            // The four bytes before the 44-byte header check that parsing starts at the given
            // offset rather than at zero; every byte not set below stays zero.
            byte[] b = new byte[4 + 44];
            new byte[] { 0x00, 0x00, 0x02, 0x80, 0x01, 0x01, 0x80 }.CopyTo(b, 4);
            b[4 + 24] = 0x04; b[4 + 25] = 0x38;
            b[4 + 26] = 0x07; b[4 + 27] = 0x80;
            b[4 + 33] = 0x38;
            b[4 + 34] = 0x88;
            b[4 + 42] = 0x04; b[4 + 43] = 0xD5;
            return b;
        }

        [Fact]
        public void PictureParsesTheHeaderFromItsOffset()
        {
            DnxHDPicture picture = new DnxHDPicture(Header(), 4);
            picture.Parse();

            Assert.Equal(1920, picture.Header.ImageWidth);
            Assert.Equal(1080, picture.Header.ImageHeight);
            Assert.Equal(1, picture.Header.FieldsPerFrame);
            Assert.Equal(8, picture.Header.BitDepth);
            Assert.Equal(1237, picture.Header.CompressionID);
        }

        [Theory]
        [InlineData(4 + 2, 0x03)]  // prefix
        [InlineData(4 + 5, 0x00)]  // field count 0
        [InlineData(4 + 33, 0x39)] // coding control
        public void HeaderWithAWrongFixedFieldIsRejected(int index, byte value)
        {
            byte[] b = Header();
            b[index] = value;

            // Parsing the header on its own, without a DnxHDPicture, must still apply the
            // fixed-field checks.
            Assert.Throws<FormatException>(() => new DnxHDPictureHeader().Parse(b, 4));
        }

        [Fact]
        public void QuantizationTableIsChosenByCompressionId()
        {
            // ID 1253 is expected to share the luma table of ID 1237, and an unknown ID such as -1
            // gives a null table rather than an exception.
            byte[] luma = new DnxHDLumaQuantizationTable(1253).Table;

            Assert.Equal(64, luma.Length);
            Assert.Equal(new DnxHDLumaQuantizationTable(1237).CompressionId1237Table, luma);
            Assert.NotEqual(luma, new DnxHDChromaQuantizationTable(1253).Table);
            Assert.Null(new DnxHDLumaQuantizationTable(-1).Table);
        }
    }
}
