/*
 * Writes a System Scheme 1 system item: one metadata set element holding frame-level items such as
 * timecodes. The element is padded with a filler to a size that lands on the key alignment grid.
 * When reading, the nested element maps the tags it knows to item types, and AddTimecode gathers
 * timecodes into one array item created on first use.
 */
#pragma warning disable 1591
namespace Obratia.Soa.Media.Mxf
{
    using System;
    using System.IO;
    using System.Diagnostics;

    using Obratia.Soa.IO;

    /// <summary>
    /// Represents a <value>System_Scheme1GenericContainer</value> system item.
    /// </summary>
    public class SystemScheme1Item : SystemItem
    {
        /// <summary>
        /// Represents the system scheme 1universal metadata set.
        /// </summary>
        public class SystemScheme1Element : MetadataSet
        {
            public SystemScheme1Element(UL key)
                : base(key)
            {
            }

            public void AddTimecode(TimeCode value)
            {
                // Timecodes are kept in tag 0x0102, which reads back as the timecode array; both
                // calls must agree on the tag for values to round-trip.
                TimecodeArrayItem item = this.GetItem(0x0102) as TimecodeArrayItem;
                if (item == null)
                {
                    item = new TimecodeArrayItem(0x0102);
                    AddItem(item);
                }

                item.AddElement(value);
            }

            /// <summary>
            /// Tags seen while reading choose the item type, and unknown tags fall back to the base
            /// set. Each known tag's name is traced when verbose tracing is on.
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
                    default:
                        item = base.CreateItem(tag, length);
                        break;
                }

                return item;
            }
        }

        private SystemScheme1Element system;
        
        /// <summary>
        /// Constructs a <c ref="SystemScheme1Item" />.
        /// </summary>
        public SystemScheme1Item(GenericContainerWriter writer) 
            : base(writer)
        {
            // One element is created here and reused by every Write, so items added to it remain
            // for later writes.
            this.system = new SystemScheme1Element(UL.MXF_GC_SYSTEM_SCHEME1_FIRST_ELEMENT);
        }

        /// <summary>
        /// Gets the element length.
        /// </summary>
        public override long Length
        {
            get
            {
                // 20 bytes of key and length plus the set's current length. With a grid, 20 more
                // are added for a filler header and the total is rounded up to the next multiple.
                long length = 20 + this.system.Length;

                if (Writer.KeyAlignmentGrid > 0)
                {
                    length += 20;
                    length = length + Writer.KeyAlignmentGrid - (length % Writer.KeyAlignmentGrid);
                }

                return length;
            }
        }

        /// <summary>
        /// Writes one essence item.
        /// </summary>
        public override void Write(Stream stream, TimeCode time)
        {
            this.system.Write(stream);

            // The remainder up to Length, less 20 for the filler's own key and length. Without a
            // grid the fill is 0 and nothing follows the element.
            long fill = Length - 20 - this.system.Length;
            if (fill > 0)
            {
                Fill filler = new Fill();
                fill -= 20;
                filler.SetLength(fill);
                filler.Write(stream);
            }
        }
    }
}
