/*
 * Writes ancillary-data frame essence as an MXF atom file, supplying the container and element
 * keys, one data track on the file source package and an ancillary-data descriptor. The data track
 * is linked to track 2 of the tape source package and starts at the starting timecode's frame
 * count. Each frame takes a fixed FrameSize. That size is recorded as the index table's edit-unit
 * byte count and also sizes the body essence as Duration times FrameSize, so the index and the
 * essence agree.
 */
using System;
using System.IO;

namespace Obratia.Soa.Media.Mxf
{
    public class AncillaryDataAtomWriter : OperationalPatternAtomWriter
    {
        /// <summary>
        /// Raw payload bytes per frame, before the key overhead and grid padding that FrameSize
        /// adds.
        /// </summary>
        private Int64 frameSize;

        public AncillaryDataAtomWriter(Int32 frameSize, UMID[] umids, UMID tapeSourcePackageID) : base(umids, tapeSourcePackageID)
        {
            this.frameSize = frameSize;
        }

        public Int64 FrameSize
        {
            get
            {
                Int64 size = frameSize;
                // Adds 20 to the payload, and with a grid adds 20 more, then pads up to the next
                // grid multiple. For example, payload 1000 and grid 512 give 1020, then 1040; 1040
                // % 512 = 16, so 496 is added for 1536. A sum already on the grid, such as payload
                // 984 (1024), still gains a whole 512.
                size = 20 + size;
                if (KeyAlignmentGrid > 0)
                {
                    size += 20;
                    size += KeyAlignmentGrid - (size % KeyAlignmentGrid);
                }
                return size;
            }
        }

        public override UL Container
        {
            get
            {
                return UL.MXF_GC_ANCILLARYDATA_FRAME_ESSENCE_CONTAINER;
            }
        }

        public override UL Element
        {
            get
            {
                return UL.MXF_GC_ANC_FRAME_ELEMENT;

            }
        }

        public override UL Coding
        {
            set
            {
            }
            get
            {
                return UL.Empty;
            }
        }

        protected override void AddMaterialPackageTracks(Segment header, MaterialPackage material, out UMID source)
        {
            // Index 1 of the shared ID array names the file source package, so the array needs at
            // least two entries.
            source = sourcePackageIDs[1];
            AddPackageTracks(header, material);
        }

        protected override void AddSourcePackageTracks(Segment header, SourcePackage source)
        {
            // Packs byte 13 of the element key, 1, byte 15 and 1 into a 32-bit track number, high
            // byte first.
            UInt32 tapeTrackID = Element[13];
            tapeTrackID = (tapeTrackID << 8) | 1;
            tapeTrackID = (tapeTrackID << 8) | Element[15];
            tapeTrackID = (tapeTrackID << 8) | 1;

            // The clip's start position is the starting timecode in frames, read when header
            // metadata is built.
            Int64 startPosition = StartingTimeCode.TotalFrames;

            SourceClip tapeTrack = AddSourceClipTrack(header, source, 2, tapeTrackID, UL.DATA_ESSENCE_TRACK, EditRate, Duration, startPosition);
            tapeTrack.SetSourcePackageUID(tapeSourcePackageID);
            tapeTrack.SetSourceTrackID(2);
        }

        protected override void AddEssenceDescriptors(Segment header, SourcePackage source)
        {
            AncDataDescriptor ancdataDescriptor = new AncDataDescriptor(UL.MXF_ANC_DATA_ESSENCE_DESCRIPTOR);
            ancdataDescriptor.Initialize(Timestamp);
            ancdataDescriptor.SetInstanceUID(UUID.NewUUID());
            ancdataDescriptor.SetSampleRate(EditRate);
            ancdataDescriptor.SetContainerDuration(Duration);
            ancdataDescriptor.SetEssenceContainer(UL.MXF_GC_ANCILLARYDATA_FRAME_ESSENCE_CONTAINER);

            header.Add(ancdataDescriptor);
            source.SetDescriptorUID(ancdataDescriptor.GetInstanceUID());
        }

        protected override void AddIndexTableItems(IndexTable table)
        {
            table.SetEditUnitByteCount((UInt32)FrameSize);
        }

        protected override void AddEssenceContainer(Partition partition)
        {
            // Only the body partition gets a BodySID and an essence container from this writer;
            // header and footer get neither.
            if (partition.Kind != PartitionKind.Body)
            {
                return;
            }

            base.AddEssenceContainer(partition);

            // For example, 300 frames of FrameSize 1536 give 460800 bytes, the amount
            // SkipBodyEssence would seek over.
            Int64 length = Duration * FrameSize;

            UL value = Element;
            // Bytes 14 and 16 of the element key are set to 1 before it becomes the essence
            // container's key.
            value[14] = 0x01;
            value[16] = 0x01;
            partition.EssenceContainer = new EssenceContainer(value, length);
        }

        public override void WriteEssence(Stream stream, Byte[] buffer, Int32 length)
        {
            // Passes FrameSize, the same value the index table records as the per-edit-unit byte
            // count.
            AncDataItem.WriteItem(stream, buffer, length, FrameSize, UL.MXF_GC_ANC_FRAME_ELEMENT);
        }
    }
}
