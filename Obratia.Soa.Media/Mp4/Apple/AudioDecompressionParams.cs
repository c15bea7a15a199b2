using System.IO;

namespace Obratia.Soa.Media.Mp4.Apple
{
	/// <summary>
	/// Audio decompression settings box.
	/// </summary>
	public class AudioDecompressionParams : Box
	{
		/// <summary>
		/// Each child box is optional and stays null until seen when a box is read from a file;
		/// size and write skip any that are null.
		/// </summary>
		private Format format;
		private Endian endian;
		private Terminator terminator;

		/// <summary>
		/// Construct an audio decompression settings box.
		/// </summary>
		/// <param name="format">Audio compression type format.</param>
		/// <param name="little">True iff the audio data is little-endian.</param>
		public AudioDecompressionParams(AudioFormat format, bool little)
            : base(BoxType.wave)
        {
			// A box built from scratch always carries all three children, so its accessors never
			// meet a null child.
			this.format = new Format(format);
			this.endian = new Endian(little);
			this.terminator = new Terminator();
		}
		
		/// <summary>
		/// Construct an audio decompression settings box from an existing position, size.
		/// </summary>
		/// <param name="position">Absolute position of box in the file.</param>
		/// <param name="size">Size of box, in bytes.</param>
		public AudioDecompressionParams(long position, uint size)
            : base(position, size, BoxType.wave)
		{
			// Children are filled in by Read, so AudioFormat and LittleEndian throw on a read box
			// that had no frma or enda child.
			format = null;
			endian = null;
			terminator = null;
		}
		
		/// <summary>
		/// Audio compression type.
		/// </summary>
		public AudioFormat AudioFormat
		{
			get
			{
				return format.AudioFormat;
			}
			set
			{
				format.AudioFormat = value;
			}
		}

		/// <summary>
		/// True iff there is an endian box.
		/// </summary>
		public bool HasEndian
		{
			get
			{
				return (null != endian);
			}
		}

		/// <summary>
		/// Little-endian multi-byte fields (otherwise big-endian).
		/// </summary>
		public bool LittleEndian
		{
			get
			{
				return endian.LittleEndian;
			}
			set
			{
				endian.LittleEndian = value;
			}
		}

		/// <summary>
		/// Box size.
		/// </summary>
		/// <returns>Size of the box, including atom header and all sub-atoms.</returns>
		protected internal override uint GetSize()
		{
			// The total is the header plus only the children that exist, which keeps it equal to
			// the bytes Write emits.
			uint size = base.GetSize();

			if (null != format)
			{
				size += format.GetSize();
			}

			if (null != endian)
			{
				size += endian.GetSize();
			}

			if (null != terminator)
			{
				size += terminator.GetSize();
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
			
			// Children are walked until the declared end of this box; each branch must leave the
			// stream at the next child's start.
			long position = reader.BaseStream.Position;
			long end = GetNextPosition();
			while (position < end)
			{
				uint size = reader.ReadUInt32();
				BoxType type = (BoxType)FourCharacterCode.ReadUInt32(reader);
				
				switch (type)
				{
					case BoxType.frma: // 0x6672 6D61
					{
						format = new Format(position, size);
						format.Read(reader);
						break;
					}
					case BoxType.enda: // 0x656E6461
					{
						endian = new Endian(position, size);
						endian.Read(reader);
						break;
					}
					// A zero type marks the terminator; it is parsed as an ordinary empty box.
					case BoxType.Zero: // 00 00 00 00
					{
						terminator = new Terminator(position, size);
						terminator.Read(reader);
						break;
					}
					default:
					{						
						// Unknown children are passed over rather than rejected, and are not kept,
						// so they are lost on write.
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

			// Write order is format, endian, terminator, so the terminator comes last however the
			// children were read.
			if (null != format)
			{
				format.Write(writer);
			}

			if (null != endian)
			{
				endian.Write(writer);
			}

			if (null != terminator)
			{
				terminator.Write(writer);
			}
		}

		/// <summary>
		/// Compression type format atom which provides the format of the raw data. 
		/// </summary>
		public class Format : Box
		{
			private FourCharacterCode format;

			/// <summary>
			/// Construct a format box.
			/// </summary>
			/// <param name="format">Audio compression type format.</param>
			public Format(AudioFormat format)
                : base(BoxType.frma)
			{
				this.format = new FourCharacterCode((uint)format);
			}

			/// <summary>
			/// Construct a format box from an existing position, size.
			/// </summary>
			/// <param name="position">Absolute position of box in the file.</param>
			/// <param name="size">Size of box, in bytes.</param>
			public Format(long position, uint size)
                : base(position, size, BoxType.frma)
			{
			}

			/// <summary>
			/// Audio compression type format.
			/// </summary>
			public AudioFormat AudioFormat
			{
				get
				{
					return (AudioFormat)format.Value;
				}
				set
				{
					format = new FourCharacterCode((uint)value);
				}
			}
			
			/// <summary>
		    /// Box size.
			/// </summary>
			/// <returns>Size of the box, including atom header and all sub-atoms.</returns>
			protected internal override uint GetSize()
			{
				uint size = base.GetSize();
				
				size += FourCharacterCode.Size;
				
				return size;
			}
			
			/// <summary>
			/// Read the box from either a file or a block of bytes.
			/// </summary>
			/// <param name="reader">Read from this reader.</param>
			public override void Read(BinaryReader reader)
			{
				base.Read(reader);
				
				// The code is read into the existing object, so this needs the field set before
				// Read is called.
				format.Read(reader);
			}
			
			/// <summary>
			/// Write the box out to a file.
			/// </summary>
			/// <param name="writer">Write to this writer.</param>
			public override void Write(BinaryWriter writer)
			{
				base.Write(writer);

				format.Write(writer);
			}
		}
		
		/// <summary>
		/// Indicates whether a big- or little-endian format was used for the audio stream.
		/// </summary>
		public class Endian : Box
		{
			private ushort order;

			/// <summary>
			/// Construct an endian box.
			/// </summary>
			/// <param name="little">True iff the audio data is little-endian.</param>
			public Endian(bool little)
                : base(BoxType.enda)
			{
				// Any non-zero value reads back as little-endian; only 0 and 1 are ever written.
				order = little ? (ushort)0x01 : (ushort)0x00;
			}
			
			/// <summary>
			/// Construct an endian box from an existing position, size.
			/// </summary>
			/// <param name="position">Absolute position of box in the file.</param>
			/// <param name="size">Size of box, in bytes.</param>
			public Endian(long position, uint size)
                : base(position, size, BoxType.enda)
			{
			}

			/// <summary>
			/// Audio data is little-endian (otherwise big-endian).
			/// </summary>
			public bool LittleEndian
			{
				get
				{
					return (0 != order);
				}
				set
				{
					order = (ushort)(value ? 0x01 : 0x00);
				}
			}
			
			/// <summary>
			/// Box size.
			/// </summary>
			/// <returns>Size of the box, including atom header and all sub-atoms.</returns>
			protected internal override uint GetSize()
			{
				uint size = base.GetSize();
				
				// The endian flag is a 16-bit field, so the box is the header plus two bytes.
				size += sizeof(ushort);
				
				return size;
			}
			
			/// <summary>
			/// Read the box from either a file or a block of bytes.
			/// </summary>
			/// <param name="reader">Read from this reader.</param>
			public override void Read(BinaryReader reader)
			{
				base.Read(reader);
				
				order = reader.ReadUInt16();
			}
			
			/// <summary>
			/// Write the box out to a file.
			/// </summary>
			/// <param name="writer">Write to this writer.</param>
			public override void Write(BinaryWriter writer)
			{
				base.Write(writer);

				writer.Write(order);
			}
		}
		
		/// <summary>
		/// Indicates the end of the sample description container atom.
		/// </summary>
		public class Terminator : Box
		{
			/// <summary>
			/// Construct a terminator.
			/// </summary>
			public Terminator()
                : base(BoxType.Zero)
            {
            }
			
			/// <summary>
			/// Construct a terminator from a position and size.
			/// </summary>
			/// <param name="position">Position of box in a file.</param>
			/// <param name="size">Size of the box in a file.</param>
			public Terminator(long position, uint size)
                : base(position, size, BoxType.Zero)
            {
            }
		}
	}
}
