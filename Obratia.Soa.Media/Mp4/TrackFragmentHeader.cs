using System.IO;

namespace Obratia.Soa.Media.Mp4
{
	/// <summary>
	/// Track fragment header box.
	/// </summary>
	/// <remarks>
	/// <para>This box provides a reference to the sample information by track. The information for each track from
	/// which a fragment is derived is provided in a separate track fragment atom in the movie fragment.</para>
	/// <para>Each track fragment must be preceded by a track fragment header that identifies the track to which
	/// information in the header applies.</para>
	/// <para>Each missing optional field requires values from an internal default. The defaults are stored in the
	/// track header ('trak') and in the track extends atom ('trex'), in the movie atom ('moov').</para>
	/// </remarks>
	public class TrackFragmentHeader : FullBox
	{
		/// <summary>
		/// Each optional field is only read or written when its flag is set; otherwise it stays
		/// zero.
		/// </summary>
		private uint identifier;
		private long offset;
		private uint description;
		private uint duration;
		private uint size;
		private uint flags;

		/// <summary>
		/// Construct a track fragment header.
		/// </summary>
		public TrackFragmentHeader()
            : base(BoxType.tfhd, 0, 0)
		{
			// No initialization required.
		}
		
		/// <summary>
		/// Construct a track fragment header from an existing position, size.
		/// </summary>
		/// <param name="position">Absolute position of box in the file.</param>
		/// <param name="size">Size of box, in bytes.</param>
		public TrackFragmentHeader(long position, uint size)
            : base(position, size, BoxType.tfhd)
		{
		}
		
        /// <summary>
        /// True iff the base data offset is present.
        /// </summary>
		public bool BaseOffsetPresent
		{
			get
			{
                return GetFlag(0x000001);
			}
			set
			{
                SetFlag(0x000001, value);
			}
		}
		
        /// <summary>
        /// True iff the sample description index is present.
        /// </summary>
		public bool SampleDescriptionPresent
		{
			get
			{
                return GetFlag(0x000002);
			}
			set
			{
                SetFlag(0x000002, value);
			}
		}
		
        /// <summary>
        /// True iff the default sample duration is present.
        /// </summary>
		public bool SampleDurationPresent
		{
			get
			{
                return GetFlag(0x000008);
			}
			set
			{
                SetFlag(0x000008, value);
			}
		}
		
        /// <summary>
        /// True iff the default sample size is present.
        /// </summary>
		public bool SampleSizePresent
		{
			get
			{
                return GetFlag(0x000010);
			}
			set
			{
                SetFlag(0x000010, value);
			}
		}
		
        /// <summary>
        /// True if the default sample flags are present.
        /// </summary>
		public bool SampleFlagsPresent
		{
			get
			{
                return GetFlag(0x000020);
			}
			set
			{
                SetFlag(0x000020, value);
			}
		}
		
        /// <summary>
        /// True iff the duration is empty.
        /// </summary>
		public bool DurationIsEmpty
		{
			get
			{
                // This flag changes no field layout, so GetSize, Read and Write ignore it.
                return GetFlag(0x010000);
			}
			set
			{
                SetFlag(0x010000, value);
			}
		}
		
		/// <summary>
		/// Box size.
		/// </summary>
		/// <returns>Size of the box, including atom header and all sub-atoms.</returns>
		protected internal override uint GetSize()
		{
			uint size = base.GetSize();
			
			// The track identifier is always present; the optional fields follow it in flag-bit
			// order.
			size += sizeof(uint);
			
            if (BaseOffsetPresent)
            {
                // The base data offset takes 8 bytes; every other optional field takes 4.
                size += sizeof(long);
            }
            if (SampleDescriptionPresent)
            {
                size += sizeof(uint);
            }
            if (SampleDurationPresent)
            {
                size += sizeof(uint);
            }
            if (SampleSizePresent)
            {
                size += sizeof(uint);
            }
            if (SampleFlagsPresent)
            {
                size += sizeof(uint);
            }
			
			return size;
		}
		
		/// <summary>
		/// Read the box from either a file or a block of bytes.
		/// </summary>
		/// <param name="reader">Read from this reader.</param>
		public override void Read(BinaryReader reader)
		{
			// The base read must come first so the flags are known before the optional fields.
			base.Read(reader);
			
			identifier = reader.ReadUInt32();

            if (BaseOffsetPresent)
            {
        	    offset = reader.ReadInt64();
            }
            if (SampleDescriptionPresent)
            {
        	    description = reader.ReadUInt32();
            }
            if (SampleDurationPresent)
            {
        	    duration = reader.ReadUInt32();
            }
            if (SampleSizePresent)
            {
        	    size = reader.ReadUInt32();
            }
            if (SampleFlagsPresent)
            {
        	    flags = reader.ReadUInt32();
            }
		}
		
		/// <summary>
		/// Write the box out to a file.
		/// </summary>
		/// <param name="writer">Write to this writer.</param>
		public override void Write(BinaryWriter writer)
		{
			base.Write(writer);
			
        	writer.Write(identifier);

            if (BaseOffsetPresent)
            {
        	    writer.Write(offset);
            }
            if (SampleDescriptionPresent)
            {
        	    writer.Write(description);
            }
            if (SampleDurationPresent)
            {
        	    writer.Write(duration);
            }
            if (SampleSizePresent)
            {
        	    writer.Write(size);
            }
            if (SampleFlagsPresent)
            {
        	    writer.Write(flags);
            }
		}
	}
}
