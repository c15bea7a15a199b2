/*
 * Describes the items of a generic container content package and writes each one as KLV data.
 * ContentPackageItem ties an item to its GenericContainerWriter and builds index delta entries
 * from each item's Length. EssenceItem adds the track and descriptor hooks that the writer calls
 * while building header metadata, and DataItem fixes the per-frame slot size and the track
 * numbering for data essence. AncDataItem converts a packed little-endian buffer into big-endian
 * entries, while VbiDataItem builds its entries from raw 720-byte lines; both fill the rest of the
 * slot that Length reserves.
 */
using System;
using System.Collections.Generic;

using Obratia.Soa;
using System.IO;
using Obratia.Soa.IO;

namespace Obratia.Soa.Media.Mxf
{
	public abstract class ContentPackageItem
	{
		GenericContainerWriter	writer;

		public
		ContentPackageItem(
		GenericContainerWriter	writer)
		{
			this.writer = writer;
		}

		public GenericContainerWriter
		Writer
		{
			get { return this.writer; }
		}

		public virtual void
		AddIndexTableDeltaEntries(
		IndexTable	table,
		ref uint	delta)
		{
			// Each call records the running offset and then advances it by this item's Length.
			// Items of 512 and 256 bytes that start at 0 get deltas 0 and 512 and leave delta at
			// 768.
			table.AddDeltaEntry(delta);
			delta += (uint) this.Length;
		}

		public abstract long Length { get;}
	}

	public abstract class EssenceItem : ContentPackageItem
	{
		public
		EssenceItem(
		GenericContainerWriter	writer) :
		base(writer)
		{
		}

		public virtual long
		Duration
		{
			get { return this.Writer.Duration; }
		}

		public abstract UL
		Container { get; }

		public abstract UL
		Element { get; }

		public abstract UL
		Coding { get; set; }

		public abstract Rational
		EditRate { get; set; }

		public abstract void
		AddMaterialPackageTracks(
		Segment		header,
		MaterialPackage material,
		UMID		source,
		ref uint	identifier);

		public abstract void
		AddSourcePackageTracks(
		Segment		header,
		SourcePackage	source,
		ref uint	identifier);

		public abstract void
		AddEssenceDescriptors(
		Segment		header,
		MultipleDescriptor	descriptor,
		ref uint	identifier);

		public abstract void
		Write(
		Stream	stream,
		byte[]			buffer,
		int		length);
	
		protected SourceClip
		AddSourceClipTrack(
		Segment		header,
		GenericPackage	package,
		uint		identifier,
		uint		number,
		UL			definition,
		Rational	rate,
		long		duration)
		{
			return this.Writer.AddSourceClipTrack(header, package, identifier, number, definition, rate, duration, 0);
		}

		public virtual void
		AddEssenceContainer(List<UL> containers)
		{
			containers.Add(this.Container);
		}
	}

	public abstract class DataItem : EssenceItem
	{
		int	size = 0;
		Rational	rate;

		public
		DataItem(
		GenericContainerWriter	writer) :
		base(writer)
		{
			this.rate = new Rational(30000, 1001);
		}

		public override Rational
		EditRate
		{
			get { return this.rate; }
			set { this.rate = value; }
		}

		public virtual int
		FrameSize
		{
			get { return this.size; }
			set { this.size = value; }
		}

		public override long
		Length
		{
			get
			{
				// Length is the whole slot: a 20-byte key and length before the frame data, plus,
				// when a grid is set, 20 more bytes for a fill header and padding up to the next
				// grid multiple. For FrameSize 1000 and grid 512 this gives 1020, then 1040; 1040
				// % 512 = 16, so 496 bytes are added, giving 1536. A total already on the grid
				// still gets one whole extra grid.
				long length = this.FrameSize;

				length += 20;
			
				if (this.Writer.KeyAlignmentGrid > 0)
				{
					length += 20;	// Fill key
					length += this.Writer.KeyAlignmentGrid - (length % this.Writer.KeyAlignmentGrid);
				}

				return length;
			}
		}

		public override void 
		AddMaterialPackageTracks(
		Segment		header, 
		MaterialPackage	material, 
		UMID		source,
		ref uint	identifier) 
		{
			// The clip's own track ID and the source track ID it points at are the same incoming
			// identifier value, and the identifier is advanced once afterwards.
			SourceClip track = this.AddSourceClipTrack(header, material, identifier, 0, UL.DATA_ESSENCE_TRACK, this.EditRate, this.Duration);
			track.SetSourcePackageUID(source);
			track.SetSourceTrackID(identifier++);
		}

		public override void 
		AddSourcePackageTracks(
		Segment		header, 
		SourcePackage	source,
		ref uint	identifier) 
		{
			uint number = 0;

			UL key = this.Element;

			// The track number packs key bytes 13 and 15 around a fixed 0x01 and leaves the low
			// byte zero, so key bytes 0x17 and 0x02 give 0x17010200.
			number = key[13];
			number = (number << 8) | 0x01;
			number = (number << 8) | key[15];
			number <<= 8;

			this.AddSourceClipTrack(header, source, identifier++, number, UL.DATA_ESSENCE_TRACK, this.EditRate, this.Duration);
		}
	}

	public class AncDataItem : DataItem
	{
		public
		AncDataItem(
		GenericContainerWriter	writer) :
		base(writer)
		{
		}

		public override UL
		Coding
		{
			get { return default(UL); }
			set { }
		}

		public override void
		Write(
		Stream	stream,
		byte[]			sourceBuffer,
		int		length)
		{
			AncDataItem.WriteItem(stream, sourceBuffer, length, this.Length, this.Element);
		}

		public static void
		WriteItem(
		Stream	stream,
		byte[]		sourceBuffer,
		int			length,
		long		thisLength,
		UL			thisElement)
		{
			byte[] bufferToWrite = null;
			int lengthToWrite = 0;

			if (sourceBuffer != null)
			{
				// Output goes into a fixed array of the caller's length, which must cover the
				// 2-byte count and every converted entry.
				bufferToWrite = new byte[length];

				Obratia.Soa.IO.BinaryWriter writer = new Obratia.Soa.IO.BinaryWriter(new MemoryStream(bufferToWrite), ByteOrder.BigEndian);
				Obratia.Soa.IO.BinaryReader reader = new Obratia.Soa.IO.BinaryReader(new MemoryStream(sourceBuffer), ByteOrder.LittleEndian);

				reader.ReadInt32();
				reader.ReadInt32();

				int itemCount = reader.ReadInt32();

				ushort descriptorCount = 0;

				// A zero count is written as a placeholder and overwritten at the end, once the
				// number of entries is known.
				writer.Write(descriptorCount);
			
				for (int item = 0; item < itemCount; item++)
				{
					int lineNumber = reader.ReadInt32();
					int codec = reader.ReadInt32();
					int count = reader.ReadInt32();

					for (int descriptor = 0; descriptor < count; descriptor++)
					{
						writer.Write((ushort) lineNumber);

						// Codec values 0 to 3 choose the two descriptor bytes; any other value
						// writes neither byte.
						switch (codec)
						{
							case 0:
								writer.Write((byte) 0x01);	// Interleaved
								writer.Write((byte) 0x05);	// 10 bit
								break;

							case 1:
								writer.Write((byte) 0x01);	// Interleaved
								writer.Write((byte) 0x04);	// 8 bit
								break;

							case 2:
								writer.Write((byte) 0x11);	// Progressive
								writer.Write((byte) 0x05);	// 10 bit
								break;

							case 3:
								writer.Write((byte) 0x11);	// Progressive
								writer.Write((byte) 0x04);	// 8 bit
								break;
						}

						// The stored size is four more than the payload size, and three bytes
						// before the payload and one after it are skipped. A stored size of 13
						// gives 9 payload bytes, padded to 12 with 3 zeros.
						int dataLength = reader.ReadInt32() - 4;
						reader.ReadBytes(3);

						int paddedLength = (dataLength + 3) >> 2 << 2;

						writer.Write((ushort) dataLength);
						writer.Write(paddedLength);
						writer.Write(1);

						writer.Write(reader.ReadBytes(dataLength));
						writer.Write(new byte[paddedLength - dataLength]);

						reader.ReadBytes(1);

						descriptorCount++;
					}
				}

				lengthToWrite = (int) writer.Position;

				writer.Seek(0, SeekOrigin.Begin);

				writer.Write(descriptorCount);
			}

			// When the converted entries plus the 20-byte key and length would overrun the slot,
			// an empty element is written instead.
			if ((thisLength - (16 + 4 + lengthToWrite)) < 0)
			{
				bufferToWrite = null;
				lengthToWrite = 0;
			}

			// Spare space too small to hold a fill is taken into the element as trailing zeros.
			long spare = thisLength - (16 + 4 + lengthToWrite);

			if (spare > 0 && spare < 20)
			{
				Array.Resize(ref bufferToWrite, lengthToWrite + (int) spare);
				lengthToWrite += (int) spare;
			}

			UL key = new UL(thisElement);

			EssenceElement element = new EssenceElement(key, bufferToWrite, lengthToWrite);
		
			element.Write(stream);
		
			// The rest of the slot is covered by a fill whose own 20-byte key and length count
			// against fillLength, so its value is set 20 bytes shorter.
			long fillLength = thisLength - (16 + 4) - element.Length;

			if (fillLength > 0)
			{
				Fill fill = new Fill();
				fill.SetLength(fillLength - 20);
			
				fill.Write(stream);
			}
		}

	public override UL
	Container { get { return UL.MXF_GC_ANC_DATA_ESSENCE_CONTAINER; } }

	public override UL
	Element { get { return UL.MXF_GC_ANC_FRAME_ELEMENT; } }

	public override void
	AddEssenceDescriptors(
	Segment		header,
	MultipleDescriptor	descriptor,
	ref uint	identifier)
	{
		descriptor.SetEssenceContainer(UL.MXF_GC_MULTIPLE_MAPPING_ESSENCE_CONTAINER);

		AncDataDescriptor track = new AncDataDescriptor(UL.MXF_ANC_DATA_ESSENCE_DESCRIPTOR);
		
		// Initialize must run before the Set calls that follow: sample rate and essence container
		// go through SetItemValue, which throws InvalidOperationException unless Initialize has
		// created those items.
		track.Initialize(this.Writer.Timestamp);
		track.SetInstanceUID(UUID.NewUUID());
		track.SetLinkedTrackID(identifier++);
		track.SetSampleRate(this.EditRate);
		track.SetEssenceContainer(this.Container);
	
		header.Add(track);

		// The new descriptor is added to the header and also referenced from the parent descriptor
		// by its instance UID.
		descriptor.AddSubDescriptor(track.GetInstanceUID());
	}
	}

	public class VbiDataItem : DataItem
	{
		/// <summary>
		/// Each of the lineCount line numbers, counted up from line, produces two entries; the
		/// parameterless constructor leaves both at 0, so Write then emits only a zero count.
		/// </summary>
		int	lineCount = 0, line = 0;

		public
		VbiDataItem(
		GenericContainerWriter	writer) :
		base(writer)
		{
		}

		public
		VbiDataItem(
		GenericContainerWriter	writer,
		int			line,
		int			lineCount) :
		base(writer)
		{
			this.line = line;
			this.lineCount = lineCount;
		}

		public override UL
		Coding
		{
			get { return default(UL); }
			set { }
		}

		public override void
		Write(
		Stream	stream,
		byte[]	sourceBuffer,
		int	length)
		{
			VbiDataItem.WriteItem(stream, sourceBuffer, length, this.Length, this.Element, this.line, this.lineCount);
		}

		public static void
		WriteItem(
		Stream	stream,
		byte[]	sourceBuffer,
		int	length,
		long	thisLength,
		UL	thisElement,
		int	line,
		int	lineCount)
		{
			byte[] bufferToWrite = null;

			int lengthToWrite = 0;

			int shiftField = 0;

			if (sourceBuffer != null)
			{
				// A source buffer of exactly 23040 bytes adds 313 to the line number of every
				// second entry; a buffer of any other size adds 263.
				shiftField = (sourceBuffer.Length == 23040) ? 313 : 263;

				bufferToWrite = new byte[length];

				Obratia.Soa.IO.BinaryWriter writer = new Obratia.Soa.IO.BinaryWriter(new MemoryStream(bufferToWrite), ByteOrder.BigEndian);

				// Count

				ushort descriptorCount = (ushort) (lineCount * 2);

				writer.Write(descriptorCount);
			
				for (int index = 0; index < descriptorCount; index++)
				{
					ushort coding = (ushort) (line + (index >> 1) + (((index & 1) == 0) ? 0 : shiftField));

					writer.Write(coding);

					byte scanning = 1;	// Interleaved
				
					writer.Write(scanning);

					byte pixelType = 4;	// 8 bit

					writer.Write(pixelType);

					int lineLength = 720;

					int paddedLength = (lineLength + 3) >> 2 << 2;

					writer.Write((ushort) lineLength);
					writer.Write(paddedLength);
					writer.Write(1);

					writer.Write(sourceBuffer, lineLength * ((line - 7) * 2 + index), lineLength);
				}

				// Each entry takes 734 bytes after the 2-byte count, so two lines need 2 + 4 × 734
				// = 2938 bytes within the caller's length.
				lengthToWrite = (int) writer.Position;
			}

			if ((thisLength - (16 + 4 + lengthToWrite)) < 0)
			{
				bufferToWrite = null;
				lengthToWrite = 0;
			}

			UL key = new UL(thisElement);

			EssenceElement element = new EssenceElement(key, bufferToWrite, lengthToWrite);
		
			element.Write(stream);
		
			long fillLength = thisLength - (16 + 4) - element.Length;

			if (fillLength > 0)
			{
				Fill fill = new Fill();
				fill.SetLength(fillLength - 20);
			
				fill.Write(stream);
			}
		}

		public override UL
		Container { get { return UL.MXF_GC_VBI_DATA_ESSENCE_CONTAINER; } }

		public override UL
		Element { get { return UL.MXF_GC_VBI_FRAME_ELEMENT; } }

		public override void
		AddEssenceDescriptors(
		Segment		header,
		MultipleDescriptor	descriptor,
		ref uint	identifier)
		{
			descriptor.SetEssenceContainer(UL.MXF_GC_MULTIPLE_MAPPING_ESSENCE_CONTAINER);

			AncDataDescriptor track = new AncDataDescriptor(UL.MXF_VBI_DATA_ESSENCE_DESCRIPTOR);
		
			track.Initialize(this.Writer.Timestamp);
			track.SetInstanceUID(UUID.NewUUID());
			track.SetLinkedTrackID(identifier++);
			track.SetSampleRate(this.EditRate);
			track.SetEssenceContainer(this.Container);
	
			header.Add(track);

			descriptor.AddSubDescriptor(track.GetInstanceUID());
		}
	}
}
