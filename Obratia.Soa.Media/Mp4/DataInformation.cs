using System.IO;

namespace Obratia.Soa.Media.Mp4
{
	/// <summary>
	/// Data information container atom.
	/// </summary>
	/// <remarks>
	/// <para>In a movie, each media has its own data reference
	/// atom. In a movie fragment, a track fragment has no data reference (the only data source is in the movie itself). If
	/// fragments are derived from media levels, there would need to be multiple track fragments referring to the same
	/// media data, which may have different data references. Hence the use of "unknown data reference" for track
	/// fragments, and the inclusion of data reference atoms in the movie fragment as an option.</para>
	/// <para>This "unknown data reference" of all zeros is documented as being required, but QuickTime seems to be OK with
	/// the "self data reference" which contains a single empty URL atom.</para>
	/// </remarks>
	public class DataInformation : Box
	{
        /// <summary>
        /// This is null for a box read from a file until a dref child is found, so the count and
        /// accessors then throw.
        /// </summary>
        private DataReferenceList references;

        /// <summary>
        /// Construct a basic data information container.
        /// </summary>
        public DataInformation()
            : base(BoxType.dinf)
        {
			// A new container starts with an empty version-0 list.
			references = new DataReferenceList(0, 0);
        }

		/// <summary>
		/// Construct a data information container from an existing position, size.
		/// </summary>
		/// <param name="position">Absolute position of box in the file.</param>
		/// <param name="size">Size of box, in bytes.</param>
		public DataInformation(long position, uint size)
            : base(position, size, BoxType.dinf)
		{
			references = null;
		}
		
		/// <summary>
		/// The number of data references in this data information container.
		/// </summary>
		public int DataReferenceCount
		{
			get
			{
				return references.Count;
			}
		}

        /// <summary>
        /// Retrieve a data reference.
        /// </summary>
        /// <param name="index">Data reference index.</param>
        /// <returns>Data reference.</returns>
        public DataReference GetDataReference(int index)
        {
            return references[index];
        }
		
		/// <summary>
		/// Add a data reference to this container.
		/// </summary>
		/// <param name="item">Data reference.</param>
		public void AddDataReference(DataReference item)
		{
			references.Add(item);
		}
		
		/// <summary>
		/// Box size.
		/// </summary>
		/// <returns>Size of the box, including atom header and all sub-atoms.</returns>
		protected internal override uint GetSize()
		{
			uint size = base.GetSize();
			
            if (null != references)
            {
                size += references.GetSize();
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
			
			long position = reader.BaseStream.Position;
			long end = GetNextPosition();
			// Children are read until the declared end; a second dref replaces the first.
			while (position < end)
			{
				uint size = reader.ReadUInt32();
				BoxType type = (BoxType)FourCharacterCode.ReadUInt32(reader);
				
				switch (type)
				{
                    case BoxType.dref: // 0x64726566, data references
					{
						references = new DataReferenceList(position, size);
                        references.Read(reader);
						break;
					}
					
					default:
					{
						// Children other than dref are skipped and not kept.
						SkipBox.Skip(position, size, type, reader);
						break;
					}
				}
				
				position = reader.BaseStream.Position;
			}
		}
		
		/// <summary>
		/// Write the box out to a file.
		/// </summary>
		/// <param name="writer">Write to this writer.</param>
		public override void Write(BinaryWriter writer)
		{
			base.Write(writer);
			
            if (null != references)
            {
                references.Write(writer);
            }
		}
	}
}
