/*
 * Writes small MXF files into memory streams and reads them back. GenericContainerWriter and
 * OperationalPattern1AReader are used for OP1a, and DvPictureAtomWriter and
 * OperationalPatternAtomReader for OP-Atom. Each test checks the partition packs, index tables,
 * essence bytes and durations the reader reports against what was written. The OP1a test then
 * edits the index table in memory, first through the parsed objects and then in the raw bytes, to
 * make the reader fall back to working out element offsets itself. The last test writes a bare
 * footer partition pack and reads it with the AAF reader.
 */
using System;
using System.IO;
using System.Linq;
using Obratia.Soa.Media;
using Obratia.Soa.Media.Mxf;
using Xunit;

namespace PipelineControl.Tests.Media
{
    public class MxfWriterReaderTests
    {
        const int Frames = 3;

        /// <summary>
        /// Byte i is i * 7 + frame, wrapped to a byte, so each frame's picture differs from the
        /// others at every position and a misplaced frame fails the comparison.
        /// </summary>
        static byte[] Picture(int frame, int size)
        {
            byte[] picture = new byte[size];
            for (int i = 0; i < size; i++)
                picture[i] = (byte)(i * 7 + frame);
            return picture;
        }

        [Fact]
        public void Op1aFileReadsBackPartitionsIndexEssenceAndDuration()
        {
            GenericContainerWriter writer = new GenericContainerWriter();
            writer.KeyAlignmentGrid = 512;
            writer.System = new SdtiSystemItem(writer);
            writer.Picture = new DvPictureItem(writer);
            writer.Picture.Coding = UL.IEC_DV_25_625_PICTURE_CODING;
            writer.Sound = new AesSoundItem(writer);
            writer.Sound.AudioFormat = AudioFormat.Int16Little;
            writer.Sound.ChannelCoding.Add(UL.UNCOMPRESSED_SOUND_CODING_UNDEFINED_SOURCE);
            writer.Sound.ChannelCoding.Add(UL.UNCOMPRESSED_SOUND_CODING_UNDEFINED_SOURCE);
            writer.Data = new AncDataItem(writer);
            writer.Data.FrameSize = 100;
            // 90000 frames at 25 fps is one hour, 01:00:00:00.
            TimeCode start = new TimeCode(25, false) { TotalFrames = 90000 };
            writer.StartingTimeCode = start;
            writer.Duration = Frames;

            // 1920 stereo 16-bit samples per frame at 25/1; sample s of channel c is s * 2 + c.
            byte[] sound = new byte[1920 * 4];
            // An ancillary data frame with no packets: two skipped words, then a count of 0.
            byte[] data = new byte[12];
            // Each short s is written at byte s * 2, so a read-back value shows which interleaved
            // sample it came from.
            for (int s = 0; s < 1920 * 2; s++)
                BitConverter.GetBytes((short)s).CopyTo(sound, s * 2);

            MemoryStream stream = new MemoryStream();
            writer.WriteHeaderPartition(stream);
            // Every content package has the same sound and data but its own picture and a time
            // code one frame later than the previous package.
            for (int frame = 0; frame < Frames; frame++)
                writer.WriteContentPackage(stream, start + frame, Picture(frame, DvPictureItem.DV_25_625), DvPictureItem.DV_25_625, sound, sound.Length, data, data.Length);
            // Taken before the footer is written, so it is the footer's own offset, which is
            // checked later against ThisPartition and against the index.
            long footer = stream.Position;
            writer.WriteFooterPartition(stream);

            stream.Position = 0;
            OperationalPattern1AReader reader = new OperationalPattern1AReader();
            reader.ReadHeaderPartition(stream);
            Assert.Equal(PartitionKind.Header, reader.Header.Kind);
            Assert.Equal(PartitionStatus.ClosedComplete, reader.Header.Status);
            Assert.Equal(UL.MXF_OPERATIONAL_PATTERN_1A_MULTITRACK, reader.Header.OperationalPattern);
            Assert.Equal(Frames, reader.GetDuration());
            Assert.Equal(25.0, reader.GetFrameRate());
            Assert.Equal(90000, reader.GetStartingTimeCode().TotalFrames);
            Assert.Equal(UL.IEC_DV_25_625_PICTURE_CODING, reader.GetSourcePackageFileDescriptors().OfType<CDCIEssenceDescriptor>().Single().GetPictureEssenceCoding());

            // Delta entries: system item, data, picture, then one element per sound channel.
            int picture = reader.GetPictureDeltaEntryIndex(stream);
            // The sound index is the first channel's delta entry, so the right channel is channels
            // + 1.
            int channels = reader.GetSoundDeltaEntryIndex(stream);
            Assert.Equal(1, reader.GetDataDeltaEntryIndex(stream));
            Assert.Equal(2, picture);
            // With a system item the order is system 0, data 1, picture 2, then sound 3 and 4.
            Assert.Equal(3, channels);
            for (int frame = 0; frame < Frames; frame++)
            {
                Assert.Equal(Picture(frame, DvPictureItem.DV_25_625), reader.GetEssenceElement(stream, frame, picture).Value);
                byte[] right = reader.GetEssenceElement(stream, frame, channels + 1).Value;
                Assert.Equal(1920 * 2, right.Length);
                // Sample 7 of the right channel was interleaved sample 7 * 2 + 1 = 15, written as
                // a short at byte 30. In the de-interleaved channel it sits at byte 14.
                Assert.Equal(7 * 2 + 1, BitConverter.ToInt16(right, 7 * 2));
                // Element 1 is the data item, which reads back as two zero bytes.
                Assert.Equal(new byte[2], reader.GetEssenceElement(stream, frame, 1).Value);
            }

            // The footer follows the last edit unit of the constant-size index.
            stream.Position = footer;
            reader.ReadFooterPartition(stream);
            Assert.Equal(PartitionKind.Footer, reader.Footer.Kind);
            Assert.Equal(footer, reader.Footer.ThisPartition);
            // The offset of edit unit 3, one past the last, equals the footer's position. This
            // shows that three constant-size edit units end exactly where the footer begins.
            Assert.Equal(reader.GetDataOffset(stream, Frames, 0), footer);

            // Without delta entries they are built from the first edit unit: data, picture, then every sound channel.
            ((System.Collections.Generic.List<DeltaEntry>)((IndexTable)reader.Header.IndexTable[UL.MXF_INDEX_TABLE_SEGMENT]).GetDeltaEntryArrayItem().Value).Clear();
            channels = reader.GetSoundDeltaEntryIndex(stream);
            // The inferred list has no system item entry, so the first sound channel moves from 3
            // to 2.
            Assert.Equal(2, channels);
            Assert.Equal(7 * 2 + 1, BitConverter.ToInt16(reader.GetEssenceElement(stream, 0, channels + 1).Value, 7 * 2));

            // An index table segment with no delta entry array (its tag turned into a dark one):
            // offsets count from the start of the edit unit.
            byte[] file = stream.ToArray();
            byte[] key = new byte[16];
            UL.MXF_INDEX_TABLE_SEGMENT.Write(new MemoryStream(key));
            // A byte-by-byte search for the first index table segment key; the position just past
            // the 16 key bytes is kept.
            int at = Enumerable.Range(0, file.Length - 16).First(i => file.Skip(i).Take(16).SequenceEqual(key)) + 16;
            MemoryStream segment = new MemoryStream(file, at, file.Length - at);
            // Reads the BER length after the key, so the bytes it took can be added to reach the
            // first local set item.
            KLV.ReadLength(segment);
            at += (int)segment.Position;
            // Each local set item is a 2-byte tag and a 2-byte big-endian length, so the walk
            // skips 4 + length bytes until it reaches the sought tag.
            while (file[at] != 0x3F || file[at + 1] != 0x09)
                at += 4 + (file[at + 2] << 8 | file[at + 3]);
            // Changing the tag's second byte leaves the item in the file under another tag, and
            // the reader then finds no delta entry array, as asserted below.
            file[at + 1] = 0xFF;
            stream = new MemoryStream(file);
            reader = new OperationalPattern1AReader();
            reader.ReadHeaderPartition(stream);
            Assert.Null(((IndexTable)reader.Header.IndexTable[UL.MXF_INDEX_TABLE_SEGMENT]).GetDeltaEntryArrayItem());
            // Offsets now count from the start of the edit unit, and edit unit 3 still lands on
            // the footer.
            Assert.Equal(footer, reader.GetDataOffset(stream, Frames, 0));
        }

        [Fact]
        public void OpAtomFileReadsBackPartitionsIndexEssenceAndDuration()
        {
            UMID[] packages = { UMID.NewUMID(), UMID.NewUMID(), UMID.NewUMID() };
            DvPictureAtomWriter writer = new DvPictureAtomWriter(packages, UMID.NewUMID());
            writer.KeyAlignmentGrid = 512;
            writer.Coding = UL.IEC_DV_25_625_PICTURE_CODING;
            writer.Name = "clip";
            writer.Tape = "tape";
            writer.StartingTimeCode = new TimeCode(25, false) { TotalFrames = 250 };
            writer.Duration = Frames;
            writer.Channels = 1;
            // 48 kHz over three frames at 25 fps is 3 × 1920 = 5760 samples.
            writer.Alternate.EditRate = new Rational(48000, 1);
            writer.Alternate.Duration = Frames * 1920;

            // Written as the atom writer does: header and body, the essence, the footer, then
            // header and body again with the footer's offset known.
            MemoryStream stream = new MemoryStream();
            writer.WriteHeaderPartition(stream);
            writer.WriteBodyPartition(stream);
            for (int frame = 0; frame < Frames; frame++)
                writer.WriteEssence(stream, Picture(frame, DvPictureAtomWriter.DV_25_625), DvPictureAtomWriter.DV_25_625);
            writer.WriteFooterPartition(stream);
            // Kept so the second pass can be checked not to change the length. That shows the
            // rewritten header and body are the same size and overwrite the first pass in place.
            long length = stream.Length;
            stream.Position = 0;
            writer.WriteHeaderPartition(stream);
            writer.WriteBodyPartition(stream);
            Assert.Equal(length, stream.Length);

            stream.Position = 0;
            OperationalPatternAtomReader reader = new OperationalPatternAtomReader();
            reader.ReadHeaderPartition(stream);
            reader.ReadBodyPartition(stream);
            Assert.Equal(UL.MXF_OPERATIONAL_PATTERN_ATOM_MULTIPLE_ESSENCE, reader.Header.OperationalPattern);
            // The data length is one DV frame's size.
            Assert.Equal((uint)DvPictureAtomWriter.DV_25_625, reader.GetDataLength());
            Assert.Equal(Frames, reader.GetTrackSequence(reader.GetMaterialPackageTrack()).GetDuration());
            for (int frame = 0; frame < Frames; frame++)
            {
                byte[] read = new byte[DvPictureAtomWriter.DV_25_625];
                // Each frame is read raw from the offset the reader gives and compared with the
                // bytes written for it.
                stream.Position = reader.GetDataOffset(stream, frame);
                stream.Read(read, 0, read.Length);
                Assert.Equal(Picture(frame, DvPictureAtomWriter.DV_25_625), read);
            }

            // The footer's offset is read from the header, which holds it only because of the
            // second header pass.
            stream.Position = reader.Header.FooterPartition;
            reader.ReadFooterPartition(stream);
            Assert.Equal(PartitionKind.Footer, reader.Footer.Kind);
            Assert.Equal(reader.Header.FooterPartition, reader.Footer.ThisPartition);
            // The footer's index table has a constant edit unit byte count equal to the DV frame
            // size.
            Assert.Equal((uint)DvPictureAtomWriter.DV_25_625, ((IndexTable)reader.Footer.IndexTable[UL.MXF_INDEX_TABLE_SEGMENT]).GetEditUnitByteCount());
        }

        [Fact]
        public void AafReaderReadsAClosedIncompleteFooterPartition()
        {
            MemoryStream stream = new MemoryStream();
            // Only the label is given, so the kind and status read back come from label bytes 14
            // and 15.
            new Partition(UL.MXF_CLOSED_INCOMPLETE_FOOTER_PARTITION).Write(stream);
            stream.Position = 0;

            Obratia.Soa.Media.Aaf.Reader reader = new Obratia.Soa.Media.Aaf.Reader();
            reader.ReadFooterPartition(stream);
            Assert.Equal(PartitionKind.Footer, reader.Footer.Kind);
            Assert.Equal(PartitionStatus.ClosedIncomplete, reader.Footer.Status);
        }
    }
}
