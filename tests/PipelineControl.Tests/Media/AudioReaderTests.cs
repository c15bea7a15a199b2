/*
 * Pulls the right channel out of interleaved 24-bit big-endian stereo and writes it as 16-bit
 * little-endian mono. It also checks Reset and Skip and that DolbyE has no reader.
 */
using Obratia.Soa.Media;
using Xunit;

namespace PipelineControl.Tests.Media
{
    public class AudioReaderTests
    {
        // The right channel of 24-bit big-endian stereo, as the MXF sound items take one channel,
        // rewritten as 16-bit little-endian mono.
        [Fact]
        public void OneChannelCopiedIntoAnotherByteOrderAndSampleSize()
        {
            byte[] stereo = { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x87, 0x08, 0x09, 0x8a, 0x0b, 0x0c };
            AudioReader reader = AudioReader.GetReader(AudioFormat.In24, 2, stereo, stereo.Length);
            AudioWriter writer = AudioWriter.GetWriter(AudioFormat.Sowt, 1, reader.Samples);

            // Passing the first left sample, then Channels - 1 after each read, lands on the right
            // channel of each frame. For example, bytes 04 05 06 read as 0x04050600, and its top
            // 16 bits are written as 05 04.
            reader.Skip(1);
            for (int i = 0; i < reader.Samples; i++)
            {
                writer.Write(reader.ReadInt32());
                reader.Skip(reader.Channels - 1);
            }

            Assert.Equal(new byte[] { 0x05, 0x04, 0x0b, 0x8a }, writer.Buffer);
            reader.Reset();
            reader.Skip(2);
            Assert.Equal(unchecked((int)0x87080900), reader.ReadInt32());
            Assert.Null(AudioReader.GetReader(AudioFormat.DolbyE, 2, stereo, stereo.Length));
        }
    }
}
