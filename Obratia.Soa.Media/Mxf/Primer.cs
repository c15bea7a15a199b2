namespace Obratia.Soa.Media.Mxf
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Runtime.InteropServices;



    /// <summary>
    /// Primer pack that associates local tags with UL labels.
    /// </summary>
    public partial class Primer : Group
    {
		/// <summary>
		/// Primer constructor
		/// </summary>
		public Primer() : base(UL.MXF_PRIMER) 
		{
            // The list starts empty, so a new primer's Length is just the 8-byte header and
            // WriteValue writes a count of zero with no entries.
            entries = new List<LocalTagEntry>();
		}

		/// <summary>
		/// Overrides base to provide length of Primer.
		/// </summary>
        public override long Length
		{
			// The length covers only the value: two 4-byte header fields, the entry count and the
			// entry size, followed by the entries. The entry size is taken from Marshal.SizeOf,
			// the same value WriteValue writes, so the two stay in step as long as both use it.
			// For example, with 3 entries and an entry size of 18, the length is 8 + 3 * 18 = 62.
			get
			{
				// Get count of entries * size of entry.
				long length = 8 + entries.Count * Marshal.SizeOf(typeof(LocalTagEntry));

				// The sum is done in long, so a large entry count cannot overflow an int here.
				return length;
			}
		}

		/// <summary>
		/// Adds the specified UL to the primer.
		/// </summary>
		/// <param name="label">UL for this item</param>
		/// <param name="tag">local tag for this item</param>
		public void Add(UL label, ushort tag)
		{
			// Entries are stored in the order they are added, and WriteValue writes them in that
			// order. Nothing here checks for a tag or label that is already present, so adding the
			// same pair twice writes it twice.
			LocalTagEntry entry = new LocalTagEntry(tag, label);
			// Each Add grows Length by one entry size, so sizes computed for the enclosing group
			// before an Add are out of date after it.
			entries.Add(entry);
		}

		/// <summary>
		/// Read in Primer contents.
		/// </summary>
		/// <param name="reader">byte reader of MXF file stream; set to beginning of Primer</param>
		public override void ReadValue(BinaryReader reader)
		{			
			// Read the count that must equal the number of entries.
			int count = reader.ReadInt32();

			// Read the size that must equal 18 bytes.
			reader.ReadInt32(); // size of an entry

			// Read each entry.
			for (int index = 0; index < count; ++index)
			{
				// A fresh default entry is filled in by Read, so no values carry over from one
				// entry to the next.
				LocalTagEntry tagEntry = new LocalTagEntry();

				// The per-entry size read just before this loop is discarded, so each entry is
				// read using LocalTagEntry's own field layout: a 2-byte tag followed by the label.
				// If the file declares a different entry size, the reader will lose its place in
				// the stream. If the count is zero or negative, this loop does not run and no
				// bytes are read past the header.
				tagEntry.Read(reader);

				// Entries read from the file are appended to the entries already in the list. The
				// list is not cleared first, so calling ReadValue on a primer that already has
				// entries keeps the old ones as well.
				entries.Add(tagEntry);

  				// The tag is traced as four hex digits, so for example tag 0x3C0A shows as "Tag:
  				// 3c0a". The trace only appears when verbose tracing is on.
  				Trace.WriteLineIf(Namespace.TraceVerbose, String.Format("Tag: {0:x4}", tagEntry.Tag), "Primer.Read"); 
			}
		}

		/// <summary>
		/// Write in Primer contents.
		/// </summary>
		/// <param name="writer">writer of MXF file stream; set to beginning of Primer</param>
        public override void WriteValue(BinaryWriter writer)
		{
			// Write total count of entries in this Primer.
			writer.Write(entries.Count);

			// Write size of each entry.
			writer.Write(Marshal.SizeOf(typeof(LocalTagEntry)));

			// Write each tag entry.
			for (int entry = 0; entry < entries.Count; ++entry)
			{
				// Entries are written in list order, using the same tag-then-label layout that
				// Read expects. This lets a primer that was read in be written back out in its
				// original order.
				entries[entry].Write(writer);
			}
		}

		/// <summary>
		/// Local tag entries of this Primer.
		/// </summary>
		private List<LocalTagEntry> entries;
    }
}
