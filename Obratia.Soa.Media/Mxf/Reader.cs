/*
 * Reads the partitions of an MXF stream in file order: header, then body, then footer. Each read
 * starts at the stream's current position and leaves it just past what it consumed. Each takes a
 * partition pack, optional fill, and then whole KLV packets until the pack's header and index byte
 * counts are used up, sorting index tables and metadata into its Partition. A key that does not
 * match is undone with a 16-byte backward seek, so the stream must be seekable.
 * GetStartingTimeCode and GetTrackSequence need the header read first.
 */
using System;
using System.IO;
using System.Linq;

namespace Obratia.Soa.Media.Mxf
{
    public abstract class Reader
    {
        /// <summary>
        /// Stream position where essence data starts. ReadHeaderPartition sets it, and
        /// ReadBodyPartition sets it again.
        /// </summary>
        protected long genericContainerOffset = 0;
        Partition header = null;
        Partition body = null;
        Partition footer = null;
        
        public Reader()
        {
        }

        public abstract double GetFrameRate();
        public abstract long GetDuration();

        public Partition Header { get { return header; } }
        public Partition Footer { get { return footer; } }

        /// <summary>
        /// Needs a timecode component in the header metadata. Frames count at GetFrameRate, and
        /// drop frame follows the component. For OP-Atom, a start of 90000 frames with source clips
        /// whose 0x1201 values are 0 and 250 gives TotalFrames 90250. There Max throws if no
        /// SourceClip exists.
        /// </summary>
        public TimeCode GetStartingTimeCode()
        {
            TimecodeComponent timecodeComponent = header.HeaderMetadata[UL.MXF_TIMECODE_COMPONENT_METADATA_SET] as TimecodeComponent;

            TimeCode timeCode = new TimeCode(GetFrameRate(), timecodeComponent.GetDropFrame());
            timeCode.TotalFrames = (int)timecodeComponent.GetStartingTimecode();
            // An OP-Atom file has no time code in its material package: the one above is its tape's,
            // and the file package's clip starts at its position on that tape.
            if (header.OperationalPattern == UL.MXF_OPERATIONAL_PATTERN_ATOM_MULTIPLE_ESSENCE)
                timeCode.TotalFrames += (int)header.HeaderMetadata.OfType<SourceClip>().Max(c => c.GetItemValue<long>(0x1201));

            return timeCode;
        }

        public Sequence GetTrackSequence(Track track)
        {
            // The sequence is looked up in the header partition's metadata only; sets read from
            // body or footer partitions are not searched.
            return header.HeaderMetadata.GetMetadataSetFromInstanceUID<Sequence>(track.GetSequenceReference());
        }

        /// <summary>
        /// Accepts only a closed complete body partition key. Any other key is rewound and the
        /// method returns with body and genericContainerOffset unchanged.
        /// </summary>
        public virtual void ReadBodyPartition(System.IO.Stream stream)
        {
            UL uleKey = new UL();
            uleKey.Read(stream);

            if (uleKey == UL.MXF_CLOSED_COMPLETE_BODY_PARTITION)
            {
                body = new Partition(uleKey);
                body.Read(stream);
            }
            else
            {
                stream.Seek(-16, SeekOrigin.Current);
                return;
            }

            // The same optional fill check as ReadOptionalFill, done inline.
            uleKey.Read(stream);

            if (uleKey == UL.MXF_FILL || uleKey == UL.MXF_FILL_V2)
            {
                KLV fill = KLV.Create(uleKey);
                fill.Read(stream);
            }
            else
            {
                stream.Seek(-16, SeekOrigin.Current);
            }

            long offset = stream.Position;

            // Bytes are counted from after the fill, so a pack with zero header and index byte
            // counts reads no packets. Packets other than index tables, primers and metadata sets
            // are read and dropped.
            while (((stream.Position - offset) < (body.HeaderByteCount + body.IndexByteCount)))
            {
                uleKey.Read(stream);
                KLV klv = KLV.Create(uleKey);
                klv.Read(stream);

                if (klv is IndexTable)
                    body.IndexTable.Add(klv);
                else if (klv is Primer || klv is MetadataSet)
                    body.HeaderMetadata.Add(klv);
            }

            // The next packet is taken to be essence without checking its key. The start of its
            // value is stored as genericContainerOffset, and the value is skipped by its length.
            uleKey.Read(stream);

            long length = KLV.ReadLength(stream);

            genericContainerOffset = stream.Position;
            stream.Seek(length, SeekOrigin.Current);

            ReadOptionalFill(stream);
        }

        /// <summary>
        /// Consumes one fill packet of either version; otherwise it rewinds the 16 key bytes,
        /// leaving the stream where it was.
        /// </summary>
        public void ReadOptionalFill(System.IO.Stream stream)
        {
            UL uleKey = new UL();
            uleKey.Read(stream);

            if (uleKey == UL.MXF_FILL || uleKey == UL.MXF_FILL_V2)
            {
                KLV fill = KLV.Create(uleKey);
                fill.Read(stream);
            }
            else
                stream.Seek(-16, SeekOrigin.Current);
        }

        /// <summary>
        /// Unlike body and footer, a key that is not one of the four header keys throws
        /// InvalidOperationException.
        /// </summary>
        public virtual void ReadHeaderPartition(System.IO.Stream stream)
        {
            UL uleKey = new UL();
            uleKey.Read(stream);

            if (uleKey == UL.MXF_OPEN_INCOMPLETE_HEADER_PARTITION ||
                uleKey == UL.MXF_CLOSED_INCOMPLETE_HEADER_PARTITION ||
                uleKey == UL.MXF_OPEN_COMPLETE_HEADER_PARTITION ||
                uleKey == UL.MXF_CLOSED_COMPLETE_HEADER_PARTITION)
            {
                header = new Partition(uleKey);
                header.Read(stream);
            }
            else
                throw new InvalidOperationException();

            ReadOptionalFill(stream);

            long offset = stream.Position;

            while (((stream.Position - offset) < (header.HeaderByteCount + header.IndexByteCount)))
            {
                uleKey.Read(stream);
                KLV klv = KLV.Create(uleKey);
                klv.Read(stream);

                if (klv is IndexTable)
                    header.IndexTable.Add(klv);
                else if (klv is Primer || klv is MetadataSet)
                    header.HeaderMetadata.Add(klv);
            }

            ReadOptionalFill(stream);

            // After the header's metadata and trailing fill, the current position is taken as the
            // start of essence.
            genericContainerOffset = stream.Position;
        }

        public virtual void ReadFooterPartition(System.IO.Stream stream)
        {
            UL uleKey = new UL();
            uleKey.Read(stream);

            // Open footer keys are not accepted; they are rewound like any other key, and footer
            // stays null.
            if (uleKey == UL.MXF_CLOSED_COMPLETE_FOOTER_PARTITION || uleKey == UL.MXF_CLOSED_INCOMPLETE_FOOTER_PARTITION)
            {
                footer = new Partition(uleKey);
                footer.Read(stream);
            }
            else
            {
                stream.Seek(-16, SeekOrigin.Current);
                return;
            }

            ReadOptionalFill(stream);

            long offset = stream.Position;

            while (((stream.Position - offset) < (footer.HeaderByteCount + footer.IndexByteCount)))
            {
                uleKey.Read(stream);
                KLV klv = KLV.Create(uleKey);
                klv.Read(stream);

                if (klv is IndexTable)
                    footer.IndexTable.Add(klv);
                else if (klv is Primer || klv is MetadataSet)
                    footer.HeaderMetadata.Add(klv);
            }

            ReadOptionalFill(stream);
        }
    }
}
