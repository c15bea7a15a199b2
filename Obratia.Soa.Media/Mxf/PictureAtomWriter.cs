/*
 * Writes the MXF metadata for clips that hold a single picture track whose frames all have the
 * same byte size. The abstract PictureAtomWriter adds the shared material and source package
 * tracks, an index table with a constant edit-unit byte count, and a body-partition essence
 * container sized as Duration times FrameSize. Four subclasses each map a coding key to a
 * container, frame size and, for D10 and DV, an edit rate. DnxHd maps a container key instead.
 * Each subclass also builds a CDCI picture descriptor. Coding (or SetContainer for DnxHd) must be
 * set before the base writer calls these hooks, because the hooks read Container, FrameSize and
 * EditRate.
 */
using System;
using System.IO;

namespace Obratia.Soa.Media.Mxf
{
    /// <summary>
    /// Base for the picture writers: owns aspect ratio and frame size, and implements the track,
    /// index, container and essence hooks shared by every subclass, leaving Element, Container,
    /// Coding and the descriptor to subclasses.
    /// </summary>
    public abstract class PictureAtomWriter : OperationalPatternAtomWriter
    {
        /// <summary>
        /// Starts at 4:3 in the constructor; subclasses may replace it with 16:9.
        /// </summary>
        private Rational aspect;
        /// <summary>
        /// Bytes per frame; stays 0 until a subclass setter or caller assigns it, so index and
        /// container sizes read 0 before that.
        /// </summary>
        private int size;

        /// <summary>
        /// Passes both IDs to the base writer; only the aspect default is set here, so FrameSize
        /// and EditRate depend on a later Coding or SetContainer call.
        /// </summary>
        public PictureAtomWriter(UMID[] sourcePackageIDs,UMID tapeSourcePackageID)
            : base(sourcePackageIDs, tapeSourcePackageID)
        {
            aspect = new Rational(4, 3);
        }

        /// <summary>
        /// Virtual so subclasses with a fixed aspect can override it with an ignoring setter; those
        /// subclasses write through base.AspectRatio instead.
        /// </summary>
        public virtual Rational AspectRatio
        {
            get
            {
                return aspect;
            }
            set
            {
                aspect= value;
            }
        }

        /// <summary>
        /// Virtual for the same reason as AspectRatio: DV, VC-3 and DnxHd override it with a setter
        /// that does nothing, so only their own code, via base.FrameSize, can change the value.
        /// </summary>
        public virtual int FrameSize
        {
            get
            {
                return size;
            }
            set
            {
                size = value;
            }
        }

        /// <summary>
        /// Reports the first source package ID as the source linked from the material package, then
        /// adds the tracks through the base helper.
        /// </summary>
        protected override void AddMaterialPackageTracks(Segment header,MaterialPackage material,out UMID source)
        {
            // Indexes element 0, so the writer expects at least one source package ID.
            source=sourcePackageIDs[0];
            AddPackageTracks(header,material);
        }

        /// <summary>
        /// Adds one picture source-clip track, with track ID 1, to the source package and points it
        /// at track 1 of the tape source package.
        /// </summary>
        protected override void AddSourcePackageTracks(Segment header,SourcePackage source)
        {
            // The track number is packed from two bytes of the element key, each followed by 0x01.
            UL item = Element;

            // Worked example with made-up key bytes: item[13]=0x05 and Element[15]=0x02 give 0x05,
            // then 0x0501, 0x050102 and finally 0x05010201.
            UInt32 k= item[13];
            k <<= 8;
            k |= 0x01;

            k <<= 8;
            k |= Element[15];
            k <<= 8;
            k |= 0x01;

            // The clip starts at the starting timecode counted in frames, so the timeline origin
            // matches the tape timecode.
            long startTimecode=StartingTimeCode.TotalFrames;
            // Uses the subclass EditRate and the writer Duration, so the clip length is expressed
            // in frames at that rate.
            SourceClip clip=AddSourceClipTrack(header, source, 1, k, UL.PICTURE_ESSENCE_TRACK,EditRate ,Duration,startTimecode);
            // Links the clip to the tape source package rather than to the material package, so
            // the chain runs material to file source to tape.
            clip.SetSourcePackageUID(this.tapeSourcePackageID);
            clip.SetSourceTrackID(1);
        }

        /// <summary>
        /// Every frame has the same size, so the index only needs a single edit-unit byte count
        /// instead of per-frame entries.
        /// </summary>
        protected override void AddIndexTableItems(IndexTable table)
        {
            // Casts the int FrameSize to UInt32; a FrameSize of 0 (no coding set yet) is written
            // as 0.
            table.SetEditUnitByteCount((UInt32)this.FrameSize);
        }

        /// <summary>
        /// Only body partitions carry essence; header and footer partitions return early and do not
        /// reach the base method at all.
        /// </summary>
        protected override void AddEssenceContainer(Partition partition)
        {
            if (partition.Kind != PartitionKind.Body)
            {
                return;
            }

            // The base call runs first, and the container built below is then assigned to the
            // partition.
            base.AddEssenceContainer(partition);

            // Total essence bytes: for example 250 frames of D10 50 625 give 250 × 250000 =
            // 62,500,000.
            long size=Duration*this.FrameSize;

            // Bytes 14 and 16 of the key taken from Element are set to 0x01 before it is used as
            // the container element key.
            UL element = Element;
            element[14] = 0x01;
            element[16] = 0x01;

            // The container pairs the adjusted element key with the precomputed byte size.
            partition.EssenceContainer = new EssenceContainer(element, size);
        }

        /// <summary>
        /// Copies the first length bytes of buffer straight to the stream, with no per-frame
        /// wrapping added here.
        /// </summary>
        public override void WriteEssence(Stream stream,byte[] buffer,int length)
        {
            stream.Write(buffer,0,length);
        }
    }

    /// <summary>
    /// D10 writer: the Coding setter picks one of six container, frame-size and rate combinations,
    /// and the descriptor uses separate-field layout for both line standards.
    /// </summary>
    public class D10PictureAtomWriter : PictureAtomWriter
    {
        /// <summary>
        /// Bytes per frame for each D10 coding; the Coding setter assigns them to FrameSize, and
        /// D10 does not override FrameSize, so callers can still change it afterward.
        /// </summary>
        public const int D10_30_525 = 125125; // 125,125
        public const int D10_30_625 = 150000; // 150,000
        public const int D10_40_525 = 166833; // 166,833
        public const int D10_40_625 = 200000; // 200,000
        public const int D10_50_525 = 208541; // 208,541
        public const int D10_50_625 = 250000; // 250,000

        /// <summary>
        /// Both fields stay null until Coding is set; Container returns null before that.
        /// </summary>
        UL container;
        UL coding;

        
        public D10PictureAtomWriter(UMID[] umids,UMID tapeSourcePackageID)
            : base(umids,tapeSourcePackageID)
        {

        }

        /// <summary>
        /// Returns whatever the last accepted Coding chose.
        /// </summary>
        public override UL Container
        {
            get
            {
                return container;
            }
        }
        public override UL Element
        {
            get
            {
                return UL.MXF_GC_D10_CLIP_PICTURE_ELEMENT;
            }
        }

        /// <summary>
        /// Each accepted coding sets the container, frame size and edit rate together, so these
        /// three always match the last accepted coding.
        /// </summary>
        public override UL Coding
        {
            get
            {
                return coding;
            }

            set
            {
                // The field is stored before the match, so on an unknown key coding holds the
                // rejected value while container, FrameSize and EditRate keep their earlier
                // values.
                coding = value;
                // The three 525 codings use 30000/1001, about 29.97 frames per second.
                if (coding == UL.D10_50_525_PICTURE_CODING)
                {
                    container = UL.MXF_GC_D10_50_525_ESSENCE_CONTAINER;
                    base.FrameSize = D10_50_525;
                    EditRate = new Rational(30000, 1001);
                }
                else if (coding == UL.D10_40_525_PICTURE_CODING)
                {
                    container = UL.MXF_GC_D10_40_525_ESSENCE_CONTAINER;
                    base.FrameSize = D10_40_525;
                    EditRate = new Rational(30000, 1001);
                }
                else if (coding == UL.D10_30_525_PICTURE_CODING)
                {
                    container = UL.MXF_GC_D10_30_525_ESSENCE_CONTAINER;
                    base.FrameSize = D10_30_525;
                    EditRate = new Rational(30000, 1001);
                }
                else if (coding == UL.D10_50_625_PICTURE_CODING)
                {
                    container = UL.MXF_GC_D10_50_625_ESSENCE_CONTAINER;
                    base.FrameSize = D10_50_625;
                    // The three 625 codings use 2500/100, which is 25 frames per second.
                    EditRate = new Rational(2500, 100);
                }

                else if (coding == UL.D10_40_625_PICTURE_CODING)
                {
                    container = UL.MXF_GC_D10_40_625_ESSENCE_CONTAINER;
                    base.FrameSize = D10_40_625;
                    EditRate = new Rational(2500, 100);
                }

                else if (coding == UL.D10_30_625_PICTURE_CODING)
                {
                    container = UL.MXF_GC_D10_30_625_ESSENCE_CONTAINER;
                    base.FrameSize = D10_30_625;
                    EditRate = new Rational(2500, 100);
                }
                else
                {
                    // Any key other than the six D10 codings, including null, lands here.
                    throw new NotSupportedException();
                }
            }
        }

        /// <summary>
        /// Builds the CDCI descriptor from the current coding, adds it to the header and links the
        /// source package to it by instance UID.
        /// </summary>
        protected override void AddEssenceDescriptors(Segment header,SourcePackage source)
        {
            CDCIEssenceDescriptor descriptor = new CDCIEssenceDescriptor(UL.MXF_CDCI_PICTURE_ESSENCE_DESCRIPTOR);
            descriptor.Initialize(Timestamp);

            // A new UUID each call, so calling this twice adds two distinct descriptors.
            UUID uuid = UUID.NewUUID();
            descriptor.SetInstanceUID(uuid);

            descriptor.SetSampleRate(EditRate);
            descriptor.SetContainerDuration(Duration);
            descriptor.SetEssenceContainer(Container);
            descriptor.SetAspectRatio(AspectRatio);


            // For the 525 codings, display height 243 plus Y offset 13 equals the stored height of
            // 256.
            if (coding == UL.D10_30_525_PICTURE_CODING || coding == UL.D10_40_525_PICTURE_CODING || coding == UL.D10_50_525_PICTURE_CODING)
            {
                descriptor.SetFrameLayout(GenericPictureEssenceDescriptor.FrameLayout.SeparateFields);
                descriptor.SetStoredWidth(720);
                // Stored height 256 is larger than the display height; the display offset chooses
                // which lines are shown.
                descriptor.SetStoredHeight(256);
                descriptor.SetDisplayWidth(720);
                descriptor.SetDisplayHeight(243);
                descriptor.SetDisplayXOffset(0);
                descriptor.SetDisplayYOffset(13);
                descriptor.AddVideoLineMap(7);
                descriptor.AddVideoLineMap(270);
           }

            
            // For the 625 codings, display height 288 plus Y offset 16 equals the stored height of
            // 304. If coding matches neither group, both blocks are skipped and only the common
            // fields are written.
            if (coding == UL.D10_30_625_PICTURE_CODING || coding == UL.D10_40_625_PICTURE_CODING || coding==UL.D10_50_625_PICTURE_CODING)
            {
                descriptor.SetFrameLayout(GenericPictureEssenceDescriptor.FrameLayout.SeparateFields);
                descriptor.SetStoredWidth(720);
                descriptor.SetStoredHeight(304);
                descriptor.SetDisplayWidth(720);
                descriptor.SetDisplayHeight(288);
                descriptor.SetDisplayXOffset(0);
                descriptor.SetDisplayYOffset(16);
                descriptor.AddVideoLineMap(7);
                descriptor.AddVideoLineMap(320);
          }

            // These closing fields are written for every coding: 8-bit components with horizontal
            // subsampling 2 and vertical 1.
            descriptor.SetCaptureGamma(UL.ITU_BT709_TRANSFER_CHARACTERISTIC);
            descriptor.SetPictureEssenceCoding(coding);
            descriptor.SetComponentDepth(8);
            descriptor.SetHorizontalSubsampling(2);
            descriptor.SetVerticalSubsampling(1);


            // The descriptor goes into the header first, and its instance UID then becomes the
            // source package descriptor reference.
            header.Add(descriptor);
            source.SetDescriptorUID(descriptor.GetInstanceUID());
        }
    }

    /// <summary>
    /// DV writer: accepts ten DV codings, sets container, frame size and rate for each, forces 16:9
    /// for the DV100 formats, and blocks outside writes to FrameSize.
    /// </summary>
    public class DvPictureAtomWriter : PictureAtomWriter
    {
        /// <summary>
        /// Bytes per frame; the 60P and 50P DV100 sizes equal the DV50 525 and 625 sizes.
        /// </summary>
        public const int DV_25_525 = 120000;    //480 * 1000 / 4
        public const int DV_25_625 = 144000;    //576 * 1000 / 4
        public const int DV_50_525 = 240000;    //960 * 1000 / 4
        public const int DV_50_625 = 288000;    //1152 * 1000 / 4
        public const int DV_100_60I = 480000;    //1920 * 1000 / 4
        public const int DV_100_50I = 576000;    //2304 * 1000 / 4
        public const int DV_100_60P = 240000;    //960 * 1000 / 4
        public const int DV_100_50P = 288000;    //1152 * 1000 / 4

        /// <summary>
        /// Null until Coding is set; Container and the descriptor branches read these fields.
        /// </summary>
        UL coding;
        UL container;

        public DvPictureAtomWriter(UMID[] umids,UMID tapeSourcePackageIDs)
            : base(umids,tapeSourcePackageIDs)
        {
        }

        public override UL Container
        {
            get
            {
                return container;
            }
        }

        public override UL Element
        {
            get
            {
                return UL.MXF_GC_DV_CLIP_COMPOUND_ELEMENT;
            }
        }

        /// <summary>
        /// Container, frame size and edit rate are set together for each accepted key; writes go
        /// through base.FrameSize because this class's FrameSize setter does nothing.
        /// </summary>
        public override UL Coding
        {
            get
            {
                return coding;
            }

            set
            {
                // Stored before matching, so an unsupported key is kept in coding while the other
                // settings stay as they were.
                coding = value;
                if (coding == UL.IEC_DV_25_525_PICTURE_CODING)
                {
                    container = UL.MXF_GC_IEC_DV_25_525_CLIP_ESSENCE_CONTAINER;
                    base.FrameSize = DV_25_525;
                    EditRate = new Rational(30000, 1001);
                }
                else if (coding == UL.IEC_DV_25_625_PICTURE_CODING)
                {
                    container = UL.MXF_GC_IEC_DV_25_625_CLIP_ESSENCE_CONTAINER;
                    base.FrameSize = DV_25_625;
                    EditRate = new Rational(2500, 100);
                }

                else if (coding == UL.DV_BASED_25_525_PICTURE_CODING)
                {
                    container = UL.MXF_GC_DV_BASED_25_525_CLIP_ESSENCE_CONTAINER;
                    base.FrameSize = DV_25_525;
                    EditRate = new Rational(30000, 1001);
                }

                else if (coding == UL.DV_BASED_25_625_PICTURE_CODING)
                {
                    container = UL.MXF_GC_DV_BASED_25_625_CLIP_ESSENCE_CONTAINER;
                    base.FrameSize = DV_25_625;
                    EditRate = new Rational(2500, 100);
                }
                else if (coding == UL.DV_BASED_50_525_PICTURE_CODING)
                {
                    container = UL.MXF_GC_DV_BASED_50_525_CLIP_ESSENCE_CONTAINER;
                    base.FrameSize = DV_50_525;
                    EditRate = new Rational(30000, 1001);
                }
                else if (coding == UL.DV_BASED_50_625_PICTURE_CODING)
                {
                    container = UL.MXF_GC_DV_BASED_50_625_CLIP_ESSENCE_CONTAINER;
                    base.FrameSize = DV_50_625;
                    EditRate = new Rational(2500, 100);
                }
                else if (coding == UL.DV_BASED_100_1080I60_PICTURE_CODING)
                {
                    container = UL.MXF_GC_DV_BASED_100_1080I60_CLIP_ESSENCE_CONTAINER;
                    base.FrameSize = DV_100_60I;
                    EditRate = new Rational(30000, 1001);
                    // Only the DV100 codings write AspectRatio; the 25 and 50 codings leave it
                    // unchanged, so it stays 4:3 unless something else changed it, including an
                    // earlier DV100 coding.
                    AspectRatio = new Rational(16, 9);
                }
                else if (coding == UL.DV_BASED_100_1080I50_PICTURE_CODING)
                {
                    container = UL.MXF_GC_DV_BASED_100_1080I50_CLIP_ESSENCE_CONTAINER;
                    base.FrameSize = DV_100_50I;
                    EditRate = new Rational(2500, 100);
                    AspectRatio = new Rational(16, 9);
                }
                else if (coding == UL.DV_BASED_100_720P60_PICTURE_CODING)
                {
                    container = UL.MXF_GC_DV_BASED_100_720P60_CLIP_ESSENCE_CONTAINER;
                    base.FrameSize = DV_100_60P;
                    // 720p60 uses 60000/1001, about 59.94 frames per second; 720p50 below uses
                    // 5000/100, which is 50.
                    EditRate = new Rational(60000, 1001);
                    AspectRatio = new Rational(16, 9);
                }
                else if (coding == UL.DV_BASED_100_720P50_PICTURE_CODING)
                {
                    container = UL.MXF_GC_DV_BASED_100_720P50_CLIP_ESSENCE_CONTAINER;
                    base.FrameSize = DV_100_50P;
                    EditRate = new Rational(5000, 100);
                    AspectRatio = new Rational(16, 9);
                }
                else
                {
                    // Reached for any key outside the ten listed codings, including null.
                    throw new NotSupportedException();
                }
            }
        }

        /// <summary>
        /// The empty setter drops outside writes, so FrameSize always reflects the last accepted
        /// Coding.
        /// </summary>
        public override int FrameSize
        {
            get
            {
                return base.FrameSize;
            }
            set
            {
            }
        }

        /// <summary>
        /// Builds and registers the CDCI descriptor in the same order as the D10 writer, with
        /// geometry chosen by coding.
        /// </summary>
        protected override void AddEssenceDescriptors(Segment header,SourcePackage source)
        {
            CDCIEssenceDescriptor descriptor = new CDCIEssenceDescriptor(UL.MXF_CDCI_PICTURE_ESSENCE_DESCRIPTOR);
            descriptor.Initialize(Timestamp);

            UUID uuid = UUID.NewUUID();
            descriptor.SetInstanceUID(uuid);

            descriptor.SetSampleRate(EditRate);
            descriptor.SetContainerDuration(Duration);
            descriptor.SetEssenceContainer(Container);
            descriptor.SetAspectRatio(AspectRatio);

            // The 525 group stores 720×240 per field and writes no display size; it also matches
            // IEC SMPTE 305M codings, which this class's Coding setter does not accept.
            if (coding == UL.IEC_DV_25_525_PICTURE_CODING || coding == UL.IEC_SMPTE_305M_DV_25_525_PICTURE_CODING || coding == UL.DV_BASED_25_525_PICTURE_CODING || coding == UL.DV_BASED_50_525_PICTURE_CODING)
            {
                descriptor.SetFrameLayout(GenericPictureEssenceDescriptor.FrameLayout.SeparateFields);
                descriptor.SetStoredWidth(720);
                descriptor.SetStoredHeight(240);
                descriptor.AddVideoLineMap(23);
                descriptor.AddVideoLineMap(285);
            }
            // This starts a separate if/else-if chain. After the 525 block matches, this chain
            // finds no match, so 525 codings get no further geometry.
            if (coding == UL.IEC_DV_25_625_PICTURE_CODING || coding == UL.IEC_SMPTE_305M_DV_25_625_PICTURE_CODING || coding==UL.DV_BASED_25_625_PICTURE_CODING || coding == UL.DV_BASED_50_625_PICTURE_CODING)
            {
                descriptor.SetFrameLayout(GenericPictureEssenceDescriptor.FrameLayout.SeparateFields);
                descriptor.SetStoredWidth(720);
                descriptor.SetStoredHeight(288);
                descriptor.AddVideoLineMap(7);
                descriptor.AddVideoLineMap(320);
            }

            else if (coding == UL.DV_BASED_100_1080I60_PICTURE_CODING )
            {
                // 1080i60 stores 1280 samples per line but declares a 1920 display width, one
                // 540-line field each.
                descriptor.SetFrameLayout(GenericPictureEssenceDescriptor.FrameLayout.SeparateFields);
                descriptor.SetStoredWidth(1280);
                descriptor.SetStoredHeight(540);
                descriptor.SetDisplayWidth(1920);
                descriptor.SetDisplayHeight(540);
                descriptor.AddVideoLineMap(1);
                descriptor.AddVideoLineMap(541);
                // Sets 16:9 again with the integer overload after the earlier
                // SetAspectRatio(AspectRatio) call.
                descriptor.SetAspectRatio(16,9);
            }

            else if (coding == UL.DV_BASED_100_1080I50_PICTURE_CODING)
            {
                descriptor.SetFrameLayout(GenericPictureEssenceDescriptor.FrameLayout.SeparateFields);
                descriptor.SetStoredWidth(1440);
                descriptor.SetStoredHeight(540);
                descriptor.SetDisplayWidth(1920);
                descriptor.SetDisplayHeight(540);
                descriptor.AddVideoLineMap(1);
                descriptor.AddVideoLineMap(541);
                descriptor.SetAspectRatio(16,9);
            }

            else if (coding == UL.DV_BASED_100_720P60_PICTURE_CODING || coding == UL.DV_BASED_100_720P50_PICTURE_CODING)
            {
                // The 720p codings are full-frame, with a second line-map entry of 0 where
                // interlaced formats give a second field line.
                descriptor.SetFrameLayout(GenericPictureEssenceDescriptor.FrameLayout.FullFrame);
                descriptor.SetStoredWidth(1280);
                descriptor.SetStoredHeight(720);
                descriptor.AddVideoLineMap(1);
                descriptor.AddVideoLineMap(0);
                descriptor.SetAspectRatio(16, 9);
            }

           
            descriptor.SetCaptureGamma(UL.ITU_BT709_TRANSFER_CHARACTERISTIC);
            descriptor.SetPictureEssenceCoding(coding);
            descriptor.SetComponentDepth(8);
            descriptor.SetHorizontalSubsampling(2);
            descriptor.SetVerticalSubsampling(1);


            header.Add(descriptor);
            source.SetDescriptorUID(descriptor.GetInstanceUID());
        }

        /// <summary>
        /// Reads base.FrameSize, which holds the value the Coding setter wrote.
        /// </summary>
        protected override void AddIndexTableItems(IndexTable table)
        {
            table.SetEditUnitByteCount((UInt32)base.FrameSize);
        }
    }

    /// <summary>
    /// VC-3 writer: the container is fixed, Coding only picks the frame size, aspect is locked at
    /// 16:9, and EditRate is never set here, so it keeps whatever value it already has.
    /// </summary>
    public class Vc3PictureAtomWriter : PictureAtomWriter
    {
        /// <summary>
        /// Bytes per frame shared by the 10-bit and 8-bit high-quality codings; the DnxHd writer
        /// reuses these constants.
        /// </summary>
        public const int VC3_HQ_1080 = 917504;
        public const int VC3_SQ_1080 = 606208;
        public const int VC3_LQ_1080 = 188416;
        public const int VC3_HQ_720 = 458752;

        public const int VC3_SQ_720 = 303104;

        /// <summary>
        /// Null until Coding is set; both FrameSize selection and the descriptor branches depend on
        /// it.
        /// </summary>
        UL coding;

        public Vc3PictureAtomWriter(UMID[] umids,UMID tapeSourcePackageID)
            : base(umids,tapeSourcePackageID)
        {
            // Written through base because this class's AspectRatio setter discards values.
            base.AspectRatio = new Rational(16,9);
        }

        /// <summary>
        /// Constant, so it does not depend on Coding being set.
        /// </summary>
        public override UL Container
        {
            get
            {
                return UL.MXF_GC_VC3_CLIP_ESSENCE_CONTAINER;
            }
        }

        public override UL Element
        {
            get
            {
                return UL.MXF_GC_MPEG2_CLIP_PICTURE_ELEMENT;
            }
        }

        /// <summary>
        /// Each branch assigns only FrameSize. For example, the 10-bit and 8H codings of one raster
        /// share the high-quality size: 917504 bytes at 1080 and 458752 at 720.
        /// </summary>
        public override UL Coding
        {
            get
            {
                return coding;
            }

            set
            {
                coding = value;

                // Frame-size tiers: 10 and 8H use HQ, 8S and 8S TR use SQ, and 8L (1080p only)
                // uses LQ.
                if (coding == UL.VC3_10_1080P_PICTURE_CODING)
                {
                    base.FrameSize = VC3_HQ_1080;
                }
                else if (coding == UL.VC3_8H_1080P_PICTURE_CODING)
                {
                    base.FrameSize = VC3_HQ_1080;
                }
                else if (coding == UL.VC3_8S_1080P_PICTURE_CODING)
                {
                    base.FrameSize = VC3_SQ_1080;
                }
                else if (coding == UL.VC3_8L_1080P_PICTURE_CODING)
                {
                    base.FrameSize = VC3_LQ_1080;
                }
                else if (coding == UL.VC3_10_1080I_PICTURE_CODING)
                {
                    base.FrameSize = VC3_HQ_1080;
                }
                else if (coding == UL.VC3_8H_1080I_PICTURE_CODING)
                {
                    base.FrameSize = VC3_HQ_1080;
                }
                else if (coding == UL.VC3_8S_1080I_PICTURE_CODING)
                {
                    base.FrameSize = VC3_SQ_1080;
                }
                else if (coding == UL.VC3_8S_TR_1080I_PICTURE_CODING)
                {
                    base.FrameSize = VC3_SQ_1080;
                }
                else if (coding == UL.VC3_10_720P_PICTURE_CODING)
                {
                    base.FrameSize = VC3_HQ_720;
                }
                else if (coding == UL.VC3_8H_720P_PICTURE_CODING)
                {
                    base.FrameSize = VC3_HQ_720;
                }
                else if (coding == UL.VC3_8S_720P_PICTURE_CODING)
                {
                    base.FrameSize = VC3_SQ_720;
                }
                else
                {
                    // As in the other writers, coding already holds the rejected key when this
                    // throws.
                    throw new NotSupportedException();
                }
            }
        }

        /// <summary>
        /// The empty setter keeps the 16:9 set in the constructor regardless of what callers
        /// assign.
        /// </summary>
        public override Rational AspectRatio
        {
            get
            {
                return base.AspectRatio;
            }
            set
            {
            }
        }

        /// <summary>
        /// Discards outside writes, so FrameSize only changes through the Coding setter.
        /// </summary>
        public override int FrameSize
        {
            get
            {
                return base.FrameSize;
            }
            set
            {
            }
        }

        /// <summary>
        /// Builds the CDCI descriptor; raster, field layout and component depth all come from
        /// coding.
        /// </summary>
        protected override void AddEssenceDescriptors(Segment header,SourcePackage source)
        {
            CDCIEssenceDescriptor descriptor = new CDCIEssenceDescriptor(UL.MXF_CDCI_PICTURE_ESSENCE_DESCRIPTOR);
            descriptor.Initialize(Timestamp);

            UUID uuid = UUID.NewUUID();
            descriptor.SetInstanceUID(uuid);

            descriptor.SetSampleRate(EditRate);
            descriptor.SetContainerDuration(Duration);
            descriptor.SetEssenceContainer(Container);
            descriptor.SetAspectRatio(AspectRatio);

            // 1080p codings store a full 1920×1080 frame.
            if (coding == UL.VC3_10_1080P_PICTURE_CODING || coding == UL.VC3_8H_1080P_PICTURE_CODING ||
                coding == UL.VC3_8S_1080P_PICTURE_CODING || coding == UL.VC3_8L_1080P_PICTURE_CODING)
            {
                descriptor.SetFrameLayout(GenericPictureEssenceDescriptor.FrameLayout.FullFrame);
                descriptor.SetStoredWidth(1920);
                descriptor.SetStoredHeight(1080);
                descriptor.AddVideoLineMap(1);
                descriptor.AddVideoLineMap(0);
                descriptor.SetAspectRatio(16, 9);
            }

            if (coding == UL.VC3_10_1080I_PICTURE_CODING || coding == UL.VC3_8H_1080I_PICTURE_CODING ||
                coding == UL.VC3_8S_1080I_PICTURE_CODING)
            {
                descriptor.SetFrameLayout(GenericPictureEssenceDescriptor.FrameLayout.SeparateFields);
                descriptor.SetStoredWidth(1920);
                descriptor.SetStoredHeight(540);
                descriptor.AddVideoLineMap(1);
                descriptor.AddVideoLineMap(541);
                descriptor.SetAspectRatio(16, 9);
            }

            // The 8S TR coding stores 1440 samples per line but declares a 1920 display width.
            if (coding == UL.VC3_8S_TR_1080I_PICTURE_CODING)
            {
                descriptor.SetFrameLayout(GenericPictureEssenceDescriptor.FrameLayout.SeparateFields);
                descriptor.SetStoredWidth(1440);
                descriptor.SetStoredHeight(540);
                descriptor.SetDisplayWidth(1920);
                descriptor.SetDisplayHeight(540);
                descriptor.AddVideoLineMap(1);
                descriptor.AddVideoLineMap(541);
                descriptor.SetAspectRatio(16, 9);
            }

            if (coding == UL.VC3_10_720P_PICTURE_CODING || coding == UL.VC3_8H_720P_PICTURE_CODING ||
                coding == UL.VC3_8S_720P_PICTURE_CODING)
            {
                descriptor.SetFrameLayout(GenericPictureEssenceDescriptor.FrameLayout.FullFrame);
                descriptor.SetStoredWidth(1280);
                descriptor.SetStoredHeight(720);
                descriptor.AddVideoLineMap(1);
                descriptor.AddVideoLineMap(0);
                descriptor.SetAspectRatio(16, 9);
            }

            descriptor.SetCaptureGamma(UL.ITU_BT709_TRANSFER_CHARACTERISTIC);
            descriptor.SetPictureEssenceCoding(coding);
            // Component depth is 10 for the three 10-bit codings and 8 for every other coding.
            if (coding == UL.VC3_10_1080P_PICTURE_CODING || coding == UL.VC3_10_1080I_PICTURE_CODING ||
                coding == UL.VC3_10_720P_PICTURE_CODING)
            {
                descriptor.SetComponentDepth(10);
            }
            else
            {
                descriptor.SetComponentDepth(8);
            }
            descriptor.SetHorizontalSubsampling(2);
            descriptor.SetVerticalSubsampling(1);

            header.Add(descriptor);
            source.SetDescriptorUID(descriptor.GetInstanceUID());
        }
    }

    /// <summary>
    /// DnxHd writer: the container key chosen with SetContainer drives frame size and geometry,
    /// Coding is fixed and only checked, and aspect is locked at 16:9.
    /// </summary>
    public class DnxHdPictureAtomWriter : PictureAtomWriter
    {
        /// <summary>
        /// Null until SetContainer is called; Container and the descriptor branches read it.
        /// </summary>
        UL container;

        public DnxHdPictureAtomWriter(UMID[] umids,UMID tapeSourcePackageID)
            : base(umids,tapeSourcePackageID)
        {
            base.AspectRatio=new Rational(16,9);
        }

        public override UL Container
        {
            get
            {
                return container;
            }
        }

        /// <summary>
        /// Must be called before metadata is written, because it is the only place this class sets
        /// FrameSize; the sizes are borrowed from the VC-3 writer's constants.
        /// </summary>
        public void SetContainer(UL container)
        {
            this.container = container;
            // Container-to-size mapping follows the same tiers as the VC-3 codings: 10 and 8H use
            // HQ, 8S and 8S TR use SQ, and 8L uses LQ.
            if (this.container == UL.AVID_DNXHD_10_1080P_ESSENCE_CONTAINER)
            {
                base.FrameSize = Vc3PictureAtomWriter.VC3_HQ_1080;
            }
            else if (this.container == UL.AVID_DNXHD_8H_1080P_ESSENCE_CONTAINER)
            {
                base.FrameSize = Vc3PictureAtomWriter.VC3_HQ_1080;
            }
            else if (this.container == UL.AVID_DNXHD_8S_1080P_ESSENCE_CONTAINER)
            {
                base.FrameSize = Vc3PictureAtomWriter.VC3_SQ_1080;
            }
            else if (this.container == UL.AVID_DNXHD_8L_1080P_ESSENCE_CONTAINER)
            {
                base.FrameSize = Vc3PictureAtomWriter.VC3_LQ_1080;
            }
            else if (this.container == UL.AVID_DNXHD_10_1080I_ESSENCE_CONTAINER)
            {
                base.FrameSize = Vc3PictureAtomWriter.VC3_HQ_1080;
            }
            else if (this.container == UL.AVID_DNXHD_8H_1080I_ESSENCE_CONTAINER)
            {
                base.FrameSize = Vc3PictureAtomWriter.VC3_HQ_1080;
            }
            else if (this.container == UL.AVID_DNXHD_8S_1080I_ESSENCE_CONTAINER)
            {
                base.FrameSize = Vc3PictureAtomWriter.VC3_SQ_1080;
            }
            else if (this.container == UL.AVID_DNXHD_8S_TR_1080I_ESSENCE_CONTAINER)
            {
                base.FrameSize = Vc3PictureAtomWriter.VC3_SQ_1080;
            }
            else if (this.container == UL.AVID_DNXHD_10_720P_ESSENCE_CONTAINER)
            {
                base.FrameSize = Vc3PictureAtomWriter.VC3_HQ_720;
            }
            else if (this.container == UL.AVID_DNXHD_8H_720P_ESSENCE_CONTAINER)
            {
                base.FrameSize = Vc3PictureAtomWriter.VC3_HQ_720;
            }
            else if (this.container == UL.AVID_DNXHD_8S_720P_ESSENCE_CONTAINER)
            {
                base.FrameSize = Vc3PictureAtomWriter.VC3_SQ_720;
            }
            else
            {
                // The field was already assigned, so after this exception Container returns the
                // rejected key while FrameSize keeps its previous value.
                throw new NotSupportedException();
            }
        }

        public override UL Element
        {
            get
            {
                return UL.MXF_GC_MPEG2_CLIP_PICTURE_ELEMENT;
            }
        }

        /// <summary>
        /// The getter always returns the DnxHD coding key, whatever was assigned.
        /// </summary>
        public override UL Coding
        {
            get
            {
                return UL.AVID_DNXHD_PICTURE_CODING;
            }

            set
            {
                // Assigning the same key is accepted and changes nothing; any other key, including
                // null, throws.
                if (value != UL.AVID_DNXHD_PICTURE_CODING)
                {
                    throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Ignores assignments so the 16:9 set in the constructor is kept.
        /// </summary>
        public override Rational AspectRatio
        {
            get
            {
                return base.AspectRatio;
            }
            set
            {
            }
        }

        public override int FrameSize
        {
            get
            {
                return base.FrameSize;
            }
            set
            {
            }
        }

        /// <summary>
        /// Builds the CDCI descriptor from the container key, adding sampling, siting and
        /// reference-level fields that the other writers do not set.
        /// </summary>
        protected override void AddEssenceDescriptors(Segment header,SourcePackage source)
        {
            CDCIEssenceDescriptor descriptor = new CDCIEssenceDescriptor(UL.MXF_CDCI_PICTURE_ESSENCE_DESCRIPTOR);
            descriptor.Initialize(Timestamp);

            UUID uuid = UUID.NewUUID();
            descriptor.SetInstanceUID(uuid);

            descriptor.SetSampleRate(EditRate);
            descriptor.SetContainerDuration(Duration);
            descriptor.SetEssenceContainer(Container);
            descriptor.SetAspectRatio(AspectRatio);


       
            // 1080p containers store a full 1920×1080 frame.
            if (container == UL.AVID_DNXHD_10_1080P_ESSENCE_CONTAINER
                || container == UL.AVID_DNXHD_8H_1080P_ESSENCE_CONTAINER
                || container == UL.AVID_DNXHD_8S_1080P_ESSENCE_CONTAINER
                || container == UL.AVID_DNXHD_8L_1080P_ESSENCE_CONTAINER)
            {
                descriptor.SetFrameLayout(GenericPictureEssenceDescriptor.FrameLayout.FullFrame);
                descriptor.SetStoredWidth(1920);
                descriptor.SetStoredHeight(1080);
                descriptor.AddVideoLineMap(1);
                descriptor.AddVideoLineMap(0);
                descriptor.SetAspectRatio(16, 9);
            }

            // Interlaced 1080 containers use separate fields and line-map entries 21 and 584,
            // unlike the VC-3 writer's 1 and 541 for similar rasters.
            if (container == UL.AVID_DNXHD_10_1080I_ESSENCE_CONTAINER || container == UL.AVID_DNXHD_8H_1080I_ESSENCE_CONTAINER
                || container== UL.AVID_DNXHD_8S_1080I_ESSENCE_CONTAINER)
            {
                descriptor.SetFrameLayout(GenericPictureEssenceDescriptor.FrameLayout.SeparateFields);
                descriptor.SetStoredWidth(1920);
                descriptor.SetStoredHeight(540);
                // Only this group sets a sampled size; the other groups set only the sampled
                // offsets below.
                descriptor.SetSampledWidth(1920);
                descriptor.SetSampledHeight(540);
                descriptor.SetDisplayWidth(1920);
                descriptor.SetDisplayHeight(540);
                descriptor.AddVideoLineMap(21);
                descriptor.AddVideoLineMap(584);
                descriptor.SetAspectRatio(16, 9);
                descriptor.SetFieldDominance(0);
            }

            // The 8S TR container stores 1440 samples per line and declares a 1920 display width,
            // with the same field lines as the other interlaced containers.
            if (container == UL.AVID_DNXHD_8S_TR_1080I_ESSENCE_CONTAINER)
            {
                descriptor.SetFrameLayout(GenericPictureEssenceDescriptor.FrameLayout.SeparateFields);
                descriptor.SetStoredWidth(1440);
                descriptor.SetStoredHeight(540);
                descriptor.SetDisplayWidth(1920);
                descriptor.SetDisplayHeight(540);
                descriptor.AddVideoLineMap(21);
                descriptor.AddVideoLineMap(584);
                descriptor.SetAspectRatio(16, 9);
                descriptor.SetFieldDominance(0);
            }

            if (container == UL.AVID_DNXHD_10_720P_ESSENCE_CONTAINER || container == UL.AVID_DNXHD_8H_720P_ESSENCE_CONTAINER ||
                container == UL.AVID_DNXHD_8S_720P_ESSENCE_CONTAINER)
            {
                descriptor.SetFrameLayout(GenericPictureEssenceDescriptor.FrameLayout.FullFrame);
                descriptor.SetStoredWidth(1280);
                descriptor.SetStoredHeight(720);
                descriptor.AddVideoLineMap(1);
                descriptor.AddVideoLineMap(0);
                descriptor.SetAspectRatio(16, 9);
            }

            // Written for every container, including one that matches none of the branches above.
            descriptor.SetSampledXOffset(0);
            descriptor.SetSampledYOffset(0);

            descriptor.SetCaptureGamma(UL.ITU_BT709_TRANSFER_CHARACTERISTIC);
            descriptor.SetPictureEssenceCoding(UL.AVID_DNXHD_PICTURE_CODING);
            descriptor.SetComponentDepth(8);
            descriptor.SetHorizontalSubsampling(2);
            descriptor.SetVerticalSubsampling(1);
            // Unlike the other writers, this one always writes color siting and the reference
            // levels.
            descriptor.SetColorSiting(CDCIEssenceDescriptor.ColorSiting.Rec601);
            // Black and white levels are 16 and 235 for every container.
            descriptor.SetBlackReferenceLevel(16);
            descriptor.SetWhiteReferenceLevel(235);
            descriptor.SetColorRange(225);
            // Written the same for every container, whatever the frame size.
            descriptor.SetImageAlignmentOffset(8192);


            // Registration and linking follow the same order as in the other writers.
            header.Add(descriptor);
            source.SetDescriptorUID(descriptor.GetInstanceUID());
        }
    }
}
