/*
 * Builds OP1A MXF metadata and content packages for a generic container made of system, picture
 * and sound items plus an optional data item. Each override hands its work to the items in a fixed
 * order, passing a shared counter by ref so that each item continues the numbering or byte total
 * left by the previous one. System, picture and sound are used without null checks, so they must
 * be assigned before the metadata or content packages are written. Data is skipped wherever it is
 * null.
 */
using System.Collections.Generic;
using System.IO;

namespace Obratia.Soa.Media.Mxf
{
	/// <summary>
	/// Metadata items for writing mxf files with a combination of video, audio and data items.
	/// </summary>
	public class GenericContainerWriter : OperationalPattern1AWriter
	{
		private SystemItem system;		// mandatory
		private PictureItem picture;	// mandatory
		private SoundItem sound;		// mandatory
		private DataItem data;			// optional

		public GenericContainerWriter()
		{
		}

		/// <summary>
		/// The edit rate lives on the picture item. Reading or setting it before Picture is
		/// assigned throws NullReferenceException.
		/// </summary>
		public override Rational EditRate
		{
			get { return picture.EditRate; }
			set { picture.EditRate = value; }
		}

		public SystemItem System
		{
			get { return system; }
			set { system = value; }
		}

		public PictureItem Picture
		{
			get { return picture; }
			set { picture = value; }
		}

		public SoundItem Sound
		{
			get { return sound; }
			set { sound = value; }
		}

		public DataItem Data
		{
			get { return data; }
			set { data = value; }
		}

		protected override List<UL> GetEssenceContainers()
		{
			List<UL> ess = new List<UL>();
			picture.AddEssenceContainer(ess);
			sound.AddEssenceContainer(ess);
			if (data != null)
			{
				data.AddEssenceContainer(ess);
			}
			// If picture and sound each add one label, a count of 2 appends the multiple mapping
			// label as a third.
			if (ess.Count > 1)
			{
				ess.Add(UL.MXF_GC_MULTIPLE_MAPPING_ESSENCE_CONTAINER);
			}
			return ess;
		}

		protected override void AddEssenceDescriptors(Segment header, SourcePackage source)
		{
			MultipleDescriptor multipleDescriptor = new MultipleDescriptor();
			multipleDescriptor.Initialize(Timestamp);
			multipleDescriptor.SetInstanceUID(UUID.NewUUID());
			multipleDescriptor.SetSampleRate(EditRate);
			multipleDescriptor.SetLinkedTrackID(0);
			header.Add(multipleDescriptor);
			source.SetDescriptorUID(multipleDescriptor.GetInstanceUID());
			// The multiple descriptor links to track 0. Its sub-descriptors draw IDs from this
			// counter, which starts at 2 and is passed by ref so that each item can advance it.
			uint id = 2;
			picture.AddEssenceDescriptors(header, multipleDescriptor, ref id);
			sound.AddEssenceDescriptors(header, multipleDescriptor, ref id);
			if (data != null)
			{
				data.AddEssenceDescriptors(header, multipleDescriptor, ref id);
			}
		}

		protected override void AddMaterialPackageTracks(Segment metadata, MaterialPackage material, out UMID source)
		{
			source = UMID.NewUMID();
			// Track 1 is the timecode track. Because id++ passes 1 and leaves 2 for the picture
			// item, numbering matches the source package tracks.
			uint id = 1;
			AddTimeCodeTrack(metadata, material, id++, 0, EditRate, Duration);
			picture.AddMaterialPackageTracks(metadata, material, source, ref id);
			sound.AddMaterialPackageTracks(metadata, material, source, ref id);
			if (data != null)
			{
				data.AddMaterialPackageTracks(metadata, material, source, ref id);
			}
		}

		protected override void AddSourcePackageTracks(Segment metadata, SourcePackage source)
		{
			uint id = 1;
			AddTimeCodeTrack(metadata, source, id++, 0, EditRate, Duration);
			picture.AddSourcePackageTracks(metadata, source, ref id);
			sound.AddSourcePackageTracks(metadata, source, ref id);
			if (data != null)
			{
				data.AddSourcePackageTracks(metadata, source, ref id);
			}
		}

		protected override void AddIndexTableItems(IndexTable table)
		{
			// The byte count accumulates in system, data, picture, sound order, the same order in
			// which WriteContentPackage writes them. The total becomes the edit unit byte count.
			uint eus = 0;
			system.AddIndexTableDeltaEntries(table, ref eus);
			if (data != null)
			{
				data.AddIndexTableDeltaEntries(table, ref eus);
			}
			picture.AddIndexTableDeltaEntries(table, ref eus);
			sound.AddIndexTableDeltaEntries(table, ref eus);
			table.SetEditUnitByteCount(eus);
		}

		public virtual void WriteContentPackage(Stream stream, TimeCode time, byte[] picture, int pictureLength, byte[] sound, int soundLength, byte[] data, int dataLength)
		{
			// Note - order must be consistent with Essence Container Label value 
			system.Write(stream, time);
			// The data parameter shadows the field, so this.data means the item. When there is no
			// data item, the data argument is ignored.
			if (this.data != null)
			{
				this.data.Write(stream, data, dataLength);
			}
			this.picture.Write(stream, picture, pictureLength);
			this.sound.Write(stream, sound, soundLength);
		}
	}
}
