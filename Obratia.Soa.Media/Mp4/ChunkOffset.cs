/*
 * Keeps the byte offset of each chunk in a track's media data and reads and writes it as a 32-bit
 * 'stco' box or a 64-bit 'co64' box, chosen by Type. While a track is built, AddSamples groups
 * each run of samples into a chunk and returns that chunk's index, which the caller passes on to
 * the sample-to-chunk table. Trim drops trailing chunks after a cut. GetSize and Write both use
 * Type to pick the entry width, so the size they report matches the bytes they write.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;

namespace Obratia.Soa.Media.Mp4
{
	public class ChunkOffset : FullBox
	{
		/// <summary>
		/// A new table is always 'co64', so offsets past 4 GiB need no upgrade later.
		/// </summary>
		public ChunkOffset () : base (BoxType.co64, 0, 0)
		{
			records = new List<long> ();
		}
		
		public ChunkOffset (long position, uint size, BoxType type) : base (position, size, type)
		{
			records = new List<long> ();
		}
		
		public long GetChunkOffset (int index)
		{
			if (index < 0 || index >= records.Count)
				throw new ArgumentOutOfRangeException ();
			return records[index];
		}
		
		/// <summary>
		/// Starts a new chunk unless the samples begin right where the current chunk ends and share
		/// its description. For example, (2, 1000, 100, 1) gives chunk 0 with length 200; (1, 1200,
		/// 100, 1) extends it to 300 and returns 0; (1, 1500, 100, 1) opens chunk 1.
		/// </summary>
		public int AddSamples (uint count, long offset, uint size, int description)
		{
			if (Type == BoxType.stco && offset > uint.MaxValue)
				throw new ArgumentOutOfRangeException ();
			if (records.Count == 0 || offset != this.offset + this.length || description != this.description) {
				records.Add (offset);
				this.offset = offset;
				this.length = count * size;
				this.description = description;
			} else
				this.length += count * size;
			return records.Count - 1;
		}
		
		/// <summary>
		/// Keeps only the first count chunks, and does nothing when there are already count or
		/// fewer.
		/// </summary>
		public void Trim (int count)
		{
			if (records.Count > count)
				records.RemoveRange (count, records.Count - count);
		}
		
		protected internal override uint GetSize ()
		{
			uint size = base.GetSize ();
			// The 4 bytes hold the entry count written by Write.
			size += 4;
			if (Type == BoxType.stco)
				size += 4 * (uint) records.Count;
			if (Type == BoxType.co64)
				size += 8 * (uint) records.Count;
			return size;
		}
		
		public override void Read (BinaryReader reader)
		{
			base.Read (reader);
			int count = reader.ReadInt32 ();
			// n is the number of bytes left in this box. Every entry is read so the stream ends at
			// the box end, but only the first count entries are kept.
			long n = GetNextPosition () - reader.BaseStream.Position;
			if (Type == BoxType.stco) {
				if (n % 4 != 0) {
					Trace.WriteLineIf (Namespace.TraceError, "size % sizeof (UInt32) != 0", "ChunkOffset.Read");
					throw new ApplicationException ("Error reading 'stco' box");
				}
				long number = n / 4;
				for (int i = 0; i < number; i++) {
					long record = reader.ReadUInt32 ();
					if (i < count)
						records.Add (record);
				}
			}
			if (Type == BoxType.co64) {
				if (n % 8 != 0) {
					Trace.WriteLineIf (Namespace.TraceError, "size % sizeof (Int64) != 0", "ChunkOffset.Read");
					throw new ApplicationException ("Error reading 'co64' box");
				}
				long number = n / 8;
				for (int i = 0; i < number; i++) {
					long record = reader.ReadInt64 ();
					if (i < count)
						records.Add (record);
				}
			}
		}
		
		public override void Write (BinaryWriter writer)
		{
			base.Write (writer);
			writer.Write (records.Count);
			if (Type == BoxType.stco)
				foreach (long entry in records)
					writer.Write ((uint) entry);
			if (Type == BoxType.co64)
				foreach (long entry in records)
					writer.Write (entry);
		}
		
		/// <summary>
		/// offset, length and description describe the chunk most recently opened by AddSamples,
		/// and they decide whether the next run can join it.
		/// </summary>
		private long offset;
		private long length;
		private int description;
		private List<long> records;
	}
}
