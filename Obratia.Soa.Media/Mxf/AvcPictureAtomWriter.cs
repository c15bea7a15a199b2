/*
 * Describes AVC-Intra picture essence for an MXF writer. Assigning Coding matches one of twelve
 * coding labels and fixes the per-frame byte count and edit rate from it. AddEssenceDescriptors
 * later turns the same label into an MPEG2VideoDescriptor with frame layout, raster sizes and
 * video line map, adds it to the header and links it to the source package. FrameSize and
 * AspectRatio are locked by overriding their setters to do nothing, so the class writes them only
 * through base: in the constructor and in Coding. A caller therefore sets Coding before relying on
 * frame size, edit rate or the descriptor, and a label outside the twelve throws
 * NotSupportedException.
 */
using System;

namespace Obratia.Soa.Media.Mxf
{
    public class AvcPictureAtomWriter : PictureAtomWriter
    {
        /// <summary>
        /// Per-frame byte counts that Coding copies into FrameSize, one per bit-rate class and
        /// raster. The 1080P30 and 1080P25 labels have no constants of their own and reuse the
        /// 1080I60 and 1080I50 values of the same class.
        /// </summary>
        public const int AVC_50_1080I60 = 232448;
        public const int AVC_50_1080I50 = 280576;
        public const int AVC_50_720P60 = 116224;
        public const int AVC_50_720P50 = 140288;
        public const int AVC_100_1080I60 = 472064;
        public const int AVC_100_1080I50 = 568320;
        public const int AVC_100_720P60 = 236032;
        public const int AVC_100_720P50 = 284160;

        /// <summary>
        /// Label last passed to Coding, which AddEssenceDescriptors branches on. It is stored
        /// before it is matched, so an unsupported label stays in this field even though the setter
        /// then throws.
        /// </summary>
        private UL coding;
        public AvcPictureAtomWriter(UMID[] umids, UMID tapeSourcePackageID)
            : base(umids, tapeSourcePackageID)
        {
            // Written through base because the AspectRatio override below ignores assignments;
            // this is the only place the 16:9 ratio is stored.
            base.AspectRatio = new Rational(16, 9);
        }

        public override UL Container
        {
            get
            {
                return UL.MXF_GC_AVC_BYTE_STREAM_CLIP_ESSENCE_CONTAINER;
            }
        }

        public override UL Element
        {
            get
            {
                return UL.MXF_GC_MPEG2_CLIP_PICTURE_ELEMENT;
            }
        }

        public override UL Coding
        {
            get
            {
                return coding;
            }
            set
            {
                coding = value;
                // Each branch writes FrameSize through base, since this class's own FrameSize
                // setter discards values. Rates follow the raster: 30000/1001 for 1080I60 and
                // 1080P30, 25/1 for 1080I50 and 1080P25, 60000/1001 for 720P60 and 50/1 for
                // 720P50.
                if (coding == UL.AVC_INTRA_50_1080I60_PICTURE_CODING)
                {
                    base.FrameSize = AVC_50_1080I60;
                    EditRate = new Rational(30000, 1001);
                }
                else if (coding == UL.AVC_INTRA_50_1080I50_PICTURE_CODING)
                {
                    base.FrameSize = AVC_50_1080I50;
                    EditRate = new Rational(25, 1);
                }
                else if (coding == UL.AVC_INTRA_50_1080P30_PICTURE_CODING)
                {
                    // Progressive 1080P30 shares the 1080I60 size and rate, and 1080P25 below
                    // shares the 1080I50 values.
                    base.FrameSize = AVC_50_1080I60;
                    EditRate = new Rational(30000, 1001);
                }
                else if (coding == UL.AVC_INTRA_50_1080P25_PICTURE_CODING)
                {
                    base.FrameSize = AVC_50_1080I50;
                    EditRate = new Rational(25, 1);
                }
                else if (coding == UL.AVC_INTRA_50_720P60_PICTURE_CODING)
                {
                    base.FrameSize = AVC_50_720P60;
                    EditRate = new Rational(60000, 1001);
                }
                else if (coding == UL.AVC_INTRA_50_720P50_PICTURE_CODING)
                {
                    base.FrameSize = AVC_50_720P50;
                    EditRate = new Rational(50, 1);
                }
                else if (coding == UL.AVC_INTRA_100_1080I60_PICTURE_CODING)
                {
                    base.FrameSize = AVC_100_1080I60;
                    EditRate = new Rational(30000, 1001);
                }
                else if (coding == UL.AVC_INTRA_100_1080I50_PICTURE_CODING)
                {
                    base.FrameSize = AVC_100_1080I50;
                    EditRate = new Rational(25, 1);
                }
                else if (coding == UL.AVC_INTRA_100_1080P30_PICTURE_CODING)
                {
                    base.FrameSize = AVC_100_1080I60;
                    EditRate = new Rational(30000, 1001);
                }
                else if (coding == UL.AVC_INTRA_100_1080P25_PICTURE_CODING)
                {
                    base.FrameSize = AVC_100_1080I50;
                    EditRate = new Rational(25, 1);
                }
                else if (coding == UL.AVC_INTRA_100_720P60_PICTURE_CODING)
                {
                    base.FrameSize = AVC_100_720P60;
                    EditRate = new Rational(60000, 1001);
                }
                else if (coding == UL.AVC_INTRA_100_720P50_PICTURE_CODING)
                {
                    base.FrameSize = AVC_100_720P50;
                    EditRate = new Rational(50, 1);
                }
                else
                {
                    // Reached by any label other than the twelve above; coding has already been
                    // overwritten by then.
                    throw new NotSupportedException();
                }
            }
        }

        /// <summary>
        /// Reads return the 16:9 value set in the constructor; assignments from callers are
        /// dropped, so the ratio cannot drift from what the descriptor declares.
        /// </summary>
        public override Rational AspectRatio
        {
            get
            {
                return base.AspectRatio;
            }
            set
            {
                // Make read-only
            }
        }

        /// <summary>
        /// Reads return the size Coding stored through base; outside assignments are dropped, so
        /// the size always matches the last accepted label.
        /// </summary>
        public override int FrameSize
        {
            get
            {
                return base.FrameSize;
            }
            set
            {
                // make read-only
            }
        }

        protected override void AddEssenceDescriptors(Segment header, SourcePackage source)
        {
            // Initialize runs before any setter because it creates the layout, stored size,
            // aspect, line map and coding items; AddVideoLineMap throws InvalidOperationException
            // if the line map item is missing.
            MPEG2VideoDescriptor descriptor = new MPEG2VideoDescriptor();
            descriptor.Initialize(Timestamp);
            descriptor.SetInstanceUID(UUID.NewUUID());
            descriptor.SetSampleRate(EditRate);
            descriptor.SetContainerDuration(Duration);
            descriptor.SetEssenceContainer(Container);
            descriptor.SetAspectRatio(AspectRatio);
            if (coding == UL.AVC_INTRA_50_1080I60_PICTURE_CODING ||
                coding == UL.AVC_INTRA_50_1080I50_PICTURE_CODING)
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
            // Progressive 1080: one full 1080-line frame, so the second line map entry is 0
            // instead of a field-2 start line.
            if (coding == UL.AVC_INTRA_50_1080P30_PICTURE_CODING ||
                coding == UL.AVC_INTRA_50_1080P25_PICTURE_CODING)
            {
                descriptor.SetFrameLayout(GenericPictureEssenceDescriptor.FrameLayout.FullFrame);
                descriptor.SetStoredWidth(1440);
                descriptor.SetStoredHeight(1080);
                descriptor.SetDisplayWidth(1920);
                descriptor.SetDisplayHeight(1080);
                descriptor.AddVideoLineMap(1);
                descriptor.AddVideoLineMap(0);
                descriptor.SetAspectRatio(16, 9);
            }
            // 720p at class 50 stores 960 samples per line and declares a display width of 1280.
            if (coding == UL.AVC_INTRA_50_720P60_PICTURE_CODING ||
                coding == UL.AVC_INTRA_50_720P50_PICTURE_CODING)
            {
                descriptor.SetFrameLayout(GenericPictureEssenceDescriptor.FrameLayout.FullFrame);
                descriptor.SetStoredWidth(960);
                descriptor.SetStoredHeight(720);
                descriptor.SetDisplayWidth(1280);
                descriptor.SetDisplayHeight(720);
                descriptor.AddVideoLineMap(1);
                descriptor.AddVideoLineMap(0);
                descriptor.SetAspectRatio(16, 9);
            }
            // Class 100 stores the full 1920 width, so this block and the two below set no display
            // width or height.
            if (coding == UL.AVC_INTRA_100_1080I60_PICTURE_CODING ||
                coding == UL.AVC_INTRA_100_1080I50_PICTURE_CODING)
            {
                descriptor.SetFrameLayout(GenericPictureEssenceDescriptor.FrameLayout.SeparateFields);
                descriptor.SetStoredWidth(1920);
                descriptor.SetStoredHeight(540);
                descriptor.AddVideoLineMap(1);
                descriptor.AddVideoLineMap(541);
                descriptor.SetAspectRatio(16, 9);
            }
            if (coding == UL.AVC_INTRA_100_1080P30_PICTURE_CODING ||
                coding == UL.AVC_INTRA_100_1080P25_PICTURE_CODING)
            {
                descriptor.SetFrameLayout(GenericPictureEssenceDescriptor.FrameLayout.FullFrame);
                descriptor.SetStoredWidth(1920);
                descriptor.SetStoredHeight(1080);
                descriptor.AddVideoLineMap(1);
                descriptor.AddVideoLineMap(0);
                descriptor.SetAspectRatio(16, 9);
            }
            if (coding == UL.AVC_INTRA_100_720P60_PICTURE_CODING ||
                coding == UL.AVC_INTRA_100_720P50_PICTURE_CODING)
            {
                descriptor.SetFrameLayout(GenericPictureEssenceDescriptor.FrameLayout.FullFrame);
                descriptor.SetStoredWidth(1280);
                descriptor.SetStoredHeight(720);
                descriptor.AddVideoLineMap(1);
                descriptor.AddVideoLineMap(0);
                descriptor.SetAspectRatio(16, 9);
            }
            // Common to every label: BT.709 transfer characteristic, the coding label itself,
            // 8-bit components, and subsampling 2 horizontally by 1 vertically, which is 4:2:2
            // chroma. If coding matched none of the blocks above, the layout keeps Initialize's
            // SeparateFields default and the line map stays empty.
            descriptor.SetCaptureGamma(UL.ITU_BT709_TRANSFER_CHARACTERISTIC);
            descriptor.SetPictureEssenceCoding(coding);
            descriptor.SetComponentDepth(8);
            descriptor.SetHorizontalSubsampling(2);
            descriptor.SetVerticalSubsampling(1);
            // The descriptor joins the header segment and the source package points at it by
            // instance UID, which is why SetInstanceUID ran right after Initialize.
            header.Add(descriptor);
            source.SetDescriptorUID(descriptor.GetInstanceUID());
        }
    }
}
