/*
 * Describes a container that writes each clip to a file with the extension "essence", holding only
 * the raw bytes of each video frame. SupportsAudio, SupportsVideo and GetVideoProfile decide which
 * formats it accepts and which RTP profile class carries each video format. GetWriter hands out an
 * EssenceWriter, and that writer calls back into GetWriterStream to get a stream on the clip's
 * path. Reading goes the other way: files with this extension are opened by
 * Reader.CreateReaderFromClip as an EssenceReader.
 */
using System.Linq;
using Obratia.Soa.Media;
using Obratia.Soa.Net;
using Obratia.Soa.Vocabulary;

namespace Obratia.Soa.Pipeline
{
    /// <summary>
    /// Registered under a fixed collection identifier. Its instance Name returns the static
    /// DisplayName, so both report "Essence".
    /// </summary>
    [CollectionIdentifier("A00C3B05-D4D5-41a7-97A4-B86335E110F1")]
    public class EssenceContainer : Container
    {
        public static string DisplayName
        {
            get
            {
                return "Essence";
            }
        }

        /// <summary>
        /// Each instance gets its own DirectAttachedStorage bound to itself, stored in the storage
        /// field inherited from Container.
        /// </summary>
        public EssenceContainer()
        {
            storage = new DirectAttachedStorage(this);
        }

        public override string Name
        {
            get
            {
                return DisplayName;
            }
        }

        /// <summary>
        /// Given without a leading dot. Reader.CreateReaderFromClip matches the same name as
        /// ".ESSENCE" after upper-casing the path's extension.
        /// </summary>
        public override string Extension
        {
            get
            {
                return "essence";
            }
        }

        /// <summary>
        /// Accepts PCM in either byte order and rejects every other format. Channel count and
        /// sample rate are not checked, so 8 channels at 96000 Hz pass as long as the format is
        /// PCM.
        /// </summary>
        public override bool SupportsAudio(AudioFormat format, int channels, int rate)
        {
            switch (format)
            {
                case AudioFormat.PCMLittle:
                case AudioFormat.PCMBig:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Only the format decides; resolution and rate are ignored. Each format listed here has a
        /// matching case in GetVideoProfile, so a format added to one switch must be added to the
        /// other, or it would be accepted yet get a null profile.
        /// </summary>
        public override bool SupportsVideo(VideoFormat format, HorizontalResolution horizontal, VerticalResolution vertical, double rate)
        {
            switch (format)
            {
                case VideoFormat.Uncompressed8Bit:
                case VideoFormat.Uncompressed10Bit:
                case VideoFormat.AvcIntra:
                case VideoFormat.ProResHQ:
                case VideoFormat.ProResSQ:
                case VideoFormat.Dnx10:
                case VideoFormat.Dnx8H:
                case VideoFormat.Dnx8L:
                case VideoFormat.Dnx8S:
                case VideoFormat.DVCPro50NTSC:
                case VideoFormat.DVCPro50PAL:
                case VideoFormat.DVNTSC:
                case VideoFormat.DVPAL:
                case VideoFormat.DVCProHD1080p25:
                case VideoFormat.DVCProHD1080p30:
                case VideoFormat.DVCProHD1080i50:
                case VideoFormat.DVCProHD1080i60:
                case VideoFormat.DVCProHD720p60:
                case VideoFormat.DVCProHD720p50:
                case VideoFormat.DVCProNTSC:
                case VideoFormat.DVCProPAL:
                case VideoFormat.MotionJpegA:
                case VideoFormat.Mpeg2Video:
                case VideoFormat.IMX30NTSC:
                case VideoFormat.IMX30PAL:
                case VideoFormat.IMX40NTSC:
                case VideoFormat.IMX40PAL:
                case VideoFormat.IMX50NTSC:
                case VideoFormat.IMX50PAL:
                case VideoFormat.XDCAMHD422_1080i60:
                case VideoFormat.XDCAMHD422_1080i50:
                case VideoFormat.Data:
                    return true;
                default:
                    return false;
            }
        }

        public override RtpProfile GetVideoProfile(Presentation presentation)
        {
            // A zero frame size returns null before the format is looked at, so no profile is ever
            // built with an empty frame.
            int frameSize = presentation.FrameSize;
            if (frameSize == 0)
            {
                return null;
            }
            // Every profile gets the same frame size, time scale and frame duration from the
            // presentation. The format only picks the profile class and, for some classes, a frame
            // style.
            switch (presentation.VideoFormat)
            {
                case VideoFormat.Uncompressed8Bit:
                case VideoFormat.Uncompressed10Bit:
                    return new RawVideoProfile(frameSize, presentation.TimeScale, presentation.FrameDuration);
                case VideoFormat.DVCPro50NTSC:
                case VideoFormat.DVCPro50PAL:
                case VideoFormat.DVNTSC:
                case VideoFormat.DVPAL:
                case VideoFormat.DVCProHD1080p25:
                case VideoFormat.DVCProHD1080p30:
                case VideoFormat.DVCProHD1080i50:
                case VideoFormat.DVCProHD1080i60:
                case VideoFormat.DVCProHD720p60:
                case VideoFormat.DVCProHD720p50:
                case VideoFormat.DVCProNTSC:
                case VideoFormat.DVCProPAL:
                    return new DvcVideoProfile(frameSize, presentation.TimeScale, presentation.FrameDuration);
                case VideoFormat.IMX30NTSC:
                case VideoFormat.IMX30PAL:
                case VideoFormat.IMX40NTSC:
                case VideoFormat.IMX40PAL:
                case VideoFormat.IMX50NTSC:
                case VideoFormat.IMX50PAL:
                    // The six IMX variants share the D10 style, while plain Mpeg2Video below uses
                    // the same profile class with the Variable style.
                    return new ImxVideoProfile(frameSize, presentation.TimeScale, presentation.FrameDuration, ImxVideoFrame.Style.D10);
                case VideoFormat.Mpeg2Video:
                    return new ImxVideoProfile(frameSize, presentation.TimeScale, presentation.FrameDuration, ImxVideoFrame.Style.Variable);
                case VideoFormat.AvcIntra:
                    return new AvcVideoProfile(frameSize, presentation.TimeScale, presentation.FrameDuration);
                case VideoFormat.ProResHQ:
                case VideoFormat.ProResSQ:
                    return new ProResVideoProfile(frameSize, presentation.TimeScale, presentation.FrameDuration, ProResVideoFrame.Style.Fixed);
                case VideoFormat.Dnx10:
                case VideoFormat.Dnx8H:
                case VideoFormat.Dnx8L:
                case VideoFormat.Dnx8S:
                    return new DnxVideoProfile(frameSize, presentation.TimeScale, presentation.FrameDuration);
                case VideoFormat.MotionJpegA:
                    return new JpegVideoProfile(frameSize, presentation.TimeScale, presentation.FrameDuration);
                case VideoFormat.XDCAMHD422_1080i60:
                case VideoFormat.XDCAMHD422_1080i50:
                    return new Mpeg2LongGopVideoProfile(frameSize, presentation.TimeScale, presentation.FrameDuration, Mpeg2LongGopVideoFrame.Style.Variable);
                case VideoFormat.Data:
                    return new DataVideoProfile(frameSize, presentation.TimeScale, presentation.FrameDuration);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Keeps everything the base description holds and overwrites only its Description text.
        /// </summary>
        public override Vocabulary.Container GetContainer()
        {
            Vocabulary.Container container = base.GetContainer();
            container.Description = "Essence Format";
            return container;
        }

        public override Writer GetWriter(Clip clip, TimeCode start, int duration)
        {
            return new EssenceWriter(this, clip, start, duration);
        }

        public override Reader GetReader(Clip clip)
        {
            // No reader is built here; files with this container's extension are opened through
            // Reader.CreateReaderFromClip instead.
            return null;
        }

        /// <summary>
        /// The clip path is assigned first, so the stream opens on writer.Clip.Path as just set,
        /// asking for all essence types. EssenceWriter calls this from its WriteIndex.
        /// </summary>
        public WriterStream GetWriterStream(Writer writer)
        {
            SetClipPath(writer.Clip);
            return GetWriterStream(writer, writer.Clip.Path, Obratia.Soa.Pipeline.StorageModel.EssenceType.All);
        }
    }
}
