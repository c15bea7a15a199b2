using System;



namespace Obratia.Soa.Media.Mxf
{
	/// <summary>
	/// AVC-I coded picture.
	/// Note that AVC-Intra frame sizes are a constant bit rate, so that they are deterministic functions of type and
	/// 	frame coding (frame, field).  Differences in actual frame size are filled in.
	/// </summary>
	public class AvcPictureItem : PictureItem
	{
		/// <summary>
		/// Frame size for AVC 50 Mbps 1080I 60 Hz video.
		/// </summary>
		public const int AVC_50_1080I60 = 232448;

		/// <summary>
		/// Frame size for AVC 50 Mbps 1080I 50 Hz video.
		/// </summary>
		public const int AVC_50_1080I50 = 280576;

		/// <summary>
		/// Frame size for AVC 50 Mbps 720P 60 Hz video.
		/// </summary>
		public const int AVC_50_720P60 = 116224;

		/// <summary>
		/// Frame size for AVC 50 Mbps 720P 50 Hz video.
		/// </summary>
		public const int AVC_50_720P50 = 140288;

		/// <summary>
		/// Frame size for AVC 100 Mbps 1080I 60 Hz video.
		/// </summary>
		public const int AVC_100_1080I60 = 472064;

		/// <summary>
		/// Frame size for AVC 100 Mbps 1080I 50 Hz video.
		/// </summary>
		public const int AVC_100_1080I50 = 568320;

		/// <summary>
		/// Frame size for AVC 100 Mbps 720P 60 Hz video.
		/// </summary>
		public const int AVC_100_720P60 = 236032;

		/// <summary>
		/// Frame size for AVC 100 Mbps 720P 50 Hz video.
		/// </summary>
		public const int AVC_100_720P50 = 284160;

        /// <summary>
        /// AVC-Intra pictures are always 16:9; the value is set once here because the AspectRatio
        /// setter below ignores writes.
        /// </summary>
        public AvcPictureItem(GenericContainerWriter writer)
            : base(writer)
        {
            base.AspectRatio = new Rational(16, 9);
        }

		/// <summary>
		/// Gets the container.
		/// </summary>
		/// <value></value>
		public override UL Container
		{
			get {return UL.MXF_GC_AVC_BYTE_STREAM_FRAME_ESSENCE_CONTAINER;}
		}

		/// <summary>
		/// Gets the element.
		/// </summary>
		/// <value></value>
		public override UL Element
		{
			get {return UL.MXF_GC_MPEG2_FRAME_PICTURE_ELEMENT;}
		}

		private UL coding;
		/// <summary>
		/// Gets or sets the coding.
		/// </summary>
		/// <value></value>
		public override UL Coding
		{
			get {return coding;}
			set
			{
				// The coding is stored before validation, so an unsupported value is kept even
				// though the setter throws.
				coding = value;

				// Derive frame size and edit rate.
				if (coding == UL.AVC_INTRA_50_1080I60_PICTURE_CODING)
				{
					base.FrameSize = AVC_50_1080I60;
                    // EditRate is set through this class's own property, not the base, unlike the
                    // frame size on the line above.
                    EditRate = new Rational(30000, 1001);
				}
				else if (coding == UL.AVC_INTRA_50_1080I50_PICTURE_CODING)
				{
					base.FrameSize = AVC_50_1080I50;
                    EditRate = new Rational(25, 1);
				}
				else if (coding == UL.AVC_INTRA_50_1080P30_PICTURE_CODING)
				{
					// Progressive 30 and 25 codings reuse the 1080I frame sizes for the same frame
					// rate.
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
					// 720P sizes are exactly half the 1080I sizes at the same bit rate, for
					// example 232448 / 2 = 116224.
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
					// 100 Mbps frames are a little over twice the 50 Mbps sizes, for example 2 x
					// 232448 = 464896 against 472064.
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
					// Unknown.
					throw new NotSupportedException();
				}
			}
		}

		/// <summary>
		/// Gets or sets the aspect ratio.
		/// </summary>
		/// <value></value>
		public override Rational AspectRatio
		{
			get {return base.AspectRatio;}		// 16:9
			// Writes are ignored so the aspect ratio stays at 16:9.
			set {}
		}

		/// <summary>
		/// Gets or sets the size of the frame.
		/// </summary>
		/// <value></value>
		public override int FrameSize
		{
			get {return base.FrameSize;}
			// Because AVC-Intra frames are a constant size per coding, the frame size must not be
			// set independently.
			set {}		// Set only from the coding
		}

        /// <summary>
        /// Adds the essence descriptors.
        /// </summary>
        /// <param name="header"></param>
        /// <param name="descriptor"></param>
        /// <param name="identifier"></param>
        public override void AddEssenceDescriptors(Segment header, MultipleDescriptor descriptor, ref uint identifier)
        {
            // Make a MPEG video descriptor.
            MPEG2VideoDescriptor mpeg2video = new MPEG2VideoDescriptor();
            mpeg2video.Initialize(Writer.Timestamp);
            mpeg2video.SetInstanceUID(UUID.NewUUID());
            // The post-increment gives this descriptor the current track ID and advances the
            // shared counter for the next item.
            mpeg2video.SetLinkedTrackID(identifier++);
            mpeg2video.SetSampleRate(EditRate);
            // Duration is taken when the descriptor is built, so it must be known before this
            // call.
            mpeg2video.SetContainerDuration(Duration);
            mpeg2video.SetEssenceContainer(Container);
            mpeg2video.SetAspectRatio(AspectRatio);

            // Add the following to the MPEG2VideoDescriptor
            if (coding == UL.AVC_INTRA_50_1080I60_PICTURE_CODING ||
                coding == UL.AVC_INTRA_50_1080I50_PICTURE_CODING)
            {
                mpeg2video.SetFrameLayout(GenericPictureEssenceDescriptor.FrameLayout.SeparateFields);
                // 50 Mbps 1080 codings store 1440 samples per line, displayed at 1920.
                mpeg2video.SetStoredWidth(1440);
                mpeg2video.SetStoredHeight(540);
                mpeg2video.SetDisplayWidth(1920);
                mpeg2video.SetDisplayHeight(540);
                mpeg2video.AddVideoLineMap(1);
                mpeg2video.AddVideoLineMap(541);
                mpeg2video.SetAspectRatio(16, 9);
            }

            if (coding == UL.AVC_INTRA_50_1080P30_PICTURE_CODING ||
                coding == UL.AVC_INTRA_50_1080P25_PICTURE_CODING)
            {
                mpeg2video.SetFrameLayout(GenericPictureEssenceDescriptor.FrameLayout.FullFrame);
                mpeg2video.SetStoredWidth(1440);
                mpeg2video.SetStoredHeight(1080);
                mpeg2video.SetDisplayWidth(1920);
                mpeg2video.SetDisplayHeight(1080);
                mpeg2video.AddVideoLineMap(1);
                mpeg2video.AddVideoLineMap(0);
                mpeg2video.SetAspectRatio(16, 9);
            }

            if (coding == UL.AVC_INTRA_50_720P60_PICTURE_CODING ||
                coding == UL.AVC_INTRA_50_720P50_PICTURE_CODING)
            {
                mpeg2video.SetFrameLayout(GenericPictureEssenceDescriptor.FrameLayout.FullFrame);
                // 50 Mbps 720P codings store 960 samples per line, displayed at 1280.
                mpeg2video.SetStoredWidth(960);
                mpeg2video.SetStoredHeight(720);
                mpeg2video.SetDisplayWidth(1280);
                mpeg2video.SetDisplayHeight(720);
                mpeg2video.AddVideoLineMap(1);
                mpeg2video.AddVideoLineMap(0);
                mpeg2video.SetAspectRatio(16, 9);

            }

            if (coding == UL.AVC_INTRA_100_1080I60_PICTURE_CODING ||
                coding == UL.AVC_INTRA_100_1080I50_PICTURE_CODING)
            {
                mpeg2video.SetFrameLayout(GenericPictureEssenceDescriptor.FrameLayout.SeparateFields);
                // 100 Mbps codings store full width, so no display width or height is set.
                mpeg2video.SetStoredWidth(1920);
                mpeg2video.SetStoredHeight(540);
                mpeg2video.AddVideoLineMap(1);
                mpeg2video.AddVideoLineMap(541);
                mpeg2video.SetAspectRatio(16, 9);
            }

            if (coding == UL.AVC_INTRA_100_1080P30_PICTURE_CODING ||
                coding == UL.AVC_INTRA_100_1080P25_PICTURE_CODING)
            {
                mpeg2video.SetFrameLayout(GenericPictureEssenceDescriptor.FrameLayout.FullFrame);
                mpeg2video.SetStoredWidth(1920);
                mpeg2video.SetStoredHeight(1080);
                mpeg2video.AddVideoLineMap(1);
                mpeg2video.AddVideoLineMap(0);
                mpeg2video.SetAspectRatio(16, 9);
            }

            if (coding == UL.AVC_INTRA_100_720P60_PICTURE_CODING ||
                coding == UL.AVC_INTRA_100_720P50_PICTURE_CODING)
            {
                mpeg2video.SetFrameLayout(GenericPictureEssenceDescriptor.FrameLayout.FullFrame);
                mpeg2video.SetStoredWidth(1280);
                mpeg2video.SetStoredHeight(720);
                mpeg2video.AddVideoLineMap(1);
                mpeg2video.AddVideoLineMap(0);
                mpeg2video.SetAspectRatio(16, 9);
            }

            mpeg2video.SetCaptureGamma(UL.ITU_BT709_TRANSFER_CHARACTERISTIC);
            mpeg2video.SetPictureEssenceCoding(coding);
            mpeg2video.SetComponentDepth(8);
            // Horizontal 2 and vertical 1 are written for every AVC-Intra coding.
            mpeg2video.SetHorizontalSubsampling(2);
            mpeg2video.SetVerticalSubsampling(1);

            // Add picture descriptor to file header.
            header.Add(mpeg2video);

            // Add the sub-descriptor UUID to the definitions.
            descriptor.AddSubDescriptor(mpeg2video.GetInstanceUID());
        }
    }
}
