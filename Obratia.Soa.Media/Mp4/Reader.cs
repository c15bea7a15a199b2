using System.IO;

using Obratia.Soa.IO;

namespace Obratia.Soa.Media.Mp4
{
	/// <summary>
	/// Reader for Soa.Mp4.File
	/// </summary>
	public class Reader
	{
		private FileType ftyp;
		private Movie moov;

		/// <summary>
		/// Create a new reader for a file
		/// </summary>
		public Reader ()
		{
		}

		/// <summary>
		/// File type of file read
		/// </summary>
		/// <remarks>
		/// Valid only if <c>ReadFileType</c> returns successfully.
		/// </remarks>
		public FileType FileType {
			get {
				return ftyp;
			}
		}

		/// <summary>
		/// Movie of file read
		/// </summary>
		/// <remarks>
		/// Valid only if <c>ReadMovie</c> returns successfully.
		/// </remarks>
		public Movie Movie {
			get {
				return moov;
			}
		}

		/// <summary>
		/// Read the file type box from an input stream
		/// </summary>
		/// <param name="stream">Input stream</param>
		/// <returns>File type</returns>
		public FileType ReadFileType (Stream stream)
		{
			// Box fields are big-endian, so the reader is built with that byte order.
			System.IO.BinaryReader reader = new Soa.IO.BinaryReader (stream, ByteOrder.BigEndian);
			
			// read boxes until end of file
			while (true) {
				long position = stream.Position;
				uint size = reader.ReadUInt32 ();
				BoxType type = (BoxType)FourCharacterCode.ReadUInt32 (reader);
				// A zero size ends the search, so a box that runs to end of file is never examined
				// and null is returned.
				if (size == 0) {
					break;
				}
				
				// handle file type box
				if (type == BoxType.ftyp) {
					// The first ftyp found is returned; any boxes before it are skipped.
					ftyp = new FileType (position, size);
					ftyp.Read (reader);
					return ftyp;
				}
				
				SkipBox.Skip (position, size, type, reader);
			}
			
			return null;
		}

		/// <summary>
		/// Read the movie box from an input stream
		/// </summary>
		/// <param name="stream">Input stream</param>
		/// <returns>Movie</returns>
		public Movie ReadMovie (Stream stream)
		{
			System.IO.BinaryReader reader = new Soa.IO.BinaryReader (stream, ByteOrder.BigEndian);
			
			// read boxes until end of file
			while (true) {
				long position = stream.Position;
				uint size = reader.ReadUInt32 ();
				BoxType type = (BoxType)FourCharacterCode.ReadUInt32 (reader);
				if (size == 0) {
					break;
				}
				
				// handle movie box
				if (type == BoxType.moov) {
					// Boxes before moov, such as mdat, are skipped by seeking, so moov may sit
					// anywhere before a zero-sized box.
					moov = new Movie (position, size);
					moov.Read (reader);
					return moov;
				}
				
				SkipBox.Skip (position, size, type, reader);
			}
			
			return null;
		}

		/// <summary>
		/// Read the next movie fragment box from an input stream
		/// </summary>
		/// <param name="stream">Input stream</param>
		/// <returns>Movie fragment</returns>
		public MovieFragment ReadMovieFragment (Stream stream)
		{
			System.IO.BinaryReader reader = new Soa.IO.BinaryReader (stream, ByteOrder.BigEndian);
			
			// reader boxes until the next moof is found
			while (true) {
				long position = stream.Position;
				if (position >= stream.Length) {
					break;
				}
				uint size = reader.ReadUInt32 ();
				BoxType type = (BoxType)FourCharacterCode.ReadUInt32 (reader);
				if (size == 0) {
					break;
				}
				
				// handle movie fragment box
				if (type == BoxType.moof) {
					// Each call continues from the current stream position, so repeated calls
					// return successive fragments.
					MovieFragment moof = new MovieFragment (position, size);
					moof.Read (reader);
					return moof;
				}
				
				// Boxes between fragments, such as mdat, are skipped by their declared size.
				SkipBox.Skip (position, size, type, reader);
			}
			
			return null;
		}
	}
}
