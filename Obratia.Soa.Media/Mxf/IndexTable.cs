/*
 * Builds and reads an MXF index table segment as a metadata set of tagged items. Initialize adds
 * items for the edit rate, two Int64 values, the edit unit byte count, the two stream IDs and one
 * byte. The setters and the getter then work on those same tags through SetItemValue and
 * GetItemValue. When a segment is read, CreateItem picks the item class for each tag so the value
 * is parsed at the right width, and passes unknown tags to the base set. Delta entries live in one
 * array item, which AddDeltaEntryArrayItem creates the first time it is needed.
 */
using System.Diagnostics;

namespace Obratia.Soa.Media.Mxf
{
    /// <summary>
    /// Index table segment (SMPTE 377M). A constant edit unit byte count indexes every edit unit
    /// without index entries; delta entries give each element's offset inside an edit unit.
    /// </summary>
    public class IndexTable : MetadataSet
    {
        public IndexTable()
            : base(UL.MXF_INDEX_TABLE_SEGMENT)
        {
        }

        public void SetIndexSID(uint value)
        {
            SetItemValue(0x3F06, value);
        }

        public void SetBodySID(uint value)
        {
            SetItemValue(0x3F07, value);
        }

        public void SetEditRate(Rational value)
        {
            SetItemValue(0x3F0B, value);
        }

        public void SetEditUnitByteCount(uint value)
        {
            SetItemValue(0x3F05, value);
        }

        public uint GetEditUnitByteCount()
        {
            return GetItemValue<uint>(0x3F05);
        }

        public void AddDeltaEntry(uint delta)
        {
            // Only Delta is set, so PosTableIndex and Slice stay 0. Each call appends one entry:
            // calling with 0 and then 4 gives the second element an offset of 4.
            AddDeltaEntryArrayItem().AddElement(new DeltaEntry { Delta = delta });
        }

        /// <summary>
        /// Returns the delta entry array, adding an empty one when the set has none.
        /// </summary>
        public DeltaEntryArrayItem AddDeltaEntryArrayItem()
        {
            DeltaEntryArrayItem item = GetDeltaEntryArrayItem();
            // Reusing the existing item keeps the set to a single 0x3F09 entry, however many
            // deltas are added.
            if (item == null)
            {
                item = new DeltaEntryArrayItem(0x3F09);
                AddItem(item);
            }
            return item;
        }

        public DeltaEntryArrayItem GetDeltaEntryArrayItem()
        {
            // The as cast yields null both when no 0x3F09 item exists and when that tag holds an
            // item of another class.
            return GetItem(0x3F09) as DeltaEntryArrayItem;
        }

        public IndexEntryArrayItem GetIndexEntryArrayItem()
        {
            return GetItem(0x3F0A) as IndexEntryArrayItem;
        }

        /// <summary>
        /// Start position and duration stay 0: one segment indexes the whole essence.
        /// </summary>
        public override void Initialize(TimeStamp timestamp)
        {
            base.Initialize(timestamp);
            // Every tag added here matches a case in CreateItem, so a segment written and read
            // back gets the same item classes.
            AddItem(new RationalItem(0x3F0B));
            AddItem(new Int64Item(0x3F0C));
            AddItem(new Int64Item(0x3F0D));
            AddItem(new UInt32Item(0x3F05));
            AddItem(new UInt32Item(0x3F06));
            AddItem(new UInt32Item(0x3F07));
            AddItem(new ByteItem(0x3F08));
        }

        public override MetadataItem CreateItem(ushort tag, ushort length)
        {
            // When verbose tracing is on, traces each incoming tag in four hex digits, for example
            // 3f0a.
            Trace.WriteLineIf(Namespace.TraceVerbose, string.Format("Tag: {0:x4}", tag), "IndexTable.Read");
            switch (tag)
            {
                case 0x3F05:
                case 0x3F06:
                case 0x3F07:
                    return new UInt32Item(tag);
                case 0x3F08:
                // 0x3F0E is recognised when reading, although Initialize never adds it.
                case 0x3F0E:
                    return new ByteItem(tag);
                case 0x3F09:
                    return new DeltaEntryArrayItem(tag);
                case 0x3F0A:
                    return new IndexEntryArrayItem(tag);
                case 0x3F0B:
                    return new RationalItem(tag);
                case 0x3F0C:
                case 0x3F0D:
                    return new Int64Item(tag);
                default:
                    return base.CreateItem(tag, length);
            }
        }
    }
}
