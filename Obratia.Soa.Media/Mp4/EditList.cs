/*
 * Holds the edit list of a track: 'edts' is a container whose 'elst' child stores records of media
 * start time, duration and rate. Each record is 12 bytes in version 0, with a 32-bit duration and
 * time, or 20 bytes in version 1, with 64-bit fields. SelectVersion picks the smallest version
 * that fits every record. Both GetSize and Write call it first, so the reported size always agrees
 * with the bytes written. Edit reads its child boxes one by one, parses 'elst' and skips
 * everything else.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;

namespace Obratia.Soa.Media.Mp4
{
	public class EditList : FullBox
	{
		public class Record
		{
			/// <summary>
			/// The version is read from the owning list's header, so the list's base Read must have
			/// run first.
			/// </summary>
			public static Record Read (EditList list, BinaryReader reader)
			{
				Record record = new Record ();
				switch (list.Version) {
				case 0:
					record.duration = reader.ReadUInt32 ();
					record.time = reader.ReadInt32 ();
					break;
				case 1:
					record.duration = reader.ReadInt64 ();
					record.time = reader.ReadInt64 ();
					break;
				default:
					throw new NotSupportedException ();
				}
				// The 32-bit rate follows both layouts unchanged.
				record.rate = reader.ReadInt32 ();
				return record;
			}
			
			protected Record ()
			{
			}
			
			public Record (long duration, long time, int rate)
			{
				this.duration = duration;
				this.time = time;
				this.rate = rate;
			}
			
			public long Duration {
				get {
					return duration;
				}
				set {
					duration = value;
				}
			}
			
			public long Time {
				get {
					return time;
				}
			}
			
			public int MediaRate {
				get {
					return rate;
				}
			}
			
			/// <summary>
			/// Expects list.Version to have been chosen by SelectVersion. Version 0 narrows
			/// duration and time with casts.
			/// </summary>
			public void Write (EditList list, BinaryWriter writer)
			{
				switch (list.Version) {
				case 0:
					writer.Write ((uint) duration);
					writer.Write ((int) time);
					break;
				case 1:
					writer.Write (duration);
					writer.Write (time);
					break;
				default:
					throw new NotSupportedException ();
				}
				writer.Write (rate);
			}
			
			private long duration;
			private long time;
			private int rate;
		}
		
		public EditList () : base (BoxType.elst, 0, 0)
		{
			records = new List<Record> ();
		}
		
		public EditList (long position, uint size) : base (position, size, BoxType.elst)
		{
			records = new List<Record> ();
		}
		
		public int Count {
			get {
				return records.Count;
			}
		}
		
		public Record this[int index] {
			get {
				return records[index];
			}
		}
		
		/// <summary>
		/// Takes time before duration, while the Record constructor takes duration first.
		/// </summary>
		public void Add (long time, long duration, int rate)
		{
			Record record = new Record (duration, time, rate);
			records.Add (record);
		}
		
		protected internal override uint GetSize ()
		{
			SelectVersion ();
			uint size = base.GetSize ();
			size += 4;
			switch (Version) {
			case 0:
				// A version 0 record is 4 + 4 + 4 bytes and a version 1 record is 8 + 8 + 4 bytes.
				size += (uint) (12 * records.Count);
				break;
			case 1:
				size += (uint) (20 * records.Count);
				break;
			}
			return size;
		}
		
		public override void Read (BinaryReader reader)
		{
			base.Read (reader);
			int count = reader.ReadInt32 ();
			long n = GetNextPosition () - reader.BaseStream.Position;
			long recordSize = Version == 1 ? 20 : 12;
			// Rejects a count that cannot fit in the bytes left. For example, with 30 bytes and
			// version 0, 30 / 12 = 2, so a count of 3 throws. Any bytes after count records are
			// not read here.
			if (count < 0 || count > n / recordSize) {
				Trace.WriteLineIf (Namespace.TraceError, "count * sizeof (EditListRecord) > size",
				                   "EditList.Read");
				throw new ApplicationException ("Error reading 'elst' box");
			}
			for (int i = 0; i < count; i++) {
				Record record = Record.Read (this, reader);
				records.Add (record);
			}
		}
		
		public override void Write (BinaryWriter writer)
		{
			SelectVersion ();
			base.Write (writer);
			writer.Write (records.Count);
			foreach (Record record in records)
				record.Write (this, writer);
		}
		
		/// <summary>
		/// One record that does not fit in 32 bits switches the whole list to version 1. For
		/// example, a duration of 5,000,000,000 gives 20-byte records. A duration equal to
		/// uint.MaxValue also forces version 1.
		/// </summary>
		private void SelectVersion ()
		{
			Version = 0;
			foreach (Record record in records)
				if (record.Duration >= uint.MaxValue || record.Time > int.MaxValue || record.Time < int.MinValue) {
					Version = 1;
					break;
				}
		}
		
		private List<Record> records;
	}
	
	public class Edit : Box
	{
		/// <summary>
		/// A new Edit starts with an empty list so that AddEdit works at once.
		/// </summary>
		public Edit () : base (BoxType.edts)
		{
			edits = new EditList ();
		}
		
		public Edit (long position, uint size) : base (position, size, BoxType.edts)
		{
			// Stays null until Read finds an 'elst' child, so GetSize and Write omit the list when
			// none was present.
			edits = null;
		}
		
		public EditList EditList {
			get {
				return edits;
			}
		}
		
		/// <summary>
		/// Needs edits to be non-null, which holds after the default constructor or after Read has
		/// found an 'elst' child.
		/// </summary>
		public void AddEdit (long time, long duration, int rate)
		{
			edits.Add (time, duration, rate);
		}
		
		protected internal override uint GetSize ()
		{
			uint size = base.GetSize ();
			if (edits != null)
				size += edits.GetSize ();
			return size;
		}
		
		public override void Read (BinaryReader reader)
		{
			base.Read (reader);
			// p is the start of each child box. Each pass goes on from wherever the child's Read
			// or Skip left the stream. If there are several 'elst' children, the last one is kept.
			for (long p = reader.BaseStream.Position, n = GetNextPosition (); p < n; p = reader.BaseStream.Position) {
				uint size = reader.ReadUInt32 ();
				BoxType type = (BoxType) FourCharacterCode.ReadUInt32 (reader);
				switch (type) {
				case BoxType.elst:
					edits = new EditList (p, size);
					edits.Read (reader);
					break;
				default:
					SkipBox.Skip (p, size, type, reader);
					break;
				}
			}
		}
		
		public override void Write (BinaryWriter writer)
		{
			base.Write (writer);
			if (edits != null)
				edits.Write (writer);
		}
		
		private EditList edits;
	}
}
