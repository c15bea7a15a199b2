using System.IO;

using Obratia.Soa.Media.Mp4;

namespace Obratia.Soa.Media.Mp4.Apple
{
	/// <summary>
	/// A track's aperture mode (dimensions) characteristics box.
	/// </summary>
	public class TrackApertureDimensions : FullBox
	{
		/// <summary>
		/// Width and height are held in 16.16 fixed point, raw as stored in the file.
		/// </summary>
		private int width;
		private int height;
		
		/// <summary>
		/// Construct a track aperture mode box.
		/// </summary>
		/// <param name="type">Either clef, prof or enof.</param>
		public TrackApertureDimensions(BoxType type)
            : base(type, 0, 0)
		{
			this.width = 0;
			this.height = 0;
		}
		
		/// <summary>
		/// Construct a track aperture mode box from an existing position, size.
		/// </summary>
		/// <param name="position">Absolute position of box in the file.</param>
		/// <param name="size">Size of box, in bytes.</param>
		/// <param name="type">Either clef, prof or enof.</param>
		public TrackApertureDimensions(long position, uint size, BoxType type)
            : base(position, size, type)
        {
        }
		
		/// <summary>
		/// Width, in pixels.
		/// </summary>
		public int Width
		{
			get
			{
				// The shift drops the fraction: a stored 0x02800000 reads as 640, and any
				// fractional part is lost.
				return width >> 16;
			}
			set
			{
				// Values beyond 32767 overflow the shift and come out negative in the stored form.
				width = value << 16;
			}
		}
		
		/// <summary>
		/// Height, in pixels.
		/// </summary>
		public int Height
		{
			get
			{
				return height >> 16;
			}
			set
			{
				height = value << 16;
			}
		}
		
		/// <summary>
		/// Box size.
		/// </summary>
		/// <returns>Size of the box, including atom header and all sub-atoms.</returns>
		protected internal override uint GetSize()
		{
			uint size = base.GetSize();
			
			size += sizeof(int);
			size += sizeof(int);
			
			return size;
		}
		
		/// <summary>
		/// Read the box from either a file or a block of bytes.
		/// </summary>
		/// <param name="reader">Read from this reader.</param>
		public override void Read(BinaryReader reader)
		{
			base.Read(reader);
			
			width = reader.ReadInt32();
			height = reader.ReadInt32();
		}
		
		/// <summary>
		/// Write the box out to a file.
		/// </summary>
		/// <param name="writer">Write to this writer.</param>
		public override void Write(BinaryWriter writer)
		{
			base.Write(writer);
			
			writer.Write(width);
			writer.Write(height);
		}
	}
	
	/// <summary>
	/// A track's aperture mode box.
	/// </summary>
	public class TrackApertureMode : Box
	{
		/// <summary>
		/// Each of the three dimension boxes is optional when read and may be null.
		/// </summary>
		private TrackApertureDimensions clean;
		private TrackApertureDimensions production;
		private TrackApertureDimensions encoded;
		
		/// <summary>
		/// Construct a track aperture mode box.
		/// </summary>
		public TrackApertureMode()
            : base(BoxType.tapt)
		{
			// A new box starts with all three children at zero size, so it always writes clef,
			// prof and enof.
			this.clean = new TrackApertureDimensions(BoxType.clef);
			this.production = new TrackApertureDimensions(BoxType.prof);
			this.encoded = new TrackApertureDimensions(BoxType.enof);
		}
		
		/// <summary>
		/// Construct a track aperture mode box from an existing position, size.
		/// </summary>
		/// <param name="position">Absolute position of box in the file.</param>
		/// <param name="size">Size of box, in bytes.</param>
		public TrackApertureMode(long position, uint size)
            : base(position, size, BoxType.tapt)
		{
			// These remain null unless Read finds the matching child, so the dimension properties
			// can return null.
			this.clean = null;
			this.production = null;
			this.encoded = null;
		}

		/// <summary>
		/// Clean aperture width and height.
		/// </summary>
		/// <remarks>
		/// <para>Width and height, in pixels</para>
		/// <para>Specifies the cleaned aperture width and height</para>
		/// <para>The width and height are specified in pixels as 16.16 fixed point values.</para>
		/// </remarks>
		public TrackApertureDimensions CleanDimensions
		{
			get
			{
				return this.clean;
			}
		}

		/// <summary>
		/// Production aperture width and height.
		/// </summary>
		/// <remarks>
		/// <para>Specifies the width and height of the aperture that was used when images were captured or generated.</para>
		/// </remarks>
		public TrackApertureDimensions ProductionDimensions
		{
			get
			{
				return this.production;
			}
		}

		/// <summary>
		/// Encoded pixels width and height.
		/// </summary>
		/// <remarks>
		/// <para>Width and height, in pixels</para>
		/// <para>Specifies the width and height of the uncompressed pixel buffer that was used when the track was created.</para>
		/// <para>The width and height are specified in pixels as 16.16 fixed point values.</para>
		/// </remarks>
		public TrackApertureDimensions EncodedDimensions
		{
			get
			{
				return this.encoded;
			}
		}

		/// <summary>
		/// Box size.
		/// </summary>
		/// <returns>Size of the box, including atom header and all sub-atoms.</returns>
		protected internal override uint GetSize()
		{
			uint size = base.GetSize();
			
			if (null != clean)
            {
            size += clean.GetSize();
            }
			if (null != production)
            {
            size += production.GetSize();
            }
			if (null != encoded)
            {
            size += encoded.GetSize();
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
			
			// Children are read until the declared end of this box, in any order; a repeated type
			// replaces the earlier one.
			long position = reader.BaseStream.Position;
			long end = GetNextPosition();
			while (position < end)
			{
				uint size = reader.ReadUInt32();
				BoxType type = (BoxType)FourCharacterCode.ReadUInt32(reader);
				
				switch (type)
				{
					case BoxType.clef: // 0x636C6566, clean aperture width and height
					{
						clean = new TrackApertureDimensions(position, size, type);
						clean.Read(reader);
						break;
					}
					case BoxType.prof: // 0x70726f66, production aperture width and height
					{
						production = new TrackApertureDimensions(position, size, type);
						production.Read(reader);
						break;
					}
					case BoxType.enof: // 0x656E6F66, encoded pixels width and height
					{
						encoded = new TrackApertureDimensions(position, size, type);
						encoded.Read(reader);
						break;
					}
					default:
					{
						// Unknown children are skipped and dropped, so they are not written back.
						SkipBox.Skip(position, size, type, reader);
					}
					break;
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
			
			// Output order is clean, production, encoded, whatever order they were read in.
			if (null != clean)
            {
            clean.Write(writer);
            }
			if (null != production)
            {
            production.Write(writer);
            }
			if (null != encoded)
            {
            encoded.Write(writer);
            }
        }
	}
}
