/*
 * Shared base for atom-pattern MXF writers, where each file carries one kind of essence. It
 * narrows the base writer so that header metadata goes only into the header partition and index
 * tables only into header and footer. It also builds the tape source package and lays out the
 * picture, optional ancillary and sound tracks that both the material and the tape source packages
 * use. Track rates and durations come from this writer or from the Alternate timeline, depending
 * on whether the writer is a SoundAtomWriter. Material tracks link to entries of sourcePackageIDs
 * by position.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace Obratia.Soa.Media.Mxf
{
    public abstract class OperationalPatternAtomWriter : Writer
    {
        private Rational rate;
        private Timeline alternate;
        private Int32 channels;
        private Boolean hasAncillaryData;

        /// <summary>
        /// Source package IDs by position: 0 for picture, 1 for ancillary data, and 2 onward for
        /// one sound channel each.
        /// </summary>
        protected UMID[] sourcePackageIDs;
        protected UMID tapeSourcePackageID;

        public OperationalPatternAtomWriter(UMID[] sourcePackageIDs, UMID tapeSourcePackageID)
        {
            // The edit rate defaults to 30000/1001 until EditRate is set.
            this.rate = new Rational(30000, 1001);
            this.alternate = new Timeline();
            this.tapeSourcePackageID = tapeSourcePackageID;
            this.sourcePackageIDs = sourcePackageIDs;
        }

        public override UL OperationalPattern
        {
            get
            {
                return UL.MXF_OPERATIONAL_PATTERN_ATOM_MULTIPLE_ESSENCE;
            }
        }

        public override Rational EditRate
        {
            set
            {
                rate = value;
            }
            get
            {
                return rate;
            }
        }

        /// <summary>
        /// Rate and duration of the essence this writer does not carry; AddPackageTracks reads them
        /// for those tracks.
        /// </summary>
        public Timeline Alternate
        {
            get
            {
                return alternate;
            }
        }

        public virtual Int32 Channels
        {
            set
            {
                channels = value;
            }
            get
            {
                return channels;
            }
        }

        public virtual Boolean HasAncillaryData
        {
            set
            {
                hasAncillaryData = value;
            }
            get
            {
                return hasAncillaryData;
            }
        }

        public abstract UL Container
        {
            get;
        }

        public abstract UL Element
        {
            get;
        }

        public abstract UL Coding
        {
            set; get;
        }

        public abstract void WriteEssence(Stream stream, Byte[] buffer, Int32 length);

        /// <summary>
        /// The list holds only this writer's one Container key, and it goes into the preface and
        /// each partition pack.
        /// </summary>
        protected override List<UL> GetEssenceContainers()
        {
            List<UL> containers = new List<UL>();
            containers.Add(Container);
            return containers;
        }

        protected override void AddHeaderMetadata(Partition partition)
        {
            // Body and footer partitions get no header metadata, so only the header partition
            // describes the packages.
            if (partition.Kind != PartitionKind.Header)
            {
                return;
            }

            base.AddHeaderMetadata(partition);
        }

        protected override void AddIndexTable(Partition partition)
        {
            // Body partitions get no index table; header and footer each get one.
            if (partition.Kind != PartitionKind.Header && partition.Kind != PartitionKind.Footer)
            {
                return;
            }

            base.AddIndexTable(partition);
        }

        protected override void AddTapeSourcePackageTracks(Segment header, SourcePackage source)
        {
            AddPackageTracks(header, source);
        }

        protected override void AddTapeSourcePackage(Partition partition, ContentStorage storage)
        {
            // The tape package uses the caller-supplied tapeSourcePackageID, which stays the same
            // across rebuilds, and takes Tape as its name only when Tape is set.
            SourcePackage sourcePackage = new SourcePackage();
            sourcePackage.Initialize(Timestamp);
            sourcePackage.SetInstanceUID(UUID.NewUUID());
            sourcePackage.SetPackageUID(tapeSourcePackageID);
            if (Tape != null)
            {
                sourcePackage.SetPackageName(Tape);
            }

            // The tape descriptor is linked to the package by its fresh instance UID.
            TapeDescriptor tape = new TapeDescriptor();
            tape.Initialize(Timestamp);
            tape.SetInstanceUID(UUID.NewUUID());
            partition.HeaderMetadata.Add(tape);
            sourcePackage.SetDescriptorUID(tape.GetInstanceUID());

            partition.HeaderMetadata.Add(sourcePackage);
            // The package is registered with content storage right after the material package,
            // before the file source package.
            storage.AddPackage(sourcePackage.GetInstanceUID());

            AddTapeSourcePackageTracks(partition.HeaderMetadata, sourcePackage);
        }

        protected void AddPackageTracks(Segment header, GenericPackage package)
        {
            UInt32 identifier = 1;

            Rational picrate;
            Rational sndrate;
            Int64 picdur;
            Int64 snddur;
            // A sound writer takes its own rate and duration for the sound tracks and the
            // Alternate timeline's for picture; any other writer does the reverse.
            if (this is SoundAtomWriter)
            {
                picrate = Alternate.EditRate;
                picdur = Alternate.Duration;
                sndrate = EditRate;
                snddur = Duration;
            }
            else
            {
                picrate = EditRate;
                picdur = Duration;
                sndrate = Alternate.EditRate;
                snddur = Alternate.Duration;
            }

            // Only non-material packages get a timecode track, with track ID 0, number 0 and
            // duration 0, so AddTimeCodeTrack applies its 48-hour default.
            if (!(package is MaterialPackage))
            {
                AddTimeCodeTrack(header, package, 0, 0, picrate, 0);
            }

            // Picture is always track 1, and a material package links it to sourcePackageIDs[0].
            // Each track's source track ID equals its own track ID.
            SourceClip pictureTrack = AddSourceClipTrack(header, package, identifier, 0, UL.PICTURE_ESSENCE_TRACK, picrate, picdur, 0);
            if (package is MaterialPackage)
            {
                pictureTrack.SetSourcePackageUID(sourcePackageIDs[0]);
            }
            pictureTrack.SetSourceTrackID(identifier++);

            // The ancillary track, when present, takes the next ID (2) and shares the picture rate
            // and duration.
            if (HasAncillaryData)
            {
                SourceClip ancillaryTrack = AddSourceClipTrack(header, package, identifier, 0, UL.DATA_ESSENCE_TRACK, picrate, picdur, 0);
                if (package is MaterialPackage)
                {
                    ancillaryTrack.SetSourcePackageUID(sourcePackageIDs[1]);
                }
                ancillaryTrack.SetSourceTrackID(identifier++);
            }

            // Sound tracks take consecutive IDs. With ancillary data and 2 channels the IDs are 1,
            // 2, 3 and 4, and the material tracks use sourcePackageIDs[2] and [3], so the array
            // needs 2 + Channels entries. Without ancillary data, sound starts at ID 2.
            for (Int32 i = 0; i < Channels; i++)
            {
                SourceClip soundTrack = AddSourceClipTrack(header, package, (UInt32)(identifier + i), 0, UL.SOUND_ESSENCE_TRACK, sndrate, snddur, 0);
                if (package is MaterialPackage)
                {
                    soundTrack.SetSourcePackageUID(sourcePackageIDs[2 + i]);
                }
                soundTrack.SetSourceTrackID((UInt32)(identifier + i));
            }
        }
    }
}
