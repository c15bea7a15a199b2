/*
 * Describes a QuickTime container that reports which audio and video formats it accepts, picks a
 * per-format RTP video profile, adjusts the frame size for the D10 IMX formats and hands out
 * readers and writers for clips. Two settings, Open and Channels, live in private fields and
 * travel to and from a Vocabulary.Container as parameters keyed by the GUIDs on their
 * PropertyIdentifier attributes. Open decides which writer class GetWriter builds, so it has to be
 * set directly or through SetContainer before GetWriter is called.
 */
using System;

using Obratia.Soa.Media;
using Obratia.Soa.Vocabulary;
using Obratia.Soa.Net;

namespace Obratia.Soa.Pipeline
{
    [CollectionIdentifier("9E81638D-95D4-468a-B8BC-28B1E5CA469C")]
    public class QuickTimeContainer : Container
    {
        public const string DisplayName = "QuickTime";

        public QuickTimeContainer()
            : base()
        {
        }

        public override string Name
        {
            get { return DisplayName; }
        }

        public override string Extension
        {
            // The extension is returned without a leading dot.
            get { return "mov"; }
        }

        /// <summary>
        /// Leave the file open for endless audio appending
        /// </summary>
        [PropertyIdentifier("2FBE7456-5977-412d-9EA1-2DBE7F204FC7")]
        public bool Open
        {
            set { open = value; }
            get { return open; }
        }

        /// <summary>
        /// Defaults to false, so GetWriter builds a ClosedQuickTimeWriter unless Open is set.
        /// </summary>
        bool open = false;

        /// <summary>
        /// The number of audio channels
        /// </summary>
        [PropertyIdentifier("72FE93C2-9E84-4b53-9B70-9AF6A8C543E6")]
        public int Channels
        {
            set { channels = value; }
            get { return channels; }
        }

        /// <summary>
        /// Defaults to one channel. Within this class the value is only stored and exchanged
        /// through GetContainer and SetContainer; SupportsAudio does not compare against it.
        /// </summary>
        int channels = 1;
        
        /// <summary>
        /// The decision rests on the format alone; the channels and rate arguments are ignored, so
        /// In24, Sowt and Twos are accepted at any channel count or sample rate.
        /// </summary>
        public override bool SupportsAudio(AudioFormat format, int channels, int rate)
        {
            switch (format)
            {
                case AudioFormat.In24: 
                case AudioFormat.Sowt:
                case AudioFormat.Twos:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Only the format is checked; resolution and frame rate are ignored. Every format accepted
        /// here also has a profile in GetVideoProfile.
        /// </summary>
        public override bool SupportsVideo(VideoFormat format, HorizontalResolution horizontal, VerticalResolution vertical, double rate)
        {
            switch (format)
            {
                case VideoFormat.ProRes422Proxy:
                case VideoFormat.ProRes422LT:
                case VideoFormat.ProRes422:
                case VideoFormat.ProRes422HQ:
                case VideoFormat.DV25_NTSC:
                case VideoFormat.DV25_PAL:
                case VideoFormat.DVCPro25_NTSC:
                case VideoFormat.DVCPro25_PAL:
                case VideoFormat.DVCPro50_NTSC:
                case VideoFormat.DVCPro50_PAL:
                case VideoFormat.DVCProHD_1080p25:
                case VideoFormat.DVCProHD_1080p30:
                case VideoFormat.DVCProHD_1080i50:
                case VideoFormat.DVCProHD_1080i60:
                case VideoFormat.DVCProHD_720p60:
                case VideoFormat.DVCProHD_720p50:
                case VideoFormat.AVC1:
                case VideoFormat.D10IMX30_525:
                case VideoFormat.D10IMX30_625:
                case VideoFormat.D10IMX40_525:
                case VideoFormat.D10IMX40_625:
                case VideoFormat.D10IMX50_525:
                case VideoFormat.D10IMX50_625:
                case VideoFormat.MPEG2Video:
                case VideoFormat.v210:
                case VideoFormat.TwoVuy:
                case VideoFormat.DNxHD10:
                case VideoFormat.DNxHD8H:
                case VideoFormat.DNxHD8L:
                case VideoFormat.DNxHD8S:
                case VideoFormat.Motion_JPEG_A:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Returns null when the presentation reports a zero frame size or the format has no case
        /// below, so callers must handle a missing profile.
        /// </summary>
        public override RtpProfile GetVideoProfile(Presentation presentation)
        {
            int frameSize = presentation.FrameSize;
            if (frameSize == 0) return null;

            switch (presentation.VideoFormat)
            {
                case VideoFormat.v210:
                case VideoFormat.TwoVuy:
                    return new RawVideoProfile(frameSize, presentation.TimeScale, presentation.FrameDuration);
                case VideoFormat.DV25_NTSC:
                case VideoFormat.DV25_PAL:
                case VideoFormat.DVCPro25_NTSC:
                case VideoFormat.DVCPro25_PAL:
                case VideoFormat.DVCPro50_NTSC:
                case VideoFormat.DVCPro50_PAL:
                case VideoFormat.DVCProHD_1080p25:
                case VideoFormat.DVCProHD_1080p30:
                case VideoFormat.DVCProHD_1080i50:
                case VideoFormat.DVCProHD_1080i60:
                case VideoFormat.DVCProHD_720p60:
                case VideoFormat.DVCProHD_720p50:
                    return new DvcVideoProfile(frameSize, presentation.TimeScale, presentation.FrameDuration);
                case VideoFormat.D10IMX30_525:
                case VideoFormat.D10IMX30_625:
                case VideoFormat.D10IMX40_525:
                case VideoFormat.D10IMX40_625:
                case VideoFormat.D10IMX50_525:
                case VideoFormat.D10IMX50_625:
                    // The D10 style and the 512 argument match the call in GetFrameSize, so the
                    // profile and the computed frame size stay consistent; change both together.
                    return new ImxVideoProfile(frameSize, presentation.TimeScale, presentation.FrameDuration, ImxVideoFrame.Style.D10, 512);
                case VideoFormat.MPEG2Video:
                    // MPEG2 video reuses the IMX profile with the Fixed style and without the 512
                    // argument used for D10.
                    return new ImxVideoProfile(frameSize, presentation.TimeScale, presentation.FrameDuration, ImxVideoFrame.Style.Fixed);
                case VideoFormat.AVC1:
                    return new AvcVideoProfile(frameSize, presentation.TimeScale, presentation.FrameDuration);
                case VideoFormat.ProRes422Proxy:
                case VideoFormat.ProRes422LT:
                case VideoFormat.ProRes422:
                case VideoFormat.ProRes422HQ:
                    return new ProResVideoProfile(frameSize, presentation.TimeScale, presentation.FrameDuration);
                case VideoFormat.DNxHD10:
                case VideoFormat.DNxHD8H:
                case VideoFormat.DNxHD8L:
                case VideoFormat.DNxHD8S:
                    return new DnxVideoProfile(frameSize, presentation.TimeScale, presentation.FrameDuration);
                case VideoFormat.Motion_JPEG_A:
                    return new JpegVideoProfile(frameSize, presentation.TimeScale, presentation.FrameDuration);
            }

            return null;
        }

        /// <summary>
        /// Starts from the base class frame size and changes it only for the six D10 IMX formats,
        /// passing it through ImxVideoFrame.GetFrameSize with the same D10 style and 512 used by
        /// GetVideoProfile. Other formats return the base value unchanged.
        /// </summary>
        public override int GetFrameSize(Presentation presentation)
        {
            int frameSize = base.GetFrameSize(presentation);
            switch (presentation.VideoFormat)
            {
                case VideoFormat.D10IMX30_525:
                case VideoFormat.D10IMX30_625:
                case VideoFormat.D10IMX40_525:
                case VideoFormat.D10IMX40_625:
                case VideoFormat.D10IMX50_525:
                case VideoFormat.D10IMX50_625:
                    frameSize = ImxVideoFrame.GetFrameSize(0, frameSize, ImxVideoFrame.Style.D10, 512);
                    break;
            }
            return frameSize;
        }

        public override Writer GetWriter(Clip clip, TimeCode start, int duration)
        {
            // An open writer is used when Open is set; otherwise the writer is closed.
            if (open) return new OpenQuickTimeWriter(this, clip, start, duration);
            return new ClosedQuickTimeWriter(this, clip, start, duration);
        }

        public override Reader GetReader(Clip clip)
        {
            return new QuickTimeReader(this, clip);
        }

        /// <summary>
        /// Adds Open and Channels to the parameters built by the base class. The GUIDs are looked
        /// up from the attributes on the properties named by the strings, so renaming a property
        /// means updating these strings too.
        /// </summary>
        public override Vocabulary.Container GetContainer()
        {
            Vocabulary.Container container = base.GetContainer();
            Guid id = PropertyIdentifierAttribute.FromType(GetType(), "Open");
            Parameter p = container.AddParameter(id, typeof(bool));
            p.Name = "Open";
            p.Value = open;
            id = PropertyIdentifierAttribute.FromType(GetType(), "Channels");
            p = container.AddParameter(id, typeof(int));
            p.Name = "Channels";
            p.Value = channels;
            return container;
        }

        public override void SetContainer(Vocabulary.Container container)
        {
            base.SetContainer(container);
            Guid id = PropertyIdentifierAttribute.FromType(GetType(), "Open");
            // A parameter that is absent leaves the current field value in place; for example, a
            // container holding only Channels keeps Open at its present value.
            Parameter p = container[id];
            if (p != null)
            {
                // The cast unboxes, so it throws InvalidCastException unless the stored value is a
                // boxed bool.
                open = (bool) p.Value;
            }
            id = PropertyIdentifierAttribute.FromType(GetType(), "Channels");
            p = container[id];
            if (p != null)
            {
                // Likewise needs a boxed int; a boxed long or string here throws.
                channels = (int) p.Value;
            }
        }
    }
}
