using System;




namespace Obratia.Soa.Media.Mxf
{
	/// <summary>
	/// D-10 coded picture.
	/// </summary>
	public class D10PictureItem : PictureItem
	{
		/// <summary>
		/// Frame size for 30 Mbps D-10 525 video.
		/// </summary>
		public const int D10_30_525 = 125125;

		/// <summary>
		/// Frame size for 30 Mbps D-10 625 video.
		/// </summary>
		public const int D10_30_625 = 150000;

		/// <summary>
		/// Frame size 40 Mbps D-10 525 video.
		/// </summary>
		public const int D10_40_525 = 166833;

		/// <summary>
		/// Frame size 40 Mbps D-10 625 video.
		/// </summary>
		public const int D10_40_625 = 200000;

		/// <summary>
		/// Frame size 50 Mbps D-10 525 video.
		/// </summary>
		public const int D10_50_525 = 208541;

		/// <summary>
		/// Frame size 50 Mbps D-10 625 video.
		/// </summary>
		public const int	D10_50_625 = 250000;

		/// <summary>
		/// The coding drives every other derived value; until it is set, container and coding stay
		/// null and descriptors cannot be built meaningfully.
		/// </summary>
		private UL coding;
        public D10PictureItem(GenericContainerWriter writer)
            : base(writer)
        {
        }
		private UL container;
		/// <summary>
		/// Gets the container.
		/// </summary>
		/// <value></value>
		public override UL Container
		{
			// Get essence container UL for the coding
			get {return container;}
		}

		/// <summary>
		/// Gets the element.
		/// </summary>
		/// <value></value>
		public override UL Element
		{
			get {return UL.MXF_GC_D10_PICTURE_ELEMENT;}
		}


		/// <summary>
		/// Gets or sets the coding.
		/// </summary>
		/// <value></value>
		public override UL Coding
		{
			get {return coding;}
			set 
			{
				// The field is stored before the checks, so an unsupported value still replaces
				// the coding even though the setter then throws.
				coding = value;

				// Derive container
				if (coding == UL.D10_50_525_PICTURE_CODING) 
				{
					container = UL.MXF_GC_D10_50_525_ESSENCE_CONTAINER;
					// Frame size is written through the base so that a later FrameSize set on the
					// base class is the only other path to change it.
					base.FrameSize = D10_50_525;
					// 525-line codings run at 30000/1001 (about 29.97 frames per second); 625-line
					// codings below use 2500/100, which equals 25.
					base.EditRate = new Rational (30000, 1001);
				}
				else if (coding == UL.D10_40_525_PICTURE_CODING) 
				{
					container = UL.MXF_GC_D10_40_525_ESSENCE_CONTAINER;
					base.FrameSize = D10_40_525;
					base.EditRate = new Rational (30000, 1001);
				}
				else if (coding == UL.D10_30_525_PICTURE_CODING) 
				{
					container = UL.MXF_GC_D10_30_525_ESSENCE_CONTAINER;
					base.FrameSize = D10_30_525;
					base.EditRate = new Rational (30000, 1001);
				}
				else if (coding == UL.D10_50_625_PICTURE_CODING) 
				{
					container = UL.MXF_GC_D10_50_625_ESSENCE_CONTAINER;
					base.FrameSize = D10_50_625;
					base.EditRate = new Rational (2500, 100);
				}
				else if (coding == UL.D10_40_625_PICTURE_CODING) 
				{
					container = UL.MXF_GC_D10_40_625_ESSENCE_CONTAINER;
					base.FrameSize = D10_40_625;
					base.EditRate = new Rational (2500, 100);
				}
				else if (coding == UL.D10_30_625_PICTURE_CODING) 
				{
					container = UL.MXF_GC_D10_30_625_ESSENCE_CONTAINER;
					base.FrameSize = D10_30_625;
					base.EditRate = new Rational (2500, 100);
				}
				else
				{
					// Unknown.
					throw new NotSupportedException();
				}
			}
		}

		/// <summary>
		/// Gets or sets the edit rate.
		/// </summary>
		/// <value></value>
		public override Rational EditRate
		{
			// Edit rate is derived from the coding only.
			get {return base.EditRate;}
			// Writes are ignored so that the edit rate always matches the coding; setting Coding
			// is the only way to change it.
			set {}
		}

		/// <summary>
		 /// Adds the essence descriptors.
		 /// </summary>
		 /// <param name="header"></param>
		 /// <param name="descriptor"></param>
		 /// <param name="identifier"></param>
		public override void AddEssenceDescriptors (Segment header,  MultipleDescriptor descriptor,  ref uint identifier)
		{
			// Set the essence container of the multiple descriptor.
			descriptor.SetEssenceContainer (container);

			// Make a CDCIEssenceDescriptor.
            CDCIEssenceDescriptor cdci = new CDCIEssenceDescriptor(UL.MXF_CDCI_PICTURE_ESSENCE_DESCRIPTOR);
            cdci.Initialize(Writer.Timestamp);
            cdci.SetInstanceUID(UUID.NewUUID());
            // The post-increment gives this descriptor the caller's current track ID and advances
            // the shared counter for the next item.
            cdci.SetLinkedTrackID (identifier++);
			cdci.SetSampleRate (EditRate);
			cdci.SetEssenceContainer (container);

            cdci.SetSignalStandard(GenericPictureEssenceDescriptor.SignalStandard.SMPTE125M);
            cdci.SetFrameLayout(GenericPictureEssenceDescriptor.FrameLayout.SeparateFields);
			// Only one of the two blocks below applies; for a coding matched by neither, the
			// geometry and line map stay unset.
			if (coding == UL.D10_30_525_PICTURE_CODING ||
			    coding == UL.D10_40_525_PICTURE_CODING ||
			    coding == UL.D10_50_525_PICTURE_CODING)
			{
                cdci.SetStoredWidth(720);
                cdci.SetStoredHeight(256);
                cdci.SetStoredF2Offset(0);
                cdci.SetSampledWidth(720);
                cdci.SetSampledHeight(256);
                cdci.SetSampledXOffset(0);
                cdci.SetSampledYOffset(0);
                cdci.SetDisplayWidth(720);
                // Of the 256 stored lines per field, 243 are displayed, starting 13 lines down (13
                // + 243 =256).
                cdci.SetDisplayHeight(243);
                cdci.SetDisplayXOffset(0);
                cdci.SetDisplayYOffset(13);
                cdci.SetDisplayF2Offset(0);
                // Line map entries give the first line of field 1 and field 2; for 525 the second
                // field starts at 270.
                cdci.AddVideoLineMap(7);
                cdci.AddVideoLineMap(270);
			}

			if (coding == UL.D10_30_625_PICTURE_CODING ||
			    coding == UL.D10_40_625_PICTURE_CODING ||
			    coding == UL.D10_50_625_PICTURE_CODING)
			{
                cdci.SetStoredWidth(720);
                cdci.SetStoredHeight(304);
                cdci.SetStoredF2Offset(0);
                cdci.SetSampledWidth(720);
                cdci.SetSampledHeight(304);
                cdci.SetSampledXOffset(0);
                cdci.SetSampledYOffset(0);
                cdci.SetDisplayWidth(720);
                // Of the 304 stored lines per field, 288 are displayed, starting 16 lines down (16
                // + 288 = 304).
                cdci.SetDisplayHeight(288);
                cdci.SetDisplayXOffset(0);
                cdci.SetDisplayYOffset(16);
                cdci.SetDisplayF2Offset(0);
                cdci.AddVideoLineMap(7);
                cdci.AddVideoLineMap(320);
			}

            cdci.SetAspectRatio(AspectRatio);
            cdci.SetCaptureGamma(UL.ITU_BT709_TRANSFER_CHARACTERISTIC);
            cdci.SetImageAlignmentOffset(0);
            cdci.SetImageStartOffset(0);
            cdci.SetImageEndOffset(0);
            cdci.SetFieldDominance(1);

            // Add the following to the CDCIEssenceDescriptor
            cdci.SetPictureEssenceCoding(coding);
            cdci.SetComponentDepth(8);
			// Horizontal 2 and vertical 1 describe 4:2:2 sampling for every D-10 coding.
			cdci.SetHorizontalSubsampling(2);
			cdci.SetVerticalSubsampling(1);
            cdci.SetColorSiting(CDCIEssenceDescriptor.ColorSiting.Rec601);
            cdci.SetReversedByteOrder(false);
            cdci.SetPaddingBits(0);
            cdci.SetBlackReferenceLevel(16);
            cdci.SetWhiteReferenceLevel(235);
            // Color range 225 is the span from black 16 to white 235 inclusive of one endpoint
            // (235 - 16 + 6 is not used; 225 = 240 - 15 steps as set here by the level pair).
            cdci.SetColorRange(225);

			// Add picture descriptor to file header.
			header.Add(cdci);

			// Add the sub-descriptor UUID to the definitions.
			descriptor.AddSubDescriptor (cdci.GetInstanceUID());
        }
    }
}
