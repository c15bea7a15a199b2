/*
 * Reads an OP-Atom file, in which one source package carries the single essence track. The track
 * and descriptor methods use the first source package, in header order, that has any tracks. The
 * data methods assume a constant edit unit byte count from the header's index table, or from the
 * footer's. No delta entries are used, so each offset points at the start of an edit unit.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;

namespace Obratia.Soa.Media.Mxf
{
    public class OperationalPatternAtomReader : Reader
    {
        public OperationalPatternAtomReader() { }

        public Track GetMaterialPackageTrack()
        {
            MaterialPackage materialPackage = Header.HeaderMetadata[UL.MXF_MATERIAL_PACKAGE_METADATA_SET] as MaterialPackage;
            UUIDBatchItem uuidTracks = materialPackage.GetTracks();

            // Returns the material package's first track in header metadata order, or null if it
            // has none.
            return Header.HeaderMetadata.GetMetadataSetsFromInstanceUIDs<Track>(uuidTracks).FirstOrDefault();
        }

        /// <summary>
        /// Returns the first listed track of the first source package that has tracks, and returns
        /// null when no source package has any.
        /// </summary>
        public Track GetSourcePackageTrack()
        {
            foreach (SourcePackage sourcePackage in this.Header.HeaderMetadata.OfType<SourcePackage>())
            {
                UUIDBatchItem uuidTracks = sourcePackage.GetTracks();
                // A package with an empty track list is skipped, so a tape source package without
                // tracks does not hide the file's package.
                if ((uuidTracks.Value as List<UUID>).Count > 0)
                    return Header.HeaderMetadata.GetMetadataSetFromInstanceUID<Track>((uuidTracks.Value as List<UUID>)[0]);
            }

            return null;
        }

        /// <summary>
        /// Picks the same package as GetSourcePackageTrack and returns its sub-descriptors, or its
        /// single descriptor. Returns null, not an empty sequence, when no package has tracks.
        /// </summary>
        public IEnumerable<FileDescriptor> GetSourcePackageFileDescriptors()
        {
            foreach (SourcePackage sourcePackage in this.Header.HeaderMetadata.OfType<SourcePackage>())
            {
                UUIDBatchItem uuidTracks = sourcePackage.GetTracks();
                if ((uuidTracks.Value as List<UUID>).Count > 0)
                {
                    UUID uuidDescriptor = sourcePackage.GetDescriptorUID();
                    FileDescriptor fileDescriptor = Header.HeaderMetadata.GetMetadataSetFromInstanceUID<FileDescriptor>(uuidDescriptor);

                    if (fileDescriptor is MultipleDescriptor)
                    {
                        MultipleDescriptor multipleDescriptor = fileDescriptor as MultipleDescriptor;
                        UUIDBatchItem uuidSubDescriptors = multipleDescriptor.GetSubDescriptors();

                        return Header.HeaderMetadata.GetMetadataSetsFromInstanceUIDs<FileDescriptor>(uuidSubDescriptors);
                    }
                    else
                        return new FileDescriptor[] {fileDescriptor};
                }
            }

            return null;
        }

        public long GetDataOffset(System.IO.Stream stream, int index)
        {
            IndexTable indexTable = null;
            if (Header.IndexTable != null)
                indexTable = Header.IndexTable[UL.MXF_INDEX_TABLE_SEGMENT] as IndexTable;
            if (indexTable == null)
                indexTable = Footer.IndexTable[UL.MXF_INDEX_TABLE_SEGMENT] as IndexTable;

            // For example, container 2048, byte count 4096 and index 2 give 10240, the start of
            // the third edit unit.
            return genericContainerOffset + index * indexTable.GetEditUnitByteCount();
        }

        /// <summary>
        /// Every edit unit has the same length here: the constant byte count from the index table.
        /// </summary>
        public uint GetDataLength()
        {
            IndexTable indexTable = null;
            if (Header.IndexTable != null)
                indexTable = Header.IndexTable[UL.MXF_INDEX_TABLE_SEGMENT] as IndexTable;
            if (indexTable == null)
                indexTable = Footer.IndexTable[UL.MXF_INDEX_TABLE_SEGMENT] as IndexTable;

            return indexTable.GetEditUnitByteCount();
        }

        public override double GetFrameRate()
        {
            GenericPictureEssenceDescriptor descriptor = this.GetSourcePackageFileDescriptors().OfType<GenericPictureEssenceDescriptor>().FirstOrDefault();

            Track track = this.GetSourcePackageTrack();
            Rational rational = track.GetEditRate();
            // The edit rate is rounded to three decimals, so 25/1 gives 25.0.
            return Math.Round((double)rational.Numerator / (double)rational.Denominator, 3);
        }

        public override long GetDuration()
        {
            GenericPictureEssenceDescriptor descriptor = this.GetSourcePackageFileDescriptors().OfType<GenericPictureEssenceDescriptor>().FirstOrDefault();

            Track track = this.GetSourcePackageTrack();
            // Duration is taken from the sequence of the same track used by GetFrameRate.
            Sequence sequence = GetTrackSequence(track);

            return sequence.GetDuration();
        }
    }
}
