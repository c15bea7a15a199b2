/*
 * Reads essence from an OP1a file through its header metadata and index table. The package methods
 * find tracks and file descriptors by matching instance UIDs inside the header metadata segment.
 * To fetch data, a caller first gets a delta entry index for picture, sound or ancillary data,
 * then passes it with an edit unit number to GetDataOffset, GetDataLength, LoadData or
 * GetEssenceElement. Offsets come from a constant edit unit byte count or, when that count is
 * zero, from per-entry stream offsets. If the index table has no delta entries, they are built by
 * scanning the first edit unit from the inherited genericContainerOffset.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;

namespace Obratia.Soa.Media.Mxf
{
    public class OperationalPattern1AReader : Reader
    {
        public OperationalPattern1AReader() { }

        public IEnumerable<Track> GetMaterialPackageTracks()
        {
            // Takes the first header metadata packet that matches the material package key.
            MaterialPackage materialPackage = Header.HeaderMetadata[UL.MXF_MATERIAL_PACKAGE_METADATA_SET] as MaterialPackage;
            UUIDBatchItem uuidTracks = materialPackage.GetTracks();

            // Results follow the order of the header metadata segment, not the order of the UIDs
            // in the batch.
            return Header.HeaderMetadata.GetMetadataSetsFromInstanceUIDs<Track>(uuidTracks);
        }

        /// <summary>
        /// The source package of the file's essence, the one with a file descriptor: an OP-Atom
        /// file holds its tape's source package first.
        /// </summary>
        SourcePackage GetFileSourcePackage()
        {
            // First throws InvalidOperationException when no source package links a file
            // descriptor.
            return Header.HeaderMetadata.OfType<SourcePackage>().First(p => Header.HeaderMetadata.GetMetadataSetFromInstanceUID<FileDescriptor>(p.GetDescriptorUID()) != null);
        }

        public IEnumerable<Track> GetSourcePackageTracks()
        {
            SourcePackage sourcePackage = GetFileSourcePackage();
            UUIDBatchItem uuidTracks = sourcePackage.GetTracks();

            return Header.HeaderMetadata.GetMetadataSetsFromInstanceUIDs<Track>(uuidTracks);
        }

        public IEnumerable<FileDescriptor> GetSourcePackageFileDescriptors()
        {
            SourcePackage sourcePackage = GetFileSourcePackage();
            UUID uuidDescriptor = sourcePackage.GetDescriptorUID();
            FileDescriptor fileDescriptor = Header.HeaderMetadata.GetMetadataSetFromInstanceUID<FileDescriptor>(uuidDescriptor);

            // A multiple descriptor is replaced by its sub-descriptors, so callers always get the
            // per-essence descriptors.
            if (fileDescriptor is MultipleDescriptor)
            {
                MultipleDescriptor multipleDescriptor = fileDescriptor as MultipleDescriptor;
                UUIDBatchItem uuidSubDescriptors = multipleDescriptor.GetSubDescriptors();

                return Header.HeaderMetadata.GetMetadataSetsFromInstanceUIDs<FileDescriptor>(uuidSubDescriptors);
            }
            else
                return new FileDescriptor[]{fileDescriptor};
        }

        /// <summary>
        /// Builds delta entries by walking the KLV elements of the first edit unit and recording
        /// each picture, sound or ancillary element's offset from the container start. For example,
        /// with the container at 5000, an element at 5120 gets delta 120. The new array is added to
        /// the index table through AddDeltaEntryArrayItem.
        /// </summary>
        DeltaEntryArrayItem CreateDeltaEntryArrayItem(System.IO.Stream stream)
        {
            DeltaEntryArrayItem deltaEntryArray = this.IndexTable.AddDeltaEntryArrayItem();

            long genericContainerOffset = this.genericContainerOffset;
            stream.Seek(genericContainerOffset, SeekOrigin.Begin);

            do
            {
                long nextElementOffset = stream.Position;
                UL uleElementKey = new UL();
                uleElementKey.Read(stream);

                // Find element length.
                long length = KLV.ReadLength(stream);
                // Key and length have already been consumed, so seeking by the length lands on the
                // next element's key.
                stream.Seek(length, SeekOrigin.Current);

                // Picture keys are compared as read, before bytes 14 and 16 are overwritten below.
                if (uleElementKey == UL.MXF_GC_D10_PICTURE_ELEMENT ||
                    uleElementKey == UL.MXF_GC_DV_FRAME_COMPOUND_ELEMENT ||
                    uleElementKey == UL.MXF_GC_VC3_FRAME_PICTURE_ELEMENT_VANTAGE ||
                    uleElementKey == UL.MXF_GC_MPEG2_FRAME_PICTURE_ELEMENT ||
                    uleElementKey == UL.MXF_GC_UNCOMPRESSED_FRAME_PICTURE_ELEMENT)
                    this.IndexTable.AddDeltaEntry((uint)(nextElementOffset - genericContainerOffset));

                // Count and element number are set to the labels' own bytes (0x01, 0x00), so any count
                // and number match.
                uleElementKey[14] = 0x01;
                uleElementKey[16] = 0x00;
                if (uleElementKey == UL.MXF_GC_BWF_FRAME_SOUND_ELEMENT ||
                    uleElementKey == UL.MXF_GC_8CHANNEL_AES3_SOUND_ELEMENT ||
                    uleElementKey == UL.MXF_GC_AES_FRAME_SOUND_ELEMENT)
                    this.IndexTable.AddDeltaEntry((uint)(nextElementOffset - genericContainerOffset));

                // This comparison also sees the overwritten bytes, so ancillary keys match
                // whatever their count and element number.
                if (uleElementKey == UL.MXF_GC_ANC_FRAME_ELEMENT)
                    this.IndexTable.AddDeltaEntry((uint)(nextElementOffset - genericContainerOffset));
            } while (stream.Position <= genericContainerOffset + this.IndexTable.GetEditUnitByteCount());

            return deltaEntryArray;
        }

        /// <summary>
        /// Returns the position of the first delta entry whose element in the first edit unit has a
        /// picture key, or 0 when none matches. Missing or empty delta entries are first built by
        /// scanning.
        /// </summary>
        public int GetPictureDeltaEntryIndex(System.IO.Stream stream)
        {
            DeltaEntryArrayItem deltaEntryArray = this.IndexTable.GetDeltaEntryArrayItem();
            if (deltaEntryArray == null || deltaEntryArray.Count == 0)
                deltaEntryArray = CreateDeltaEntryArrayItem(stream);

            for (int i = 0; i < deltaEntryArray.Count; ++i)
            {
                DeltaEntry deltaEntry = deltaEntryArray[i];
                long deltaEntryOffset = deltaEntry.Delta + this.genericContainerOffset;
                // Slice 0 starts at the edit unit itself, and slice N adds SliceOffset[N-1] of
                // index entry 0. For example, delta 16 in slice 1 with SliceOffset[0] = 4096 and
                // the container at 5000 gives 9112.
                if (deltaEntry.Slice > 0)
                    deltaEntryOffset += this.IndexTable.GetIndexEntryArrayItem()[0].SliceOffset[deltaEntry.Slice - 1];

                stream.Seek(deltaEntryOffset, SeekOrigin.Begin);
                UL uleElementKey = new UL();
                uleElementKey.Read(stream);

                if (uleElementKey == UL.MXF_GC_D10_PICTURE_ELEMENT ||
                    uleElementKey == UL.MXF_GC_DV_FRAME_COMPOUND_ELEMENT ||
                    uleElementKey == UL.MXF_GC_VC3_FRAME_PICTURE_ELEMENT_VANTAGE ||
                    uleElementKey == UL.MXF_GC_MPEG2_FRAME_PICTURE_ELEMENT ||
                    uleElementKey == UL.MXF_GC_UNCOMPRESSED_FRAME_PICTURE_ELEMENT)
                    return i;
            }

            return 0;
        }

        /// <summary>
        /// Works like GetPictureDeltaEntryIndex, but looks for sound element keys.
        /// </summary>
        public int GetSoundDeltaEntryIndex(System.IO.Stream stream)
        {
            DeltaEntryArrayItem deltaEntryArray = this.IndexTable.GetDeltaEntryArrayItem();
            if (deltaEntryArray == null || deltaEntryArray.Count == 0)
                deltaEntryArray = CreateDeltaEntryArrayItem(stream);

            for (int i = 0; i < deltaEntryArray.Count; ++i)
            {
                DeltaEntry deltaEntry = deltaEntryArray[i];
                long deltaEntryOffset = deltaEntry.Delta + this.genericContainerOffset;
                if (deltaEntry.Slice > 0)
                    deltaEntryOffset += this.IndexTable.GetIndexEntryArrayItem()[0].SliceOffset[deltaEntry.Slice - 1];

                stream.Seek(deltaEntryOffset, SeekOrigin.Begin);
                UL uleElementKey = new UL();
                uleElementKey.Read(stream);

                // The read key's byte 14 is tested as 0 and then as 1, so a sound key holding
                // either value there matches.
                uleElementKey[14] = 0;
                if (uleElementKey == UL.MXF_GC_BWF_FRAME_SOUND_ELEMENT ||
                    uleElementKey == UL.MXF_GC_8CHANNEL_AES3_SOUND_ELEMENT ||
                    uleElementKey == UL.MXF_GC_AES_FRAME_SOUND_ELEMENT)
                    return i;

                uleElementKey[14] = 1;
                if (uleElementKey == UL.MXF_GC_BWF_FRAME_SOUND_ELEMENT ||
                    uleElementKey == UL.MXF_GC_8CHANNEL_AES3_SOUND_ELEMENT ||
                    uleElementKey == UL.MXF_GC_AES_FRAME_SOUND_ELEMENT)
                    return i;
            }

            return 0;
        }

        /// <summary>
        /// Works like GetPictureDeltaEntryIndex, but looks for an ancillary data element key.
        /// </summary>
        public int GetDataDeltaEntryIndex(System.IO.Stream stream)
        {
            DeltaEntryArrayItem deltaEntryArray = this.IndexTable.GetDeltaEntryArrayItem();
            if (deltaEntryArray == null || deltaEntryArray.Count == 0)
                deltaEntryArray = CreateDeltaEntryArrayItem(stream);

            for (int i = 0; i < deltaEntryArray.Count; ++i)
            {
                DeltaEntry deltaEntry = deltaEntryArray[i];
                long deltaEntryOffset = deltaEntry.Delta + this.genericContainerOffset;
                if (deltaEntry.Slice > 0)
                    deltaEntryOffset += this.IndexTable.GetIndexEntryArrayItem()[0].SliceOffset[deltaEntry.Slice - 1];

                stream.Seek(deltaEntryOffset, SeekOrigin.Begin);
                UL uleElementKey = new UL();
                uleElementKey.Read(stream);

                // Element number set to the label's own (0x00), so any element number matches.
                uleElementKey[16] = 0x00;
                if (uleElementKey == UL.MXF_GC_ANC_FRAME_ELEMENT)
                    return i;
            }

            return 0;
        }

        /// <summary>
        /// Prefers the index table segment in the header partition and falls back to the footer's.
        /// The lookup is repeated on every access.
        /// </summary>
        IndexTable IndexTable
        {
            get
            {
                IndexTable indexTable = Header.IndexTable[UL.MXF_INDEX_TABLE_SEGMENT] as IndexTable;
                if (indexTable == null)
                    indexTable = Footer.IndexTable[UL.MXF_INDEX_TABLE_SEGMENT] as IndexTable;
                return indexTable;
            }
        }

        /// <summary>
        /// Without delta entries, the delta is 0 and the slice is 0, so the offset is the start of
        /// the edit unit.
        /// </summary>
        public long GetDataOffset(System.IO.Stream stream, int index, int deltaEntryIndex)
        {
            DeltaEntryArrayItem deltaEntry = this.IndexTable.GetDeltaEntryArrayItem();

            long offset = 0;
            int slice = 0;
            if (deltaEntry != null && deltaEntry.Count > 0)
            {
                DeltaEntry item = deltaEntry[deltaEntryIndex];
                offset = item.Delta;
                slice = item.Slice;
            }

            uint editUnitByteCount = this.IndexTable.GetEditUnitByteCount();
            // A zero byte count means edit units vary in size, so each one's position comes from
            // its index entry's StreamOffset plus any slice offset.
            if (editUnitByteCount == 0)
            {
                IndexEntryArrayItem itemIndex = this.IndexTable.GetIndexEntryArrayItem();
                long dataOffset = offset + genericContainerOffset + itemIndex[index].StreamOffset;
                if (slice > 0)
                    dataOffset += itemIndex[index].SliceOffset[slice - 1];
                return dataOffset;
            }

            // int times uint is computed as long, so large edit unit numbers do not wrap. For
            // example, container 5000, byte count 1000, delta 120 and index 3 give 8120.
            return offset + genericContainerOffset + index * editUnitByteCount;
        }

        public long GetDataLength(System.IO.Stream stream, int index, int deltaEntryIndex)
        {
            long offset = GetDataOffset(stream, index, deltaEntryIndex);

            // An offset of 0 is treated as no data.
            if (offset == 0)
                return 0;

            stream.Seek(offset, SeekOrigin.Begin);

            UL uleElementKey = new UL();
            // The key is read only to reach the length field, and the value itself is not read.
            uleElementKey.Read(stream);

            return KLV.ReadLength(stream);
        }

        public int LoadData(System.IO.Stream stream, int index, int deltaEntryIndex, byte[] buffer)
        {
            long offset = GetDataOffset(stream, index, deltaEntryIndex);

            if (offset == 0)
                return 0;

            stream.Seek(offset, SeekOrigin.Begin);

            UL uleElementKey = new UL();
            // The key read here is passed to EssenceElement, whose Read then continues from the
            // length field into the caller's buffer.
            uleElementKey.Read(stream);

            EssenceElement element = new EssenceElement(uleElementKey);

            return element.Read(stream, buffer);
        }

        public EssenceElement GetEssenceElement(System.IO.Stream stream, int index, int deltaEntryIndex)
        {
            long offset = GetDataOffset(stream, index, deltaEntryIndex);

            // Returns null for an offset of 0, matching the zero returned by GetDataLength and
            // LoadData.
            if (offset == 0)
                return null;

            stream.Seek(offset, SeekOrigin.Begin);

            UL uleElementKey = new UL();
            uleElementKey.Read(stream);

            EssenceElement element = new EssenceElement(uleElementKey);

            element.Read(stream);

            return element;
        }

        /// <summary>
        /// The picture track is the one its descriptor links; an OP-Atom descriptor links none,
        /// its package holding the one essence track.
        /// </summary>
        public override double GetFrameRate()
        {
            GenericPictureEssenceDescriptor descriptor = this.GetSourcePackageFileDescriptors().OfType<GenericPictureEssenceDescriptor>().FirstOrDefault();

            // A linked track ID of 0 lets every track pass, so the first source package track is
            // taken.
            Track track = this.GetSourcePackageTracks().Where(t => t.GetTrackID() == descriptor.GetLinkedTrackID() || descriptor.GetLinkedTrackID() == 0).FirstOrDefault();

            Rational rational = track.GetEditRate();
            // The edit rate is rounded to three decimals, so 30000/1001 (29.97002997…) gives
            // 29.97.
            return Math.Round((double)rational.Numerator / (double)rational.Denominator, 3);
        }

        public override long GetDuration()
        {
            GenericPictureEssenceDescriptor descriptor = this.GetSourcePackageFileDescriptors().OfType<GenericPictureEssenceDescriptor>().FirstOrDefault();

            Track track = this.GetSourcePackageTracks().Where(t => t.GetTrackID() == descriptor.GetLinkedTrackID() || descriptor.GetLinkedTrackID() == 0).FirstOrDefault();
            // Duration is taken from the sequence of the same track that GetFrameRate selects,
            // through the inherited GetTrackSequence.
            Sequence sequence = GetTrackSequence(track);

            return sequence.GetDuration();
        }
    }
}
