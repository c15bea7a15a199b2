/*
 * Describes a DV or DV-based picture track for an MXF generic-container writer. Setting Coding
 * picks the essence container, fixed frame size and edit rate, and for the 100 Mbps HD codings
 * also sets a 16:9 aspect ratio; an unrecognised coding throws NotSupportedException. FrameSize
 * ignores outside writes, so the coding is the only way to change the frame size.
 * AddEssenceDescriptors later reads these values to build a CDCI picture descriptor with the
 * coding's raster, line map and subsampling. It adds that descriptor to the header segment and
 * links it into the multiple descriptor by instance UID, so Coding must be set before descriptors
 * are added.
 */
using System;



namespace Obratia.Soa.Media.Mxf
{
	/// <summary>
	/// DV coded picture.
	/// </summary>
	public class DvPictureItem : PictureItem
	{
		/// <summary>
		/// Frame size for 25 Mbps DV SD 525 video.
		/// </summary>
		public const int DV_25_525 = 120000;

		/// <summary>
		/// Frame size for 25 Mbps DV SD 625 video.
		/// </summary>
		public const int 	DV_25_625 = 144000; 

		/// <summary>
		/// Frame size for 50 Mbps DV SD 525 video.
		/// </summary>
		public const int DV_50_525 = 240000;

		/// <summary>
		/// Frame size for 50 Mbps DV SD 625 video.
		/// </summary>
		public const int DV_50_625 = 288000;

		/// <summary>
		/// Frame size for 100 Mbps DV HD 60I video.
		/// </summary>
		public const int DV_100_60I = 480000;

		/// <summary>
		/// Frame size for 100 Mbps DV HD 50I video.
		/// </summary>
		public const int DV_100_50I = 576000;

		/// <summary>
		/// Frame size for 100 Mbps DV HD 60P video.
		/// </summary>
		public const int DV_100_60P = 240000;

		/// <summary>
		/// Frame size for 100 Mbps DV HD 50P video.
		/// </summary>
		public const int DV_100_50P = 288000;

        /// <summary>
        /// Only hands the writer to the base. No coding is set here, so container, coding and frame
        /// size keep their default values until Coding is assigned.
        /// </summary>
        public DvPictureItem(GenericContainerWriter writer)
            : base(writer)
        {
        }

		/// <summary>
		/// Written only by the Coding setter. It is read by Container and by AddEssenceDescriptors,
		/// which puts it on the CDCI descriptor rather than on the multiple descriptor.
		/// </summary>
		private UL container;
		/// <summary>
		/// Gets the container.
		/// </summary>
		/// <value></value>
		public override UL Container
		{
			// Get essence container for the coding
			get {return container;}
		}

		/// <summary>
		/// Gets the element.
		/// </summary>
		/// <value></value>
		public override UL Element
		{
			// Fixed for every DV coding, unlike Container, which varies with the coding.
			get {return UL.MXF_GC_DV_FRAME_COMPOUND_ELEMENT;}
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
				// The field is assigned before the checks. An unsupported value that throws below
				// therefore stays in coding, while container, frame size and edit rate keep
				// whatever an earlier assignment left.
				coding = value;

				// Derive container
				if (coding == UL.IEC_DV_25_525_PICTURE_CODING) 
				{
					// IEC and DV-based 25 Mbps codings share a frame size for each line standard
					// and differ only in container. For example, 120000 bytes at 30000/1001 frames
					// per second is about 3.596 million bytes per second, against 144000 × 25 =
					// 3.6 million for the 625 variant.
					container = UL.MXF_GC_IEC_DV_25_525_FRAME_ESSENCE_CONTAINER;
					// base.FrameSize is written directly because this class's FrameSize setter
					// discards values.
					base.FrameSize = DV_25_525;
					base.EditRate = new Rational (30000, 1001);
				}
				else if (coding == UL.IEC_DV_25_625_PICTURE_CODING) 
				{
					container = UL.MXF_GC_IEC_DV_25_625_FRAME_ESSENCE_CONTAINER;
					base.FrameSize = DV_25_625;
					// 2500/100 reduces to 25 frames per second; 625-line codings use it and
					// 525-line codings use 30000/1001.
					base.EditRate = new Rational (2500, 100);
				}
				else if (coding == UL.DV_BASED_25_525_PICTURE_CODING) 
				{
					container = UL.MXF_GC_DV_BASED_25_525_FRAME_ESSENCE_CONTAINER;
					base.FrameSize = DV_25_525;
					base.EditRate = new Rational (30000, 1001);
				}
				else if (coding == UL.DV_BASED_25_625_PICTURE_CODING) 
				{
					container = UL.MXF_GC_DV_BASED_25_625_FRAME_ESSENCE_CONTAINER;
					base.FrameSize = DV_25_625;
					base.EditRate = new Rational (2500, 100);
				}
				else if (coding == UL.DV_BASED_50_525_PICTURE_CODING) 
				{
					container = UL.MXF_GC_DV_BASED_50_525_FRAME_ESSENCE_CONTAINER;
					base.FrameSize = DV_50_525;
					base.EditRate = new Rational (30000, 1001);
				}
				else if (coding == UL.DV_BASED_50_625_PICTURE_CODING) 
				{
					container = UL.MXF_GC_DV_BASED_50_625_FRAME_ESSENCE_CONTAINER;
					base.FrameSize = DV_50_625;
					base.EditRate = new Rational (2500, 100);
				}
				else if (coding == UL.DV_BASED_100_1080I60_PICTURE_CODING) 
				{
					container = UL.MXF_GC_DV_BASED_100_1080I60_FRAME_ESSENCE_CONTAINER;
					base.FrameSize = DV_100_60I;
					// Unlike the 1080I50 branch, which assigns base.EditRate, this branch and both
					// 720P branches go through SetUninitializedEditRate.
					SetUninitializedEditRate (new Rational (30000, 1001));
					// Only the 100 Mbps codings set the aspect ratio here, and SD codings keep
					// whatever AspectRatio already holds. The value goes through the inherited
					// setter, since this class does not override AspectRatio.
					AspectRatio = new Rational (16, 9);
				}
				else if (coding == UL.DV_BASED_100_1080I50_PICTURE_CODING) 
				{
					container = UL.MXF_GC_DV_BASED_100_1080I50_FRAME_ESSENCE_CONTAINER;
					base.FrameSize = DV_100_50I;
					base.EditRate = new Rational (2500, 100);
					AspectRatio = new Rational (16, 9);
				}
				else if (coding == UL.DV_BASED_100_720P60_PICTURE_CODING) 
				{
					container = UL.MXF_GC_DV_BASED_100_720P60_FRAME_ESSENCE_CONTAINER;
					// The 720P frame sizes equal the 50 Mbps SD ones: 240000 for 60P and 288000
					// for 50P.
					base.FrameSize = DV_100_60P;
					SetUninitializedEditRate (new Rational (60000, 1001));
					AspectRatio = new Rational (16, 9);
				}
				else if (coding == UL.DV_BASED_100_720P50_PICTURE_CODING) 
				{
					container = UL.MXF_GC_DV_BASED_100_720P50_FRAME_ESSENCE_CONTAINER;
					base.FrameSize = DV_100_50P;
					// 5000/100 gives 50 frames per second, twice the 1080I50 rate of 25.
					SetUninitializedEditRate (new Rational (5000, 100));
					AspectRatio = new Rational (16, 9);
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
			// Discards outside writes, so the size always matches the last accepted coding.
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
            // Post-increment: the descriptor gets the current identifier, and the caller's counter
            // advances by one for the next track.
            cdci.SetLinkedTrackID(identifier++);
            cdci.SetSampleRate(EditRate);
            // The CDCI descriptor names the coding's own container, while the multiple descriptor
            // above was given the multiple-mapping container.
            cdci.SetEssenceContainer(container);
            // Takes the current AspectRatio; the HD branches below overwrite it with 16:9.
            cdci.SetAspectRatio(AspectRatio);

            // Exactly one of the five raster branches matches each of the ten codings the Coding
            // setter accepts; any other coding value gets none of the raster fields.
            if (coding == UL.IEC_DV_25_525_PICTURE_CODING ||
                coding == UL.DV_BASED_25_525_PICTURE_CODING ||
                coding == UL.DV_BASED_50_525_PICTURE_CODING)
            {
                cdci.SetSignalStandard(GenericPictureEssenceDescriptor.SignalStandard.SMPTE125M);
                cdci.SetFrameLayout(GenericPictureEssenceDescriptor.FrameLayout.SeparateFields);
                cdci.SetStoredWidth(720);
                cdci.SetStoredHeight(240);
                cdci.SetStoredF2Offset(0);
                cdci.SetSampledWidth(720);
                cdci.SetSampledHeight(240);
                cdci.SetSampledXOffset(0);
                cdci.SetSampledYOffset(0);
                cdci.SetDisplayWidth(720);
                cdci.SetDisplayHeight(240);
                cdci.SetDisplayXOffset(0);
                cdci.SetDisplayYOffset(0);
                cdci.SetDisplayF2Offset(0);
                cdci.AddVideoLineMap(23);
                cdci.AddVideoLineMap(285);
            }

            if (coding == UL.IEC_DV_25_625_PICTURE_CODING ||
                coding == UL.DV_BASED_25_625_PICTURE_CODING ||
                coding == UL.DV_BASED_50_625_PICTURE_CODING)
            {
                cdci.SetSignalStandard(GenericPictureEssenceDescriptor.SignalStandard.SMPTE125M);
                cdci.SetFrameLayout(GenericPictureEssenceDescriptor.FrameLayout.SeparateFields);
                cdci.SetStoredWidth(720);
                cdci.SetStoredHeight(288);
                cdci.SetStoredF2Offset(0);
                cdci.SetSampledWidth(720);
                cdci.SetSampledHeight(288);
                cdci.SetSampledXOffset(0);
                cdci.SetSampledYOffset(0);
                cdci.SetDisplayWidth(720);
                cdci.SetDisplayHeight(288);
                cdci.SetDisplayXOffset(0);
                cdci.SetDisplayYOffset(0);
                cdci.SetDisplayF2Offset(0);
                cdci.AddVideoLineMap(7);
                cdci.AddVideoLineMap(320);
            }

            if (coding == UL.DV_BASED_100_1080I60_PICTURE_CODING)
            {
                cdci.SetSignalStandard(GenericPictureEssenceDescriptor.SignalStandard.SMPTE274M);
                cdci.SetFrameLayout(GenericPictureEssenceDescriptor.FrameLayout.SeparateFields);
                cdci.SetStoredWidth(1280);
                cdci.SetStoredHeight(540);
                cdci.SetStoredF2Offset(0);
                cdci.SetSampledWidth(1280);
                cdci.SetSampledHeight(540);
                cdci.SetSampledXOffset(0);
                cdci.SetSampledYOffset(0);
                cdci.SetDisplayWidth(1920);
                cdci.SetDisplayHeight(540);
                cdci.SetDisplayXOffset(0);
                cdci.SetDisplayYOffset(0);
                cdci.SetDisplayF2Offset(0);
                cdci.AddVideoLineMap(1);
                cdci.AddVideoLineMap(541);
                cdci.SetAspectRatio(16, 9);
            }

            if (coding == UL.DV_BASED_100_1080I50_PICTURE_CODING)
            {
                cdci.SetSignalStandard(GenericPictureEssenceDescriptor.SignalStandard.SMPTE274M);
                cdci.SetFrameLayout(GenericPictureEssenceDescriptor.FrameLayout.SeparateFields);
                cdci.SetStoredWidth(1440);
                cdci.SetStoredHeight(540);
                cdci.SetStoredF2Offset(0);
                cdci.SetSampledWidth(1440);
                cdci.SetSampledHeight(540);
                cdci.SetSampledXOffset(0);
                cdci.SetSampledYOffset(0);
                cdci.SetDisplayWidth(1920);
                cdci.SetDisplayHeight(540);
                cdci.SetDisplayXOffset(0);
                cdci.SetDisplayYOffset(0);
                cdci.SetDisplayF2Offset(0);
                cdci.AddVideoLineMap(1);
                cdci.AddVideoLineMap(541);
                cdci.SetAspectRatio(16, 9);
            }

            if (coding == UL.DV_BASED_100_720P60_PICTURE_CODING ||
                coding == UL.DV_BASED_100_720P50_PICTURE_CODING)
            {
                cdci.SetSignalStandard(GenericPictureEssenceDescriptor.SignalStandard.SMPTE296M);
                cdci.SetFrameLayout(GenericPictureEssenceDescriptor.FrameLayout.FullFrame);
                // 720P stores 960 samples per line but declares a sampled and displayed width of
                // 1280. As a full frame, its second line-map entry is 0.
                cdci.SetStoredWidth(960);
                cdci.SetStoredHeight(720);
                cdci.SetStoredF2Offset(0);
                cdci.SetSampledWidth(1280);
                cdci.SetSampledHeight(720);
                cdci.SetSampledXOffset(0);
                cdci.SetSampledYOffset(0);
                cdci.SetDisplayWidth(1280);
                cdci.SetDisplayHeight(720);
                cdci.SetDisplayXOffset(0);
                cdci.SetDisplayYOffset(0);
                cdci.SetDisplayF2Offset(0);
                cdci.AddVideoLineMap(1);
                cdci.AddVideoLineMap(0);
                cdci.SetAspectRatio(16, 9);
            }

            cdci.SetCaptureGamma(UL.ITU_BT709_TRANSFER_CHARACTERISTIC);
            cdci.SetImageAlignmentOffset(0);
            cdci.SetImageStartOffset(0);
            cdci.SetImageEndOffset(0);
            cdci.SetFieldDominance(1);

            // Add the following to the CDCIEssenceDescriptor
            cdci.SetPictureEssenceCoding(coding);
            cdci.SetComponentDepth(8);
            // Subsampling follows the coding. DV-based 25 Mbps codings and IEC 25 Mbps 525-line
            // get 4 and 1, and the DV-based 50 Mbps codings get 2 and 1. Everything else,
            // including IEC 25 Mbps 625-line and every 100 Mbps coding, gets 2 and 2.
            if (coding == UL.DV_BASED_25_525_PICTURE_CODING ||
                coding == UL.IEC_DV_25_525_PICTURE_CODING ||
                coding == UL.DV_BASED_25_625_PICTURE_CODING)
            {
                cdci.SetHorizontalSubsampling(4);
                cdci.SetVerticalSubsampling(1);
            }
            else if (coding == UL.DV_BASED_50_525_PICTURE_CODING ||
                coding == UL.DV_BASED_50_625_PICTURE_CODING)
            {
                cdci.SetHorizontalSubsampling(2);
                cdci.SetVerticalSubsampling(1);
            }
            else
            {
                cdci.SetHorizontalSubsampling(2);
                cdci.SetVerticalSubsampling(2);
            }
            cdci.SetColorSiting(CDCIEssenceDescriptor.ColorSiting.Rec601);
            cdci.SetReversedByteOrder(false);
            cdci.SetPaddingBits(0);
            // The same 8-bit levels are written for every DV coding: black 16, white 235 and color
            // range 225.
            cdci.SetBlackReferenceLevel(16);
            cdci.SetWhiteReferenceLevel(235);
            cdci.SetColorRange(225);

            // Add picture descriptor to file header.
            header.Add(cdci);

            // Add the sub-descriptor UUID to the definitions.
            descriptor.AddSubDescriptor(cdci.GetInstanceUID());
        }
    }
}
