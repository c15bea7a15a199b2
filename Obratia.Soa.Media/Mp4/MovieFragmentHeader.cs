using System.IO;

namespace Obratia.Soa.Media.Mp4
{
	/// <summary>
	/// Movie fragment header box.
	/// </summary>
	/// <remarks>
	/// <para>The movie fragment header specifies the sequence number of the related movie fragment.</para>
	/// </remarks>
	public class MovieFragmentHeader : FullBox
	{
		/// <summary>
		/// The sequence number is fixed at construction or by Read; it has no setter.
		/// </summary>
		private uint sequence;
		
		/// <summary>
		/// Construct a movie fragment header.
		/// </summary>
		/// <param name="sequence">Sequence number of the associated movie fragment.</param>
		public MovieFragmentHeader(uint sequence)
            : base(BoxType.mfhd, 0, 0)
		{
			this.sequence = sequence;
		}
		
		/// <summary>
		/// Construct a movie fragment header from an existing position, size.
		/// </summary>
		/// <param name="position">Absolute position of box in the file.</param>
		/// <param name="size">Size of box, in bytes.</param>
		public MovieFragmentHeader(long position, uint size)
            : base(position, size, BoxType.mfhd)
        {
        }

        /// <summary>
        /// Sequence number of the associated movie fragment.
        /// </summary>
        public uint Sequence 
        {
            get 
            {
                return sequence; 
            }
		}
		
		/// <summary>
		/// Box size.
		/// </summary>
		/// <returns>Size of the box, including atom header and all sub-atoms.</returns>
		protected internal override uint GetSize()
		{
			uint size = base.GetSize();
			
			// The payload is one 32-bit sequence number after the full-box header.
			size += sizeof(uint);
			
			return size;
		}
		
		/// <summary>
		/// Read the box from either a file or a block of bytes.
		/// </summary>
		/// <param name="reader">Read from this reader.</param>
		public override void Read(BinaryReader reader)
		{
			base.Read(reader);
			
			sequence = reader.ReadUInt32();
		}
		
		/// <summary>
		/// Write the box out to a file.
		/// </summary>
		/// <param name="writer">Write to this writer.</param>
		public override void Write(BinaryWriter writer)
		{
			base.Write(writer);
			
			writer.Write(sequence);
		}
	}
}
