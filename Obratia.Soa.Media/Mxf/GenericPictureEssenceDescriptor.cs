/*
 * Holds the picture-geometry part of an MXF essence descriptor: frame layout, stored, sampled and
 * display rasters with their offsets, aspect ratio, video line map, gamma and the picture coding
 * label, each kept as a tagged metadata item. Initialize chains to FileDescriptor and then
 * pre-creates six items, giving the layout a SeparateFields default and leaving the other five
 * empty; typed getters read values back. CreateItem is the read-side counterpart, mapping each
 * picture tag to an empty item of the matching type and handing other tags to the base class.
 * CDCIEssenceDescriptor and MPEG2VideoDescriptor extend both methods in the same way.
 */
using System;
using System.Diagnostics;

namespace Obratia.Soa.Media.Mxf
{
    public class GenericPictureEssenceDescriptor : FileDescriptor
    {
        public GenericPictureEssenceDescriptor(UL key)
            : base(key)
        {
        }

        /// <summary>
        /// Written as a byte; numbering starts at 1, so the six members run from 1 to 6 and 0 is
        /// not one of them.
        /// </summary>
        public enum SignalStandard : byte { SMPTE125M = 1, SMPTE293M, SMPTE347M, SMPTE274M, SMPTE296M, SMPTE349M }
        public void SetSignalStandard(SignalStandard value)
        {
            SetItem(SM.SIGNAL_STANDARD, (byte)value);
        }


        /// <summary>
        /// Members are 0 to 4 in declaration order. GetFrameLayout casts the stored byte straight
        /// back, so a byte read from a file outside 0 to 4 becomes an unnamed enum value rather
        /// than an error.
        /// </summary>
        public enum FrameLayout : byte { FullFrame, SeparateFields, SingleField, MixedFields, SegmentedFrame }
        public void SetFrameLayout(FrameLayout value)
        {
            SetItemValue(SM.FRAME_LAYOUT, (byte)value);
        }

        public FrameLayout GetFrameLayout()
        {
            return (FrameLayout)GetItemValue<byte>(SM.FRAME_LAYOUT);
        }

        /// <summary>
        /// Layout, stored width and height, aspect and coding use SetItemValue because Initialize
        /// pre-creates those items; setters for other tags use SetItem.
        /// </summary>
        public void SetStoredWidth(uint value)
        {
            SetItemValue(SM.STORED_WIDTH, value);
        }

        public uint GetStoredWidth()
        {
            return GetItemValue<uint>(SM.STORED_WIDTH);
        }

        public void SetStoredHeight(uint value)
        {
            SetItemValue(SM.STORED_HEIGHT, value);
        }

        public uint GetStoredHeight()
        {
            return GetItemValue<uint>(SM.STORED_HEIGHT);
        }

        public void SetStoredF2Offset(int value)
        {
            SetItem(SM.STORED_F2_OFFSET, value);
        }

        public void SetSampledWidth(uint value)
        {
            SetItem(SM.SAMPLED_WIDTH, value);
        }

        public void SetSampledHeight(uint value)
        {
            SetItem(SM.SAMPLED_HEIGHT, value);
        }

        public void SetSampledXOffset(int value)
        {
            SetItem(SM.SAMPLED_X_OFFSET, value);
        }

        public void SetSampledYOffset(int value)
        {
            SetItem(SM.SAMPLED_Y_OFFSET, value);
        }

        /// <summary>
        /// Display height and width are not pre-created by Initialize; AvcPictureAtomWriter sets
        /// them only for its class-50 codings.
        /// </summary>
        public void SetDisplayHeight(uint value)
        {
            SetItem(SM.DISPLAY_HEIGHT, value);
        }

        public uint GetDisplayHeight()
        {
            return GetItemValue<uint>(SM.DISPLAY_HEIGHT);
        }

        public void SetDisplayWidth(uint value)
        {
            SetItem(SM.DISPLAY_WIDTH, value);
        }

        public uint GetDisplayWidth()
        {
            return GetItemValue<uint>(SM.DISPLAY_WIDTH);
        }

        public void SetDisplayXOffset(int value)
        {
            SetItem(SM.DISPLAY_X_OFFSET, value);
        }

        public void SetDisplayYOffset(int value)
        {
            SetItem(SM.DISPLAY_Y_OFFSET, value);
        }

        public void SetDisplayF2Offset(int value)
        {
            SetItem(SM.DISPLAY_F2_OFFSET, value);
        }

        /// <summary>
        /// Wraps the pair in a Rational and stores it through the Rational overload, so both
        /// overloads write the same item.
        /// </summary>
        public void SetAspectRatio(int numerator, int denominator)
        {
            SetAspectRatio(new Rational(numerator, denominator));
        }

        public void SetAspectRatio(Rational value)
        {
            SetItemValue(SM.ASPECT_RATIO, value);
        }

        /// <summary>
        /// Appends one entry to the line map, so entries keep call order and field 1's line must be
        /// added before field 2's. When GetItem returns null or an item that is not an
        /// Int32ArrayItem, as when Initialize has not yet added it, this throws
        /// InvalidOperationException.
        /// </summary>
        public void AddVideoLineMap(int value)
        {
            Int32ArrayItem item = GetItem(SM.VIDEO_LINE_MAP) as Int32ArrayItem;
            if (item == null)
                throw new InvalidOperationException();
            item.AddElement(value);
        }

        /// <summary>
        /// Takes a transfer-characteristic label; AvcPictureAtomWriter passes the BT.709 one.
        /// </summary>
        public void SetCaptureGamma(UL value)
        {
            SetItem(SM.CAPTURE_GAMMA, value);
        }

        public void SetImageAlignmentOffset(int value)
        {
            SetItem(SM.IMAGE_ALIGNMENT_OFFSET, value);
        }

        public void SetImageStartOffset(int value)
        {
            SetItem(SM.IMAGE_START_OFFSET, value);
        }

        public void SetImageEndOffset(int value)
        {
            SetItem(SM.IMAGE_END_OFFSET, value);
        }

        /// <summary>
        /// A raw byte with no enum; the value is stored unchecked.
        /// </summary>
        public void SetFieldDominance(byte value)
        {
            SetItem(SM.FIELD_DOMINANCE, value);
        }

        public void SetPictureEssenceCoding(UL value)
        {
            SetItemValue(SM.PICTURE_ESSENCE_CODING, value);
        }

        public UL GetPictureEssenceCoding()
        {
            return GetItemValue<UL>(SM.PICTURE_ESSENCE_CODING);
        }

        /// <summary>
        /// After the FileDescriptor items, adds the six picture items. Only the layout gets a
        /// value, SeparateFields, so a full-frame writer has to call SetFrameLayout itself.
        /// </summary>
        public override void Initialize(TimeStamp timestamp)
        {
            base.Initialize(timestamp);
            AddItem(new ByteItem(SM.FRAME_LAYOUT, (byte)FrameLayout.SeparateFields));
            AddItem(new UInt32Item(SM.STORED_WIDTH));
            AddItem(new UInt32Item(SM.STORED_HEIGHT));
            AddItem(new RationalItem(SM.ASPECT_RATIO));
            AddItem(new Int32ArrayItem(SM.VIDEO_LINE_MAP));
            AddItem(new ULItem(SM.PICTURE_ESSENCE_CODING));
        }

        /// <summary>
        /// Read-side factory. For each picture tag it returns a new, empty item of the type that
        /// tag is stored with: a byte for layout, signal standard and the other one-byte codes,
        /// UInt32 for widths and heights, Int32 for offsets, Rational for aspect, UL for gamma and
        /// coding, and an Int32 array for the line map. It logs the tag name under verbose tracing,
        /// passes any other tag to FileDescriptor.CreateItem, and only forwards length.
        /// </summary>
        public override MetadataItem CreateItem(ushort tag, ushort length)
        {
            MetadataItem item = null;
            switch (tag)
            {
                case SM.SIGNAL_STANDARD:
                    Trace.WriteLineIf(Namespace.TraceVerbose, "Signal Standard", "GenericPictureDescriptorDescriptor.Read");
                    item = new ByteItem(SM.SIGNAL_STANDARD);
                    break;
                case SM.FRAME_LAYOUT:
                    Trace.WriteLineIf(Namespace.TraceVerbose, "Frame Layout", "GenericPictureDescriptorDescriptor.Read");
                    item = new ByteItem(SM.FRAME_LAYOUT);
                    break;
                case SM.STORED_WIDTH:
                    Trace.WriteLineIf(Namespace.TraceVerbose, "Stored Width", "GenericPictureDescriptorDescriptor.Read");
                    item = new UInt32Item(SM.STORED_WIDTH);
                    break;
                case SM.STORED_HEIGHT:
                    Trace.WriteLineIf(Namespace.TraceVerbose, "Stored Height", "GenericPictureDescriptorDescriptor.Read");
                    item = new UInt32Item(SM.STORED_HEIGHT);
                    break;
                case SM.STORED_F2_OFFSET:
                    Trace.WriteLineIf(Namespace.TraceVerbose, "Stored F2 Offset", "GenericPictureDescriptorDescriptor.Read");
                    item = new Int32Item(SM.STORED_F2_OFFSET);
                    break;
                case SM.SAMPLED_WIDTH:
                    Trace.WriteLineIf(Namespace.TraceVerbose, "Sampled Width", "GenericPictureDescriptorDescriptor.Read");
                    item = new UInt32Item(SM.SAMPLED_WIDTH);
                    break;
                case SM.SAMPLED_HEIGHT:
                    Trace.WriteLineIf(Namespace.TraceVerbose, "Sampled height", "GenericPictureDescriptorDescriptor.Read");
                    item = new UInt32Item(SM.SAMPLED_HEIGHT);
                    break;
                case SM.SAMPLED_X_OFFSET:
                    Trace.WriteLineIf(Namespace.TraceVerbose, "Sampled X Offset", "GenericPictureDescriptorDescriptor.Read");
                    item = new Int32Item(SM.SAMPLED_X_OFFSET);
                    break;
                case SM.SAMPLED_Y_OFFSET:
                    Trace.WriteLineIf(Namespace.TraceVerbose, "Sampled Y Offset", "GenericPictureDescriptorDescriptor.Read");
                    item = new Int32Item(SM.SAMPLED_Y_OFFSET);
                    break;
                case SM.DISPLAY_HEIGHT:
                    Trace.WriteLineIf(Namespace.TraceVerbose, "Display Height", "GenericPictureDescriptorDescriptor.Read");
                    item = new UInt32Item(SM.DISPLAY_HEIGHT);
                    break;
                case SM.DISPLAY_WIDTH:
                    Trace.WriteLineIf(Namespace.TraceVerbose, "Display Width", "GenericPictureDescriptorDescriptor.Read");
                    item = new UInt32Item(SM.DISPLAY_WIDTH);
                    break;
                case SM.DISPLAY_X_OFFSET:
                    Trace.WriteLineIf(Namespace.TraceVerbose, "Display X Offset", "GenericPictureDescriptorDescriptor.Read");
                    item = new Int32Item(SM.DISPLAY_X_OFFSET);
                    break;
                case SM.DISPLAY_Y_OFFSET:
                    Trace.WriteLineIf(Namespace.TraceVerbose, "Display Y Offset", "GenericPictureDescriptorDescriptor.Read");
                    item = new Int32Item(SM.DISPLAY_Y_OFFSET);
                    break;
                case SM.DISPLAY_F2_OFFSET:
                    Trace.WriteLineIf(Namespace.TraceVerbose, "Display F2 Offset", "GenericPictureDescriptorDescriptor.Read");
                    item = new Int32Item(SM.DISPLAY_F2_OFFSET);
                    break;
                case SM.ASPECT_RATIO:
                    Trace.WriteLineIf(Namespace.TraceVerbose, "Aspect Ratio", "GenericPictureDescriptorDescriptor.Read");
                    item = new RationalItem(SM.ASPECT_RATIO);
                    break;
                // Active format descriptor and alpha transparency below can be read but have no
                // setter in this class.
                case SM.ACTIVE_FORMAT_DESCRIPTOR:
                    Trace.WriteLineIf(Namespace.TraceVerbose, "Active Format Descriptor", "GenericPictureDescriptorDescriptor.Read");
                    item = new ByteItem(SM.ACTIVE_FORMAT_DESCRIPTOR);
                    break;
                case SM.VIDEO_LINE_MAP:
                    Trace.WriteLineIf(Namespace.TraceVerbose, "Video Line Map", "GenericPictureDescriptorDescriptor.Read");
                    item = new Int32ArrayItem(SM.VIDEO_LINE_MAP);
                    break;
                case SM.ALPHA_TRANSPARENCY:
                    Trace.WriteLineIf(Namespace.TraceVerbose, "Alpha Transparency", "GenericPictureDescriptorDescriptor.Read");
                    item = new ByteItem(SM.ALPHA_TRANSPARENCY);
                    break;
                case SM.CAPTURE_GAMMA:
                    Trace.WriteLineIf(Namespace.TraceVerbose, "Capture Gamma", "GenericPictureDescriptorDescriptor.Read");
                    item = new ULItem(SM.CAPTURE_GAMMA);
                    break;
                case SM.IMAGE_ALIGNMENT_OFFSET:
                    Trace.WriteLineIf(Namespace.TraceVerbose, "Image Alignment Offset", "GenericPictureDescriptorDescriptor.Read");
                    item = new Int32Item(SM.IMAGE_ALIGNMENT_OFFSET);
                    break;
                case SM.IMAGE_START_OFFSET:
                    Trace.WriteLineIf(Namespace.TraceVerbose, "Image Start Offset", "GenericPictureDescriptorDescriptor.Read");
                    item = new Int32Item(SM.IMAGE_START_OFFSET);
                    break;
                case SM.IMAGE_END_OFFSET:
                    Trace.WriteLineIf(Namespace.TraceVerbose, "Image End Offset", "GenericPictureDescriptorDescriptor.Read");
                    item = new Int32Item(SM.IMAGE_END_OFFSET);
                    break;
                case SM.FIELD_DOMINANCE:
                    Trace.WriteLineIf(Namespace.TraceVerbose, "Field Domninance", "GenericPictureDescriptorDescriptor.Read");
                    item = new ByteItem(SM.FIELD_DOMINANCE);
                    break;
                case SM.PICTURE_ESSENCE_CODING:
                    Trace.WriteLineIf(Namespace.TraceVerbose, "Picture Essence Coding", "GenericPictureDescriptorDescriptor.Read");
                    item = new ULItem(SM.PICTURE_ESSENCE_CODING);
                    break;
                default:
                    item = base.CreateItem(tag, length);
                    break;
            }
            return item;
        }

    }
}
