/*
 * Parses the header partition of an MXF stream, keeping its partition pack, its metadata sets and
 * the aligned start of the essence container, and then answers queries from them. Essence offsets
 * come from the index table segment: a delta entry, plus the container start, plus the index times
 * a constant edit unit byte count. A key and then a value are read at that offset. Frame rate,
 * duration and start timecode follow source package descriptors and tracks through the header
 * metadata. ReadHeaderPartition must run before any query, because header and
 * genericContainerOffset are set only there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Obratia.Soa.Media.Mxf;

namespace Obratia.Soa.Media.Aaf
{
	public class Reader
	{
		/// <summary>
		/// Absolute offset where essence starts: the position after the header metadata and index
		/// bytes, rounded up to a multiple of the KAG size.
		/// </summary>
		long genericContainerOffset = 0;
		Partition header;
		Partition footer;

		public Reader()
		{        
		}

		public Partition Header {
			get { return header; }
		}

		public Partition Footer {
			get { return footer; }
		}

		/// <summary>
		/// Assumes a constant edit unit size: delta of the chosen element + container start + index
		/// × edit unit byte count. For example, delta 100, container start 1024, byte count 2000
		/// and index 3 give 100 + 1024 + 6000 = 7124.
		/// </summary>
		public long GetDataOffset(Stream stream, int index, int deltaEntryIndex)
		{
			IndexTable table = header.IndexTable[UL.MXF_INDEX_TABLE_SEGMENT] as IndexTable;
			DeltaEntryArrayItem deltaEntryArray = table.GetDeltaEntryArrayItem();

			return deltaEntryArray[deltaEntryIndex].Delta + genericContainerOffset + (index * table.GetEditUnitByteCount());
		}

		public int LoadData(Stream stream, int index, int deltaEntryIndex, byte[] buffer)
		{
			long offset = GetDataOffset(stream, index, deltaEntryIndex);
			stream.Seek(offset, System.IO.SeekOrigin.Begin);
			UL ul = new UL();
			ul.Read(stream);
			EssenceElement essence = new EssenceElement(ul);
			return essence.Read(stream, buffer);
		}
		
		public byte[] GetData(Stream stream, int index, int deltaEntryIndex)
		{
			long offset = GetDataOffset(stream, index, deltaEntryIndex);
			stream.Seek(offset, System.IO.SeekOrigin.Begin);
			UL ul = new UL();
			ul.Read(stream);
			EssenceElement essence = new EssenceElement(ul);
			essence.Read(stream);
			return essence.Value;
		}

		public int LoadPictureData(Stream stream, int index, byte[] buffer)
		{
			// Delta entry 1 is taken as the picture element, while sound data passes its track
			// number as the delta entry index.
			return LoadData(stream, index, 1, buffer);
		}

		public byte[] GetPictureData(Stream stream, int index)
		{
			return GetData(stream, index, 1);
		}

		public long GetPictureDataOffset(Stream stream, int index)
		{
			return GetDataOffset(stream, index, 1);
		}

		public long GetPictureDataLength(Stream stream, int index)
		{
			// Reads only the key and the length field after it, not the value.
			long offset = GetDataOffset(stream, index, 1);
			stream.Seek(offset, System.IO.SeekOrigin.Begin);
			UL ul = new UL();
			ul.Read(stream);
			return KLV.ReadLength(stream);
		}

		public byte[] GetSoundData(Stream stream, int index, int track)
		{
			return GetData(stream, index, track);
		}
		
		public double GetFrameRate()
		{
			// Uses the first picture descriptor in the source package and the track it links to.
			// The edit rate is rounded to three places, so 30000/1001 becomes 29.97.
			GenericPictureEssenceDescriptor descriptor = GetSourcePackageFileDescriptors().OfType<GenericPictureEssenceDescriptor>().FirstOrDefault();
			Track track = GetSourcePackageTracks().Where(t => t.GetTrackID() == descriptor.GetLinkedTrackID()).FirstOrDefault();
			Rational rational = track.GetEditRate();        
			return Math.Round((double)rational.Numerator / (double)rational.Denominator, 3);
		}

		public long GetDuration()
		{
			GenericPictureEssenceDescriptor descriptor = GetSourcePackageFileDescriptors().OfType<GenericPictureEssenceDescriptor>().FirstOrDefault();
			Track track = GetSourcePackageTracks().Where(t => t.GetTrackID() == descriptor.GetLinkedTrackID()).FirstOrDefault();
			// Duration is that of the sequence referenced by the picture descriptor's linked
			// track.
			Mxf.Sequence sequence = GetTrackSequence(track);
            return sequence.GetDuration();            
		}
		
		public Obratia.Soa.Media.TimeCode GetStartingTimeCode()
		{
			TimecodeComponent timecodeComponent = header.HeaderMetadata[UL.MXF_TIMECODE_COMPONENT_METADATA_SET] as TimecodeComponent;
			// The starting timecode is a frame count, cast to int for TotalFrames, and the frame
			// rate comes from GetFrameRate.
			return new Soa.Media.TimeCode(GetFrameRate(), timecodeComponent.GetDropFrame()) { TotalFrames = (int)timecodeComponent.GetStartingTimecode() };
		}

		public IEnumerable<Track> GetMaterialPackageTracks()
		{
			MaterialPackage materialPackage = header.HeaderMetadata[UL.MXF_MATERIAL_PACKAGE_METADATA_SET] as MaterialPackage;
			UUIDBatchItem trackUIDs = materialPackage.GetTracks();
			return header.HeaderMetadata.GetMetadataSetsFromInstanceUIDs<Track>(trackUIDs);
		}


		public IEnumerable<Track> GetSourcePackageTracks()
		{            
			SourcePackage sourcePackage = header.HeaderMetadata[UL.MXF_SOURCE_PACKAGE_METADATA_SET] as SourcePackage;
			UUIDBatchItem trackUIDs = sourcePackage.GetTracks();
            return header.HeaderMetadata.GetMetadataSetsFromInstanceUIDs<Track>(trackUIDs);
		}

		public IEnumerable<FileDescriptor> GetSourcePackageFileDescriptors()
		{
			SourcePackage sourcePackage = header.HeaderMetadata[UL.MXF_SOURCE_PACKAGE_METADATA_SET] as SourcePackage;
			UUID descriptorUID = sourcePackage.GetDescriptorUID();
			FileDescriptor descriptor = header.HeaderMetadata.GetMetadataSetFromInstanceUID<FileDescriptor>(descriptorUID);

			// A multiple descriptor is replaced by its sub descriptors; any other descriptor comes
			// back as a one-element array.
			if (descriptor is MultipleDescriptor)
			{
				MultipleDescriptor multipleDescriptor = descriptor as MultipleDescriptor;
                UUIDBatchItem subDescriptorUIDs = multipleDescriptor.GetSubDescriptors();
				return header.HeaderMetadata.GetMetadataSetsFromInstanceUIDs<FileDescriptor>(subDescriptorUIDs);
			}
			else
			{
				return new FileDescriptor[] { descriptor };
			}
		}

		public Mxf.Sequence GetTrackSequence(Track track)
		{
			return header.HeaderMetadata.GetMetadataSetFromInstanceUID<Mxf.Sequence>(track.GetSequenceReference());
		}
		

		public virtual void ReadHeaderPartition(Stream stream)
		{
			UL ul = new UL();
			ul.Read(stream);
			// Only the four header partition pack keys are accepted; any other first key throws
			// InvalidOperationException.
			if (
				ul == UL.MXF_OPEN_INCOMPLETE_HEADER_PARTITION ||
				ul == UL.MXF_CLOSED_INCOMPLETE_HEADER_PARTITION ||
				ul == UL.MXF_OPEN_COMPLETE_HEADER_PARTITION ||
				ul == UL.MXF_CLOSED_COMPLETE_HEADER_PARTITION)
			{
				header = new Partition(ul);
				header.Read(stream);
			}
			else
			{
				throw new InvalidOperationException();
			}

			long position = stream.Position;
			// Reads KLV elements until the bytes consumed since the partition pack reach the
			// header metadata plus index byte counts.
			while ((stream.Position - position) < (header.HeaderByteCount + header.IndexByteCount))
			{
				ul.Read(stream);
				KLV element = KLV.Create(ul);                
				element.Read(stream);

				List<UL> includes = new List<UL>();
				includes.Add(new UL(0x06, 0x0e, 0x2b, 0x34, 0x02, 0x53, 0x01, 0x01, 0x0d, 0x01, 0x01, 0x01, 0x02, 0x02, 0x00, 0x00));
				includes.Add(new UL(0x06, 0x0e, 0x2b, 0x34, 0x02, 0x53, 0x01, 0x01, 0x0d, 0x01, 0x01, 0x01, 0x02, 0x25, 0x00, 0x00));
                
				List<UL> excludes = new List<UL>();
				includes.Add(new UL(0x06, 0x0e, 0x2b, 0x34, 0x02, 0x53, 0x01, 0x01, 0x0d, 0x01, 0x01, 0x01, 0x02, 0x01, 0x00, 0x00));
				includes.Add(new UL(0x06, 0x0e, 0x2b, 0x34, 0x02, 0x53, 0x01, 0x01, 0x0d, 0x01, 0x01, 0x01, 0x02, 0x04, 0x00, 0x00));
				excludes.Add(AUID.MXF_PROPERTY_DEFINITION_METADATA_SET);
                
				// Fill elements and keys in excludes are dropped, and every other element is added
				// to the header metadata.
				if (!(element is Fill) && !excludes.Contains(ul))
				{
					header.HeaderMetadata.Add(element);
				}
			}

			genericContainerOffset = stream.Position;
			uint kag = header.KAGSize;
			// A KAG size of zero is treated as one, which leaves the offset unchanged and avoids a
			// division by zero.
			if (kag == 0)
			{
				kag = 1;
			}

			// For example, position 1000 with KAG 512 leaves remainder 488, so the container
			// offset moves up to 1024.
			long remainder = genericContainerOffset % kag;
			if (remainder > 0)
			{
				genericContainerOffset = genericContainerOffset + (kag - remainder);
			}
		}

		public virtual void ReadFooterPartition(Stream stream)
		{
			UL ul = new UL();
			KLV k;
			// Reads KLV items one after another until a closed complete or closed incomplete footer
			// partition key is found.
			do
			{
				ul.Read(stream);
				k = KLV.Create(ul);
				k.Read(stream);
			}
			while (k.Key != UL.MXF_CLOSED_COMPLETE_FOOTER_PARTITION &&
				k.Key != UL.MXF_CLOSED_INCOMPLETE_FOOTER_PARTITION);

			// footer is null if the final element read is not a Partition.
			footer = k as Partition;
		}
	}
}
