/*
 * Builds and writes a three-partition MXF stream (header, body, footer), leaving the operational
 * pattern, edit rate and essence container labels to subclasses. The header partition writes
 * whatever metadata and index it already holds. The body partition rebuilds its header metadata
 * and index table on every call, through the overridable Add methods. The footer records the
 * body's offset as its previous partition, so the intended order is WriteHeaderPartition, then
 * WriteBodyPartition or SkipBodyEssence, then WriteFooterPartition. Each partition pack and the
 * data after it can be padded with Fill items onto the KAG grid set in KeyAlignmentGrid.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Obratia.Soa.Media.Mxf;

namespace Obratia.Soa.Media.Aaf
{
    /// <summary>
    /// Abstract base for writers; subclasses supply OperationalPattern, EditRate and
    /// GetEssenceContainers, and may override the Add and Write methods to place their own sets,
    /// index entries and essence.
    /// </summary>
    public abstract class Writer
    {
        /// <summary>
        /// Product UID stamped into every Identification set built by AddHeaderMetadata.
        /// </summary>
        public static readonly UUID OBRATIA = new UUID(new byte[] 
        { 
            0x11, 0x35, 0x0e, 0xc5,
            0x14, 0x8a, 0x10, 0x10,
            0xaa, 0xca, 0xd2, 0xc1,
            0x00, 0x0f, 0x04, 0x0a
        });

        //
        // Writer Input Settings
        //

        protected const int IndexSID = 1;
        /// <summary>
        /// Stream IDs shared by the EssenceContainerData set, the IndexTable segment and the body
        /// partition pack, so the index and the essence it describes refer to each other by these
        /// two numbers.
        /// </summary>
        protected const int BodySID  = 2;

        //
        // Abstract Methods
        //

        public abstract UL OperationalPattern
        {
            get;
        }
        /// <summary>
        /// Read by AddIndexTable for the index edit rate; subclasses decide what it stores.
        /// </summary>
        public abstract Rational EditRate
        {
            get;
            set;
        }
        /// <summary>
        /// Called once for each partition pack written and once more in each AddHeaderMetadata call
        /// for the Preface, so it should return the same labels every time.
        /// </summary>
        protected abstract List<UL> GetEssenceContainers();

        //
        // Writer Variables
        //

        private uint alignment;

        /// <summary>
        /// One timestamp captured at construction and passed to Initialize on every set this class
        /// creates, so all sets in a stream share it unless Timestamp is changed between writes.
        /// </summary>
        private TimeStamp timestamp;

        private UMID identifier;
        /// <summary>
        /// Generated once and never exposed, so every body partition written by one instance links
        /// its SourcePackage and EssenceContainerData to the same package UMID.
        /// </summary>
        private UMID sourceIdentifier;
        private string name;

        /// <summary>
        /// Read by AddTimeCodeTrack for the starting frame count, drop-frame flag and base; it must
        /// be set before that method runs, or reading its members will fail on a null reference.
        /// </summary>
        private TimeCode start;
        private long duration;

        /// <summary>
        /// The three partitions are created once in the constructor and reused; only the body's
        /// metadata and index are cleared and rebuilt on each write.
        /// </summary>
        private Partition header;
        private Partition body;
        private Partition footer;
        
        //
        // Constructor
        //

        public Writer()
        {
            // An alignment of zero turns off every Fill item this class writes.
            alignment = 0;
            timestamp = TimeStamp.Now();
            identifier = UMID.NewUMID();
            sourceIdentifier = UMID.NewUMID();
            header = new Partition(UL.MXF_CLOSED_COMPLETE_HEADER_PARTITION);
            body   = new Partition(UL.MXF_CLOSED_COMPLETE_BODY_PARTITION);
            footer = new Partition(UL.MXF_CLOSED_COMPLETE_FOOTER_PARTITION);
        }

        //
        // Public Accessors
        //

        public Partition Header
        {
            // Write-only: lets a caller replace the header partition, for example one whose
            // HeaderMetadata is already filled, since WriteHeaderPartition does not build metadata
            // itself.
            set { header = value; }
        }
        /// <summary>
        /// Read-only access so a caller can add to the footer's metadata or read its ThisPartition
        /// after WriteFooterPartition.
        /// </summary>
        public Partition Footer
        {
            get { return footer; }
        }
        /// <summary>
        /// KAG size in bytes, copied into each partition pack's KAGSize when it is written and used
        /// as the grid for every Fill.
        /// </summary>
        public uint KeyAlignmentGrid
        {
            get { return alignment; }
            set { alignment = value; }
        }
        public TimeStamp Timestamp
        {
            get { return timestamp; }
            set { timestamp = value; }
        }
        public UMID Identifier
        {
            get
            {
                return identifier;
            }
            set
            {
                identifier = value;
            }
        }
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        public TimeCode StartingTimeCode
        {
            get { return start; }
            set { start = value; }
        }
        public long Duration
        {
            get { return duration; }
            set { duration = value; }
        }

        /// <summary>
        /// Appends a complete metadata set tree to the partition: Primer, then Preface,
        /// Identification, ContentStorage, EssenceContainerData and the two packages, each with a
        /// fresh instance UID and linked to its parent by that UID.
        /// </summary>
        protected virtual void AddHeaderMetadata(Partition partition)
        {
            //
            // Header Metadata
            //

            Primer primer = new Primer();
            // The Primer goes in first and must hold every local tag before the sets that use it.
            AddLocalTags(primer);
            partition.HeaderMetadata.Add(primer);

            // Preface is the root set; the later steps attach Identification and ContentStorage to
            // it by instance UID.
            Preface preface = new Preface();
            preface.Initialize(timestamp);
            preface.SetInstanceUID(UUID.NewUUID());
            preface.SetOperationalPattern(OperationalPattern);
            preface.AddEssenceContainers(GetEssenceContainers());
            partition.HeaderMetadata.Add(preface);

            // Fresh instance and generation UIDs on each call mean every body partition gets its
            // own Identification set.
            Identification identification = new Identification();
            identification.Initialize(timestamp);
            identification.SetInstanceUID(UUID.NewUUID());
            identification.SetReferenceGenerationUID(UUID.NewUUID());
            identification.SetProductUID(OBRATIA);
            identification.SetCompanyName("Obratia Inc.");
            identification.SetProductName("Pipeline");
            identification.SetVersionString("1.0.0.0");
            partition.HeaderMetadata.Add(identification);

            // The UID is read back after it is set, so the Preface refers to the exact instance
            // just added.
            preface.AddIdentification(identification.GetInstanceUID());

            //
            // Content Storage
            //

            ContentStorage content = new ContentStorage();
            content.Initialize(this.Timestamp);
            content.SetInstanceUID(UUID.NewUUID());
            partition.HeaderMetadata.Add(content);

            // ContentStorage owns the packages and the essence container data; both are attached
            // below by instance UID.
            preface.SetContentStorage(content.GetInstanceUID());

            EssenceContainerData data = new EssenceContainerData();
            data.Initialize(this.Timestamp);
            data.SetInstanceUID(UUID.NewUUID());
            data.SetIndexSID(IndexSID);
            data.SetBodySID(BodySID);
            partition.HeaderMetadata.Add(data);

            // Ties the stream IDs set above into the content storage, so the index and body SIDs
            // can be reached from the Preface.
            content.AddEssenceContainerData(data.GetInstanceUID());

            // The same source UMID serves as the SourcePackage's package UID and as the linked
            // package of the EssenceContainerData.
            UMID uid = sourceIdentifier;

            MaterialPackage material = new MaterialPackage();
            material.Initialize(timestamp);
            material.SetInstanceUID(UUID.NewUUID());
            material.SetPackageUID(identifier);
            // The package name is left unset when Name is null rather than written as an empty
            // value.
            if (name != null)
            {
                material.SetPackageName(name);
            }
            partition.HeaderMetadata.Add(material);

            content.AddPackage(material.GetInstanceUID());

            SourcePackage source = new SourcePackage();
            source.Initialize(timestamp);
            source.SetInstanceUID(UUID.NewUUID());
            source.SetPackageUID(uid);
            partition.HeaderMetadata.Add(source);

            content.AddPackage(source.GetInstanceUID());

            // Links the essence container to the source package by package UMID, not by instance
            // UID.
            data.SetLinkedPackageUID(uid);

            //
            // Alignment
            //

            if (alignment > 0)
            {
                // Pads the metadata so it ends on the KAG grid.
                Fill fill = new Fill();

                // The padding length is computed from the metadata length plus 20; with alignment
                // 512 and a length of 1000, offset is 1020, 1020 % 512 is 508, and the fill length
                // is 512 - 508 = 4.
                long offset = partition.HeaderMetadata.Length + 20;
                fill.SetLength(alignment - offset % alignment);

                partition.HeaderMetadata.Add(fill);
            }
        }

        /// <summary>
        /// Registers the fixed mapping from metadata item keys to two-byte local tags; the table
        /// does not depend on which sets are later added.
        /// </summary>
        protected void AddLocalTags(Primer primer)
        {
            //
            // Optimized for Cross Platform Interchange
            //

            primer.Add(Mxf.Primer.MXF_GENERATION_ID, 0x0102);
            primer.Add(Mxf.Primer.MXF_DATA_DEFINITION_ID, 0x0201);
            primer.Add(Mxf.Primer.MXF_DURATION_ID, 0x0202);
            primer.Add(Mxf.Primer.MXF_STRUCTURAL_COMPONENTS_ID, 0x1001);
            primer.Add(Mxf.Primer.MXF_SOURCE_PACKAGE_ID, 0x1101);
            primer.Add(Mxf.Primer.MXF_SOURCE_TRACK_ID, 0x1102);
            primer.Add(Mxf.Primer.MXF_UNKNOWN_1103_ID, 0x1103);
            primer.Add(Mxf.Primer.MXF_UNKNOWN_1104_ID, 0x1104);
            primer.Add(Mxf.Primer.MXF_START_POSITION_ID, 0x1201);
            primer.Add(Mxf.Primer.MXF_START_TIMECODE_ID, 0x1501);
            primer.Add(Mxf.Primer.MXF_ROUNDED_TIMECODE_BASE_ID, 0x1502);
            primer.Add(Mxf.Primer.MXF_DROP_FRAME_ID, 0x1503);
            primer.Add(Mxf.Primer.MXF_PACKAGE_COLLECTION_ID, 0x1901);
            primer.Add(Mxf.Primer.MXF_ESSENCE_CONTAINER_DATA_ID, 0x1902);
            primer.Add(Mxf.Primer.MXF_LINKED_PACKAGE_ID, 0x2701);
            primer.Add(Mxf.Primer.MXF_LOCATOR_ARRAY_ID, 0x2F01);
            primer.Add(Mxf.Primer.MXF_SAMPLE_RATE_ID, 0x3001);
            primer.Add(Mxf.Primer.MXF_CONTAINER_DURATION_ID, 0x3002);
            primer.Add(Mxf.Primer.MXF_ESSENCE_CONTAINER_ID, 0x3004);
            primer.Add(Mxf.Primer.MXF_CODEC_ID, 0x3005);
            primer.Add(Mxf.Primer.MXF_LINKED_TRACK_ID, 0x3006);
            primer.Add(Mxf.Primer.MXF_PICTURE_ESSENCE_CODING_ID, 0x3201);
            primer.Add(Mxf.Primer.MXF_STORED_HEIGHT_ID, 0x3202);
            primer.Add(Mxf.Primer.MXF_STORED_WIDTH_ID, 0x3203);
            primer.Add(Mxf.Primer.MXF_SAMPLED_HEIGHT_ID, 0x3204);
            primer.Add(Mxf.Primer.MXF_SAMPLED_WIDTH_ID, 0x3205);
            primer.Add(Mxf.Primer.MXF_SAMPLED_X_OFFSET_ID, 0x3206);
            primer.Add(Mxf.Primer.MXF_SAMPLED_Y_OFFSET_ID, 0x3207);
            primer.Add(Mxf.Primer.MXF_DISPLAY_HEIGHT_ID, 0x3208);
            primer.Add(Mxf.Primer.MXF_DISPLAY_WIDTH_ID, 0x3209);
            primer.Add(Mxf.Primer.MXF_DISPLAY_X_OFFSET_ID, 0x320A);
            primer.Add(Mxf.Primer.MXF_DISPLAY_Y_OFFSET_ID, 0x320B);
            primer.Add(Mxf.Primer.MXF_FRAME_LAYOUT_ID, 0x320C);
            primer.Add(Mxf.Primer.MXF_VIDEO_LINE_MAP_ID, 0x320D);
            primer.Add(Mxf.Primer.MXF_ASPECT_RATIO_ID, 0x320E);
            primer.Add(Mxf.Primer.MXF_ALPHA_TRANSPARENCY_ID, 0x320F);
            primer.Add(Mxf.Primer.MXF_CAPTURE_GAMMA_ID, 0x3210);
            primer.Add(Mxf.Primer.MXF_IMAGE_ALIGNMENT_OFFSET_ID, 0x3211);
            primer.Add(Mxf.Primer.MXF_FIELD_DOMINANCE_ID, 0x3212);
            primer.Add(Mxf.Primer.MXF_IMAGE_START_OFFSET_ID, 0x3213);
            primer.Add(Mxf.Primer.MXF_IMAGE_END_OFFSET_ID, 0x3214);
            primer.Add(Mxf.Primer.MXF_SIGNAL_STANDARD_ID, 0x3215);
            primer.Add(Mxf.Primer.MXF_STOREDF2_OFFSET_ID, 0x3216);
            primer.Add(Mxf.Primer.MXF_DISPLAYF2_OFFSET_ID, 0x3217);
            primer.Add(Mxf.Primer.MXF_ACTIVE_FORMAT_DESCRIPTOR_ID, 0x3218);
            primer.Add(Mxf.Primer.MXF_COMPONENT_DEPTH_ID, 0x3301);
            primer.Add(Mxf.Primer.MXF_HORIZONTAL_SUBSAMPLING_ID, 0x3302);
            primer.Add(Mxf.Primer.MXF_COLOR_SITING_ID, 0x3303);
            primer.Add(Mxf.Primer.MXF_BLACK_REF_LEVEL_ID, 0x3304);
            primer.Add(Mxf.Primer.MXF_WHITE_REF_LEVEL_ID, 0x3305);
            primer.Add(Mxf.Primer.MXF_COLOR_RANGE_ID, 0x3306);
            primer.Add(Mxf.Primer.MXF_PADDING_BITS_ID, 0x3307);
            primer.Add(Mxf.Primer.MXF_VERTICAL_SUBSAMPLING_ID, 0x3308);
            primer.Add(Mxf.Primer.MXF_ALPHA_SAMPLE_DEPTH_ID, 0x3309);
            primer.Add(Mxf.Primer.MXF_REVERSE_BYTE_ORDER_ID, 0x330B);
            primer.Add(Mxf.Primer.MXF_FILE_LAST_MODIFIED_TIME_ID, 0x3B02);
            primer.Add(Mxf.Primer.MXF_CONTENT_STORAGE_ID, 0x3B03);
            primer.Add(Mxf.Primer.MXF_VERSION_ID, 0x3B05);
            primer.Add(Mxf.Primer.MXF_IDENTIFICATION_SET_ID, 0x3B06);
            primer.Add(Mxf.Primer.MXF_OBJECT_MODEL_VERSION_ID, 0x3B07);
            primer.Add(Mxf.Primer.MXF_PRIMARY_PACKAGE_ID, 0x3B08);
            primer.Add(Mxf.Primer.MXF_OPERATIONAL_PATTERN_ID, 0x3B09);
            primer.Add(Mxf.Primer.MXF_ESSENCE_CONTAINER_ID_LIST, 0x3B0A);
            primer.Add(Mxf.Primer.MXF_DM_SCHEMES_ID, 0x3B0B);
            primer.Add(Mxf.Primer.MXF_COMPANY_NAME_ID, 0x3C01);
            primer.Add(Mxf.Primer.MXF_APPLICATION_NAME_ID, 0x3C02);
            primer.Add(Mxf.Primer.MXF_PRODUCT_VERSION_ID, 0x3C03);
            primer.Add(Mxf.Primer.MXF_APPLICATION_VERSION_ID, 0x3C04);
            primer.Add(Mxf.Primer.MXF_PRODUCT_UID_ID, 0x3C05);
            primer.Add(Mxf.Primer.MXF_FILE_MODIFICATION_DATE_ID, 0x3C06);
            primer.Add(Mxf.Primer.MXF_TOOLKIT_VERSION_ID, 0x3C07);
            primer.Add(Mxf.Primer.MXF_PLATFORM_ID, 0x3C08);
            primer.Add(Mxf.Primer.MXF_THIS_GENERATION_ID, 0x3C09);
            primer.Add(Mxf.Primer.MXF_INSTANCE_UID_ID, 0x3C0A);
            primer.Add(Mxf.Primer.MXF_QUANTIZATION_BITS_ID, 0x3D01);
            primer.Add(Mxf.Primer.MXF_LOCKED_UNLOCKED_ID, 0x3D02);
            primer.Add(Mxf.Primer.MXF_AUDIO_SAMPLING_RATE_ID, 0x3D03);
            primer.Add(Mxf.Primer.MXF_AUDIO_REF_LEVEL_ID, 0x3D04);
            primer.Add(Mxf.Primer.MXF_ELECTRO_SPATIAL_FORMULATION_ID, 0x3D05);
            primer.Add(Mxf.Primer.MXF_SOUND_ESSENCE_COMPRESSION_ID, 0x3D06);
            primer.Add(Mxf.Primer.MXF_CHANNEL_COUNT_ID, 0x3D07);
            primer.Add(Mxf.Primer.MXF_AVERAGE_BYTES_PER_SECOND_ID, 0x3D09);
            primer.Add(Mxf.Primer.MXF_BLOCK_ALIGN_ID, 0x3D0A);
            primer.Add(Mxf.Primer.MXF_DIAL_NORM_ID, 0x3D0C);
            primer.Add(Mxf.Primer.MXF_CHANNEL_STATUS_MODE_ID, 0x3D10);
            primer.Add(Mxf.Primer.MXF_SUB_DESCRIPTOR_UIDS_ID, 0x3F01);
            primer.Add(Mxf.Primer.MXF_EDIT_UNIT_BYTE_COUNT, 0x3F05);
            primer.Add(Mxf.Primer.MXF_INDEX_SID_ID, 0x3F06);
            primer.Add(Mxf.Primer.MXF_BODY_SID_ID, 0x3F07);
            primer.Add(Mxf.Primer.MXF_SLICE_COUNT_ID, 0x3F08);
            primer.Add(Mxf.Primer.MXF_DELTA_ENTRY_ARRAY_ID, 0x3F09);
            primer.Add(Mxf.Primer.MXF_INDEX_ENTRY_ARRAY_ID, 0x3F0A);
            primer.Add(Mxf.Primer.MXF_INDEX_EDIT_RATE_ID, 0x3F0B);
            primer.Add(Mxf.Primer.MXF_INDEX_START_POSITION_ID, 0x3F0C);
            primer.Add(Mxf.Primer.MXF_INDEX_DURATION_ID, 0x3F0D);
            primer.Add(Mxf.Primer.MXF_POSITION_TABLE_ID, 0x3F0E);
            primer.Add(Mxf.Primer.MXF_PACKAGE_UID_ID, 0x4401);
            primer.Add(Mxf.Primer.MXF_PACKAGE_NAME_ID, 0x4402);
            primer.Add(Mxf.Primer.MXF_TRACK_REFERENCE_ID, 0x4403);
            primer.Add(Mxf.Primer.MXF_PACKAGE_MODIFICATION_DATE_ID, 0x4404);
            primer.Add(Mxf.Primer.MXF_PACKAGE_CREATION_DATE_ID, 0x4405);
            primer.Add(Mxf.Primer.MXF_DESCRIPTOR_ID, 0x4701);
            primer.Add(Mxf.Primer.MXF_TRACK_ID_ID, 0x4801);
            primer.Add(Mxf.Primer.MXF_TRACK_NAME_ID, 0x4802);
            primer.Add(Mxf.Primer.MXF_SEQUENCE_ID, 0x4803);
            primer.Add(Mxf.Primer.MXF_TRACK_NUMBER_ID, 0x4804);
            primer.Add(Mxf.Primer.MXF_EDIT_RATE_ID, 0x4B01);
            primer.Add(Mxf.Primer.MXF_ORIGIN_ID, 0x4B02);
        }

        /// <summary>
        /// Sets the partition's IndexSID and appends one IndexTable segment carrying the shared
        /// SIDs and EditRate, padded with a Fill when alignment is on.
        /// </summary>
        protected virtual void AddIndexTable(Partition partition)
        {
            //
            // Index Table
            //

            partition.IndexSID = IndexSID;

            // A new instance UID is drawn each call; WriteBodyPartition clears the table first, so
            // the segments do not pile up.
            IndexTable index = new IndexTable();
            index.Initialize(timestamp);
            index.SetInstanceUID(UUID.NewUUID());
            index.SetIndexSID(IndexSID);
            index.SetBodySID(BodySID);
            index.SetEditRate(EditRate);
            partition.IndexTable.Add(index);

            //
            // Filler
            //

            if (alignment > 0)
            {
                Fill fill = new Fill();

                // Same padding arithmetic as the metadata: with alignment 256 and an index length
                // of 300, offset is 320, 320 % 256 is 64, and the fill is 192 bytes.
                long offset = partition.IndexTable.Length + 20;
                fill.SetLength(alignment - offset % alignment);

                partition.IndexTable.Add(fill);
            }
        }

        /// <summary>
        /// Only sets the body SID here; subclasses that carry essence override this to fill
        /// EssenceContainer.
        /// </summary>
        protected virtual void AddEssenceContainer(Partition partition)
        {
            //
            // Essence Container
            //

            partition.BodySID = BodySID;
        }

        //
        // Write Methods
        //

        public virtual void WriteHeaderPartition(Stream stream)
        {
            // Header fields are filled just before writing so the pack records the current KAG,
            // pattern, labels and byte counts of the metadata and index that follow it.
            header.KAGSize = alignment;
            header.OperationalPattern = OperationalPattern;
            header.SetEssenceContainers(GetEssenceContainers());
            // Byte counts come from what the partition already holds; this method adds nothing, so
            // an empty header partition records zero for both.
            header.HeaderByteCount = header.HeaderMetadata.Length;
            header.IndexByteCount = header.IndexTable.Length;
            header.Write(stream);

            // After the pack, a Fill brings the stream up to the grid; the length uses the
            // position plus 20, so with alignment 512 at position 100 the fill length is 512 - 120
            // = 392.
            if (alignment > 0 && stream.Position % alignment != 0)
            {
                Fill fill = new Fill();
                fill.SetLength(alignment - (stream.Position + 20) % alignment);
                fill.Write(stream);
            }
            
            // Metadata, index and essence follow in that order, matching the byte counts written
            // into the pack.
            header.HeaderMetadata.Write(stream);
            header.IndexTable.Write(stream);
            // Essence is optional; nothing is written for it when the container is null.
            if (header.EssenceContainer != null)
            {
                header.EssenceContainer.Write(stream);
            }
        }

        /// <summary>
        /// Pads up to the grid, rebuilds the body's metadata and index from scratch, writes the
        /// pack, pads again, then writes metadata, index and any essence.
        /// </summary>
        public virtual void WriteBodyPartition(Stream stream)
        {
            // Padding comes before ThisPartition is read, so the recorded offset is the position
            // after the fill.
            if (alignment > 0 && stream.Position % alignment != 0)
            {
                Fill fill = new Fill();
                fill.SetLength(alignment - (stream.Position + 20) % alignment);
                fill.Write(stream);
            }

            body.KAGSize = alignment;
            // Copies the footer's ThisPartition as it stands now; in this class that value is set
            // only by WriteFooterPartition.
            body.FooterPartition = footer.ThisPartition;
            // The offset stored here is later read by WriteFooterPartition as its
            // PreviousPartition.
            body.ThisPartition = stream.Position;
            body.OperationalPattern = OperationalPattern;
            body.SetEssenceContainers(GetEssenceContainers());
            // Clearing first keeps a second call from appending a duplicate metadata tree to the
            // one already built.
            body.HeaderMetadata.Clear();
            AddHeaderMetadata(body);
            body.HeaderByteCount = body.HeaderMetadata.Length;
            body.IndexTable.Clear();
            AddIndexTable(body);
            body.IndexByteCount = body.IndexTable.Length;
            // Runs after the byte counts are taken, so essence added by an override is not counted
            // in HeaderByteCount or IndexByteCount.
            AddEssenceContainer(body);
            body.Write(stream);

            // Same grid padding as in the header, placed between the pack and the metadata.
            if (alignment > 0 && stream.Position % alignment != 0)
            {
                Fill fill = new Fill();
                fill.SetLength(alignment - (stream.Position + 20) % alignment);
                fill.Write(stream);
            }

            body.HeaderMetadata.Write(stream);
            body.IndexTable.Write(stream);
            if (body.EssenceContainer != null)
            {
                body.EssenceContainer.Write(stream);
            }
        }

        /// <summary>
        /// Advances the stream by the essence container's length without writing it, leaving the
        /// position as if the essence had been written; it does nothing if there is no container.
        /// </summary>
        public virtual void SkipBodyEssence(Stream stream)
        {
            if (body.EssenceContainer == null) return;
            stream.Seek(body.EssenceContainer.Length, SeekOrigin.Current);
        }

        /// <summary>
        /// Pads to the grid, writes a footer pack that points back at the body partition, pads
        /// again, then writes only the footer's metadata.
        /// </summary>
        public virtual void WriteFooterPartition(Stream stream)
        {
            if (alignment > 0 && stream.Position % alignment != 0)
            {
                Fill fill = new Fill();
                fill.SetLength(alignment - (stream.Position + 20) % alignment);
                fill.Write(stream);
            }

            footer.KAGSize = alignment;
            // Set after the leading fill, so the recorded offset is where the footer pack really
            // starts.
            footer.ThisPartition = stream.Position;
            // Reads the body's ThisPartition, which is only meaningful after WriteBodyPartition
            // has run.
            footer.PreviousPartition = body.ThisPartition;
            // The footer records its own offset as the footer partition position.
            footer.FooterPartition = stream.Position;
            footer.OperationalPattern = OperationalPattern;
            footer.SetEssenceContainers(GetEssenceContainers());
            footer.HeaderByteCount = footer.HeaderMetadata.Length;
            footer.IndexByteCount = footer.IndexTable.Length;
            footer.Write(stream);

            if (alignment > 0 && stream.Position % alignment != 0)
            {
                Fill fill = new Fill();
                fill.SetLength(alignment - (stream.Position + 20) % alignment);
                fill.Write(stream);
            }

            // Only header metadata follows the footer pack; any index table the footer holds is
            // counted in IndexByteCount but not written.
            footer.HeaderMetadata.Write(stream);
        }

        //
        // Track Methods
        //

        protected TimecodeComponent AddTimeCodeTrack(Segment header, GenericPackage package, uint identifier, uint number, Rational rate, long duration)
        {
            // Builds a Track, a Sequence and a single TimecodeComponent in the given segment,
            // links them by instance UID, and attaches the track to the package. The header,
            // identifier and duration parameters hide the fields of the same names, so inside this
            // method they refer to the arguments.
            Track track = new Track(UL.MXF_TRACK_METADATA_SET);
            track.Initialize(timestamp);
            track.SetInstanceUID(UUID.NewUUID());
            track.SetTrackID(identifier);
            track.SetTrackNumber(number);
            track.SetEditRate(rate);
            header.Add(track);
            package.AddTrack(track.GetInstanceUID());

            // The sequence carries the timecode data definition and the caller's duration; the
            // component below repeats both.
            Sequence sequence = new Sequence(UL.MXF_SEQUENCE_METADATA_SET);
            sequence.Initialize(timestamp);
            sequence.SetInstanceUID(UUID.NewUUID());
            sequence.SetDataDefinition(UL.TIMECODE_12M_TRACK);
            sequence.SetDuration(duration);
            header.Add(sequence);
            track.SetSequenceReference(sequence.GetInstanceUID());
            // The component's start, drop-frame flag and base all come from the StartingTimeCode
            // field, not from any parameter.
            TimecodeComponent timecode = new TimecodeComponent(UL.MXF_TIMECODE_COMPONENT_METADATA_SET);
            timecode.Initialize(timestamp);
            timecode.SetInstanceUID(UUID.NewUUID());
            timecode.SetDataDefinition(UL.TIMECODE_12M_TRACK);
            timecode.SetDuration(duration);
            // Start is written as a total frame count, not as hours, minutes, seconds and frames.
            timecode.SetStartingTimecode(start.TotalFrames);
            timecode.SetDropFrame(start.DropFrame);
            // The modulus is narrowed to a ushort for the timecode base field.
            timecode.SetTimecodeBase( (ushort) start.Modulus);
            header.Add(timecode);

            sequence.AddStructuralComponent(timecode.GetInstanceUID());

            return timecode;
        }

        /// <summary>
        /// Builds a Track, a Sequence and one SourceClip with the same structure as
        /// AddTimeCodeTrack, but uses the caller's data definition; the clip is returned so the
        /// caller can set its source references.
        /// </summary>
        public SourceClip AddSourceClipTrack(Segment header, GenericPackage package, uint identifier, uint number, UL definition, Rational rate, long duration)
        {
            Track track = new Track(UL.MXF_TRACK_METADATA_SET);
            track.Initialize(timestamp);
            track.SetInstanceUID(UUID.NewUUID());
            track.SetTrackID(identifier);
            track.SetTrackNumber(number);
            track.SetEditRate(rate);
            header.Add(track);
            package.AddTrack(track.GetInstanceUID());

            Sequence sequence = new Sequence(UL.MXF_SEQUENCE_METADATA_SET);
            sequence.Initialize(timestamp);
            sequence.SetInstanceUID(UUID.NewUUID());
            sequence.SetDataDefinition(definition);
            sequence.SetDuration(duration);
            header.Add(sequence);
            track.SetSequenceReference(sequence.GetInstanceUID());
            // The clip repeats the sequence's data definition and duration, so the two agree.
            SourceClip clip = new SourceClip(UL.MXF_SOURCECLIP_METADATA_SET);
            clip.Initialize(timestamp);
            clip.SetInstanceUID(UUID.NewUUID());
            clip.SetDataDefinition(definition);
            clip.SetDuration(duration);
            header.Add(clip);

            sequence.AddStructuralComponent(clip.GetInstanceUID());

            return clip;
        }

    }
}
