/*
 * Writes a closed, complete MXF file as three partitions through WriteHeaderPartition,
 * WriteBodyPartition and WriteFooterPartition; SkipBodyEssence instead seeks over the body
 * essence. Each write method rebuilds its partition's header metadata and index table through
 * virtual hooks, records their byte counts in the partition pack and writes the pack. It then pads
 * to the key alignment grid and writes the metadata, the index and any essence container. The
 * metadata is a fixed graph of preface, identification, content storage, essence container data,
 * material package, tape source package and file source package, with subclasses adding tracks and
 * descriptors. Objects refer to each other by instance UIDs that are regenerated on every build.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace Obratia.Soa.Media.Mxf
{
    public abstract class Writer
    {
        /// <summary>
        /// Fixed product identifier written into the Identification set on every metadata build.
        /// </summary>
        public static readonly UUID OBRATIA = new UUID(new Byte[] {
            0x11, 0x35, 0x0E, 0xC5, 0x14, 0x8A, 0x10, 0x10, 
            0xAA, 0xCA, 0xD2, 0xC1, 0x00, 0x0F, 0x04, 0x0A
            });

        /// <summary>
        /// Fixed stream IDs tie the index tables, the essence container data set and the body
        /// partition to one index/body stream pair.
        /// </summary>
        protected const int IndexSID = 1;
        protected const int BodySID = 2;

        /// <summary>
        /// Key alignment grid in bytes; 0 turns off every fill written by this class and the grid
        /// padding in the ancillary FrameSize.
        /// </summary>
        private UInt32 alignment;

        private TimeStamp timestamp;
        private UMID identifier;

        /// <summary>
        /// Optional names: each is set on its package only when non-null.
        /// </summary>
        private string name;
        private string tape;

        private TimeCode start;
        private Int64 duration;

        /// <summary>
        /// The three partition objects live as long as the writer, so offsets recorded by one write
        /// (body.ThisPartition, footer.ThisPartition) are read by later writes.
        /// </summary>
        private Partition header;
        private Partition body;
        private Partition footer;

        public Writer()
        {
            alignment = 0;

            // The timestamp and the material package UMID are fixed at construction and reused on
            // every rebuild, unlike the instance UIDs.
            timestamp = TimeStamp.Now();
            identifier = UMID.NewUMID();

            header = new Partition(UL.MXF_CLOSED_COMPLETE_HEADER_PARTITION);
            body = new Partition(UL.MXF_CLOSED_COMPLETE_BODY_PARTITION);
            footer = new Partition(UL.MXF_CLOSED_COMPLETE_FOOTER_PARTITION);
        }

        public UInt32 KeyAlignmentGrid
        {
            set
            {
                alignment = value;
            }
            get
            {
                return alignment;
            }
        }


        public TimeStamp Timestamp
        {
            set
            {
                timestamp = value;
            }
            get
            {
                return timestamp;
            }
        }

        public UMID Identifier
        {
            set
            {
                identifier = value;
            }
            get
            {
                return identifier;
            }
        }

        public String Name
        {
            set
            {
                name = value;
            }
            get
            {
                return name;
            }
        }

        public String Tape
        {
            set
            {
                tape = value;
            }
            get
            {
                return tape;
            }
        }

        public TimeCode StartingTimeCode
        {
            set
            {
                start = value;
            }
            get
            {
                return start;
            }
        }

        public Int64 Duration
        {
            set
            {
                duration = value;
            }
            get
            {
                return duration;
            }
        }


        public abstract UL OperationalPattern { get; }

        public abstract Rational EditRate { set; get; }

        protected abstract List<UL> GetEssenceContainers();

        protected virtual void AddHeaderMetadata(Partition partition)
        {
            // Local tags are registered first, and the primer is the first item added to the
            // metadata segment.
            Primer primer = new Primer();
            AddLocalTags(primer);
            partition.HeaderMetadata.Add(primer);

            Preface preface = new Preface();
            preface.Initialize(timestamp);
            preface.SetInstanceUID(UUID.NewUUID());
            preface.SetOperationalPattern(OperationalPattern);
            preface.AddEssenceContainers(GetEssenceContainers());
            partition.HeaderMetadata.Add(preface);

            Identification identification = new Identification();
            identification.Initialize(timestamp);
            identification.SetInstanceUID(UUID.NewUUID());
            // A new generation UID is drawn on every build, so a rewritten header carries a
            // different one.
            identification.SetReferenceGenerationUID(UUID.NewUUID());
            identification.SetProductUID(OBRATIA);
            identification.SetCompanyName("Obratia Inc.");
            identification.SetProductName("Pipeline");
            identification.SetVersionString("1.0.0.0");
            partition.HeaderMetadata.Add(identification);
            preface.AddIdentification(identification.GetInstanceUID());

            ContentStorage content = new ContentStorage();
            content.Initialize(Timestamp);
            content.SetInstanceUID(UUID.NewUUID());
            partition.HeaderMetadata.Add(content);
            preface.SetContentStorage(content.GetInstanceUID());

            EssenceContainerData container = new EssenceContainerData();
            container.Initialize(Timestamp);
            container.SetInstanceUID(UUID.NewUUID());
            container.SetIndexSID(IndexSID);
            container.SetBodySID(BodySID);
            partition.HeaderMetadata.Add(container);
            content.AddEssenceContainerData(container.GetInstanceUID());

            MaterialPackage material = new MaterialPackage();
            material.Initialize(timestamp);
            material.SetInstanceUID(UUID.NewUUID());
            // The material package keeps the writer's Identifier across rebuilds, so repeated
            // partitions describe the same package.
            material.SetPackageUID(identifier);
            if (name != null)
            {
                material.SetPackageName(name);
            }
            partition.HeaderMetadata.Add(material);
            content.AddPackage(material.GetInstanceUID());

            UMID source;
            // The subclass chooses the file source package's UMID through the out parameter. The
            // essence container data links to that same UMID below, tying the stream IDs to that
            // package.
            AddMaterialPackageTracks(partition.HeaderMetadata, material, out source);

            // Packages are registered in this order: material, then whatever AddTapeSourcePackage
            // adds, then the file source package.
            AddTapeSourcePackage(partition, content);

            SourcePackage sourcePackage = new SourcePackage();
            sourcePackage.Initialize(timestamp);
            sourcePackage.SetInstanceUID(UUID.NewUUID());
            sourcePackage.SetPackageUID(source);
            partition.HeaderMetadata.Add(sourcePackage);
            content.AddPackage(sourcePackage.GetInstanceUID());
            container.SetLinkedPackageUID(source);

            // Tracks come before the descriptor; both hooks receive the same source package, which
            // already holds the chosen UMID.
            AddSourcePackageTracks(partition.HeaderMetadata, sourcePackage);

            AddEssenceDescriptors(partition.HeaderMetadata, sourcePackage);

            if (alignment > 0)
            {
                Fill fill = new Fill();
                // Pads the metadata segment. For example, length 1000 with grid 512 gives (1000 +
                // 20) % 512 = 508, so a fill of length 4 is added; a remainder of 0 adds a fill of
                // a full 512.
                Int64 remaining = (partition.HeaderMetadata.Length + 20) % alignment;
                fill.SetLength(alignment - remaining);
                partition.HeaderMetadata.Add(fill);
            }
        }

        protected abstract void AddMaterialPackageTracks(Segment metadata, MaterialPackage material, out UMID source);

        protected abstract void AddSourcePackageTracks(Segment metadata, SourcePackage source);

        protected abstract void AddTapeSourcePackageTracks(Segment header, SourcePackage source);

        protected abstract void AddTapeSourcePackage(Partition partition, ContentStorage storage);

        protected abstract void AddEssenceDescriptors(Segment metadata, SourcePackage source);

        protected void AddLocalTags(Primer primer)
        {
            // Registers a fixed table of item keys and two-byte local tags; every primer gets the
            // same table whatever sets the subclass adds.
            primer.Add(Primer.MXF_GENERATION_ID, 0x0102);
            primer.Add(Primer.MXF_DATA_DEFINITION_ID, 0x0201);
            primer.Add(Primer.MXF_DURATION_ID, 0x0202);
            primer.Add(Primer.MXF_STRUCTURAL_COMPONENTS_ID, 0x1001);
            primer.Add(Primer.MXF_SOURCE_PACKAGE_ID, 0x1101);
            primer.Add(Primer.MXF_SOURCE_TRACK_ID, 0x1102);
            primer.Add(Primer.MXF_UNKNOWN_1103_ID, 0x1103);
            primer.Add(Primer.MXF_UNKNOWN_1104_ID, 0x1104);
            primer.Add(Primer.MXF_START_POSITION_ID, 0x1201);
            primer.Add(Primer.MXF_START_TIMECODE_ID, 0x1501);
            primer.Add(Primer.MXF_ROUNDED_TIMECODE_BASE_ID, 0x1502);
            primer.Add(Primer.MXF_DROP_FRAME_ID, 0x1503);
            primer.Add(Primer.MXF_PACKAGE_COLLECTION_ID, 0x1901);
            primer.Add(Primer.MXF_ESSENCE_CONTAINER_DATA_ID, 0x1902);
            primer.Add(Primer.MXF_LINKED_PACKAGE_ID, 0x2701);
            primer.Add(Primer.MXF_LOCATOR_ARRAY_ID, 0x2F01);
            primer.Add(Primer.MXF_SAMPLE_RATE_ID, 0x3001);
            primer.Add(Primer.MXF_CONTAINER_DURATION_ID, 0x3002);
            primer.Add(Primer.MXF_ESSENCE_CONTAINER_ID, 0x3004);
            primer.Add(Primer.MXF_CODEC_ID, 0x3005);
            primer.Add(Primer.MXF_LINKED_TRACK_ID, 0x3006);
            primer.Add(Primer.MXF_PICTURE_ESSENCE_CODING_ID, 0x3201);
            primer.Add(Primer.MXF_STORED_HEIGHT_ID, 0x3202);
            primer.Add(Primer.MXF_STORED_WIDTH_ID, 0x3203);
            primer.Add(Primer.MXF_SAMPLED_HEIGHT_ID, 0x3204);
            primer.Add(Primer.MXF_SAMPLED_WIDTH_ID, 0x3205);
            primer.Add(Primer.MXF_SAMPLED_X_OFFSET_ID, 0x3206);
            primer.Add(Primer.MXF_SAMPLED_Y_OFFSET_ID, 0x3207);
            primer.Add(Primer.MXF_DISPLAY_HEIGHT_ID, 0x3208);
            primer.Add(Primer.MXF_DISPLAY_WIDTH_ID, 0x3209);
            primer.Add(Primer.MXF_DISPLAY_X_OFFSET_ID, 0x320A);
            primer.Add(Primer.MXF_DISPLAY_Y_OFFSET_ID, 0x320B);
            primer.Add(Primer.MXF_FRAME_LAYOUT_ID, 0x320C);
            primer.Add(Primer.MXF_VIDEO_LINE_MAP_ID, 0x320D);
            primer.Add(Primer.MXF_ASPECT_RATIO_ID, 0x320E);
            primer.Add(Primer.MXF_ALPHA_TRANSPARENCY_ID, 0x320F);
            primer.Add(Primer.MXF_CAPTURE_GAMMA_ID, 0x3210);
            primer.Add(Primer.MXF_IMAGE_ALIGNMENT_OFFSET_ID, 0x3211);
            primer.Add(Primer.MXF_FIELD_DOMINANCE_ID, 0x3212);
            primer.Add(Primer.MXF_IMAGE_START_OFFSET_ID, 0x3213);
            primer.Add(Primer.MXF_IMAGE_END_OFFSET_ID, 0x3214);
            primer.Add(Primer.MXF_SIGNAL_STANDARD_ID, 0x3215);
            primer.Add(Primer.MXF_STOREDF2_OFFSET_ID, 0x3216);
            primer.Add(Primer.MXF_DISPLAYF2_OFFSET_ID, 0x3217);
            primer.Add(Primer.MXF_ACTIVE_FORMAT_DESCRIPTOR_ID, 0x3218);
            primer.Add(Primer.MXF_COMPONENT_DEPTH_ID, 0x3301);
            primer.Add(Primer.MXF_HORIZONTAL_SUBSAMPLING_ID, 0x3302);
            primer.Add(Primer.MXF_COLOR_SITING_ID, 0x3303);
            primer.Add(Primer.MXF_BLACK_REF_LEVEL_ID, 0x3304);
            primer.Add(Primer.MXF_WHITE_REF_LEVEL_ID, 0x3305);
            primer.Add(Primer.MXF_COLOR_RANGE_ID, 0x3306);
            primer.Add(Primer.MXF_PADDING_BITS_ID, 0x3307);
            primer.Add(Primer.MXF_VERTICAL_SUBSAMPLING_ID, 0x3308);
            primer.Add(Primer.MXF_ALPHA_SAMPLE_DEPTH_ID, 0x3309);
            primer.Add(Primer.MXF_REVERSE_BYTE_ORDER_ID, 0x330B);
            primer.Add(Primer.MXF_FILE_LAST_MODIFIED_TIME_ID, 0x3B02);
            primer.Add(Primer.MXF_CONTENT_STORAGE_ID, 0x3B03);
            primer.Add(Primer.MXF_VERSION_ID, 0x3B05);
            primer.Add(Primer.MXF_IDENTIFICATION_SET_ID, 0x3B06);
            primer.Add(Primer.MXF_OBJECT_MODEL_VERSION_ID, 0x3B07);
            primer.Add(Primer.MXF_PRIMARY_PACKAGE_ID, 0x3B08);
            primer.Add(Primer.MXF_OPERATIONAL_PATTERN_ID, 0x3B09);
            primer.Add(Primer.MXF_ESSENCE_CONTAINER_ID_LIST, 0x3B0A);
            primer.Add(Primer.MXF_DM_SCHEMES_ID, 0x3B0B);
            primer.Add(Primer.MXF_COMPANY_NAME_ID, 0x3C01);
            primer.Add(Primer.MXF_APPLICATION_NAME_ID, 0x3C02);
            primer.Add(Primer.MXF_PRODUCT_VERSION_ID, 0x3C03);
            primer.Add(Primer.MXF_APPLICATION_VERSION_ID, 0x3C04);
            primer.Add(Primer.MXF_PRODUCT_UID_ID, 0x3C05);
            primer.Add(Primer.MXF_FILE_MODIFICATION_DATE_ID, 0x3C06);
            primer.Add(Primer.MXF_TOOLKIT_VERSION_ID, 0x3C07);
            primer.Add(Primer.MXF_PLATFORM_ID, 0x3C08);
            primer.Add(Primer.MXF_THIS_GENERATION_ID, 0x3C09);
            primer.Add(Primer.MXF_INSTANCE_UID_ID, 0x3C0A);
            primer.Add(Primer.MXF_QUANTIZATION_BITS_ID, 0x3D01);
            primer.Add(Primer.MXF_LOCKED_UNLOCKED_ID, 0x3D02);
            primer.Add(Primer.MXF_AUDIO_SAMPLING_RATE_ID, 0x3D03);
            primer.Add(Primer.MXF_AUDIO_REF_LEVEL_ID, 0x3D04);
            primer.Add(Primer.MXF_ELECTRO_SPATIAL_FORMULATION_ID, 0x3D05);
            primer.Add(Primer.MXF_SOUND_ESSENCE_COMPRESSION_ID, 0x3D06);
            primer.Add(Primer.MXF_CHANNEL_COUNT_ID, 0x3D07);
            primer.Add(Primer.MXF_AVERAGE_BYTES_PER_SECOND_ID, 0x3D09);
            primer.Add(Primer.MXF_BLOCK_ALIGN_ID, 0x3D0A);
            primer.Add(Primer.MXF_DIAL_NORM_ID, 0x3D0C);
            primer.Add(Primer.MXF_CHANNEL_STATUS_MODE_ID, 0x3D10);
            primer.Add(Primer.MXF_SUB_DESCRIPTOR_UIDS_ID, 0x3F01);
            primer.Add(Primer.MXF_EDIT_UNIT_BYTE_COUNT, 0x3F05);
            primer.Add(Primer.MXF_INDEX_SID_ID, 0x3F06);
            primer.Add(Primer.MXF_BODY_SID_ID, 0x3F07);
            primer.Add(Primer.MXF_SLICE_COUNT_ID, 0x3F08);
            primer.Add(Primer.MXF_DELTA_ENTRY_ARRAY_ID, 0x3F09);
            primer.Add(Primer.MXF_INDEX_ENTRY_ARRAY_ID, 0x3F0A);
            primer.Add(Primer.MXF_INDEX_EDIT_RATE_ID, 0x3F0B);
            primer.Add(Primer.MXF_INDEX_START_POSITION_ID, 0x3F0C);
            primer.Add(Primer.MXF_INDEX_DURATION_ID, 0x3F0D);
            primer.Add(Primer.MXF_POSITION_TABLE_ID, 0x3F0E);
            primer.Add(Primer.MXF_URL_STRING_ID, 0x4001);
            primer.Add(Primer.MXF_PACKAGE_UID_ID, 0x4401);
            primer.Add(Primer.MXF_PACKAGE_NAME_ID, 0x4402);
            primer.Add(Primer.MXF_TRACK_REFERENCE_ID, 0x4403);
            primer.Add(Primer.MXF_PACKAGE_MODIFICATION_DATE_ID, 0x4404);
            primer.Add(Primer.MXF_PACKAGE_CREATION_DATE_ID, 0x4405);
            primer.Add(Primer.MXF_DESCRIPTOR_ID, 0x4701);
            primer.Add(Primer.MXF_TRACK_ID_ID, 0x4801);
            primer.Add(Primer.MXF_TRACK_NAME_ID, 0x4802);
            primer.Add(Primer.MXF_SEQUENCE_ID, 0x4803);
            primer.Add(Primer.MXF_TRACK_NUMBER_ID, 0x4804);
            primer.Add(Primer.MXF_EDIT_RATE_ID, 0x4B01);
            primer.Add(Primer.MXF_ORIGIN_ID, 0x4B02);
        }

        protected virtual void AddIndexTable(Partition partition)
        {
            // The partition is stamped with the index stream ID before the table is built, so the
            // pack written later carries it.
            partition.IndexSID = IndexSID;

            IndexTable table = new IndexTable();
            table.Initialize(timestamp);
            table.SetInstanceUID(UUID.NewUUID());
            table.SetIndexSID(IndexSID);
            table.SetBodySID(BodySID);
            table.SetEditRate(EditRate);
            // Subclasses add per-edit-unit details, such as the ancillary writer's constant byte
            // count.
            AddIndexTableItems(table);
            partition.IndexTable.Add(table);

            if (alignment > 0)
            {
                Fill fill = new Fill();
                // Same padding rule as the metadata: for example, an index of 300 bytes with grid
                // 256 gives 320 % 256 = 64 and a fill of 192.
                Int64 remaining = (partition.IndexTable.Length + 20) % alignment;
                fill.SetLength(alignment - remaining);
                partition.IndexTable.Add(fill);
            }
        }

        protected abstract void AddIndexTableItems(IndexTable table);

        protected virtual void AddEssenceContainer(Partition partition)
        {
            // The base sets only the body stream ID; subclasses that carry essence also attach an
            // EssenceContainer, which the write methods emit after the index.
            partition.BodySID = BodySID;
        }

        public virtual void WriteHeaderPartition(Stream stream)
        {
            header.KAGSize = alignment;
            // footer.ThisPartition is assigned only in WriteFooterPartition, so this copies the
            // offset from an earlier footer write, if there was one.
            header.FooterPartition = footer.ThisPartition;
            header.OperationalPattern = OperationalPattern;
            header.SetEssenceContainers(GetEssenceContainers());

            // Clearing first lets a repeated call start from an empty segment rather than adding
            // to the previous build.
            header.HeaderMetadata.Clear();
            AddHeaderMetadata(header);
            // The byte counts are taken before the pack is written because the pack records them.
            header.HeaderByteCount = header.HeaderMetadata.Length;

            header.IndexTable.Clear();
            AddIndexTable(header);
            header.IndexByteCount = header.IndexTable.Length;

            AddEssenceContainer(header);

            header.Write(stream);

            // fill to key alignment grid
            if (alignment > 0 && stream.Position % alignment != 0)
            {
                Fill fill = new Fill();
                // Pads only when the stream is off the grid. For example, position 120 with grid
                // 512 gives (120 + 20) % 512 = 140 and a fill of 372.
                Int64 remaining = (stream.Position + 20) % alignment;
                fill.SetLength(alignment - remaining);
                fill.Write(stream);
            }

            // Metadata, index and essence follow the pack in that order, and the byte counts set
            // above describe the first two.
            header.HeaderMetadata.Write(stream);
            header.IndexTable.Write(stream);
            if (header.EssenceContainer != null)
            {
                header.EssenceContainer.Write(stream);
            }
        }

        public virtual void WriteBodyPartition(Stream stream)
        {
            // fill to key alignment grid
            if (alignment > 0 && stream.Position % alignment != 0)
            {
                Fill fill = new Fill();
                // This leading fill comes before the body's offset is recorded, so the offset
                // points at the padded start of the body pack.
                Int64 remaining = (stream.Position + 20) % alignment;
                fill.SetLength(alignment - remaining);
                fill.Write(stream);
            }

            body.KAGSize = alignment;
            body.FooterPartition = footer.ThisPartition;
            // The footer later reads this value as its PreviousPartition.
            body.ThisPartition = stream.Position;
            body.OperationalPattern = OperationalPattern;
            body.SetEssenceContainers(GetEssenceContainers());

            body.HeaderMetadata.Clear();
            // Atom writers add neither metadata nor an index to a body partition, so there the
            // body carries only its pack and essence.
            AddHeaderMetadata(body);
            body.HeaderByteCount = body.HeaderMetadata.Length;

            body.IndexTable.Clear();
            AddIndexTable(body);
            body.IndexByteCount = body.IndexTable.Length;

            // For the ancillary writer this attaches an essence container of Duration × FrameSize
            // bytes.
            AddEssenceContainer(body);

            body.Write(stream);

            // fill to key alignment grid
            if (alignment > 0 && stream.Position % alignment != 0)
            {
                Fill fill = new Fill();
                // The same padding after the body pack, placed before the metadata, index and
                // essence.
                Int64 remaining = (stream.Position + 20) % alignment;
                fill.SetLength(alignment - remaining);
                fill.Write(stream);
            }

            body.HeaderMetadata.Write(stream);
            body.IndexTable.Write(stream);
            if (body.EssenceContainer != null)
            {
                body.EssenceContainer.Write(stream);
            }
        }

        public virtual void SkipBodyEssence(Stream stream)
        {
            // Moves the stream forward by the body essence length without writing it, which needs
            // a seekable stream. With no essence container, the stream does not move.
            if (body.EssenceContainer == null)
            {
                return;
            }
            stream.Seek(body.EssenceContainer.Length, SeekOrigin.Current);
        }

        public virtual void WriteFooterPartition(Stream stream)
        {
            // fill to key alignment grid
            if (alignment > 0 && stream.Position % alignment != 0)
            {
                Fill fill = new Fill();
                // A leading fill so that the footer's recorded position is taken after the
                // padding.
                Int64 remaining = (stream.Position + 20) % alignment;
                fill.SetLength(alignment - remaining);
                fill.Write(stream);
            }

            footer.KAGSize = alignment;
            // The footer records its own position as both ThisPartition and FooterPartition.
            // PreviousPartition is whatever the last body write recorded.
            footer.ThisPartition = stream.Position;
            footer.PreviousPartition = body.ThisPartition;
            footer.FooterPartition = stream.Position;
            footer.OperationalPattern = OperationalPattern;
            footer.SetEssenceContainers(GetEssenceContainers());

            footer.HeaderMetadata.Clear();
            // Atom writers add no header metadata to the footer but do add an index table.
            AddHeaderMetadata(footer);
            footer.HeaderByteCount = footer.HeaderMetadata.Length;

            footer.IndexTable.Clear();
            AddIndexTable(footer);
            footer.IndexByteCount = footer.IndexTable.Length;

            footer.Write(stream);

            // fill to key alignment grid
            if (alignment > 0 && stream.Position % alignment != 0)
            {
                Fill fill = new Fill();
                // Pads after the footer pack, before the index; the footer writes no essence
                // container.
                Int64 remaining = (stream.Position + 20) % alignment;
                fill.SetLength(alignment - remaining);
                fill.Write(stream);
            }

            footer.HeaderMetadata.Write(stream);
            footer.IndexTable.Write(stream);
        }

        /// <summary>
        /// Builds a track, its sequence and one timecode component, each linked to the next by
        /// instance UID, and adds all three to the metadata segment.
        /// </summary>
        protected TimecodeComponent AddTimeCodeTrack(Segment header, GenericPackage package, UInt32 identifier, UInt32 number, Rational rate, Int64 duration)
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
            sequence.SetDataDefinition(UL.TIMECODE_12M_TRACK);
            // A duration of 0 or less falls back to 48 hours at the given rate. For example,
            // 30000/1001 gives 30000 × 172800 / 1001 = 5,178,821 frames after integer division.
            if (duration > 0)
            {
                sequence.SetDuration(duration);
            }
            else
            {
                sequence.SetDuration((rate.Numerator * 60L * 60L * 48L) / rate.Denominator);
            }
            header.Add(sequence);
            track.SetSequenceReference(sequence.GetInstanceUID());

            TimecodeComponent component = new TimecodeComponent(UL.MXF_TIMECODE_COMPONENT_METADATA_SET);
            component.Initialize(timestamp);
            component.SetInstanceUID(UUID.NewUUID());
            component.SetDataDefinition(UL.TIMECODE_12M_TRACK);
            // Only a positive duration uses the starting timecode's frame count; the fallback
            // starts at 0.
            if (duration > 0)
            {
                component.SetDuration(duration);
                component.SetStartingTimecode(start.TotalFrames);
            }
            else
            {
                component.SetDuration((rate.Numerator * 60L * 60L * 48L) / rate.Denominator);
                component.SetStartingTimecode(0);
            }
            // The drop-frame flag and the timecode base come from StartingTimeCode in both
            // branches.
            component.SetDropFrame(start.DropFrame);
            component.SetTimecodeBase((UInt16)start.Modulus);
            header.Add(component);
            sequence.AddStructuralComponent(component.GetInstanceUID());

            return component;
        }

        /// <summary>
        /// Builds a track, a sequence and one source clip with the same data definition and
        /// duration, linked by instance UID. Callers set the source package and source track on the
        /// returned clip.
        /// </summary>
        public SourceClip AddSourceClipTrack(Segment header, GenericPackage package, UInt32 identifier, UInt32 number, UL definition, Rational rate, Int64 duration, Int64 startPosition)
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

            SourceClip clip = new SourceClip(UL.MXF_SOURCECLIP_METADATA_SET);
            clip.Initialize(timestamp);
            clip.SetInstanceUID(UUID.NewUUID());
            clip.SetDataDefinition(definition);
            clip.SetDuration(duration);
            // The start position goes only on the clip; the track and sequence carry no offset.
            clip.SetStartPosition(startPosition);
            header.Add(clip);
            sequence.AddStructuralComponent(clip.GetInstanceUID());

            return clip;
        }
    }
}
