using System.IO;

namespace Obratia.Soa.Media.Mp4
{
	/// <summary>
	/// Generic box to skip and discard data during parsing
	/// </summary>
	/// <remarks>
	/// This box is used internally during parsing to skip unrecognized box types.
	/// </remarks>
	public class SkipBox : Box
	{
		/// <summary>
		/// Only set by the size-only constructor; boxes created for skipping keep 0 here and rely
		/// on the base position and size.
		/// </summary>
		private long size;

		/// <summary>
		/// Skip unrecognized box data during parsing
		/// </summary>
		/// <param name="position">input offset of box size</param>
		/// <param name="size">box size</param>
		/// <param name="type">box type</param>
		/// <param name="reader">input stream</param>
		public static void Skip (long position, uint size, BoxType type, BinaryReader reader)
		{
			// The box is created only to read its header and seek past its contents; nothing is
			// kept.
			SkipBox box = new SkipBox (position, size, type);
			box.Read (reader);
		}

		/// <summary>
		/// Create a box with an undefined size
		/// </summary>
		/// <param name="size">skip box size</param>
		public SkipBox (long size) : base (BoxType.skip)
		{
			this.size = size;
		}

		/// <summary>
		/// Create a box with the position and size of an existing box
		/// </summary>
		/// <param name="position">Position</param>
		/// <param name="size">Size</param>
		/// <param name="type">Original box type</param>
		/// <remarks>This can be used to preserve the type of the unrecognized box so it doesn't need to be discovered again later.</remarks>
		public SkipBox (long position, uint size, BoxType type) : base (position, size, type)
		{
		}

		/// <summary>
		/// Get the size of this box
		/// </summary>
		/// <returns>Size</returns>
		internal protected override uint GetSize ()
		{
			// A size beyond 32 bits is reported as 1, which marks that the 64-bit extended size
			// follows in the header.
			if (size > uint.MaxValue) {
				return 1;
			}
			
			return (uint)size;
		}
		
		/// <summary>
		/// Get the extended size of this box
		/// </summary>
		/// <returns>Extended size</returns>
		internal protected override long GetExtendedSize ()
		{
			return size;
		}
		
		/// <summary>
		/// Read a box from an input stream
		/// </summary>
		/// <param name="reader">Input stream</param>
		public override void Read (BinaryReader reader)
		{
			base.Read (reader);
		
			// Skip box contents
			long end = GetNextPosition ();
			// Seeking to the declared end discards the contents without reading them.
			reader.BaseStream.Seek (end, SeekOrigin.Begin);
		}

		/// <summary>
		/// Write a box to an output stream
		/// </summary>
		/// <param name="writer">Output stream</param>
		public override void Write (BinaryWriter writer)
		{
			base.Write (writer);

			// Skip box contents
			long end = GetNextPosition ();
			// Writing only emits the header and then moves the stream past the contents, leaving
			// those bytes as they were.
			writer.BaseStream.Seek (end, SeekOrigin.Begin);
		}
	}
}
