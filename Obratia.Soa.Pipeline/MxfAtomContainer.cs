using System;
using System.IO;
using System.ComponentModel;
using System.Collections.Generic;

using Obratia.Soa.Media;
using Obratia.Soa.Media.Avid;
using Obratia.Soa.Media.Mxf;

using Obratia.Soa.Net;
using Obratia.Soa.Vocabulary;


namespace Obratia.Soa.Pipeline
{
    [Obratia.Soa.Vocabulary.CollectionIdentifier(
        "24B986B6-6771-4d00-A5CF-E38B739471D5"
    )]
    public class MxfAtomContainer : Container
    {
        public static string DisplayName => "MXF (OP-Atom)";
        /// <summary>
        /// Starts as MxfAtomWriter.Open and keeps that value until the Style setter or SetContainer
        /// replaces it. GetContainer publishes whatever value is current.
        /// </summary>
        private Guid style = MxfAtomWriter.Open;
        /// <summary>
        /// Size handed to the ancillary data writer. In GetWriter any value above zero turns that
        /// writer on, so setting this to 0 or a negative number means no data atom is produced.
        /// </summary>
        private int vancSize = 1024;

        public MxfAtomContainer() : base()
        {
            // Binds direct-attached storage to this container through the inherited storage field.
            // GetWriterStream, called by the stream helpers below, runs against that base state.
            storage = new DirectAttachedStorage(this);
        }

        public override string Name => DisplayName;

        public override string Extension => "mxf";

        /// <summary>
        /// GetContainer and SetContainer find this GUID with PropertyIdentifierAttribute.FromType
        /// on the runtime type and the literal "Style", so that literal must keep matching this
        /// property's name.
        /// </summary>
        [Obratia.Soa.Vocabulary.PropertyIdentifier(
            "F95BF324-6C98-49c5-A79F-ED2E0014FDD4"
        )]
        public virtual Guid Style
        {
            get => style;
            set => style = value;
        }

        /// <summary>
        /// Resolved the same way as Style, using the literal "VancSize". The same GUID therefore
        /// serves as the key when the value is written out and when it is read back.
        /// </summary>
        [Obratia.Soa.Vocabulary.PropertyIdentifier(
            "EA763ABE-6D56-4938-8E39-9809F4781108"
        )]
        public virtual int VancSize
        {
            get => vancSize;
            set => vancSize = value;
        }

        /// <summary>
        /// The decision rests only on format; the horizontal, vertical and rate arguments are never
        /// read. GetWriter can therefore still return null for an accepted format, for example
        /// DNXHD440 at 720p or AVCIntra50 at a rate other than 29.97, 25, 59.94 or 50.
        /// </summary>
        public override bool SupportsVideo(
            VideoFormat format, HorizontalResolution horizontal,
            VerticalResolution vertical, double rate
        )
        {
            switch (format)
            {
                case VideoFormat.IEC_DV25:
                case VideoFormat.IEC_DV25_625_50:
                case VideoFormat.DVCPRO25:
                case VideoFormat.DVCPRO_625_50:
                case VideoFormat.DVCPRO50:
                case VideoFormat.DVCPRO50_625_50:
                case VideoFormat.DVCPROHD:
                case VideoFormat.DVCPROHD_1080i_50:
                case VideoFormat.DVCPROHD_1080p_30:
                case VideoFormat.DVCPROHD_1080p_25:
                case VideoFormat.DVCPROHD_720p_60:
                case VideoFormat.DVCPROHD_720p_50:
                    return true;

                case VideoFormat.IMX30_SD_525:
                case VideoFormat.IMX30_SD_625:
                case VideoFormat.IMX40_SD_525:
                case VideoFormat.IMX40_SD_625:
                case VideoFormat.IMX50_SD_525:
                case VideoFormat.IMX50_SD_625:
                    return true;

                case VideoFormat.DNXHD120:
                case VideoFormat.DNXHD185:
                case VideoFormat.DNXHD220:
                case VideoFormat.DNXHD440:
                    return true;

                case VideoFormat.AVCIntra50:
                    return true;

                default:
                    return false;
            }
        }

        public override bool SupportsAudioTracks(List<Presentation.AudioTrack> audioTracks)
        {
            // Every track must be mono; an empty list is not supported and returns false.
            return audioTracks.Count > 0 && audioTracks.TrueForAll(t => t.Channels == 1);
        }

        /// <summary>
        /// Returns null when the presentation reports a frame size of 0, or when the format is
        /// outside the four families that SupportsVideo accepts. Otherwise the format family picks
        /// the profile type, built from the frame size, time scale and frame duration.
        /// </summary>
        public override RtpProfile GetVideoProfile(Presentation presentation)
        {
            int frameSize = presentation.FrameSize;

            if (frameSize == 0)
            {
                return null;
            }

            switch (presentation.VideoFormat)
            {
                case VideoFormat.IEC_DV25:
                case VideoFormat.IEC_DV25_625_50:
                case VideoFormat.DVCPRO25:
                case VideoFormat.DVCPRO_625_50:
                case VideoFormat.DVCPRO50:
                case VideoFormat.DVCPRO50_625_50:
                case VideoFormat.DVCPROHD:
                case VideoFormat.DVCPROHD_1080i_50:
                case VideoFormat.DVCPROHD_1080p_30:
                case VideoFormat.DVCPROHD_1080p_25:
                case VideoFormat.DVCPROHD_720p_60:
                case VideoFormat.DVCPROHD_720p_50:
                    return new DvcVideoProfile(
                        frameSize, presentation.TimeScale,
                        presentation.FrameDuration
                    );

                case VideoFormat.IMX30_SD_525:
                case VideoFormat.IMX30_SD_625:
                case VideoFormat.IMX40_SD_525:
                case VideoFormat.IMX40_SD_625:
                case VideoFormat.IMX50_SD_525:
                case VideoFormat.IMX50_SD_625:
                    // The aligned style and the 4096 value here match the ones GetWriter passes to
                    // ImxVideoFrame.GetFrameSize for the D10 atoms. The profile and the written
                    // frames are therefore sized by the same rule.
                    return new ImxVideoProfile(
                        frameSize, presentation.TimeScale,
                        presentation.FrameDuration, ImxVideoFrame.Style.Aligned,
                        4096
                    );

                case VideoFormat.DNXHD120:
                case VideoFormat.DNXHD185:
                case VideoFormat.DNXHD220:
                case VideoFormat.DNXHD440:
                    // The DNx and AVC branches read presentation.FrameSize again instead of the
                    // local copy. That is the value already checked against 0 above.
                    return new DnxVideoProfile(
                        presentation.FrameSize, presentation.TimeScale,
                        presentation.FrameDuration
                    );

                case VideoFormat.AVCIntra50:
                    return new AvcVideoProfile(
                        presentation.FrameSize,
                        presentation.TimeScale,
                        presentation.FrameDuration,
                        AvcVideoFrame.Style.Fixed
                    );

                default:
                    return null;
            }
        }

        /// <summary>
        /// Adds nothing to the base behaviour; audio profiles are chosen entirely by the inherited
        /// implementation.
        /// </summary>
        public override RtpProfile GetAudioProfile(Presentation presentation)
        {
            return base.GetAudioProfile(presentation);
        }

        /// <summary>
        ///     Returns a vocabulary container that describes
        ///     this container.
        /// </summary>
        /// <returns>Initialized vocabulary container.</returns>

        public override Obratia.Soa.Vocabulary.Container GetContainer()
        {
            // The base fills in the shared container fields first. This method then sets the
            // description and appends exactly two parameters, Style as a Guid and VancSize as an
            // int.
            Obratia.Soa.Vocabulary.Container container = base.GetContainer();

            container.Description = "SMPTE 390M OP-Atom Container";

            Guid identifier = PropertyIdentifierAttribute.FromType(
                GetType(), "Style"
            );

            // The value stored here is a snapshot of Style at the time of the call. Changing the
            // property later does not update a container that was already returned.
            Parameter parameter = container.AddParameter(identifier, typeof(Guid));

            parameter.Name = "Style";
            parameter.Value = Style;

            identifier = PropertyIdentifierAttribute.FromType(
                GetType(), "VancSize"
            );

            parameter = container.AddParameter(identifier, typeof(int));

            parameter.Name = "VancSize";
            parameter.Value = VancSize;

            return container;
        }

        /// <summary>
        ///     This is used to set the association between an
        ///     MxfAtomContainer instance and a Container instance.
        /// </summary>
        /// <param name="container">
        ///     Initialized container.
        /// </param>

        public override void SetContainer(
            Obratia.Soa.Vocabulary.Container container
        )
        {
            // Base settings are applied before the two local ones. A parameter missing from the
            // container leaves the current field value unchanged, so defaults survive a partial
            // container.
            base.SetContainer(container);

            Guid identifier = PropertyIdentifierAttribute.FromType(
                GetType(), "Style"
            );

            Parameter parameter = container[identifier];

            if (parameter != null)
            {
                // This is an unboxing cast, so a parameter whose value is not a boxed Guid throws
                // InvalidCastException here. The VancSize cast below behaves the same way for int.
                Style = (Guid)parameter.Value;
            }

            identifier = PropertyIdentifierAttribute.FromType(
                GetType(), "VancSize"
            );

            parameter = container[identifier];

            if (parameter != null)
            {
                VancSize = (int)parameter.Value;
            }
        }

        /// <summary>
        /// Builds every atom writer for one clip and returns them wrapped in a single
        /// MxfAtomWriter. It returns null, before SetClipPath is called or any writer is
        /// configured, whenever the format, raster or frame rate has no mapping.
        /// </summary>
        public override Writer GetWriter(
            Clip clip, TimeCode start, int duration
        )
        {
            Presentation presentation = clip.Engine.Presentation;
            // One UMID slot for each audio channel plus two more. For example, a four-channel
            // presentation gets six fresh UMIDs on every call. The same array goes to the picture,
            // sound and ancillary writers, so they all refer to the same set of source packages.
            UMID[] sourcePackageIdentifier = new UMID[2 + presentation.Channels];

            for (int i = 0; i < sourcePackageIdentifier.Length; i++)
            {
                sourcePackageIdentifier[i] = UMID.NewUMID();
            }

            UMID materialPackageIdentifier = UMID.NewUMID();
            // Decided once, here. It controls both whether the ancillary writer exists and the
            // HasAncillaryData flag on every writer.
            bool isAnc = vancSize > 0;

            PictureAtomWriter pictureWriter = null;

            switch (presentation.VideoFormat)
            {
                // Every DV and DVCPRO format uses the same DV picture writer and differs only in
                // the coding label assigned after it.
                case VideoFormat.IEC_DV25:
                    pictureWriter = new DvPictureAtomWriter(
                        sourcePackageIdentifier, materialPackageIdentifier
                    );
                    pictureWriter.Coding = UL.IEC_DV_25_525_PICTURE_CODING;
                    break;

                case VideoFormat.IEC_DV25_625_50:
                    pictureWriter = new DvPictureAtomWriter(
                        sourcePackageIdentifier, materialPackageIdentifier
                    );
                    pictureWriter.Coding = UL.IEC_DV_25_625_PICTURE_CODING;
                    break;

                case VideoFormat.DVCPRO25:
                    pictureWriter = new DvPictureAtomWriter(
                        sourcePackageIdentifier, materialPackageIdentifier
                    );
                    pictureWriter.Coding = UL.DV_BASED_25_525_PICTURE_CODING;
                    break;

                case VideoFormat.DVCPRO_625_50:
                    pictureWriter = new DvPictureAtomWriter(
                        sourcePackageIdentifier, materialPackageIdentifier
                    );
                    pictureWriter.Coding = UL.DV_BASED_25_625_PICTURE_CODING;
                    break;

                case VideoFormat.DVCPRO50:
                    pictureWriter = new DvPictureAtomWriter(
                        sourcePackageIdentifier, materialPackageIdentifier
                    );
                    pictureWriter.Coding = UL.DV_BASED_50_525_PICTURE_CODING;
                    break;

                case VideoFormat.DVCPRO50_625_50:
                    pictureWriter = new DvPictureAtomWriter(
                        sourcePackageIdentifier, materialPackageIdentifier
                    );
                    pictureWriter.Coding = UL.DV_BASED_50_625_PICTURE_CODING;
                    break;

                // DVCPROHD and DVCPROHD_1080p_30 share the 1080i60 coding, and the two 50 Hz 1080
                // variants below share the 1080i50 coding.
                case VideoFormat.DVCPROHD:
                case VideoFormat.DVCPROHD_1080p_30:
                    pictureWriter = new DvPictureAtomWriter(
                        sourcePackageIdentifier, materialPackageIdentifier
                    );
                    pictureWriter.Coding = UL.DV_BASED_100_1080I60_PICTURE_CODING;
                    break;

                case VideoFormat.DVCPROHD_1080i_50:
                case VideoFormat.DVCPROHD_1080p_25:
                    pictureWriter = new DvPictureAtomWriter(
                        sourcePackageIdentifier, materialPackageIdentifier
                    );
                    pictureWriter.Coding = UL.DV_BASED_100_1080I50_PICTURE_CODING;
                    break;

                case VideoFormat.DVCPROHD_720p_60:
                    pictureWriter = new DvPictureAtomWriter(
                        sourcePackageIdentifier, materialPackageIdentifier
                    );
                    pictureWriter.Coding = UL.DV_BASED_100_720P60_PICTURE_CODING;
                    break;

                case VideoFormat.DVCPROHD_720p_50:
                    pictureWriter = new DvPictureAtomWriter(
                        sourcePackageIdentifier, materialPackageIdentifier
                    );
                    pictureWriter.Coding = UL.DV_BASED_100_720P50_PICTURE_CODING;
                    break;

                // IMX formats go to the D10 writer, which gets both a coding label and an explicit
                // fixed frame size.
                case VideoFormat.IMX30_SD_525:
                    pictureWriter = new D10PictureAtomWriter(
                        sourcePackageIdentifier, materialPackageIdentifier
                    );
                    pictureWriter.Coding = UL.D10_30_525_PICTURE_CODING;
                    // Each IMX variant gets a fixed frame size computed from its own size with
                    // the aligned style and 4096; the first argument is 0 in every case.
                    pictureWriter.FrameSize = ImxVideoFrame.GetFrameSize(
                        0, ImxVideoFrame.Q30i60, ImxVideoFrame.Style.Aligned,
                        4096
                    );
                    break;

                case VideoFormat.IMX30_SD_625:
                    pictureWriter = new D10PictureAtomWriter(
                        sourcePackageIdentifier, materialPackageIdentifier
                    );
                    pictureWriter.Coding = UL.D10_30_625_PICTURE_CODING;
                    pictureWriter.FrameSize = ImxVideoFrame.GetFrameSize(
                        0, ImxVideoFrame.Q30i50, ImxVideoFrame.Style.Aligned,
                        4096
                    );
                    break;

                case VideoFormat.IMX40_SD_525:
                    pictureWriter = new D10PictureAtomWriter(
                        sourcePackageIdentifier, materialPackageIdentifier
                    );
                    pictureWriter.Coding = UL.D10_40_525_PICTURE_CODING;
                    pictureWriter.FrameSize = ImxVideoFrame.GetFrameSize(
                        0, ImxVideoFrame.Q40i60, ImxVideoFrame.Style.Aligned,
                        4096
                    );
                    break;

                case VideoFormat.IMX40_SD_625:
                    pictureWriter = new D10PictureAtomWriter(
                        sourcePackageIdentifier, materialPackageIdentifier
                    );
                    pictureWriter.Coding = UL.D10_40_625_PICTURE_CODING;
                    pictureWriter.FrameSize = ImxVideoFrame.GetFrameSize(
                        0, ImxVideoFrame.Q40i50, ImxVideoFrame.Style.Aligned,
                        4096
                    );
                    break;

                case VideoFormat.IMX50_SD_525:
                    pictureWriter = new D10PictureAtomWriter(
                        sourcePackageIdentifier, materialPackageIdentifier
                    );
                    pictureWriter.Coding = UL.D10_50_525_PICTURE_CODING;
                    pictureWriter.FrameSize = ImxVideoFrame.GetFrameSize(
                        0, ImxVideoFrame.Q50i60, ImxVideoFrame.Style.Aligned,
                        4096
                    );
                    break;

                case VideoFormat.IMX50_SD_625:
                    pictureWriter = new D10PictureAtomWriter(
                        sourcePackageIdentifier, materialPackageIdentifier
                    );
                    pictureWriter.Coding = UL.D10_50_625_PICTURE_CODING;
                    pictureWriter.FrameSize = ImxVideoFrame.GetFrameSize(
                        0, ImxVideoFrame.Q50i50, ImxVideoFrame.Style.Aligned,
                        4096
                    );
                    break;

                // DNxHD writers are configured through SetContainer with an essence container
                // label instead of a Coding value. The vertical resolution picks the label, and
                // any raster outside the listed cases returns null.
                case VideoFormat.DNXHD120:
                    {
                        pictureWriter = new DnxHdPictureAtomWriter(
                            sourcePackageIdentifier, materialPackageIdentifier
                        );

                        // The as-cast cannot yield null here because the object was just created
                        // as a DnxHdPictureAtomWriter. It exists only to reach SetContainer.
                        DnxHdPictureAtomWriter dnxWriter = pictureWriter as
                            DnxHdPictureAtomWriter;

                        switch (presentation.VerticalResolution)
                        {
                            case VerticalResolution.i1080:
                                dnxWriter.SetContainer(
                                    UL.AVID_DNXHD_10_1080I_ESSENCE_CONTAINER
                                );
                                break;

                            case VerticalResolution.p1080:
                                dnxWriter.SetContainer(
                                    UL.AVID_DNXHD_10_1080P_ESSENCE_CONTAINER
                                );
                                break;

                            case VerticalResolution.p720:
                                dnxWriter.SetContainer(
                                    UL.AVID_DNXHD_10_720P_ESSENCE_CONTAINER
                                );
                                break;

                            default:
                                return null;
                        }

                        break;
                    }

                case VideoFormat.DNXHD185:
                    {
                        pictureWriter = new DnxHdPictureAtomWriter(
                            sourcePackageIdentifier, materialPackageIdentifier
                        );

                        var dnxWriter = pictureWriter as DnxHdPictureAtomWriter;

                        switch (presentation.VerticalResolution)
                        {
                            case VerticalResolution.i1080:
                                dnxWriter.SetContainer(
                                    UL.AVID_DNXHD_8H_1080I_ESSENCE_CONTAINER
                                );
                                break;

                            case VerticalResolution.p1080:
                                dnxWriter.SetContainer(
                                    UL.AVID_DNXHD_8H_1080P_ESSENCE_CONTAINER
                                );
                                break;

                            case VerticalResolution.p720:
                                dnxWriter.SetContainer(
                                    UL.AVID_DNXHD_8H_720P_ESSENCE_CONTAINER
                                );
                                break;

                            default:
                                return null;
                        }

                        break;
                    }

                case VideoFormat.DNXHD220:
                    {
                        pictureWriter = new DnxHdPictureAtomWriter(
                            sourcePackageIdentifier, materialPackageIdentifier
                        );

                        var dnxWriter = pictureWriter as DnxHdPictureAtomWriter;

                        switch (presentation.VerticalResolution)
                        {
                            // Only DNXHD220 splits 1080i by width: A1440 selects the TR container,
                            // S1920 selects the full-width one, and any other width returns null.
                            case VerticalResolution.i1080:
                                {
                                    var horizontal =
                                        presentation.HorizontalResolution;

                                    switch (horizontal)
                                    {
                                        case HorizontalResolution.A1440:
                                            dnxWriter.SetContainer(UL.AVID_DNXHD_8S_TR_1080I_ESSENCE_CONTAINER);
                                            break;

                                        case HorizontalResolution.S1920:
                                            dnxWriter.SetContainer(UL.AVID_DNXHD_8S_1080I_ESSENCE_CONTAINER);
                                            break;

                                        default:
                                            return null;
                                    }
                                    break;
                                }

                            case VerticalResolution.p1080:
                                dnxWriter.SetContainer(
                                    UL.AVID_DNXHD_8S_1080P_ESSENCE_CONTAINER
                                );
                                break;

                            case VerticalResolution.p720:
                                dnxWriter.SetContainer(
                                    UL.AVID_DNXHD_8S_720P_ESSENCE_CONTAINER
                                );
                                break;

                            default:
                                return null;
                        }

                        break;
                    }

                case VideoFormat.DNXHD440:
                    {
                        pictureWriter = new DnxHdPictureAtomWriter(
                            sourcePackageIdentifier, materialPackageIdentifier
                        );

                        var dnxWriter = pictureWriter as DnxHdPictureAtomWriter;

                        // DNXHD440 maps only progressive 1080; 1080i and 720p both fall through to
                        // null.
                        switch (presentation.VerticalResolution)
                        {
                            case VerticalResolution.p1080:
                                dnxWriter.SetContainer(
                                    UL.AVID_DNXHD_8L_1080P_ESSENCE_CONTAINER
                                );
                                break;

                            default:
                                return null;
                        }

                        break;
                    }

                case VideoFormat.AVCIntra50:
                {
                    pictureWriter = new AvcPictureAtomWriter(
                        sourcePackageIdentifier, materialPackageIdentifier
                    );
                    // Example of the rounding: a rate of 30000/1001, about 29.97003, becomes 29.97
                    // and matches the literal below, while 24 becomes 24 and falls through to
                    // null.
                    double frameRate = Math.Round(presentation.FrameRate, 2);

                    // In each raster the width chooses the label family: A1440 or A960 selects
                    // AVC_INTRA_50 codings, and S1920 or S1280 selects AVC_INTRA_100 codings.
                    switch (presentation.VerticalResolution)
                    {
                        case VerticalResolution.i1080:
                        {
                            HorizontalResolution horizontal;

                            horizontal = presentation.HorizontalResolution;

                            switch (horizontal)
                            {
                                case HorizontalResolution.A1440:
                                    // Frame rates are rounded to two decimals before comparing, so
                                    // only 29.97 and 25 pick a coding. Any other rate returns null,
                                    // and no writer is built.
                                    if (frameRate == 29.97)
                                    {
                                        pictureWriter.Coding = UL.AVC_INTRA_50_1080I60_PICTURE_CODING;
                                    }
                                    else if (frameRate == 25)
                                    {
                                        pictureWriter.Coding = UL.AVC_INTRA_50_1080I50_PICTURE_CODING;
                                    }
                                    else
                                    {
                                        return null;
                                    }
                                    break;

                                case HorizontalResolution.S1920:
                                    if (frameRate == 29.97)
                                    {
                                        pictureWriter.Coding = UL.AVC_INTRA_100_1080I60_PICTURE_CODING;
                                    }
                                    else if (frameRate == 25)
                                    {
                                        pictureWriter.Coding = UL.AVC_INTRA_100_1080I50_PICTURE_CODING;
                                    }
                                    else
                                    {
                                        return null;
                                    }
                                    break;

                                default:
                                    return null;
                            }
                            break;
                        }

                        case VerticalResolution.p1080:
                        {
                            HorizontalResolution horizontal;

                            horizontal = presentation.HorizontalResolution;

                            switch (horizontal)
                            {
                                case HorizontalResolution.A1440:
                                    if (frameRate == 29.97)
                                    {
                                        pictureWriter.Coding = UL.AVC_INTRA_50_1080P30_PICTURE_CODING;
                                    }
                                    else if (frameRate == 25)
                                    {
                                        pictureWriter.Coding = UL.AVC_INTRA_50_1080P25_PICTURE_CODING;
                                    }
                                    else
                                    {
                                        return null;
                                    }
                                    break;

                                case HorizontalResolution.S1920:
                                    if (frameRate == 29.97)
                                    {
                                        pictureWriter.Coding = UL.AVC_INTRA_100_1080P30_PICTURE_CODING;
                                    }
                                    else if (frameRate == 25)
                                    {
                                        pictureWriter.Coding = UL.AVC_INTRA_100_1080P25_PICTURE_CODING;
                                    }
                                    else
                                    {
                                        return null;
                                    }
                                    break;

                                default:
                                    return null;
                            }
                            break;
                        }

                        // For 720p the accepted rates are 59.94 and 50 rather than 29.97 and 25.
                        case VerticalResolution.p720:
                        {
                            switch (presentation.HorizontalResolution)
                            {
                                case HorizontalResolution.A960:
                                    if (frameRate == 59.94)
                                    {
                                        pictureWriter.Coding = UL.AVC_INTRA_50_720P60_PICTURE_CODING;
                                    }
                                    else if (frameRate == 50)
                                    {
                                        pictureWriter.Coding = UL.AVC_INTRA_50_720P50_PICTURE_CODING;
                                    }
                                    else
                                    {
                                        return null;
                                    }
                                    break;

                                case HorizontalResolution.S1280:
                                    if (frameRate == 59.94)
                                    {
                                        pictureWriter.Coding = UL.AVC_INTRA_100_720P60_PICTURE_CODING;
                                    }
                                    else if (frameRate == 50)
                                    {
                                        pictureWriter.Coding = UL.AVC_INTRA_100_720P50_PICTURE_CODING;
                                    }
                                    else
                                    {
                                        return null;
                                    }
                                    break;

                                default:
                                    return null;

                            }
                            break;
                        }

                        default:
                            return null;
                    }

                    break;
                }
                default:
                    return null;
            }

            // Called only after a picture writer exists, and before clip.Path is read for the
            // writer name below, so the name comes from the path this call establishes.
            SetClipPath(clip);

            // Only the file name without its extension is kept; for example, a clip path ending in
            // clip.mxf gives the name "clip". The sound and data writers copy this name.
            pictureWriter.Name = System.IO.Path.GetFileNameWithoutExtension(
                clip.Path
            );

            pictureWriter.Tape = clip.Tape;
            // The edit rate is the time scale over the frame duration, for example 30000/1001. The
            // alternate rate is the audio sample rate over 1, for example 48000/1.
            pictureWriter.EditRate = new Rational(
                ((int)presentation.TimeScale),
                (int)presentation.FrameDuration
            );
            pictureWriter.StartingTimeCode = start;
            pictureWriter.Duration = duration;
            pictureWriter.Channels = presentation.Channels;
            pictureWriter.Alternate.EditRate = new Rational(
                presentation.SampleRate, 1
            );
            pictureWriter.HasAncillaryData = isAnc;

            SoundAtomWriter[] soundWriters = new SoundAtomWriter[
                presentation.Channels
            ];

            // Builds one writer per presentation channel, each constructed with its own channel
            // index and the shared UMIDs.
            for (int i = 0; i < soundWriters.Length; i++)
            {
                soundWriters[i] = new SoundAtomWriter(
                    i, sourcePackageIdentifier, materialPackageIdentifier
                );

                // Identifier, name and tape come from the picture writer, so every atom of the
                // clip carries the same values.
                soundWriters[i].Identifier = pictureWriter.Identifier;
                soundWriters[i].Name = pictureWriter.Name;
                soundWriters[i].Tape = pictureWriter.Tape;

                soundWriters[i].EditRate = new Rational(
                    presentation.SampleRate, 1
                );

                soundWriters[i].StartingTimeCode = start;
                // Sound atoms run on the sample clock, so the frame count is converted to samples.
                // Their alternate edit rate is the picture frame rate, the reverse of the picture
                // writer's settings.
                soundWriters[i].Duration = presentation.FramesToSamples(
                    duration
                );

                soundWriters[i].AudioFormat = presentation.AudioFormat;
                soundWriters[i].Channels = presentation.Channels;

                soundWriters[i].Alternate.EditRate = pictureWriter.EditRate;
                soundWriters[i].HasAncillaryData = isAnc;
            }

            // A running index across all tracks, in track order, so each channel of each track
            // lands on consecutive sound writers. For example, two stereo tracks would fill
            // writers 0 to 3.
            int x = 0;

            for (int i = 0; i < presentation.AudioTracks.Count; i++)
            {
                for (int j = 0; j < presentation.AudioTracks[i].Channels; j++)
                {
                    // Each channel is first given the uncompressed coding. Channels from a Dolby E
                    // track then have it replaced by the Dolby E label.
                    soundWriters[x].Coding = UL.UNCOMPRESSED_SOUND_CODING_UNDEFINED_SOURCE;

                    var track = presentation.AudioTracks[i];

                    if (track.Format == AudioFormat.DolbyE)
                    {
                        soundWriters[x].Coding = UL.DOLBY_E_COMPRESSED_AUDIO;
                    }

                    x += 1;
                }
            }

            // Remains null when VancSize is not positive, and in that case MxfAtomWriter receives
            // null for the data writer.
            AncillaryDataAtomWriter ancDataWriter = null;

            if (isAnc)
            {
                // The writer is built with the configured VANC size and the same UMID set. Its
                // timing mirrors the picture writer: frame edit rate, frame duration and a
                // sample-rate alternate.
                ancDataWriter = new AncillaryDataAtomWriter(
                    vancSize, sourcePackageIdentifier,
                    materialPackageIdentifier
                );

                ancDataWriter.Identifier = pictureWriter.Identifier;
                ancDataWriter.Name = pictureWriter.Name;
                ancDataWriter.Tape = pictureWriter.Tape;
                ancDataWriter.EditRate = new Rational(
                    ((int)presentation.TimeScale),
                    (int)presentation.FrameDuration
                );
                ancDataWriter.StartingTimeCode = start;
                ancDataWriter.Duration = duration;
                ancDataWriter.Channels = presentation.Channels;
                ancDataWriter.Alternate.EditRate = new Rational(
                    presentation.SampleRate, 1
                );
                ancDataWriter.HasAncillaryData = isAnc;
            }

            return new MxfAtomWriter(
                this, pictureWriter, ancDataWriter,
                soundWriters, clip, start, duration
            );
        }

        /// <summary>
        /// The video atom is written to the clip path unchanged.
        /// </summary>
        public string GetVideoPath(Clip clip)
        {
            return clip.Path;
        }

        /// <summary>
        /// Appends "D" to the base file name in the clip's directory; for example, clip.mxf becomes
        /// clipD.mxf.
        /// </summary>
        public string GetAncillaryDataPath(Clip clip)
        {
            string name = System.IO.Path.GetFileNameWithoutExtension(clip.Path);
            name = name + "D";
            var directory = System.IO.Path.GetDirectoryName(clip.Path);
            directory = System.IO.Path.Combine(directory, name);
            directory = directory + "." + Extension;

            return directory;
        }

        /// <summary>
        /// Appends the channel number padded to at least two digits: channel 3 of clip.mxf gives
        /// clip03.mxf, and channel 12 gives clip12.mxf.
        /// </summary>
        public string GetAudioPath(Clip clip, int channel)
        {
            string name = System.IO.Path.GetFileNameWithoutExtension(clip.Path);
            name = string.Format("{0}{1:D2}", name, channel);
            var directory = System.IO.Path.GetDirectoryName(clip.Path);
            directory = System.IO.Path.Combine(directory, name);
            directory = directory + "." + Extension;

            return directory;
        }

        /// <summary>
        /// Each stream helper pairs the path rule above with an essence type before calling the
        /// inherited GetWriterStream. Video uses the clip path, data uses the D-suffixed path and
        /// audio uses the channel-numbered path.
        /// </summary>
        public WriterStream GetVideoWriterStream(Writer writer)
        {
            return GetWriterStream(
                writer, GetVideoPath(writer.Clip),
                Obratia.Soa.Pipeline.StorageModel.EssenceType.Video
            );
        }

        public WriterStream GetAncillaryDataWriterStream(Writer writer)
        {
            return GetWriterStream(
                writer, GetAncillaryDataPath(writer.Clip),
                Obratia.Soa.Pipeline.StorageModel.EssenceType.Data
            );
        }

        /// <summary>
        /// The channel argument only selects the file name; the stream is tagged as Audio whichever
        /// channel is asked for.
        /// </summary>
        public WriterStream GetAudioWriterStream(Writer writer, int channel)
        {
            return GetWriterStream(
                writer, GetAudioPath(writer.Clip, channel),
                Obratia.Soa.Pipeline.StorageModel.EssenceType.Audio
            );
        }
    }
}
