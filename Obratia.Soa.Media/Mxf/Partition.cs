/*
 * Represents an MXF partition pack. Its fixed fields are read and written in one order, followed
 * by a batch of essence container labels. Kind and status come from bytes 14 and 15 of the key.
 * The pack also holds a header metadata segment, an index table segment and an optional essence
 * container, which readers use to reach metadata and index data. New packs default to version 1.2,
 * the inherited KAG and the OP1a multitrack pattern.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace Obratia.Soa.Media.Mxf
{
    public class Partition : Group
    {
        /// <summary>
        /// 88 bytes are the fixed fields written by WriteValue: 64 bytes of versions, grid,
        /// offsets, byte counts and IDs, a 16-byte operational pattern, and the batch's two 4-byte
        /// count and size fields.
        /// </summary>
        const int MinimumSize = 88;

        ushort majorVersion;
        ushort minorVersion;
        uint alignmentGrid;
        long thisPartition;
        long previousPartition;
        long footerPartition;
        long headerByteCount;
        long indexByteCount;
        uint indexSID;
        long bodyOffset;
        uint bodySID;
        UL operationalPattern;
        List<UL> essenceContainers;

        Segment headerMetadata;
        Segment indexTable;

        EssenceContainer essenceContainer = null;

        public Partition(UL key)
            : base(key)
        {
            majorVersion = 1;
            minorVersion = 2;
            alignmentGrid = KAG;
            thisPartition = 0;
            previousPartition = 0;
            footerPartition = 0;
            headerByteCount = 0;
            indexByteCount = 0;
            indexSID = 0;
            bodyOffset = 0;
            bodySID = 0;
            operationalPattern = UL.MXF_OPERATIONAL_PATTERN_1A_MULTITRACK;
            essenceContainers = new List<UL>();
            headerMetadata = new Segment();
            indexTable = new Segment();
        }

        public override long Length
        {
            get
            {
                // Each essence container adds one marshalled UL size. If UL marshals to 16 bytes,
                // two containers give 88 + 32 = 120.
                return MinimumSize + essenceContainers.Count * System.Runtime.InteropServices.Marshal.SizeOf(typeof(UL));
            }
        }

        /// <summary>
        /// The partition kind comes from key byte 14 and the status from key byte 15, so both
        /// change with the key alone.
        /// </summary>
        public PartitionKind Kind { get { return (PartitionKind)Key[14]; } }

        public PartitionStatus Status { get { return (PartitionStatus)Key[15]; } }

        public void SetEssenceContainers(IEnumerable<UL> containers)
        {
            essenceContainers.Clear();
            essenceContainers.AddRange(containers);
        }

        public void AddEssenceContainer(UL value)
        {
            essenceContainers.Add(value);
        }

        public uint KAGSize
        {
            get { return alignmentGrid; }
            set
            {
                // Accepts grids below 1 MiB (1048576 bytes) and throws ArgumentOutOfRangeException
                // otherwise.
                if (value < 0 || value >= (1024 * 1024))
                    throw new ArgumentOutOfRangeException();
                alignmentGrid = value;
            }
        }

        public long ThisPartition { get { return thisPartition; } set { thisPartition = value; } }

        public long PreviousPartition { get { return previousPartition; } set { previousPartition = value; } }

        public long FooterPartition { get { return footerPartition; } set { footerPartition = value; } }

        public long HeaderByteCount { get { return headerByteCount; } set { headerByteCount = value; } }

        public long IndexByteCount { get { return indexByteCount; } set { indexByteCount = value; } }

        public uint IndexSID { get { return indexSID; } set { indexSID = value; } }

        public uint BodySID { get { return bodySID; } set { bodySID = value; } }

        public long BodyOffset { get { return bodyOffset; } set { bodyOffset = value; } }

        public UL OperationalPattern { get { return operationalPattern; } set { operationalPattern = value; } }

        public Segment HeaderMetadata { get { return headerMetadata; } }

        public Segment IndexTable { get { return indexTable; } }

        public EssenceContainer EssenceContainer { get { return essenceContainer; } set { essenceContainer = value; } }

        /// <summary>
        /// Fields are read in exactly the order WriteValue writes them, so the two methods must be
        /// changed together.
        /// </summary>
        public override void ReadValue(BinaryReader reader)
        {
            majorVersion = reader.ReadUInt16();
            minorVersion = reader.ReadUInt16();
            alignmentGrid = reader.ReadUInt32();
            System.Diagnostics.Trace.WriteLineIf(Namespace.TraceVerbose, String.Format("Major: {0}, Minor: {1}, KAG Size: {2}", majorVersion, minorVersion, alignmentGrid), "Partition.Read");
            thisPartition = reader.ReadInt64();
            previousPartition = reader.ReadInt64();
            footerPartition = reader.ReadInt64();
            System.Diagnostics.Trace.WriteLineIf(Namespace.TraceVerbose, String.Format("This: {0}, Previous: {1}, Footer: {2}", thisPartition, previousPartition, footerPartition), "Partition.Read");
            headerByteCount = reader.ReadInt64();
            indexByteCount = reader.ReadInt64();
            System.Diagnostics.Trace.WriteLineIf(Namespace.TraceVerbose, String.Format("Header Byte Count: {0}, Index Byte Count: {1}", headerByteCount, indexByteCount), "Partition.Read");
            indexSID = reader.ReadUInt32();
            bodyOffset = reader.ReadInt64();
            bodySID = reader.ReadUInt32();
            operationalPattern = new UL();
            operationalPattern.Read(reader);
            int count = reader.ReadInt32();
            int size = reader.ReadInt32();
            // Labels are appended to the existing list, which the constructor leaves empty.
            for (int i = 0; i < count; ++i)
            {
                UL essenceContainer = new UL();
                essenceContainer.Read(reader);
                essenceContainers.Add(essenceContainer);
            }
        }

        public override void WriteValue(BinaryWriter writer)
        {
            writer.Write(majorVersion);
            writer.Write(minorVersion);
            writer.Write(alignmentGrid);
            writer.Write(thisPartition);
            writer.Write(previousPartition);
            writer.Write(footerPartition);
            writer.Write(headerByteCount);
            writer.Write(indexByteCount);
            writer.Write(indexSID);
            writer.Write(bodyOffset);
            writer.Write(bodySID);
            operationalPattern.Write(writer);
            writer.Write(essenceContainers.Count);
            // The batch's element size is the marshalled size of UL, the same value Length uses.
            writer.Write(System.Runtime.InteropServices.Marshal.SizeOf(typeof(UL)));
            foreach (UL essenceContainer in essenceContainers)
            {
                essenceContainer.Write(writer);
            }
        }
    }
}
