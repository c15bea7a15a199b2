using System.IO;

namespace Obratia.Soa.Media.Mp4
{
	/// <summary>
	/// The media data box <c>mdat</c> contains the media sample data for an MP4 file
	/// </summary>
	public class MediaData : Box
	{
		private long size;

		/// <summary>
		/// Create a media data box with an undefined size
		/// </summary>
		public MediaData () : base (BoxType.mdat)
		{
			// Size 0 until SetSize is called; a 0 size field in the file means the box runs to end
			// of file.
			size = 0;
		}
		
		/// <summary>
		/// Create a box with the position and size of an existing box
		/// </summary>
		/// <param name="position">Position</param>
		/// <param name="size">Size</param>
		public  MediaData (long position, uint size) : base (position, size, BoxType.mdat)
		{
			this.size = size;
		}

		/// <summary>
		/// Get the size of this box
		/// </summary>
		/// <returns>Size</returns>
		internal protected override uint GetSize ()
		{
			// A size beyond 32 bits is reported as 1 so the 64-bit extended size is written
			// instead.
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
		/// Set the sized of this box
		/// </summary>
		/// <param name="size">Size</param>
		public void SetSize (long size)
		{
			this.size = size;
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
			// Sample data is not loaded; the reader seeks past it.
			reader.BaseStream.Seek (end, SeekOrigin.Begin);
		}

		/// <summary>
		/// Write a box to an output stream
		/// </summary>
		/// <param name="writer">Output stream</param>
		public override void Write (BinaryWriter writer)
		{
			// Only the header is written; the caller writes the sample data that follows, which
			// must total the size set by SetSize.
			base.Write (writer);
		}
	}
}
