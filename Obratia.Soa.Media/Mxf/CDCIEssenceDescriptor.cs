/*
 * Adds the colour-difference picture items to the generic picture descriptor. Initialize chains to
 * the base and then adds defaults of depth 8 and horizontal subsampling 2. The setters each write
 * one tagged item, and CreateItem supplies the item type for each of these tags while a descriptor
 * is read, passing every other tag up the chain.
 */
using System.Diagnostics;
namespace Obratia.Soa.Media.Mxf
{
    public class CDCIEssenceDescriptor : GenericPictureEssenceDescriptor
    {
        public CDCIEssenceDescriptor(UL key)
            : base(key)
        {
        }

        /// <summary>
        /// Uses SetItemValue, as SetHorizontalSubsampling does, for a tag Initialize has already
        /// added; setters for tags Initialize does not add go through SetItem.
        /// </summary>
        public void SetComponentDepth(uint value)
        {
            SetItemValue(SM.COMPONENT_DEPTH, value);
        }

        public void SetHorizontalSubsampling(uint value)
        {
            SetItemValue(SM.HORIZONTAL_SUBSAMPLING, value);
        }

        public void SetVerticalSubsampling(uint value)
        {
            SetItem(SM.VERTICAL_SUBSAMPLING, value);
        }

        /// <summary>
        /// Written as its byte value: CoSited to Quincunx count up from 0, Rec601 is 5 and Unknown
        /// is 255.
        /// </summary>
        public enum ColorSiting : byte { CoSited, MidPoint, ThreeTap, Quincunx, Rec601, Unknown = 255 }
        public void SetColorSiting(ColorSiting value)
        {
            SetItem(SM.COLOR_SITING, (byte)value);
        }

        public void SetReversedByteOrder(bool value)
        {
            SetItem(SM.REVERSED_BYTE_ORDER, value);
        }

        public void SetPaddingBits(short value)
        {
            SetItem(SM.PADDING_BITS, value);
        }

        /// <summary>
        /// The uint is cast to int, so values above int.MaxValue are stored as negative numbers;
        /// the white level and colour range setters below do the same.
        /// </summary>
        public void SetBlackReferenceLevel(uint value)
        {
            SetItem(SM.BLACK_REFERENCE_LEVEL, (int)value);
        }

        public void SetWhiteReferenceLevel(uint value)
        {
            SetItem(SM.WHITE_REFERENCE_LEVEL, (int)value);
        }

        public void SetColorRange(uint value)
        {
            SetItem(SM.COLOR_RANGE, (int)value);
        }

        /// <summary>
        /// Base items are added first, then component depth 8 and horizontal subsampling 2, the two
        /// tags whose setters above use SetItemValue.
        /// </summary>
        public override void Initialize(TimeStamp timestamp)
        {
            base.Initialize(timestamp);
            AddItem(new UInt32Item(SM.COMPONENT_DEPTH, 8));
            AddItem(new UInt32Item(SM.HORIZONTAL_SUBSAMPLING, 2));
        }

        /// <summary>
        /// Called once per tag while reading. It returns a fresh, empty item of the matching type
        /// for each colour-difference tag, logging the tag name when verbose tracing is on. Any
        /// other tag goes to GenericPictureEssenceDescriptor.CreateItem, and length is only
        /// forwarded.
        /// </summary>
        public override MetadataItem CreateItem(ushort tag, ushort length)
        {
            MetadataItem item = null;
            switch (tag)
            {
                case SM.COMPONENT_DEPTH:
                    Trace.WriteLineIf(Namespace.TraceVerbose, "Component Depth", "CDCIEssenceDescriptor.Read");
                    item = new Int32Item(SM.COMPONENT_DEPTH);
                    break;
                case SM.HORIZONTAL_SUBSAMPLING:
                    Trace.WriteLineIf(Namespace.TraceVerbose, "Horizontal Subsampling", "CDCIEssenceDescriptor.Read");
                    item = new Int32Item(SM.HORIZONTAL_SUBSAMPLING);
                    break;
                case SM.VERTICAL_SUBSAMPLING:
                    Trace.WriteLineIf(Namespace.TraceVerbose, "Vertical Subsampling", "CDCIEssenceDescriptor.Read");
                    item = new Int32Item(SM.VERTICAL_SUBSAMPLING);
                    break;
                case SM.COLOR_SITING:
                    Trace.WriteLineIf(Namespace.TraceVerbose, "Color Siting", "CDCIEssenceDescriptor.Read");
                    item = new ByteItem(SM.COLOR_SITING);
                    break;
                case SM.REVERSED_BYTE_ORDER:
                    Trace.WriteLineIf(Namespace.TraceVerbose, "Reversed Byte Order", "CDCIEssenceDescriptor.Read");
                    item = new BooleanItem(SM.REVERSED_BYTE_ORDER);
                    break;
                case SM.PADDING_BITS:
                    Trace.WriteLineIf(Namespace.TraceVerbose, "Padding Bits", "CDCIEssenceDescriptor.Read");
                    item = new Int16Item(SM.PADDING_BITS);
                    break;
                // Alpha sample depth has no setter in this class; it is only created when read.
                case SM.ALPHA_SAMPLE_DEPTH:
                    Trace.WriteLineIf(Namespace.TraceVerbose, "Alpha Sample Depth", "CDCIEssenceDescriptor.Read");
                    item = new Int32Item(SM.ALPHA_SAMPLE_DEPTH);
                    break;
                case SM.BLACK_REFERENCE_LEVEL:
                    Trace.WriteLineIf(Namespace.TraceVerbose, "Black Level Reference", "CDCIEssenceDescriptor.Read");
                    item = new Int32Item(SM.BLACK_REFERENCE_LEVEL);
                    break;
                case SM.WHITE_REFERENCE_LEVEL:
                    Trace.WriteLineIf(Namespace.TraceVerbose, "White Level Reference", "CDCIEssenceDescriptor.Read");
                    item = new Int32Item(SM.WHITE_REFERENCE_LEVEL);
                    break;
                case SM.COLOR_RANGE:
                    Trace.WriteLineIf(Namespace.TraceVerbose, "Color Range", "CDCIEssenceDescriptor.Read");
                    item = new Int32Item(SM.COLOR_RANGE);
                    break;
                default:
                    item = base.CreateItem(tag, length);
                    break;
            }
            return item;
        }
    }
}
