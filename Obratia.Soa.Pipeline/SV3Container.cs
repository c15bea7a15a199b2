/*
 * Describes the SV3 format: Motion JPEG video with two-channel Sowt audio, written through the
 * direct-write StorageAreaNetwork model. GetWriter sets the clip path and returns an SV3Writer.
 * That writer then asks this container for four output streams, whose paths are the clip path with
 * its extension swapped.
 */
using Obratia.Soa.Media;
using Obratia.Soa.Net;

using Obratia.Soa.Vocabulary;

namespace Obratia.Soa.Pipeline
{
    /// <summary>
    /// SV3 container
    /// </summary>
    [CollectionIdentifier("193BB7A8-02E6-460c-9D23-F262CF8860C4")]
    public class SV3Container
       : Container
    {
        public static string DisplayName
        {
            get
            {
                return "SV3";
            }
        }

        /// <summary>
        /// initializes the sv3 container
        /// </summary>
        public SV3Container()
        {
            // Output is written straight to its final paths rather than through a temporary copy.
            this.storage = new StorageAreaNetwork(this);
        }

        public override string Name {
            get {
                return SV3Container.DisplayName;
            }
        }

        public override string Extension
        {
            get
            {
                return "vcc";
            }
        }

        /// <summary>
        /// Only the format is checked; MotionJpegA is accepted at any resolution and rate.
        /// </summary>
        public override bool SupportsVideo(VideoFormat format, HorizontalResolution horizontal,
            VerticalResolution vertical, double rate)
        {
            switch (format)
            {
                case VideoFormat.MotionJpegA:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Any sample rate is accepted as long as the audio is Sowt with exactly two channels.
        /// </summary>
        public override bool SupportsAudio(AudioFormat format, int channels, int rate)
        {
            return (format == AudioFormat.Sowt) && (channels == 2);
        }

        /// <summary>
        /// Returns null when the presentation has no frame size yet or uses a format other than
        /// MotionJpegA. The JPEG profile is built with DHT suppression.
        /// </summary>
        public override RtpProfile GetVideoProfile(Presentation presentation)
        {
            int size = presentation.FrameSize;
            if (size == 0)
            {
                return null;
            }

            switch (presentation.VideoFormat)
            {
                case VideoFormat.MotionJpegA:

                    return new JpegVideoProfile(size, presentation.TimeScale,
                        presentation.FrameDuration, JpegVideoFrame.Style.SuppressDHT);
            }

            return null;
        }

        public override RtpProfile GetAudioProfile(Presentation presentation)
        {
            return base.GetAudioProfile(presentation);
        }

        public override Obratia.Soa.Vocabulary.Container GetContainer()
        {
            Obratia.Soa.Vocabulary.Container container = base.GetContainer();
            container.Description = "SV3 Container";

            return container;
        }

        public override void SetContainer(Obratia.Soa.Vocabulary.Container container)
        {
            base.SetContainer(container);
        }

        public override Writer GetWriter(Clip clip, TimeCode start, int duration)
        {
            Presentation presentation = clip.Engine.Presentation;

            // The clip path must be set before the writer exists, because every stream path is
            // derived from it.
            SetClipPath(clip);
            return new SV3Writer(this, clip, start, duration);
        }

        public string GetVideoPath(Clip clip)
        {
            return clip.Path;
        }

        /// <summary>
        /// The four stream getters differ only in extension: a clip path such as media/clip.abc
        /// yields media/clip.vcc, .vid, .vfi and .vpi. All four are requested as video essence,
        /// whatever they hold.
        /// </summary>
        public WriterStream GetVidCacheControlWriterStream(Writer writer)
        {
            return GetWriterStream(writer, System.IO.Path.ChangeExtension(
                GetVideoPath(writer.Clip), "vcc"), Obratia.Soa.Pipeline.StorageModel.EssenceType.Video);
        }

        public WriterStream GetVidCacheWriterStream(Writer writer)
        {
            return GetWriterStream(writer, System.IO.Path.ChangeExtension(
                GetVideoPath(writer.Clip), "vid"), Obratia.Soa.Pipeline.StorageModel.EssenceType.Video);
        }

        public WriterStream GetVidCacheFrameIndexWriterStream(Writer writer)
        {
            return GetWriterStream(writer, System.IO.Path.ChangeExtension(
                GetVideoPath(writer.Clip), "vfi"), Obratia.Soa.Pipeline.StorageModel.EssenceType.Video);
        }

        public WriterStream GetVidCachePacketIndexWriterStream(Writer writer)
        {
            return GetWriterStream(writer, System.IO.Path.ChangeExtension(
                GetVideoPath(writer.Clip), "vpi"), Obratia.Soa.Pipeline.StorageModel.EssenceType.Video);
        }
    }
}
