using Obratia.Soa.Pipeline;
using Obratia.Soa.Media;

namespace Obratia.Soa.Pipeline
{
	/// <summary>
	/// Represents storage container that interleaves audio and video tracks.
	/// </summary>
	public abstract class InterleavedContainer : Container
	{
		/// <summary>
		/// Initializes a new instance of the InterleavedContainer class.
		/// </summary>
		public InterleavedContainer()
		{
		}

		#region GetStreams
		/// <summary>
		/// Gets the ReaderStream for a reader.
		/// </summary>
		/// <param name="reader">Reader.</param>
		/// <returns>Returns a ReaderStream.</returns>
		public ReaderStream GetReaderStream(Reader reader)
		{
			// Readers open the clip at its stored path without recomputing it, unlike writers.
			return storage.GetReaderStream(reader, reader.Clip.Path);
		}

		/// <summary>
		/// Gets the WriterStream for a writer.
		/// </summary>
		/// <param name="writer">Writer.</param>
		/// <returns>Returns a WriterStream.</returns>
		public WriterStream GetWriterStream(Writer writer)
		{
			// The clip path is set before the stream is opened, so the writer stream is created at
			// that path.
			SetClipPath(writer.Clip);
			// An interleaved container writes every essence type into one stream per clip.
			return GetWriterStream(writer, writer.Clip.Path, Obratia.Soa.Pipeline.StorageModel.EssenceType.All);
		}
		#endregion
	}
}
