/*
 * Stores the 'stsz' table of per-sample byte sizes in one of two forms. A nonzero size means every
 * sample has that size and no list is kept. A zero size means records holds one size per sample.
 * AddSamples stays in the uniform form until a different size arrives, then expands it into the
 * list. The indexer, Trim, GetSize and Write all branch on that same size == 0 test.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;

namespace Obratia.Soa.Media.Mp4
{
	public class SampleSize : FullBox
	{
		public SampleSize () : base (BoxType.stsz, 0, 0)
		{
			size = 0;
			count = 0;
		}
		
		public SampleSize (long position, uint size) : base (position, size, BoxType.stsz)
		{
			this.size = 0;
			count = 0;
		}
		
		public long Count {
			get
			{
				return count;
			}
		}
		
		/// <summary>
		/// In uniform form the stored size is returned for any valid index. Otherwise the index
		/// must also fit the int index of the list.
		/// </summary>
		public uint this[long index] {
			get {
				if (index < 0 || index >= count)
					throw new ArgumentOutOfRangeException ();
				if (size != 0)
					return size;
				if (index > int.MaxValue)
					throw new ArgumentOutOfRangeException ();
				return records[(int) index];
			}
		}
		
		/// <summary>
		/// For example, (3, 100) sets the uniform size to 100 with count 3. Then (2, 120) builds
		/// [100, 100, 100], switches size to 0 and appends 120 twice, giving count 5.
		/// </summary>
		public void AddSamples (uint count, uint size)
		{
			if (size == 0)
				throw new ArgumentOutOfRangeException ();
			if (this.count == 0)
				this.size = size;
			if (this.size > 0) {
				if (size == this.size) {
					this.count += count;
					return;
				}
				records = new List<uint> ();
				for (uint i = 0; i < this.count; i++)
					records.Add (this.size);
				this.size = 0;
			}
			for (uint i = 0; i < count; i++)
				records.Add (size);
			this.count += count;
		}
		
		public void Trim (long samples)
		{
			// Only the list form holds entries to drop. In both forms count becomes samples.
			if (size == 0)
				records.RemoveRange ((int) samples, records.Count - (int) samples);
			count = (uint) samples;
		}
		
		protected internal override uint GetSize ()
		{
			uint size = base.GetSize ();
			// One 4-byte field for the uniform size and one for the sample count.
			size += 4;
			size += 4;
			if (this.size == 0)
				size += 4 * count;
			return size;
		}
		
		public override void Read (BinaryReader reader)
		{
			base.Read (reader);
			size = reader.ReadUInt32 ();
			count = reader.ReadUInt32 ();
			long n = GetNextPosition () - reader.BaseStream.Position;
			if (n % 4 != 0) {
				Trace.WriteLineIf (Namespace.TraceError, "size % sizeof (UInt32) != 0", "SampleSize.Read");
				throw new ApplicationException ("Error reading 'stsz' box");
			}
			if (size == 0) {
				// In list form the payload must hold exactly count 32-bit entries. In uniform form
				// no entries are read.
				if (n / 4 != count) {
					Trace.WriteLineIf (Namespace.TraceError, "size / sizeof (UInt32) != count",
					                   "SampleSize.Read");
					throw new ApplicationException ("Error reading 'stsz' box");
				}
				records = new List<uint> ();
				for (uint i = 0; i < count; i++)
					records.Add (reader.ReadUInt32 ());
			}
		}
		
		public override void Write (BinaryWriter writer)
		{
			base.Write (writer);
			writer.Write (size);
			writer.Write (count);
			if (size == 0 && records != null)
				foreach (uint entry in records)
					writer.Write (entry);
		}
		
		private uint size;
		private uint count;
		private List<uint> records;
	}
}
