/*
 * Describes an interleaved MXF container to the pipeline: it reports which audio and video formats
 * it accepts, picks an RTP profile per video format, and saves or restores four settings (Style,
 * VancSize, VbiLine, VbiLineCount) as Vocabulary parameters. GetContainer and SetContainer mirror
 * each other and find each parameter by the GUID in the property's PropertyIdentifier attribute,
 * so a container written by one can be read back by the other. GetWriter builds a
 * GenericContainerWriter from the presentation's video format, attaching system, picture, sound
 * and optional data items. It then wraps that writer in an open or closed MXF writer, depending on
 * Style. GetReader needs no settings and returns a reader for the clip.
 */
using System;
using System.Collections.Generic;
using Obratia.Soa.Vocabulary;
using Obratia.Soa.Media;
using Obratia.Soa.Media.Mxf;
using Obratia.Soa.Net;

namespace Obratia.Soa.Pipeline
{
    /// <summary>
    /// The collection identifier attribute tags the whole class. The four PropertyIdentifier GUIDs
    /// below tag the individual settings that travel in its Vocabulary container.
    /// </summary>
    [Obratia.Soa.Vocabulary.CollectionIdentifier("F0FF73EA-9836-426b-A291-7A3FEAC3C8DB")]
    public class MxfGenericContainer : InterleavedContainer
    {
        /// <summary>
        /// Declared with new static, so it hides the base member instead of overriding it. Name
        /// returns this value, which is how instance callers see it.
        /// </summary>
        public new static string DisplayName
        {
            get { return "MXF (OP-1a)"; }
        }

        /// <summary>
        /// Style chooses the writer in GetWriter. Only MxfGenericContainerWriter.Open and
        /// MxfGenericContainerWriter.Closed produce a writer; any other GUID makes GetWriter return
        /// null.
        /// </summary>
        private Guid style = MxfGenericContainerWriter.Open;
        /// <summary>
        /// A value above zero makes GetWriter attach an AncDataItem whose frame size is this many
        /// bytes. This takes precedence over the VBI settings.
        /// </summary>
        private Int32 vancSize = 0;
        /// <summary>
        /// Used only when vancSize is zero or less. A value above zero makes GetWriter attach a
        /// VbiDataItem starting at this line.
        /// </summary>
        private Int32 vbiLine = 0;
        /// <summary>
        /// Number of VBI lines passed to VbiDataItem. It also sets the data frame size through
        /// vbiLineCount * 2 * 820.
        /// </summary>
        private Int32 vbiLineCount = 0;

        /// <summary>
        /// Assigns the inherited storage field a StorageAreaNetwork that is handed this container.
        /// </summary>
        public MxfGenericContainer()
        {
            storage = new StorageAreaNetwork(this);
        }

        public override String Name
        {
            get { return DisplayName;  }
        }

        public override String Extension
        {
            get { return "mxf"; }
        }

        /// <summary>
        /// GetContainer and SetContainer read this GUID by reflection with the literal name
        /// "Style". Renaming the property without changing those strings breaks the lookup.
        /// </summary>
        [PropertyIdentifier("F95BF324-6C98-49c5-A79F-ED2E0014FDD4")]
        public virtual Guid Style
        {
            get { return style; }
            set { style = value; }
        }

        /// <summary>
        /// Its identifier is looked up by the name "VancSize" in GetContainer and SetContainer, so
        /// the property name and those strings must stay in step.
        /// </summary>
        [PropertyIdentifier("EA763ABE-6D56-4938-8E39-9809F4781108")]
        public virtual Int32 VancSize
        {
            get { return vancSize; }
            set { vancSize = value; }
        }

        /// <summary>
        /// Its identifier is looked up by the name "VbiLine". A value of zero or less turns off the
        /// VBI data item in GetWriter.
        /// </summary>
        [PropertyIdentifier("02B0BF4B-4397-414a-B5B5-095681280AB2")]
        public virtual Int32 VbiLine
        {
            get { return vbiLine; }
            set { vbiLine = value; }
        }

        /// <summary>
        /// Its identifier is looked up by the name "VbiLineCount". It only has an effect when
        /// VbiLine is above zero and VancSize is not.
        /// </summary>
        [PropertyIdentifier("39F25A8D-3E96-4c28-B270-1BC75237D848")]
        public virtual Int32 VbiLineCount
        {
            get { return vbiLineCount; }
            set { vbiLineCount = value; }
        }

        /// <summary>
        /// Can only narrow the base answer. For example, the base may accept 24 channels, but this
        /// override returns false for any count above 16, while counts of 16 or fewer keep whatever
        /// the base decided.
        /// </summary>
        public override bool SupportsAudio(AudioFormat format, Int32 channels, Int32 rate)
        {
            bool result = base.SupportsAudio(format, channels, rate);

            if (channels > 16)
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// An empty track list passes, because TrueForAll returns true when there are no elements.
        /// </summary>
        public override bool SupportsAudioTracks(List<Presentation.AudioTrack> audioTracks)
        {
            // Every track is inspected. The container accepts the track layout only when each
            // track is mono.
            return audioTracks.TrueForAll(delegate(Presentation.AudioTrack t) { return t.Channels == 1; });
        }
        
        /// <summary>
        /// Accepts or rejects by format alone, ignoring resolution and rate. GetWriter can
        /// therefore still return null for an accepted format, for example Y422_P12 at 720p, or
        /// AVC_Intra at a rate other than the ones it matches.
        /// </summary>
        public override bool SupportsVideo(VideoFormat format, HorizontalResolution horizontal, VerticalResolution vertical, double rate)
        {
            switch (format)
            {
                // This group (the Y422/YUV422 variants, raw video and AVC_Intra) is built with
                // SystemScheme1Item in GetWriter, except Raw_Video, which uses the SDTI system
                // item.
                case VideoFormat.Y422_P10:
                case VideoFormat.YUV422_P8:
                case VideoFormat.Y422_P8:
                case VideoFormat.Y422_P12:
                case VideoFormat.Raw_Video:
                case VideoFormat.AVC_Intra:
                    return true;
                // The DV family. GetWriter gives each of these a DvPictureItem and plain AES
                // sound.
                case VideoFormat.DVC25_25:
                case VideoFormat.DVC25_25_PAL:
                case VideoFormat.DVPRO25_25:
                case VideoFormat.DVPRO25_25_PAL:
                case VideoFormat.DVPRO50_25:
                case VideoFormat.DVPRO50_25_PAL:
                case VideoFormat.DVC100_25:
                case VideoFormat.DVC100_50:
                case VideoFormat.DVC100_59_94:
                case VideoFormat.DVC100_60:
                case VideoFormat.DVC100_59_94_PAL:
                case VideoFormat.DVC100_50_PAL:
                    return true;
                // The IMX family. GetWriter gives each a D10PictureItem with D10 AES sound, and
                // GetVideoProfile gives each a fixed-style IMX profile.
                case VideoFormat.IMX30_525:
                case VideoFormat.IMX30_625:
                case VideoFormat.IMX40_525:
                case VideoFormat.IMX40_625:
                case VideoFormat.IMX50_525:
                case VideoFormat.IMX50_625:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Picks the profile class from the video format. Each profile is built from the
        /// presentation's frame size, time scale and frame duration.
        /// </summary>
        public override RtpProfile GetVideoProfile(Presentation presentation)
        {
            Int32 profileFrameSize = presentation.FrameSize;
            // A frame size of zero yields no profile at all, whatever the format.
            if (profileFrameSize == 0)
                return null;

            switch (presentation.VideoFormat)
            {
                case VideoFormat.DVC25_25:
                case VideoFormat.DVC25_25_PAL:
                case VideoFormat.DVPRO25_25:
                case VideoFormat.DVPRO25_25_PAL:
                case VideoFormat.DVPRO50_25:
                case VideoFormat.DVPRO50_25_PAL:
                case VideoFormat.DVC100_25:
                case VideoFormat.DVC100_50:
                case VideoFormat.DVC100_59_94:
                case VideoFormat.DVC100_60:
                case VideoFormat.DVC100_59_94_PAL:
                case VideoFormat.DVC100_50_PAL:
                    return new DvcVideoProfile(profileFrameSize, presentation.TimeScale, presentation.FrameDuration);
                case VideoFormat.IMX30_525:
                case VideoFormat.IMX30_625:
                case VideoFormat.IMX40_525:
                case VideoFormat.IMX40_625:
                case VideoFormat.IMX50_525:
                case VideoFormat.IMX50_625:
                    // The IMX profile is the only one that also takes a frame style; it is always
                    // given ImxVideoFrame.Style.Fixed.
                    return new ImxVideoProfile(profileFrameSize,
                        presentation.TimeScale,
                        presentation.FrameDuration,
                        ImxVideoFrame.Style.Fixed);
                case VideoFormat.Y422_P10:
                case VideoFormat.YUV422_P8:
                case VideoFormat.Y422_P8:
                case VideoFormat.Y422_P12:
                    // All four Y422/YUV422 variants share one DNX profile type, even though
                    // GetWriter chooses a different VC3 coding for each.
                    return new DnxVideoProfile(profileFrameSize, presentation.TimeScale, presentation.FrameDuration);
                case VideoFormat.AVC_Intra:
                    return new AvcVideoProfile(profileFrameSize, presentation.TimeScale, presentation.FrameDuration);
                case VideoFormat.Raw_Video:
                    return new RawVideoProfile(profileFrameSize, presentation.TimeScale, presentation.FrameDuration);
                // Any format not listed, Avid_DNX included, gets no video profile.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Adds an 8-channel limit for the listed formats and otherwise defers to the base. For
        /// example, IMX50_625 with 12 channels returns null, while DVC100_50 with 12 channels is
        /// left to the base method to decide.
        /// </summary>
        public override RtpProfile GetAudioProfile(Presentation presentation)
        {
            switch (presentation.VideoFormat)
            {
                case VideoFormat.Avid_DNX:
                case VideoFormat.Y422_P10:
                case VideoFormat.YUV422_P8:
                case VideoFormat.Y422_P8:
                case VideoFormat.Y422_P12:
                case VideoFormat.IMX30_525:
                case VideoFormat.IMX30_625:
                case VideoFormat.IMX40_525:
                case VideoFormat.IMX40_625:
                case VideoFormat.IMX50_525:
                case VideoFormat.IMX50_625:
                    // Only this check can return null here. Exactly 8 channels still reaches the
                    // base call.
                    if (presentation.Channels > 8)
                    {
                        return null;
                    }
                    break;
                default:
                    break;
            }
            return base.GetAudioProfile(presentation);
        }

        /// <summary>
        /// Extends the base description with this container's text and four typed parameters, in
        /// the same order that SetContainer reads them back.
        /// </summary>
        public override Obratia.Soa.Vocabulary.Container GetContainer()
        {
            Obratia.Soa.Vocabulary.Container container = base.GetContainer();
            container.Description = "SMPTE 379M OP-1a Generic Container";

            // The identifier is taken from the runtime type's PropertyIdentifier attribute for the
            // named property. SetContainer uses the same call, so both sides agree on the key.
            Guid identifier = PropertyIdentifierAttribute.FromType(GetType(), "Style");
            // The parameter is declared with the CLR type that SetContainer later casts to. Guid
            // here must match the (Guid) unboxing on the read side.
            Parameter parameter = container.AddParameter(identifier, typeof(Guid));
            parameter.Name = "Style";
            parameter.Value = Style;

            identifier = PropertyIdentifierAttribute.FromType(GetType(), "VancSize");
            parameter = container.AddParameter(identifier, typeof(Int32));
            parameter.Name = "VancSize";
            parameter.Value = VancSize;

            identifier = PropertyIdentifierAttribute.FromType(GetType(), "VbiLine");
            parameter = container.AddParameter(identifier, typeof(Int32));
            parameter.Name = "VbiLine";
            parameter.Value = VbiLine;

            identifier = PropertyIdentifierAttribute.FromType(GetType(), "VbiLineCount");
            parameter = container.AddParameter(identifier, typeof(Int32));
            parameter.Name = "VbiLineCount";
            parameter.Value = VbiLineCount;

            return container;
        }

        /// <summary>
        /// The base state is restored first, and then each setting is restored only if its
        /// parameter is present. A missing parameter leaves the current field value, such as the
        /// Open default or zero, unchanged.
        /// </summary>
        public override void SetContainer(Obratia.Soa.Vocabulary.Container container)
        {
            base.SetContainer(container);

            Guid identifier = PropertyIdentifierAttribute.FromType(GetType(), "Style");
            Parameter parameter = container[identifier];
            if (parameter != null)
            {
                // This is an unboxing cast, so a parameter whose value was boxed as another type
                // throws InvalidCastException instead of converting.
                Style = (Guid)parameter.Value;
            }

            identifier = PropertyIdentifierAttribute.FromType(GetType(), "VancSize");
            parameter = container[identifier];
            if (parameter != null)
            {
                // Same rule as Style: the stored value must be a boxed Int32 for this cast to
                // succeed.
                VancSize = (Int32)parameter.Value;
            }

            identifier = PropertyIdentifierAttribute.FromType(GetType(), "VbiLine");
            parameter = container[identifier];
            if (parameter != null)
            {
                VbiLine = (Int32)parameter.Value;
            }

            identifier = PropertyIdentifierAttribute.FromType(GetType(), "VbiLineCount");
            parameter = container[identifier];
            if (parameter != null)
            {
                VbiLineCount = (Int32)parameter.Value;
            }
        }

        /// <summary>
        /// Builds the essence container in three steps: per-format system, picture and sound items;
        /// then timing, audio channel codings and an optional data item; then a wrapper chosen by
        /// Style. Any unsupported format, resolution or rate returns null before a wrapper is
        /// created.
        /// </summary>
        public override Obratia.Soa.Pipeline.Writer GetWriter(Clip clip, TimeCode start, Int32 duration)
        {
            GenericContainerWriter container = new GenericContainerWriter();
            // Starts every writer on the KLV key alignment grid. The VC3 and AVC_Intra branches
            // later set it to 0, while the IMX, DV and raw branches keep this value.
            container.KeyAlignmentGrid = KLV.KAG;
            // The format, resolution, timing and audio track layout all come from the engine's
            // presentation, not from the clip's own fields.
            Presentation presentation = clip.Engine.Presentation;

            switch (presentation.VideoFormat)
            {
                // The IMX branches differ only in the picture coding UL, chosen by bit rate and by
                // 525 or 625 lines. Each one pairs an SDTI system item with D10 picture and D10
                // AES sound items.
                case VideoFormat.IMX40_525:
                    container.System = new SdtiSystemItem(container);
                    container.Picture = new D10PictureItem(container);
                    container.Picture.Coding = UL.D10_40_525_PICTURE_CODING;
                    container.Sound = new D10AesSoundItem(container);
                    break;
                case VideoFormat.IMX50_525:
                    container.System = new SdtiSystemItem(container);
                    container.Picture = new D10PictureItem(container);
                    container.Picture.Coding = UL.D10_50_525_PICTURE_CODING;
                    container.Sound = new D10AesSoundItem(container);
                    break;
                case VideoFormat.IMX40_625:
                    container.System = new SdtiSystemItem(container);
                    container.Picture = new D10PictureItem(container);
                    container.Picture.Coding = UL.D10_40_625_PICTURE_CODING;
                    container.Sound = new D10AesSoundItem(container);
                    break;
                case VideoFormat.IMX50_625:
                    container.System = new SdtiSystemItem(container);
                    container.Picture = new D10PictureItem(container);
                    container.Picture.Coding = UL.D10_50_625_PICTURE_CODING;
                    container.Sound = new D10AesSoundItem(container);
                    break;
                // The DV branches share the same item types (SDTI system, DV picture, AES sound).
                // Only the coding UL changes with the format.
                case VideoFormat.DVC25_25:
                    container.System = new SdtiSystemItem(container);
                    container.Picture = new DvPictureItem(container);
                    container.Picture.Coding = UL.IEC_DV_25_525_PICTURE_CODING;
                    container.Sound = new AesSoundItem(container);
                    break;
                case VideoFormat.DVC25_25_PAL:
                    container.System = new SdtiSystemItem(container);
                    container.Picture = new DvPictureItem(container);
                    container.Picture.Coding = UL.IEC_DV_25_625_PICTURE_CODING;
                    container.Sound = new AesSoundItem(container);
                    break;
                case VideoFormat.DVPRO25_25:
                    container.System = new SdtiSystemItem(container);
                    container.Picture = new DvPictureItem(container);
                    container.Picture.Coding = UL.DV_BASED_25_525_PICTURE_CODING;
                    container.Sound = new AesSoundItem(container);
                    break;
                case VideoFormat.DVPRO25_25_PAL:
                    container.System = new SdtiSystemItem(container);
                    container.Picture = new DvPictureItem(container);
                    container.Picture.Coding = UL.DV_BASED_25_625_PICTURE_CODING;
                    container.Sound = new AesSoundItem(container);
                    break;
                case VideoFormat.DVPRO50_25:
                    container.System = new SdtiSystemItem(container);
                    container.Picture = new DvPictureItem(container);
                    container.Picture.Coding = UL.DV_BASED_50_525_PICTURE_CODING;
                    container.Sound = new AesSoundItem(container);
                    break;
                case VideoFormat.DVPRO50_25_PAL:
                    container.System = new SdtiSystemItem(container);
                    container.Picture = new DvPictureItem(container);
                    container.Picture.Coding = UL.DV_BASED_50_625_PICTURE_CODING;
                    container.Sound = new AesSoundItem(container);
                    break;
                // Two formats map to each of the DVC100 1080-line codings: 59.94 and 60 share one
                // UL, and 50 and 25 share the other.
                case VideoFormat.DVC100_59_94:
                case VideoFormat.DVC100_60:
                    container.System = new SdtiSystemItem(container);
                    container.Picture = new DvPictureItem(container);
                    container.Picture.Coding = UL.DV_BASED_100_1080I60_PICTURE_CODING;
                    container.Sound = new AesSoundItem(container);
                    break;
                case VideoFormat.DVC100_50:
                case VideoFormat.DVC100_25:
                    container.System = new SdtiSystemItem(container);
                    container.Picture = new DvPictureItem(container);
                    container.Picture.Coding = UL.DV_BASED_100_1080I50_PICTURE_CODING;
                    container.Sound = new AesSoundItem(container);
                    break;
                case VideoFormat.DVC100_59_94_PAL:
                    container.System = new SdtiSystemItem(container);
                    container.Picture = new DvPictureItem(container);
                    container.Picture.Coding = UL.DV_BASED_100_720P60_PICTURE_CODING;
                    container.Sound = new AesSoundItem(container);
                    break;
                case VideoFormat.DVC100_50_PAL:
                    container.System = new SdtiSystemItem(container);
                    container.Picture = new DvPictureItem(container);
                    container.Picture.Coding = UL.DV_BASED_100_720P50_PICTURE_CODING;
                    container.Sound = new AesSoundItem(container);
                    break;
                case VideoFormat.IMX30_525:
                    container.System = new SdtiSystemItem(container);
                    container.Picture = new D10PictureItem(container);
                    container.Picture.Coding = UL.D10_30_525_PICTURE_CODING;
                    container.Sound = new D10AesSoundItem(container);
                    break;
                case VideoFormat.IMX30_625:
                    container.System = new SdtiSystemItem(container);
                    container.Picture = new D10PictureItem(container);
                    container.Picture.Coding = UL.D10_30_625_PICTURE_CODING;
                    container.Sound = new D10AesSoundItem(container);
                    break;
                // For VC3 the coding depends on vertical resolution. Any resolution outside i1080,
                // p1080 and p720 returns null even though SupportsVideo accepted the format.
                case VideoFormat.Y422_P10:
                    container.KeyAlignmentGrid = 0;
                    container.System = new SystemScheme1Item(container);
                    container.Picture = new Vc3PictureItem(container);
                    container.Sound = new BwfSoundItem(container);
                    switch(presentation.VerticalResolution)
                    {
                        case(VerticalResolution.i1080):
                            container.Picture.Coding = UL.VC3_10_1080I_PICTURE_CODING;
                            break;
                        case(VerticalResolution.p1080):
                            container.Picture.Coding = UL.VC3_10_1080P_PICTURE_CODING;
                            break;
                        case(VerticalResolution.p720):
                            container.Picture.Coding = UL.VC3_10_720P_PICTURE_CODING;
                            break;
                        default:
                            return null;
                    }
                    break;
                case VideoFormat.YUV422_P8:
                    container.KeyAlignmentGrid = 0;
                    container.System = new SystemScheme1Item(container);
                    container.Picture = new Vc3PictureItem(container);
                    container.Sound = new BwfSoundItem(container);
                    switch (presentation.VerticalResolution)
                    {
                        case (VerticalResolution.i1080):
                            container.Picture.Coding = UL.VC3_8H_1080I_PICTURE_CODING;
                            break;
                        case (VerticalResolution.p1080):
                            container.Picture.Coding = UL.VC3_8H_1080P_PICTURE_CODING;
                            break;
                        case (VerticalResolution.p720):
                            container.Picture.Coding = UL.VC3_8H_720P_PICTURE_CODING;
                            break;
                        default:
                            return null;
                    }
                    break;
                case VideoFormat.Y422_P8:
                    container.KeyAlignmentGrid = 0;
                    container.System = new SystemScheme1Item(container);
                    container.Picture = new Vc3PictureItem(container);
                    container.Sound = new BwfSoundItem(container);
                    switch (presentation.VerticalResolution)
                    {
                        case (VerticalResolution.i1080):
                            // Only Y422_P8 at i1080 also branches on width: A1440 and S1920 get
                            // different codings, and any other width returns null.
                            switch (presentation.HorizontalResolution)
                            {
                                case (HorizontalResolution.A1440):
                                    container.Picture.Coding = UL.VC3_8S_TR_1080I_PICTURE_CODING;
                                    break;
                                case (HorizontalResolution.S1920):
                                    container.Picture.Coding = UL.VC3_8S_1080I_PICTURE_CODING;
                                    break;
                                default:
                                    return null;
                            }
                            break;
                        case (VerticalResolution.p1080):
                            container.Picture.Coding = UL.VC3_8S_1080P_PICTURE_CODING;
                            break;
                        case (VerticalResolution.p720):
                            container.Picture.Coding = UL.VC3_8S_720P_PICTURE_CODING;
                            break;
                        default:
                            return null;
                    }
                    break;
                // Y422_P12 has a coding only for p1080; every other vertical resolution returns
                // null.
                case VideoFormat.Y422_P12:
                    container.KeyAlignmentGrid = 0;
                    container.System = new SystemScheme1Item(container);
                    container.Picture = new Vc3PictureItem(container);
                    container.Sound = new BwfSoundItem(container);
                    switch (presentation.VerticalResolution)
                    {
                        case (VerticalResolution.p1080):
                            container.Picture.Coding = UL.VC3_8L_1080P_PICTURE_CODING;
                            break;
                        default:
                            return null;
                    }
                    break;
                case VideoFormat.Raw_Video:
                    container.System = new SdtiSystemItem(container);
                    // The only picture item built with explicit timing and dimensions. The
                    // presentation values are cast to Int32 and UInt32 before they are passed in.
                    container.Picture = new UncompresssedPictureItem(container,
                        (Int32)presentation.TimeScale, 
                        (Int32)presentation.FrameDuration, 
                        (UInt32)presentation.Width, 
                        (UInt32)presentation.Height, 
                        (UInt32)presentation.DisplayWidth, 
                        (UInt32)presentation.DisplayHeight);
                    container.Picture.Coding = UL.UNCOMPRESSED_PICTURE_CODING;
                    container.Sound = new AesSoundItem(container);
                    break;
                case VideoFormat.AVC_Intra:
                    container.KeyAlignmentGrid = 0;
                    container.System = new SystemScheme1Item(container);
                    container.Picture = new AvcPictureItem(container);
                    container.Sound = new BwfSoundItem(container);
                    // Rounding makes NTSC-style rates match the literal comparisons below. For
                    // example, 30000/1001 = 29.97002997... rounds to 29.97.
                    double frameRate = Math.Round(presentation.FrameRate, 2);
                    switch (presentation.VerticalResolution)
                    {
                        case (VerticalResolution.i1080):
                            switch (presentation.HorizontalResolution)
                            {
                                case (HorizontalResolution.A1440):
                                    // Frame rates are rounded to two decimals before comparing, so
                                    // only 29.97 and 25.0 match. Any other rate returns null, and
                                    // no writer is created.
                                    if (frameRate == 29.97) 
                                        container.Picture.Coding = UL.AVC_INTRA_50_1080I60_PICTURE_CODING;
                                    else if (frameRate == 25.0) 
                                        container.Picture.Coding = UL.AVC_INTRA_50_1080I50_PICTURE_CODING;
                                    else
                                        return null;
                                    break;
                                case (HorizontalResolution.S1920):
                                    if (frameRate == 29.97) 
                                        container.Picture.Coding = UL.AVC_INTRA_100_1080I60_PICTURE_CODING;
                                    else if (frameRate == 25.0) 
                                        container.Picture.Coding = UL.AVC_INTRA_100_1080I50_PICTURE_CODING;
                                    else
                                        return null;
                                    break;
                                default:
                                    return null;
                            }
                            break;
                        // Progressive 1080 accepts the same two rates as interlaced 1080 but
                        // selects the P30 and P25 codings; the width again chooses between the 50
                        // and 100 variants.
                        case (VerticalResolution.p1080):
                            switch (presentation.HorizontalResolution)
                            {
                                case (HorizontalResolution.A1440):
                                    if (frameRate == 29.97) 
                                        container.Picture.Coding = UL.AVC_INTRA_50_1080P30_PICTURE_CODING;
                                    else if (frameRate == 25.0) 
                                        container.Picture.Coding = UL.AVC_INTRA_50_1080P25_PICTURE_CODING;
                                    else
                                        return null;
                                    break;
                                case (HorizontalResolution.S1920):
                                    if (frameRate == 29.97) 
                                        container.Picture.Coding = UL.AVC_INTRA_100_1080P30_PICTURE_CODING;
                                    else if (frameRate == 25.0) 
                                        container.Picture.Coding = UL.AVC_INTRA_100_1080P25_PICTURE_CODING;
                                    else
                                        return null;
                                    break;
                                default:
                                    return null;
                            }
                            break;
                        // At 720p the widths checked are A960 and S1280, and the rates are 59.94
                        // and 50.0.
                        case (VerticalResolution.p720):
                            switch (presentation.HorizontalResolution)
                            {
                                case (HorizontalResolution.A960):
                                    // Same rounded comparison as the 1080 cases: only 59.94 and 50.0
                                    // select a coding here, and other rates return null.
                                    if (frameRate == 59.94)
                                        container.Picture.Coding = UL.AVC_INTRA_50_720P60_PICTURE_CODING;
                                    else if (frameRate == 50.0)
                                        container.Picture.Coding = UL.AVC_INTRA_50_720P50_PICTURE_CODING;
                                    else
                                        return null;
                                    break;
                                case (HorizontalResolution.S1280):
                                    if (frameRate == 59.94) 
                                        container.Picture.Coding = UL.AVC_INTRA_100_720P60_PICTURE_CODING;
                                    else if (frameRate == 50.0) 
                                        container.Picture.Coding = UL.AVC_INTRA_100_720P50_PICTURE_CODING;
                                    else
                                        return null;
                                    break;
                                default:
                                    return null;
                            }
                            break;
                        default:
                            return null;
                    }
                    break;
                default:
                    return null;
            }

            // The edit rate is time scale over frame duration. For example, a TimeScale of 30000
            // with a FrameDuration of 1001 gives 30000/1001, and the Int32 casts drop any
            // fractional part of either value.
            container.EditRate = new Rational((Int32)presentation.TimeScale, (Int32)presentation.FrameDuration);
            // Only A720-wide presentations get an explicit 16:9 aspect ratio. For every other
            // width the picture item's own default aspect ratio is left in place.
            if (presentation.HorizontalResolution == HorizontalResolution.A720)
            {
                container.Picture.AspectRatio = new Rational(16, 9);
            }

            // The sound item gets the presentation's overall format and channel count, while the
            // channel codings below are built per track.
            container.Sound.AudioFormat = presentation.AudioFormat;
            container.Sound.Channels = presentation.Channels;
            // Adds one coding UL per channel, walking tracks in order. For example, a mono PCM
            // track followed by a 2-channel Dolby_E track gives [uncompressed, Dolby E, Dolby E].
            for (Int32 i = 0; i < presentation.AudioTracks.Count; i++)
            {
                for (Int32 j = 0; j < presentation.AudioTracks[i].Channels; j++)
                {
                    Presentation.AudioTrack t = presentation.AudioTracks[i];
                    AudioFormat af = t.Format;
                    if (af == AudioFormat.Dolby_E)
                    {
                        container.Sound.ChannelCoding.Add(UL.DOLBY_E_COMPRESSED_AUDIO);
                    }
                    else
                    {
                        container.Sound.ChannelCoding.Add(UL.UNCOMPRESSED_SOUND_CODING_UNDEFINED_SOURCE);
                    }
                }
            }

            // VANC wins when both are set, and no data item is attached when neither is positive.
            // For VBI, VbiLineCount 2 gives 2 * 2 * 820 = 3280 bytes; a positive VbiLine with a
            // count of 0 gives a frame size of 0.
            if (vancSize > 0)
            {
                container.Data = new AncDataItem(container);
                container.Data.FrameSize = vancSize;
            }
            else if (vbiLine > 0)
            {
                container.Data = new VbiDataItem(container, vbiLine, vbiLineCount);
                container.Data.FrameSize = vbiLineCount * 2 * 820;
            }
            // The item setup above has already run, so an unrecognised Style still builds the
            // container before returning null.
            if (style == MxfGenericContainerWriter.Open)
            {
                return new MxfOpenGenericContainerWriter(this, container, clip, start, duration);
            }
            else if (style == MxfGenericContainerWriter.Closed)
            {
                return new MxfClosedGenericContainerWriter(this, container, clip, start, duration);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// The reader is created the same way for both open and closed files. Style, VancSize and
        /// the VBI settings are not consulted when reading.
        /// </summary>
        public override Obratia.Soa.Pipeline.Reader GetReader(Clip clip)
        {
            return new MxfGenericContainerReader(this, clip);
        }
    }
}
