/*
 * Describes a tape source as a physical descriptor. Initialize adds a one-byte item with tag
 * 0x3A02 set to 1. While parsing, CreateItem makes a ByteItem for that tag and hands any other tag
 * to PhysicalDescriptor.
 */
using System.Diagnostics;

namespace Obratia.Soa.Media.Mxf
{
    public class TapeDescriptor : PhysicalDescriptor
    {
        public enum VideoSignal
        {
            Null,
            NTSC,
            PAL,
            SECAM
        }

        public TapeDescriptor() : base(UL.MXF_TAPE_DESCRIPTOR) { }

        public override void Initialize(TimeStamp timestamp)
        {
            base.Initialize(timestamp);
            AddItem(new ByteItem(0x3A02, (byte)1));
        }

        public override MetadataItem CreateItem(ushort tag, ushort length)
        {
            MetadataItem item = null;
            switch (tag)
            {
                case 0x3A02:
                    Trace.WriteLineIf(Namespace.TraceVerbose, "VideoSignal", "PhysicalDescriptor.Read");
                    // Only the tag is given here, because the value is filled when the item is
                    // read.
                    item = new ByteItem(0x3A02);
                    break;
                default:
                    item = base.CreateItem(tag, length);
                    break;
            }
            return item;
        }
    }
}
