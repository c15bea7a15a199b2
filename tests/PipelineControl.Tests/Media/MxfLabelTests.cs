/*
 * Checks the UL label type and how setting a picture coding on a GenericContainerWriter derives
 * the container label, frame size, edit rate and sound element length. The first test reads label
 * bytes through a one-based indexer and compares labels. The theory looks up UL static fields by
 * name through reflection, so one method covers both D10 codings.
 */
using System;
using System.Runtime.InteropServices;
using Obratia.Soa.Media;
using Obratia.Soa.Media.Mxf;
using Xunit;

namespace PipelineControl.Tests.Media
{
    public class MxfLabelTests
    {
        [Fact]
        public void LabelBytesCountFromOneAndComparisonSkipsTheVersionByte()
        {
            UL key = UL.MXF_CLOSED_COMPLETE_FOOTER_PARTITION;
            Assert.Equal(16, Marshal.SizeOf(typeof(UL)));
            // The indexer counts from one: key[1] is the first byte, key[14] and key[15] hold the
            // partition kind and status, and key[0] throws.
            Assert.Equal(0x06, key[1]);
            Assert.Equal(PartitionKind.Footer, (PartitionKind)key[14]);
            Assert.Equal(PartitionStatus.ClosedComplete, (PartitionStatus)key[15]);
            Assert.Throws<IndexOutOfRangeException>(() => key[0]);

            // As MxfToClipConverter does before comparing codings.
            key[8] = 0xFF;
            // Byte 8 is left out of the comparison, so the changed key still matches; byte 16 is
            // compared, so changing it breaks equality.
            Assert.True(key == UL.MXF_CLOSED_COMPLETE_FOOTER_PARTITION);
            key[16] = 0x01;
            Assert.False(key.Equals(UL.MXF_CLOSED_COMPLETE_FOOTER_PARTITION));
            // The static label still has its zero last byte after key was changed.
            Assert.Equal(0x00, UL.MXF_CLOSED_COMPLETE_FOOTER_PARTITION[16]);
        }

        [Theory]
        [InlineData("D10_50_525_PICTURE_CODING", "MXF_GC_D10_50_525_ESSENCE_CONTAINER", 208541, 30000, 1001, 4846)]
        [InlineData("D10_30_625_PICTURE_CODING", "MXF_GC_D10_30_625_ESSENCE_CONTAINER", 150000, 2500, 100, 5780)]
        public void D10CodingSetsContainerFrameSizeAndEditRate(string coding, string container, int size, int numerator, int denominator, int soundLength)
        {
            GenericContainerWriter writer = new GenericContainerWriter();
            writer.Picture = new D10PictureItem(writer);
            // GetField returns null for a misspelt name, so a wrong InlineData string fails here
            // with a NullReferenceException rather than an assertion.
            writer.Picture.Coding = (UL)typeof(UL).GetField(coding).GetValue(null);
            writer.Sound = new AesSoundItem(writer);
            // Int24Little gives 3 bytes per sample. The expected lengths split as 1602 × 3 + 20 +
            // 20 = 4846 and 1920 × 3 + 20 = 5780: a 20-byte key and length, plus a 20-byte fill
            // only at 30000/1001.
            writer.Sound.AudioFormat = AudioFormat.Int24Little;

            Assert.Equal((UL)typeof(UL).GetField(container).GetValue(null), writer.Picture.Container);
            Assert.Equal(size, ((D10PictureItem)writer.Picture).FrameSize);
            Assert.Equal(numerator, writer.EditRate.Numerator);
            Assert.Equal(denominator, writer.EditRate.Denominator);
            // 48 kHz samples per edit unit, rounded up (1602 at 30000/1001, 1920 at 25), 3 bytes
            // each, a key and length, and a fill only where frames differ in sample count.
            Assert.Equal(soundLength, writer.Sound.Length);
        }
    }
}
