using Obratia.Soa.Media;
using Obratia.Soa.Pipeline;
using Xunit;

namespace PipelineControl.Tests.Pipeline
{
    public class PresentationTests
    {
        // What a channel's format gives the profiles and writers: the exact frame size the RTP
        // profiles require, the raster from the resolutions' names, the picture shape and the
        // time scale (1000/1001 rates as in time codes).
        [Theory]
        [InlineData(VideoFormat.DvNtsc, HorizontalResolution.C720, VerticalResolution.i480, 29.97, 120000, 720, 480, 640, 30000, 1001)]
        [InlineData(VideoFormat.Raw10, HorizontalResolution.S1920, VerticalResolution.i1080, 25.0, 5529600, 1920, 1080, 1920, 25, 1)]
        [InlineData(VideoFormat.DvcProHd1080i50, HorizontalResolution.A1440, VerticalResolution.i1080, 25.0, 576000, 1440, 1080, 1920, 25, 1)]
        public void FormatGivesFrameSizeRasterAndTimeScale(VideoFormat format, HorizontalResolution h, VerticalResolution v, double rate,
            int frameSize, int width, int height, int displayWidth, long timeScale, long frameDuration)
        {
            Presentation presentation = new Presentation { VideoFormat = format, HorizontalResolution = h, VerticalResolution = v, FrameRate = rate };
            Assert.Equal(frameSize, presentation.FrameSize);
            Assert.Equal(new[] { width, height, displayWidth }, new[] { presentation.Width, presentation.Height, presentation.DisplayWidth });
            Assert.Equal(new[] { timeScale, frameDuration }, new[] { presentation.TimeScale, presentation.FrameDuration });
        }

        // Audio of 5 frames at 29.97 and 48 kHz is 8008 samples; 24 bit samples take 3 bytes.
        [Fact]
        public void AudioSamplesFollowTheFrameRate()
        {
            Presentation presentation = new Presentation { FrameRate = 29.97, AudioFormat = AudioFormat.In24, SampleRate = 48000 };
            Assert.Equal(8008, presentation.FramesToSamples(5));
            Assert.Equal(3, presentation.SampleSize);
        }
    }
}
