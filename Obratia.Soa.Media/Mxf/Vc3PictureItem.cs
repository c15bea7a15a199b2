using System;



namespace Obratia.Soa.Media.Mxf
{
	/// <summary>
	/// VC-3 coded picture.
	/// </summary>
	public class Vc3PictureItem : PictureItem
	{
		/// <summary>
		/// Frame size for VC3 HQ 1080 video.
		/// </summary>
		public const int VC3_HQ_1080 = 917504; 

		/// <summary>
		/// Frame size for Studio Quality VC3 1080 video.
		/// </summary>
		public const int	VC3_SQ_1080 = 606208; 

		/// <summary>
		/// Frame size for VC3 Proxy 1080 video.
		/// </summary>
		public const int VC3_LQ_1080 = 188416;

		/// <summary>
		/// Frame size for VC3_HQ_720 video. 
		/// </summary>
		public const int VC3_HQ_720 = 458752;
		
		/// <summary>
		/// Frame size for VC3_SQ_720 video.
		/// </summary>
		public const int VC3_SQ_720 = 303104;

        /// <summary>
        /// Container, element and aspect ratio are fixed; only the frame size depends on the
        /// coding.
        /// </summary>
        public Vc3PictureItem(GenericContainerWriter writer)
            : base(writer)
        {
        }

		/// <summary>
		/// Gets the container.
		/// </summary>
		/// <value></value>
		public override UL Container
		{
			// Get essence container UL.
			get {return UL.MXF_GC_VC3_FRAME_ESSENCE_CONTAINER;}
		}

		/// <summary>
		/// Gets the element.
		/// </summary>
		/// <value></value>
		public override UL Element
		{
			get {return UL.MXF_GC_VC3_FRAME_PICTURE_ELEMENT;}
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

				// Derive frame size.
				if (coding == UL.VC3_10_1080P_PICTURE_CODING) 
				{
					// The 10-bit and 8-bit high quality codings share the same frame size,
					// VC3_HQ_1080.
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
					// The TR 1080I coding shares the SQ frame size but is described with a 1440
					// stored width.
					base.FrameSize = VC3_SQ_1080;
				}
				else if (coding == UL.VC3_10_720P_PICTURE_CODING)
				{
					// 720P sizes are half the matching 1080 sizes: 917504 / 2 = 458752 and 606208
					// / 2 = 303104.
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
					// Unknown.
					throw new NotSupportedException();
				}
			}
		}

		/// <summary>
		/// Gets or sets the size of the frame.
		/// </summary>
		/// <value></value>
		public override int FrameSize
		{
			get {return base.FrameSize;}
			// Writes are ignored so that the frame size always follows the coding.
			set {}
		}

		/// <summary>
		/// Gets or sets the aspect ratio.
		/// </summary>
		/// <value></value>
		public override Rational AspectRatio
		{
			// All VC3 - 16:9
			get {return new Rational(16, 9);}
			// Writes are ignored; every VC-3 coding reports 16:9.
			set {}
		}

        /// <summary>
        /// Adds the essence descriptors.
        /// </summary>
        /// <param name="header"></param>
        /// <param name="descriptor"></param>
        /// <param name="identifier"></param>
        public override void AddEssenceDescriptors(Segment header, MultipleDescriptor descriptor, ref uint identifier)
        {
            // Set the essence container of the multiple descriptor.
            descriptor.SetEssenceContainer(UL.MXF_GC_MULTIPLE_MAPPING_ESSENCE_CONTAINER);

            // Make a CDCIEssenceDescriptor.
            CDCIEssenceDescriptor cdci = new CDCIEssenceDescriptor(UL.MXF_CDCI_PICTURE_ESSENCE_DESCRIPTOR);
            cdci.Initialize(Writer.Timestamp);
            cdci.SetInstanceUID(UUID.NewUUID());
            cdci.SetLinkedTrackID(identifier++);
            cdci.SetSampleRate(EditRate);
            // Uses the fixed VC-3 container directly; it is the same value Container returns.
            cdci.SetEssenceContainer(UL.MXF_GC_VC3_FRAME_ESSENCE_CONTAINER);

            // Only one geometry block applies per coding; unmatched codings leave the geometry
            // unset.
            if (coding == UL.VC3_10_1080I_PICTURE_CODING ||
                coding == UL.VC3_8H_1080I_PICTURE_CODING ||
                coding == UL.VC3_8S_1080I_PICTURE_CODING)
            {
                cdci.SetSignalStandard(GenericPictureEssenceDescriptor.SignalStandard.SMPTE274M);
                cdci.SetFrameLayout(GenericPictureEssenceDescriptor.FrameLayout.SeparateFields);
                cdci.SetStoredWidth(1920);
                // Interlaced 1080 stores each field as 540 lines, with the second field starting
                // at line 541.
                cdci.SetStoredHeight(540);
                cdci.SetDisplayWidth(1920);
                cdci.SetDisplayHeight(540);
                cdci.AddVideoLineMap(1);
                cdci.AddVideoLineMap(541);
                cdci.SetAspectRatio(16, 9);
            }

            if (coding == UL.VC3_8S_TR_1080I_PICTURE_CODING)
            {
                cdci.SetSignalStandard(GenericPictureEssenceDescriptor.SignalStandard.SMPTE274M);
                cdci.SetFrameLayout(GenericPictureEssenceDescriptor.FrameLayout.SeparateFields);
                cdci.SetStoredWidth(1440);
                cdci.SetStoredHeight(540);
                cdci.SetDisplayWidth(1920);
                cdci.SetDisplayHeight(540);
                cdci.AddVideoLineMap(1);
                cdci.AddVideoLineMap(541);
                cdci.SetAspectRatio(16, 9);
            }

            if (coding == UL.VC3_10_1080P_PICTURE_CODING ||
                coding == UL.VC3_8H_1080P_PICTURE_CODING ||
                coding == UL.VC3_8S_1080P_PICTURE_CODING ||
                coding == UL.VC3_8L_1080P_PICTURE_CODING)
            {
                cdci.SetSignalStandard(GenericPictureEssenceDescriptor.SignalStandard.SMPTE274M);
                cdci.SetFrameLayout(GenericPictureEssenceDescriptor.FrameLayout.FullFrame);
                cdci.SetStoredWidth(1920);
                cdci.SetStoredHeight(1080);
                cdci.SetDisplayWidth(1920);
                cdci.SetDisplayHeight(1080);
                cdci.AddVideoLineMap(1);
                // Full-frame layouts have no second field, so the second line map entry is 0.
                cdci.AddVideoLineMap(0);
                cdci.SetAspectRatio(16, 9);
            }

            if (coding == UL.VC3_10_720P_PICTURE_CODING ||
                coding == UL.VC3_8H_720P_PICTURE_CODING ||
                coding == UL.VC3_8S_720P_PICTURE_CODING)
            {
                cdci.SetSignalStandard(GenericPictureEssenceDescriptor.SignalStandard.SMPTE296M);
                cdci.SetFrameLayout(GenericPictureEssenceDescriptor.FrameLayout.FullFrame);
                cdci.SetStoredWidth(1280);
                cdci.SetStoredHeight(720);
                cdci.SetDisplayWidth(1280);
                cdci.SetDisplayHeight(720);
                cdci.AddVideoLineMap(1);
                cdci.AddVideoLineMap(0);
                cdci.SetAspectRatio(16, 9);
            }

            cdci.SetCaptureGamma(UL.ITU_BT709_TRANSFER_CHARACTERISTIC);

            // Add the following to the CDCIEssenceDescriptor
            cdci.SetPictureEssenceCoding(coding);
            // Component depth and reference levels follow the bit depth of the coding.
            bool tenBit = coding == UL.VC3_10_1080P_PICTURE_CODING ||
                coding == UL.VC3_10_1080I_PICTURE_CODING ||
                coding == UL.VC3_10_720P_PICTURE_CODING;
            if (tenBit)
            {
                cdci.SetComponentDepth(10);
            }
            else
            {
                cdci.SetComponentDepth(8);
            }
            cdci.SetHorizontalSubsampling(2);
            cdci.SetVerticalSubsampling(1);
            cdci.SetColorSiting(CDCIEssenceDescriptor.ColorSiting.Rec601);
            cdci.SetReversedByteOrder(false);
            cdci.SetPaddingBits(0);
            if (tenBit)
            {
                cdci.SetBlackReferenceLevel(64);
                cdci.SetWhiteReferenceLevel(940);
                cdci.SetColorRange(897);
            }
            else
            {
                cdci.SetBlackReferenceLevel(16);
                cdci.SetWhiteReferenceLevel(235);
                // With black at 16 and white at 235, color range 225 is written for the 8-bit codings.
                cdci.SetColorRange(225);
            }

            // Add picture descriptor to file header.
            header.Add(cdci);

            // Add the sub-descriptor UUID to the definitions.
            descriptor.AddSubDescriptor(cdci.GetInstanceUID());
        }
    }
}
