using System.IO;

namespace Obratia.Soa.Media.Mp4.Apple
{
	/// <summary>
	/// Track load settings box.
	/// </summary>
	public class TrackLoadSettings : Box
	{
		/// <summary>
		/// The four fields are written as four 32-bit words in this order, and Read expects the
		/// same order.
		/// </summary>
		private uint start;
		private uint duration;
		private PreloadFlags flags;
		private DefaultHints hints;

		/// <summary>
		/// Construct a track load settings box.
		/// </summary>
		public TrackLoadSettings()
            : base(BoxType.load)
		{
			start = 0;
			duration = 0;
			flags = (PreloadFlags)0;
			hints = (DefaultHints)0;
		}
		
		/// <summary>
		/// Construct a track load settings box from an existing position, size.
		/// </summary>
		/// <param name="position">Absolute position of box in the file.</param>
		/// <param name="size">Size of box, in bytes.</param>
		public TrackLoadSettings(long position, uint size)
            : base(position, size, BoxType.load)
        {
        }
		
		/// <summary>
		/// Start time in movie's time scale.
		/// </summary>
		public uint StartTime
		{
			get
			{
				return this.start;
			}
			set
			{
				this.start = value;
			}
		}
		
		/// <summary>
		/// Duration in movie's time scale.
		/// </summary>
		public uint Duration
		{
			get
			{
				return this.duration;
			}
			set
			{
				this.duration = value;
			}
		}
		
		/// <summary>
		/// Preload flags.
		/// </summary>
		public PreloadFlags PreloadFlags
		{
			get
			{
				return this.flags;
			}
			set
			{
				this.flags = value;
			}
		}
		
		/// <summary>
        /// Default hints.
		/// </summary>
		public DefaultHints DefaultHints
		{
			get
			{
				return this.hints;
			}
			set
			{
				this.hints = value;
			}
		}
		
		/// <summary>
		/// Box size.
		/// </summary>
		/// <returns>Size of the box, including atom header and all sub-atoms.</returns>
		protected internal override uint GetSize()
		{
			// Four 32-bit fields give a fixed payload of 16 bytes after the header.
			uint size = base.GetSize();
			
			size += sizeof(uint);
			size += sizeof(uint);
			size += sizeof(uint);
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
			
			start = reader.ReadUInt32();
			duration = reader.ReadUInt32();
			flags = (PreloadFlags)reader.ReadUInt32();
			hints = (DefaultHints)reader.ReadUInt32();
		}
		
		/// <summary>
		/// Write the box out to a file.
		/// </summary>
		/// <param name="writer">Write to this writer.</param>
		public override void Write(BinaryWriter writer)
		{
			base.Write(writer);
			
			writer.Write(start);
			writer.Write(duration);
			writer.Write((uint)flags);
			writer.Write((uint)hints);
		}
	}
}
