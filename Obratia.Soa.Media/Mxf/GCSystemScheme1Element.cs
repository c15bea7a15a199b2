/*
 * Builds a system metadata set whose local tags hold a frame count, a timecode array, a sample
 * rate and an essence track number. AddTimecode appends to a single timecode array item under tag
 * 0x0102, creating it on first use, while CreateItem maps each tag to an empty typed item during
 * reading.
 */
using System;
using System.Diagnostics;

namespace Obratia.Soa.Media.Mxf
{
    public class GCSystemScheme1Element : MetadataSet
    {
        public GCSystemScheme1Element(UL key) : base(key) { }

        public void AddTimecode(TimeCode value)
        {
            // Looking the item up first lets repeated calls append to one array rather than adding
            // a second item with the same tag.
            TimecodeArrayItem item = GetItem(0x0102) as TimecodeArrayItem;
            if (item == null)
            {
                item = new TimecodeArrayItem(0x0102);
                AddItem(item);
            }
            item.AddElement(value);
        }

        /// <summary>
        /// Builds an empty item for a local tag while reading. Unknown tags go to the base class.
        /// </summary>
        public override MetadataItem CreateItem(ushort tag, ushort length)
        {
            MetadataItem item = null;
            switch (tag)
            {
                case 0x0101:
                    Trace.WriteLineIf(Namespace.TraceVerbose, "Frame Count", "GCSystemScheme1Element.Read");
                    item = new UInt32Item(0x0101);
                    break;

                case 0x0102:
                    Trace.WriteLineIf(Namespace.TraceVerbose, "Timecode Array", "GCSystemScheme1Element.Read");
                    item = new TimecodeArrayItem(0x0102);
                    break;

                case 0x3001:
                    Trace.WriteLineIf(Namespace.TraceVerbose, "Sample Rate", "GCSystemScheme1Element.Read");
                    item = new RationalItem(0x3001);
                    break;

                case 0x4804:
                    Trace.WriteLineIf(Namespace.TraceVerbose, "Essence Track Number", "GCSystemScheme1Element.Read");
                    item = new UInt32Item(0x4804);
                    break;

                // Only this path uses the length argument; the four known tags ignore it.
                default:
                    item = base.CreateItem(tag, length);
                    break;
            }
            return item;
        }
    }
}
