/*
 * Describes fixed-size uncompressed video frames for the generic container writer. The constructor
 * fixes the container, coding, edit rate and frame size from its arguments, and the overriding
 * setters ignore or reject later changes. AddEssenceDescriptors builds one picture descriptor,
 * linked to the next track identifier, and registers it as a sub-descriptor of the multiple
 * descriptor.
 */
namespace Obratia.Soa.Media.Mxf
{
	using System;

	public class UncompresssedPictureItem : PictureItem
	{
		#region Constructors

		public UncompresssedPictureItem(GenericContainerWriter writer, int timeBase, int frameDuration, uint width, uint height, uint displayWidth, uint displayHeight) :
			base(writer)
		{
			this.container = UL.MXF_GC_UNCOMPRESSED_FRAME_ESSENCE_CONTAINER;
			this.coding = UL.UNCOMPRESSED_PICTURE_CODING;

			// The edit rate is timeBase over frameDuration, e.g. 25 and 1 give 25/1.
			base.EditRate = new Rational(timeBase, frameDuration);

			this.width = width;
			this.height = height;
			this.displayWidth = displayWidth;
			this.displayHeight = displayHeight;

			// Two bytes per stored pixel, so 720 × 576 gives 829440 bytes. The width × height
			// product is computed as a uint before the cast to int.
			base.FrameSize = (int) (width * height) * sizeof(ushort);
		}

		#endregion

		#region Overrides

		public override UL Coding
		{
			get { return this.coding; }
			set
			{
				// Only the uncompressed picture coding is accepted; any other key throws
				// NotSupportedException.
				if (value != UL.UNCOMPRESSED_PICTURE_CODING)
				{
					throw new NotSupportedException();
				}

				this.coding = UL.UNCOMPRESSED_PICTURE_CODING;
			}
		}

		public override UL Container
		{
			get { return this.container; }
		}

		public override UL Element
		{
			get { return UL.MXF_GC_UNCOMPRESSED_FRAME_PICTURE_ELEMENT; }
		}

		public override Rational EditRate 
		{
			get { return base.EditRate; }
			set {}
		}

		public override int FrameSize
		{
			get { return base.FrameSize; }
			set {}
		}

		public override void AddEssenceDescriptors(Segment header, MultipleDescriptor descriptor, ref uint identifier)
		{
			// The shared multiple descriptor is marked as multiple mapping, while the picture
			// descriptor below keeps this item's own container.
			descriptor.SetEssenceContainer(UL.MXF_GC_MULTIPLE_MAPPING_ESSENCE_CONTAINER);

			CDCIEssenceDescriptor cdci = new CDCIEssenceDescriptor(UL.MXF_CDCI_PICTURE_ESSENCE_DESCRIPTOR);
			cdci.Initialize(Writer.Timestamp);
			cdci.SetInstanceUID(UUID.NewUUID());
			cdci.SetLinkedTrackID(identifier++);
			cdci.SetSampleRate(EditRate);
			cdci.SetEssenceContainer(this.container);
			cdci.SetAspectRatio(AspectRatio);
			cdci.SetSignalStandard(GenericPictureEssenceDescriptor.SignalStandard.SMPTE125M);
			cdci.SetFrameLayout(GenericPictureEssenceDescriptor.FrameLayout.MixedFields);
			cdci.SetStoredWidth(width);
			cdci.SetStoredHeight(height);
			cdci.SetStoredF2Offset(0);
			cdci.SetSampledWidth(width);
			cdci.SetSampledHeight(height);
			cdci.SetSampledXOffset(0);
			cdci.SetSampledYOffset(0);
			cdci.SetDisplayWidth(displayWidth);
			cdci.SetDisplayHeight(displayHeight);
			cdci.SetDisplayXOffset(0);
			cdci.SetDisplayYOffset(0);
			cdci.SetDisplayF2Offset(0);
			cdci.AddVideoLineMap(1);
			cdci.AddVideoLineMap(0);
			cdci.SetCaptureGamma(UL.ITU_BT709_TRANSFER_CHARACTERISTIC);
			cdci.SetImageAlignmentOffset(0);
			cdci.SetImageStartOffset(0);
			cdci.SetImageEndOffset(0);
			cdci.SetFieldDominance(0x01);
			cdci.SetPictureEssenceCoding(coding);
			// 8-bit components with horizontal subsampling 2 and vertical subsampling 1. Each
			// pixel then carries one luma byte and, on average, one chroma byte, which matches the
			// two bytes per pixel in FrameSize.
			cdci.SetComponentDepth(8);
			cdci.SetHorizontalSubsampling(2);
			cdci.SetVerticalSubsampling(1);
			cdci.SetColorSiting(CDCIEssenceDescriptor.ColorSiting.Rec601);
			cdci.SetReversedByteOrder(false);
			cdci.SetPaddingBits(0);
			cdci.SetBlackReferenceLevel(16);
			cdci.SetWhiteReferenceLevel(235);
			cdci.SetColorRange(225);

			header.Add(cdci);

			descriptor.AddSubDescriptor(cdci.GetInstanceUID());
		}

		#endregion

		#region Members

		UL coding;
		UL container;
		uint width;
		uint height;
		uint displayWidth;
		uint displayHeight;

		#endregion
	}
}
