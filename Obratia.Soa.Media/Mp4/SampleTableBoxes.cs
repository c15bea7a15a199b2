using System;
using System.IO;
using System.Diagnostics;
using System.Collections.Generic;

namespace Obratia.Soa.Media.Mp4
{
	/// <summary>
	/// Sample description list <c>stsd</c>
	/// </summary>
	public class SampleDescriptionList : FullBox
	{
		/// <summary>
		/// The media type of the owning track decides which description class each entry is parsed
		/// as.
		/// </summary>
		private FourCharacterCode media;
		private List<SampleDescription> entries;
		
		/// <summary>
		/// Create a new uninitialized list
		/// </summary>
		/// <param name="media">media type</param>
		public SampleDescriptionList (FourCharacterCode media) : base (BoxType.stsd, 0, 0)
		{
			this.media = media;
			entries = new List<SampleDescription> ();
		}
		
		/// <summary>
		/// Create a new list from a box
		/// </summary>
		/// <param name="media">media type</param>
		/// <param name="position">box position</param>
		/// <param name="size">box size</param>
		public SampleDescriptionList (FourCharacterCode media, long position, uint size) : base (position, size, BoxType.stsd)
		{
			this.media = media;
			entries = new List<SampleDescription> ();
		}

		/// <summary>
		/// Number of sample descriptions
		/// </summary>
		public int Count {
			get {
				return entries.Count;
			}
		}
		
		/// <summary>
		/// Get a sample description by index
		/// </summary>
		/// <param name="index">sample description index</param>
		/// <returns>sample description list</returns>
		public SampleDescription this[int index] {
			get {
				return entries[index];
			}
		}
		
		/// <summary>
		/// Add a sample description to the list
		/// </summary>
		/// <param name="item">sample description</param>
		public void Add (SampleDescription item)
		{
			entries.Add (item);
		}
		
		/// <summary>
		/// Get the size of this box and all children
		/// </summary>
		/// <returns>size</returns>
		internal protected override uint GetSize ()
		{
			uint size = base.GetSize ();
			
			// A 4-byte entry count follows the full-box header.
			size += sizeof (int);
			foreach (SampleDescription entry in entries) {
				size += entry.GetSize ();
			}
			
			return size;
		}

		/// <summary>
		/// Read a box from an input stream
		/// </summary>
		/// <param name="reader">input stream</param>
		public override void Read (BinaryReader reader)
		{
			// get the end of the box
			long size = GetNextPosition ();

			// read the header
			base.Read (reader);
			
			// read boxes
			int count = reader.ReadInt32 ();
	 		// Stops at the declared count or the box end, whichever comes first, so a count larger
	 		// than the content cannot read past the box.
	 		for (int i = 0; i < count && reader.BaseStream.Position < size; i ++) {
	 			long position = reader.BaseStream.Position;

				uint boxSize = reader.ReadUInt32 ();
				BoxType boxType = (BoxType)FourCharacterCode.ReadUInt32 (reader);

				if (media == Media.VideoMediaType) {
		 			ImageDescription description = new ImageDescription (position, boxSize, boxType);
		 			description.Read (reader);
					entries.Add (description);
		 		} else if (media == Media.SoundMediaType) {
		 			// For sound, the generic part is read first, then the version field decides
		 			// which subclass continues reading the rest.
		 			SampleDescription description = new SampleDescription (position, boxSize, boxType);
		 			description.Read (reader);
		 			ushort version = reader.ReadUInt16 ();
		 			switch (version) {
		 			case 0:
		 				// The subclass is built from the generic description already read,
		 				// carrying over its position and fields.
		 				description = new SoundDescription (position, description);
		 				break;
					case 1:
						description = new Apple.SoundDescriptionV1 (position, description);
						break;
					default:
						throw new NotSupportedException (string.Format ("Sound description version {0} not supported", version));
		 			}
		 			description.Read (reader);
		 			entries.Add (description);
		 		} else if (media == Media.TimeCodeMediaType) {
		 			// Time code tracks accept only tmcd entries; anything else fails the whole
		 			// read.
		 			if (boxType != BoxType.tmcd) {
		 				throw new NotSupportedException ("Expected 'tmcd' sample description");
		 			}
		 			Apple.TimeCodeDescription description = new Apple.TimeCodeDescription (position, boxSize);
		 			description.Read (reader);
		 			entries.Add (description);
		 		} else if (media == Media.ClosedCaptionMediaType) {
		 			SampleDescription description = new SampleDescription (position, boxSize, boxType);
		 			description.Read (reader);
		 			entries.Add (description);
		 		} else {
		 			// Entries for other media types are skipped and dropped, so Count and a later
		 			// Write omit them.
		 			SkipBox.Skip (position, boxSize, boxType, reader);
		 		}
		 	}

		 	// skip to end of box
		 	if (reader.BaseStream.Position < size) {
			 	// Moves past any bytes left after the entries so the parent resumes at the next
			 	// box.
			 	reader.BaseStream.Seek (size, SeekOrigin.Begin);
			}
		}
		
		/// <summary>
		/// Write a box to an output stream
		/// </summary>
		/// <param name="writer">Output stream</param>
		public override void Write (BinaryWriter writer)
		{
			base.Write (writer);
			
			// The written count always matches the entries written, whatever count was read.
			writer.Write (entries.Count);
			foreach (SampleDescription entry in entries) {
				entry.Write (writer);
			}
		}
	}
	
	/// <summary>
	/// Time to sample <c>stts</c>
	/// </summary>
	public class TimeToSample : FullBox
	{
		/// <summary>
		/// Time to sample record
		/// </summary>
		public class Record
		{
			/// <summary>
			/// Size of a record in bytes
			/// </summary>
			public static int Size = 8;
			
			private uint count;
			private uint duration;

			/// <summary>
			/// Read a record
			/// </summary>
			/// <param name="reader">input stream</param>
			/// <returns>new record</returns>
			public static Record Read (BinaryReader reader)
			{
				Record entry = new Record ();
				entry.count = reader.ReadUInt32 ();
				entry.duration = reader.ReadUInt32 ();

				return entry;
			}

			/// <summary>
			/// Create a new, uninitialized record
			/// </summary>
			protected Record ()
			{
				count = 0;
				duration = 0;
			}

			/// <summary>
			/// Create a new, initialized record
			/// </summary>
			/// <param name="count">count</param>
			/// <param name="duration">duration</param>
			public Record (uint count, uint duration)
			{
				this.count = count;
				this.duration = duration;
			}

			/// <summary>
			/// Number of samples with this duration
			/// </summary>
			public uint Count {
				get {
					return count;
				}
				set {
					count = value;
				}
			}

			/// <summary>
			/// Duration of this sample, in time scale units
			/// </summary>
			public uint Duration {
				get {
					return duration;
				}
				set {
					duration = value;
				}
			}

			/// <summary>
			/// Write a record
			/// </summary>
			/// <param name="writer">output stream</param>
			public void Write (BinaryWriter writer)
			{
				writer.Write (count);
				writer.Write (duration);
			}
		}

		/// <summary>
		/// Run-length list: each record covers Count consecutive samples of equal Duration, in
		/// decode order.
		/// </summary>
		private List<Record> records;

		/// <summary>
		/// Create a new uninitalized box
		/// </summary>
		public TimeToSample () : base (BoxType.stts, 0, 0)
		{
			records = new List<Record> ();
		}

		/// <summary>
		/// Create a new box from an inpute stream
		/// </summary>
		/// <param name="position">Position</param>
		/// <param name="size">Size</param>
		public TimeToSample (long position, uint size) : base (position, size, BoxType.stts)
		{
			records = new List<Record> ();
		}

		/// <summary>
		/// Get the total number of samples
		/// </summary>
		/// <returns>Sample count</returns>
		public long GetSampleCount ()
		{
			long count = 0;
			foreach (Record record in records) {
				count += record.Count;
			}
			
			return count;
		}

		/// <summary>
		/// Get the total duration of all samples
		/// </summary>
		/// <returns>Duration</returns>
		public long GetDuration ()
		{
			long duration = 0;
			foreach (Record record in records) {
				// Widened to long before multiplying so large counts and durations do not overflow
				// 32 bits; records (3, 1000) and (2, 500) give 4000.
				duration += (long)record.Count * record.Duration;
			}
			
			return duration;
		}
		
		/// <summary>
		/// Get the sample duration for the sample
		/// </summary>
		/// <param name="index">sample index</param>
		/// <returns>sample duration</returns>
		public uint GetSampleDuration (long index)
		{
			if (index < 0) {
				throw new ArgumentOutOfRangeException ();
			}
			
			long count = 0;
			foreach (Record record in records) {
				count += record.Count;
				// Finds the record whose run contains the index; with records (3,1000),(2,500),
				// index 3 returns 500; an index at or past the total throws.
				if (index < count) {
					return record.Duration;
				}
			}
			
			throw new ArgumentOutOfRangeException ();
		}

		/// <summary>
		/// Return the sample index for the given time
		/// </summary>
		/// <param name="time">time</param>
		/// <returns>sample index</returns>
		public long GetSampleForTime (long time)
		{
			if (time < 0) {
				return -1;
			}
			
			long sampleIndex = 0;
			long sampleTime = 0;
			long sampleTimeNext = 0;
			foreach (Record record in records) {
				sampleTime = sampleTimeNext;
				// Each record spans Duration × Count time units, starting where the previous one
				// ended.
				sampleTimeNext += (long)record.Duration * record.Count;
				if (time >= sampleTime && time < sampleTimeNext) {
					// With records (3,1000),(2,500), time 3200 falls in the second record starting
					// at 3000, giving 3 + 200/500 = 3.
					return sampleIndex + (time - sampleTime) / record.Duration;
				}
				
				sampleIndex += record.Count;
			}

			// A time at or past the total duration has no sample and returns -1.
			return -1;
		}
		
		/// <summary>
		/// Add new samples
		/// </summary>
		/// <param name="count">count</param>
		/// <param name="duration">sample duration</param>
		public void AddSamples (uint count, uint duration)
		{
			// An empty table gets a zero-count record with this duration so the merge below always
			// has a last record.
			if (records.Count == 0) {
				records.Add (new Record (0, duration));
			}
			
			Record record = records[records.Count - 1];
			// Consecutive samples with the same duration are merged into the last record.
			if (duration != record.Duration) {
				record = new Record (0, duration);
				records.Add (record);
			}
			record.Count += count;
		}
		
		/// <summary>
		/// Trim an index to a given time
		/// </summary>
		/// <param name="time">time in time scale units</param>
		public void Trim (long time)
		{
			if (time < 0) {
				return;
			}
		
			// locate the segment that <time> falls in
			long sampleIndex = 0;
			long sampleTime = 0;
			long sampleTimeNext = 0;
			for (int i = 0, n = records.Count; i < n; i ++) {
				Record record = records[i];
				
				// last <time> before end on this segment?
				sampleTime = sampleTimeNext;
				// Widened before multiplying to avoid 32-bit overflow.
				sampleTimeNext += (long)record.Duration * record.Count;
				if (time >= sampleTime && time < sampleTimeNext) {
				
					// shorten the segment and truncate the rest of the table
					if (record.Count == 1) {
						// limit for last segment
						record.Duration = (uint)(time - sampleTime);
					} else {
						// limit for intermediate segment
						record.Count = (uint)((time - sampleTime) / record.Duration);
					}
					// All records after the one containing the time are removed; a time at or past
					// the end changes nothing.
					++ i;
					records.RemoveRange (i, records.Count - i);
					return;
				}
			
				sampleIndex += record.Count;
			}
		}

		/// <summary>
		/// Get the size of this box and all children
		/// </summary>
		/// <returns>
		/// Size
		/// </returns>
		internal protected override uint GetSize ()
		{
			uint size = base.GetSize ();
			// 4-byte entry count plus 8 bytes per record; 3 records give 4 + 24 = 28 after the
			// full-box header.
			size += sizeof (int);
			size += (uint)(TimeToSample.Record.Size * records.Count);
			
			return size;
		}

		/// <summary>
		/// Read a box from an input stream
		/// </summary>
		/// <param name="reader">Input stream</param>
		public override void Read (BinaryReader reader)
		{
			base.Read (reader);
			
			int count = reader.ReadInt32 ();
			// The bytes left in the box must be exactly count whole records, otherwise the read
			// fails before any record is added.
			long size = GetNextPosition () - reader.BaseStream.Position;
			if ((size % TimeToSample.Record.Size) != 0) {
				Trace.WriteLineIf (Namespace.TraceError, "size % sizeof (TimeToSampleRecord) != 0", "TimeToSample.Read");
				throw new ApplicationException ("Error reading 'stts' box");
			}
			if ((size / TimeToSample.Record.Size) != count) {
				Trace.WriteLineIf (Namespace.TraceError, "size != sizeof (TimeToSampleRecord) * count", "TimeToSample.Read");
				throw new ApplicationException ("Error reading 'stts' box");
			}
			
			for (int i = 0; i < count; i ++) {
				Record record = Record.Read (reader);
				records.Add (record);
			}
		}

		/// <summary>
		/// Write a box to an output stream
		/// </summary>
		/// <param name="writer">Output stream</param>
		public override void Write (BinaryWriter writer)
		{
			base.Write (writer);
			
			writer.Write (records.Count);
			foreach (Record record in records) {
				record.Write (writer);
			}
		}
	}
	
	/// <summary>
	/// Composition offset <c>ctts</c>
	/// </summary>
	public class CompositionOffset : FullBox
	{
		/// <summary>
		/// Composition offset record
		/// </summary>
		public class Record
		{
			/// <summary>
			/// Size of a record in bytes
			/// </summary>
			public static int Size = 8;
			
			private uint count;
			/// <summary>
			/// Stored unsigned; the remark below treats it as added to a decode time to give the
			/// composition time.
			/// </summary>
			private uint offset;

			/// <summary>
			/// Read a record
			/// </summary>
			/// <param name="reader">input stream</param>
			/// <returns>new record</returns>
			public static Record Read (BinaryReader reader)
			{
				Record entry = new Record ();
				entry.count = reader.ReadUInt32 ();
				entry.offset = reader.ReadUInt32 ();
				
				return entry;
			}

			/// <summary>
			/// Create a new, uninitialized record
			/// </summary>
			protected Record ()
			{
				count = 0;
				offset = 0;
			}

			/// <summary>
			/// Create a new, initialized record
			/// </summary>
			/// <param name="count">count</param>
			/// <param name="offset">offset</param>
			public Record (uint count, uint offset)
			{
				this.count = count;
				this.offset = offset;
			}

			/// <summary>
			/// Number of consecutive samples with this offset
			/// </summary>
			public uint Count {
				get {
					return count;
				}
				set {
					count = value;
				}
			}

			/// <summary>
			/// Time between decode time and composition time
			/// </summary>
			/// <remarks>
			/// offset between decode time and composition time = (signed decode_ts) + Offset
			/// </remarks>
			public uint Offset {
				get {
					return offset;
				}
				set {
					offset = value;
				}
			}

			/// <summary>
			/// Write a record
			/// </summary>
			/// <param name="writer">output stream</param>
			public void Write (BinaryWriter writer)
			{
				writer.Write (count);
				writer.Write (offset);
			}
		}

		/// <summary>
		/// Run-length list in sample order: each record gives Count consecutive samples sharing one
		/// Offset.
		/// </summary>
		private List<Record> records;

		/// <summary>
		/// Create a new instance of from an input stream
		/// </summary>
		/// <param name="position">Position</param>
		/// <param name="size">Size</param>
		public CompositionOffset (long position, uint size) : base (position, size, BoxType.ctts)
		{
			records = new List<Record> ();
		}
		
		/// <summary>
		/// Get the total number of samples
		/// </summary>
		/// <returns>Sample count</returns>
		public long GetSampleCount ()
		{
			long count = 0;
			foreach (Record record in records) {
				count += record.Count;
			}
			
			return count;
		}			

		/// <summary>
		/// Get the sample offset for the sample
		/// </summary>
		/// <param name="index">sample index</param>
		/// <returns>sample offset</returns>
		public uint GetSampleOffset (long index)
		{
			if (index < 0) {
				throw new ArgumentOutOfRangeException ();
			}
			
			long count = 0;
			foreach (Record record in records) {
				count += record.Count;
				// Returns the offset for the run containing the index; an index at or past the
				// total throws.
				if (index < count) {
					return record.Offset;
				}
			}
			
			throw new ArgumentOutOfRangeException ();
		}
		
		/// <summary>
		/// Add new samples
		/// </summary>
		/// <param name="count">count</param>
		/// <param name="offset">composition offset</param>
		public void AddSamples (uint count, uint offset)
		{
			// An empty table starts with a zero-count record so the merge below always has a last
			// record.
			if (records.Count == 0) {
				records.Add (new Record (0, offset));
			}
			Record record = records[records.Count - 1];
			// Consecutive samples with the same offset are merged into the last record.
			if (offset != record.Offset) {
				record = new Record (0, offset);
				records.Add (record);
			}
			record.Count += count;
		}
		
		/// <summary>
		/// Get the size of this box and all children
		/// </summary>
		/// <returns>
		/// Size
		/// </returns>
		internal protected override uint GetSize ()
		{
			uint size = base.GetSize ();
			size += sizeof (int);
			size += (uint)(Record.Size * records.Count);

			return size;
		}

		/// <summary>
		/// Read a box from an input stream
		/// </summary>
		/// <param name="reader">Input stream</param>
		public override void Read (BinaryReader reader)
		{
			base.Read (reader);
			
			int count = reader.ReadInt32 ();
			// The remaining bytes must be exactly count records of 8 bytes, or the read fails.
			long size = GetNextPosition () - reader.BaseStream.Position;
			if ((size % Record.Size) != 0) {
				Trace.WriteLineIf (Namespace.TraceError, "size % sizeof (CompositionOffsetRecord) != 0", "CompositionOffset.Read");
				throw new ApplicationException ("Error reading 'ctts' box");
			}
			if ((size / Record.Size) != count) {
				Trace.WriteLineIf (Namespace.TraceError, "size != sizeof (CompositionOffsetRecord) * count", "CompositionOffset.Read");
				throw new ApplicationException ("Error reading 'ctts' box");
			}
			
			for (int i = 0; i < count; i ++) {
				Record record = Record.Read (reader);
				records.Add (record);
			}
		}

		/// <summary>
		/// Write a box to an output stream
		/// </summary>
		/// <param name="writer">Output stream</param>
		public override void Write (BinaryWriter writer)
		{
			base.Write (writer);
			
			writer.Write (records.Count);
			foreach (Record record in records) {
				record.Write (writer);
			}
		}
	}
}
