using System;
using System.Collections.Generic;
using System.IO;

using Obratia.Soa.Media.Mp4.Apple;

namespace Obratia.Soa.Media.Mp4
{
	/// <summary>
	/// Data reference list.
	/// </summary>
	/// <remarks>
	/// <para>Each sample description entry is within a data reference.</para>
	/// <para>Each data reference atom contains a table of data references that the sample description that is in a given media
	/// can use to load media data. The Sample description links to the actual media data.</para>
	/// <para>This list can contain multiple kinds of data reference atoms, including URLs, Alias data and Handles. It
	/// can even include the data directly in the data reference atom but that is probably a bad idea (it is not used
	/// by QuickTime).</para>
	/// <para>In a movie, each media has its own data reference
	/// atom. In a movie fragment, a track fragment has no data reference (the only data source is in the movie itself). If
	/// fragments are derived from media levels, there would need to be multiple track fragments referring to the same
	/// media data, which may have different data references. Hence the use of "unknown data reference" for track
	/// fragments, and the inclusion of data reference atoms in the movie fragment as an option.</para>
	/// <para>This "unknown data reference" of all zeros is documented as being required, but QuickTime seems to be OK with
	/// the "self data reference" which contains a single empty URL atom.</para>
	/// </remarks>
	public class DataReferenceList : FullBox
	{
		/// <summary>
		/// Entries keep file order, which matters because references are addressed by index.
		/// </summary>
		private List<DataReference> entries;
		
		/// <summary>
		/// Build a list of data references.
		/// </summary>
		/// <param name="version">Version.</param>
		/// <param name="flags">Flags (currently unused).</param>
		public DataReferenceList(byte version, uint flags)
            : base(BoxType.dref, version, flags)
		{
			entries = new List<DataReference>();
		}

		/// <summary>
		/// Construct a data reference list from an existing position, size.
		/// </summary>
		/// <param name="position">Absolute position of box in the file.</param>
		/// <param name="size">Size of box, in bytes.</param>
		public DataReferenceList(long position, uint size)
            : base(position, size, BoxType.dref)
		{
			entries = new List<DataReference>();
		}
		
		/// <summary>
		/// Number of entries in the list.
		/// </summary>
		public int Count
		{
			get
			{
				return entries.Count;
			}
		}
		
		/// <summary>
		/// Access an entry in the list.
		/// </summary>
		public DataReference this[int index]
		{
			get
			{
				return entries[index];
			}
		}
		
		/// <summary>
		/// Add an item to the data reference list.
		/// </summary>
		/// <param name="item">Data reference entry to add.</param>
		public void Add(DataReference item)
		{
			entries.Add(item);
		}
		
		/// <summary>
		/// Size of box.
		/// </summary>
		/// <returns>Size of the box, including atom header and all sub-atoms.</returns>
		protected internal override uint GetSize()
		{
			uint size = base.GetSize();
			
            // The entry count is a 32-bit field ahead of the entries.
            size += sizeof(int);
            foreach (DataReference entry in entries)
            {
                size += entry.GetSize();
            }
			
			return size;
		}
		
		/// <summary>
		/// Read the box from either a file or a block of bytes.
		/// </summary>
		/// <param name="reader">Read from this reader.</param>
		public override void Read(BinaryReader reader)
		{
			base.Read(reader);
			
            int count = reader.ReadInt32();
			long remaining = GetNextPosition() - reader.BaseStream.Position;
			// Each entry needs at least a size and a type, 8 bytes. A negative count, or more
			// entries than could fit in the remaining bytes, is rejected before any allocation.
			if (count < 0 || (long)count * (sizeof(uint) + FourCharacterCode.Size) > remaining)
			{
				throw new InvalidDataException();
			}
			for (int i = 0; i < count; i++)
			{
				long pos = reader.BaseStream.Position;
				
				uint size = reader.ReadUInt32();
				BoxType type = (BoxType)FourCharacterCode.ReadUInt32(reader);
				DataReference entry;
				
				switch (type)
				{
					// A single data reference, most commonly used in
					// movie fragments where media data comes from the movie itself.
					case BoxType.url:
					{
						entry = new UrlDataReference(pos, size);
						break;
					}
					
					// A cios entry is parsed with the same layout as url.
					case BoxType.cios:
					{
						entry = new UrlDataReference(pos, size);
						break;
					}
                    
					case BoxType.alis:
					{
						entry = new Obratia.Soa.Media.Mp4.Apple.AliasDataReference(pos, size);
						break;
					}
					
					case BoxType.hndl:
					{
						entry = new Obratia.Soa.Media.Mp4.Apple.HandleDataReference(pos, size);
						break;
					}
                
					default:
					{
						// An unknown entry type aborts the whole read instead of being skipped,
						// because the entry count would no longer match.
						throw new NotSupportedException();
					}
				}
				
				// The entry reads its own header and body from just after its size and type.
				entry.Read(reader);
				entries.Add(entry);
			}
		}
		
		/// <summary>
		/// Write the box out to a file.
		/// </summary>
		/// <param name="writer">Write to this writer.</param>
		public override void Write(BinaryWriter writer)
		{
			base.Write(writer);
			
			// The count written always equals the entries actually written.
			writer.Write(entries.Count);
            foreach (DataReference entry in entries)
			{
			    entry.Write(writer);
			}
		}
	}
}
