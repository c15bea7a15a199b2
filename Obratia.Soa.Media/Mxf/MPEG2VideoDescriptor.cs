/*
 * Specialises the colour-difference descriptor with the MPEG-2 video descriptor key and the
 * MPEG-specific tags. Initialize adds no items of its own, so the MPEG items appear only when
 * CreateItem builds them while a descriptor is read, and GetBitRate can only return a bit rate
 * read that way. AvcPictureAtomWriter builds its AVC-Intra descriptors from this class.
 */
using System.Diagnostics;
namespace Obratia.Soa.Media.Mxf
{
    public class MPEG2VideoDescriptor : CDCIEssenceDescriptor
    {
        /// <summary>
        /// Every instance passes the MPEG-2 essence descriptor label to the base as its key.
        /// </summary>
        public MPEG2VideoDescriptor()
            : base(UL.MXF_GC_MPEG2_ESSENCE_DESCRIPTOR)
        {
        }

        /// <summary>
        /// Only forwards to CDCIEssenceDescriptor.Initialize, so a new instance carries the generic
        /// and colour-difference defaults but no MPEG items.
        /// </summary>
        public override void Initialize(TimeStamp timestamp)
        {
            base.Initialize(timestamp);
        }

        /// <summary>
        /// Reads the BIT_RATE item as a uint; nothing in this class writes that item.
        /// </summary>
        public uint GetBitRate()
        {
            return GetItemValue<uint>(MPEG.BIT_RATE);
        }


        /// <summary>
        /// Maps each MPEG tag to an empty item: Boolean for the flag tags, UInt16 for maximum GOP
        /// and B-picture count, UInt32 for bit rate, and a byte for coded content type and for
        /// profile and level. Other tags chain through the colour-difference, generic picture and
        /// FileDescriptor factories in turn.
        /// </summary>
        public override MetadataItem CreateItem(ushort tag, ushort length)
        {
            MetadataItem item = null;
            switch (tag)
            {
                case MPEG.SINGLE_SEQUENCE:
                    Trace.WriteLineIf(Namespace.TraceVerbose, "SingleSequence", "MPEG2VideoDescriptor.Read");
                    item = new BooleanItem(MPEG.SINGLE_SEQUENCE);
                    break;
                case MPEG.CONST_B_FRAMES:
                    Trace.WriteLineIf(Namespace.TraceVerbose, "ConstantBFrames", "MPEG2VideoDescriptor.Read");
                    item = new BooleanItem(MPEG.CONST_B_FRAMES);
                    break;
                case MPEG.CODED_CONTENT_TYPE:
                    Trace.WriteLineIf(Namespace.TraceVerbose, "CodedContentType", "MPEG2VideoDescriptor.Read");
                    item = new ByteItem(MPEG.CODED_CONTENT_TYPE);
                    break;
                case MPEG.LOW_DELAY:
                    Trace.WriteLineIf(Namespace.TraceVerbose, "LowDelay", "MPEG2VideoDescriptor.Read");
                    item = new BooleanItem(MPEG.LOW_DELAY);
                    break;
                case MPEG.CLOSED_GOP:
                    Trace.WriteLineIf(Namespace.TraceVerbose, "ClosedGOP", "MPEG2VideoDescriptor.Read");
                    item = new BooleanItem(MPEG.CLOSED_GOP);
                    break;
                case MPEG.IDENTICAL_GOP:
                    Trace.WriteLineIf(Namespace.TraceVerbose, "IdenticalGOP", "MPEG2VideoDescriptor.Read");
                    item = new BooleanItem(MPEG.IDENTICAL_GOP);
                    break;
                case MPEG.MAX_GOP:
                    Trace.WriteLineIf(Namespace.TraceVerbose, "MaxGOP", "MPEG2VideoDescriptor.Read");
                    item = new UInt16Item(MPEG.MAX_GOP);
                    break;
                case MPEG.B_PICTURES_COUNT:
                    Trace.WriteLineIf(Namespace.TraceVerbose, "BPictureCount", "MPEG2VideoDescriptor.Read");
                    item = new UInt16Item(MPEG.B_PICTURES_COUNT);
                    break;
                case MPEG.BIT_RATE:
                    Trace.WriteLineIf(Namespace.TraceVerbose, "BitRate", "MPEG2VideoDescriptor.Read");
                    item = new UInt32Item(MPEG.BIT_RATE);
                    break;
                case MPEG.PROFILE_AND_LEVEL:
                    Trace.WriteLineIf(Namespace.TraceVerbose, "ProfileAndLevel", "MPEG2VideoDescriptor.Read");
                    item = new ByteItem(MPEG.PROFILE_AND_LEVEL);
                    break;
                default:
                    item = base.CreateItem(tag, length);
                    break;
            }
            return item;
        }
    }
}
