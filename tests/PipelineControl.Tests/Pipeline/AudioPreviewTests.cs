using Obratia.Soa.Media;
using Obratia.Soa.Net;
using Obratia.Soa.Pipeline;
using Xunit;

namespace PipelineControl.Tests.Pipeline
{
    public class AudioPreviewTests
    {
        // A received frame of four channels of 16-bit big-endian PCM: audio preview plays the
        // chosen pair (channels 0 and 1) as 16-bit little-endian stereo, even channels on the
        // left, and leaves the others out.
        [Fact]
        public void ChosenChannelsAreMixedToLittleEndianStereo()
        {
            PcmAudioFrame frame = (PcmAudioFrame)RtpFrame.Acquire(new PcmAudioProfile(AudioFormat.Twos, 4, 2, 48000, 48000, 1920));
            byte[] samples = { 0x10, 0x00, 0x01, 0x00, 0x20, 0x00, 0x02, 0x00, 0x30, 0x00, 0x03, 0x00, 0x40, 0x00, 0x04, 0x00 };
            samples.CopyTo(frame.Buffer, 0);
            frame.Length = samples.Length;
            frame.Samples = 2;

            byte[] stereo = frame.GetMonitorAudio(new[] { true, true, false, false });

            Assert.Equal(new byte[] { 0x00, 0x10, 0x00, 0x01, 0x00, 0x30, 0x00, 0x03 }, stereo);
        }
    }
}
