/*
 * Maps sample numbers to chunks through the sample-to-chunk table. Each record gives a first
 * chunk, the number of samples in each chunk and a description index. A record applies to every
 * chunk up to the next record's first chunk, and the last record applies without bound. The lookup
 * methods walk the records and add up the samples each one covers. AddSamples builds the table
 * chunk by chunk, using private state for the chunk being filled, and Trim cuts it back.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;

namespace Obratia.Soa.Media.Mp4
{
	public class SampleToChunk : FullBox
	{
		/// <summary>
		/// Records are kept 1-based, as on disk, and the constructor and index properties shift by
		/// one, so ChunkIndex 0 is stored as 1.
		/// </summary>
		public class Record
		{
			public static Record Read (BinaryReader reader)
			{
				return new Record {
					chunk = reader.ReadUInt32 (),
					count = reader.ReadUInt32 (),
					description = reader.ReadUInt32 ()
				};
			}
			
			protected Record ()
			{
				chunk = 0;
				count = 0;
				description = 0;
			}
			
			public Record (int chunk, uint count, int description)
			{
				this.chunk = (uint) (chunk + 1);
				this.count = count;
				this.description = (uint) (description + 1);
			}
			
			public int ChunkIndex
			{
				get
				{
					return (int) chunk - 1;
				}
				set
				{
					chunk = (uint) (value + 1);
				}
			}
			
			public uint SampleCount {
				get
				{
					return count;
				}
				set
				{
					count = value;
				}
			}
			
			public int SampleDescriptionIndex
			{
				get
				{
					return (int) description - 1;
				}
				set
				{
					description = (uint) (value + 1);
				}
			}
			
			public void Write (BinaryWriter writer)
			{
				writer.Write (chunk);
				writer.Write (count);
				writer.Write (description);
			}
			
			public static int Size = 12;
			
			private uint chunk;
			private uint count;
			private uint description;
		}
		
		public SampleToChunk () : base (BoxType.stsc, 0, 0)
		{
			records = new List<Record> ();
		}
		
		public SampleToChunk (long position, uint size) : base (position, size, BoxType.stsc)
		{
			records = new List<Record> ();
		}
		
		/// <summary>
		/// Returns the chunk that holds the sample and, through the out parameters, that chunk's
		/// first sample, its sample count and its description. For example, with records (chunk 0,
		/// 3 samples) and (chunk 2, 2 samples), sample 7 passes the 6 samples of record 0, becomes
		/// 1 within record 1, and gives chunk 2 with first sample 6.
		/// </summary>
		public int GetChunkIndex (long sample, out long first, out uint count, out int description)
		{
			if (sample < 0)
				throw new ArgumentOutOfRangeException ();
			long start;
			long offset = 0;
			for (int i = 0; i < records.Count; i++) {
				start = offset;
				if (i + 1 < records.Count) {
					// The samples covered by record i are the chunks before the next record's
					// first chunk, multiplied by samples per chunk.
					offset += (records[i + 1].ChunkIndex - records[i].ChunkIndex) * records[i].SampleCount;
					if (sample >= offset)
						continue;
				}
				sample -= start;
				first = sample - sample % records[i].SampleCount + start;
				count = records[i].SampleCount;
				description = records[i].SampleDescriptionIndex;
				return (int) (sample / records[i].SampleCount) + records[i].ChunkIndex;
			}
			// Reached only when the table is empty.
			throw new ArgumentOutOfRangeException ();
		}
		
		public int GetSampleDescriptionIndex (long sample)
		{
			if (sample < 0)
				throw new ArgumentOutOfRangeException ();
			long offset = 0;
			for (int i = 0; i < records.Count; i++) {
				if (i + 1 < records.Count) {
					offset += (records[i + 1].ChunkIndex - records[i].ChunkIndex) * records[i].SampleCount;
					if (sample >= offset)
						continue;
				}
				return records[i].SampleDescriptionIndex;
			}
			throw new ArgumentOutOfRangeException ();
		}
		
		/// <summary>
		/// Returns the first sample of the chunk after the one holding the sample. With the table
		/// above, sample 4 gives 4 - 1 + 3 = 6.
		/// </summary>
		public long GetNextDiscontiguousSample (long sample)
		{
			if (sample < 0)
				throw new ArgumentOutOfRangeException ();
			long start;
			long offset = 0;
			for (int i = 0; i < records.Count; i++) {
				start = offset;
				if (i + 1 < records.Count) {
					offset += (records[i + 1].ChunkIndex - records[i].ChunkIndex) * records[i].SampleCount;
					if (sample >= offset)
						continue;
				}
				sample -= start;
				return sample - sample % records[i].SampleCount + records[i].SampleCount + start;
			}
			throw new ArgumentOutOfRangeException ();
		}
		
		/// <summary>
		/// Keeps only the first samples samples by dropping later records and, when the cut falls
		/// inside a run, adding a record for the partly kept chunk. With records (0,3) and (2,2),
		/// Trim(5) leaves (0,3) and (1,2) and returns 1.
		/// </summary>
		public int Trim (long samples)
		{
			int chunk = 0;
			if (samples < 0)
				throw new ArgumentOutOfRangeException ();
			long start;
			long offset = 0;
			for (int i = 0; i < records.Count; i++) {
				start = offset;
				if (i + 1 < records.Count) {
					offset += (records[i + 1].ChunkIndex - records[i].ChunkIndex) * records[i].SampleCount;
					if (samples >= offset)
						continue;
				}
				int description = records[i].SampleDescriptionIndex;
				if (records.Count > i + 1)
					records.RemoveRange (i + 1, records.Count - (i + 1));
				if (samples - start > records[i].SampleCount) {
					chunk = records[i].ChunkIndex + (int) ((samples - start) / records[i].SampleCount);
					long count = start + (chunk - records[i].ChunkIndex) * records[i].SampleCount;
					if (samples > count) {
						long trim = samples - count;
						records.Add (new Record (chunk, (uint) trim, description));
						break;
					} else {
						chunk--;
						break;
					}
				} else {
					chunk = records[i].ChunkIndex;
					records.RemoveRange (i, records.Count - i);
					if (samples - start <= 0)
						break;
					records.Add (new Record (chunk, (uint) (samples - start), description));
					break;
				}
			}
			return chunk;
		}
		
		/// <summary>
		/// Chunks must arrive in order, either the current chunk again or the next one; any other
		/// chunk throws. A new record is added only when a chunk's count differs from the last
		/// record's. For example, AddSamples(3,0,0) then (3,1,0) keeps one record, and (2,2,0) adds
		/// a record for chunk 2.
		/// </summary>
		public void AddSamples (uint count, int chunk, int description)
		{
			if (records.Count == 0) {
				records.Add (new Record (chunk, count, description));
				this.chunk = chunk;
				this.description = description;
			} else {
				Record last = records[records.Count - 1];
				if (chunk == last.ChunkIndex)
					last.SampleCount += count;
				else if (this.chunk == chunk) {
					this.count += count;
					if (this.count <= last.SampleCount)
						return;
					last = new Record (this.chunk, this.count, this.description);
					records.Add (last);
				} else if (chunk == this.chunk + 1) {
					this.chunk = chunk;
					this.count = count;
					this.description = description;
					if (this.count == last.SampleCount)
						return;
					last = new Record (this.chunk, this.count, this.description);
					records.Add (last);
				} else
					throw new InvalidOperationException ();
			}
		}
		
		protected internal override uint GetSize ()
		{
			uint size = base.GetSize ();
			size += 4;
			size += (uint) (Record.Size * records.Count);
			return size;
		}
		
		public override void Read (BinaryReader reader)
		{
			base.Read (reader);
			int count = reader.ReadInt32 ();
			long size = GetNextPosition () - reader.BaseStream.Position;
			// The box must end on a whole number of 12-byte records. Records past the declared
			// count are still read, so the stream ends at the box end.
			if (size % Record.Size != 0) {
				Trace.WriteLineIf (Namespace.TraceError, "size % sizeof (SampleToChunkRecord) != 0",
				                   "SampleToChunk.Read");
				throw new ApplicationException ("Error reading 'stsc' box");
			}
			long number = size / Record.Size;
			for (int i = 0; i < number; i++) {
				Record record = Record.Read (reader);
				if (i < count)
					records.Add (record);
			}
		}
		
		public override void Write (BinaryWriter writer)
		{
			base.Write (writer);
			writer.Write (records.Count);
			foreach (Record record in records)
				record.Write (writer);
		}
		
		/// <summary>
		/// These track the chunk AddSamples last moved to, its sample total and its description,
		/// which decide whether a new record is needed.
		/// </summary>
		private int chunk;
		private uint count;
		private int description;
		private List<Record> records;
	}
}
