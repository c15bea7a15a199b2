using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace Obratia.Soa.Media.Avi
{
	/// <summary>
	/// Represents a Chunk in an AVI stream.
	/// </summary>    
	public class Chunk
	{
		private long position;
		private uint size;
		private ChunkType type;

		/// <summary>
		/// This chunk represents a parent.
		/// </summary>
		public Chunk(ChunkType type)
		{
			// A position of -1 marks a chunk that has not yet been read or written.
			this.position = -1;
			this.size = 0;
			this.type = type;
		}

		public Chunk(long position, uint size, ChunkType type)
		{
			this.position = position;
			this.size = size;
			this.type = type;
		}

		public Chunk(long position, Chunk chunk)
		{
			this.position = position;
			this.size = chunk.size;
			this.type = chunk.type;
		}

		/// <summary>
		/// Position of the Chunk in the read stream.
		/// </summary>
		public long Position
		{
			get { return position; }
		}

		/// <summary>
		/// Size of the chunk.
		/// </summary>
		public uint Size
		{
			get { return this.size; }
		}


		/// <summary>
		/// Four character code used to identify chunk type.
		/// </summary>
		public ChunkType Type
		{
			get { return type; }
			protected set { this.type = value; }
		}

		/// <summary>
		/// RIFF chunks are word-aligned, so an odd size rounds up. For example, a size of 7
		/// advances by 8. A size of 0 falls back to the bare header size.
		/// </summary>
		protected long GetNextPosition()
		{
			long size = this.size;
			if (this.size == 0)
			{
				//Accounting for the un-initialized chunk header size.
				size = sizeof(UInt32) + Marshal.SizeOf(typeof(FourCharacterCode));
			}

			//Adjust for pad byte.
			if ((size & 1) == 1)
			{
				size++;
			}

			return position + size;
		}

		public virtual void Read(BinaryReader reader)
		{
			if (this.size == 0)
			{
				return;
			}

			System.Diagnostics.Trace.WriteLineIf(Namespace.TraceVerbose, string.Format("type: {0}, size: {1}", type, size), "Chunk.Read");
		}

		protected internal virtual uint GetSize()
		{
			// The base size is just the header: a 4-byte size plus the four-character code.
			uint size = sizeof(UInt32) + (uint)Marshal.SizeOf(typeof(FourCharacterCode));

			return size;
		}

		public virtual void Write(BinaryWriter writer)
		{
			// The position is recorded before the header is written, so it points at this chunk's
			// start.
			this.position = writer.BaseStream.Position;
			size = GetSize();

			//Write the header
			writer.Write(size);
			writer.Write(FourCharacterCode.ToByteArray((uint)this.type));
		}
	}

	/// <summary>
	/// A chunk that contains other chunks.
	/// </summary>
	public class List : Chunk
	{
		private ListFourCC fourCC;
		private List<Chunk> chunks = new List<Chunk>();
    
		public List(long position, uint size, ChunkType type) : base(position, size, type)
		{
			// Only RIFF and LIST chunks can contain other chunks.
			if (this.Type != ChunkType.RIFF && this.Type != ChunkType.LIST)
			{
				throw new ArgumentOutOfRangeException("Chunk type must be RIFF or LIST");
			}
		}

		/// <summary>
		/// Reads the list type of a section of riff data.
		/// </summary>
		public override void Read(BinaryReader reader)
		{
			base.Read(reader);
			// The list type follows directly after the chunk header.
			this.fourCC = (ListFourCC)reader.ReadUInt32();
		}
	}
}
