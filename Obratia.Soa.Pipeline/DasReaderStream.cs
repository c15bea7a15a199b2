using Obratia.Soa.Media;
using System;
using System.IO;

namespace Obratia.Soa.Pipeline
{
  public partial class DirectAttachedStorage
  {
    /** <summary>DAS reader stream</summary>
     * 
     * <remarks>
     * It is assumed that the associated reader is set up to read a video or audio clip
     * using the pipeline resource reader scheme for fast asset transfer. This stream
     * reads the clip's file directly and reports the reading progress to the reader.
     * </remarks>
     * 
     * <see cref="ReaderStream">ReaderStream Class</see>
     * 
     * */
    public class DasReaderStream : ReaderStream, IDisposable
    {
        /// <summary>
        /// Opened for reading with FileShare.ReadWrite, so a clip still held open for writing can
        /// be read while it is being written.
        /// </summary>
        FileStream stream;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="reader">
        /// The corresponding container reader instance
        /// </param>
        public DasReaderStream(Reader reader)
            : this(reader, reader.Clip.Path)
        {
        }

        /// <summary>
        /// Constructor for a given file.
        /// </summary>
        public DasReaderStream(Reader reader, string path)
            : base(reader)
        {
            // SequentialScan tells Windows the file is read front to back, which favours cache
            // read-ahead. Seeking still works but gains nothing from the hint.
            stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 8192, FileOptions.SequentialScan);
            // The reader is told only after the file has opened. If the constructor throws, no
            // open or close notification is sent.
            OnReaderOpen();
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~DasReaderStream()
        {
            Dispose();
        }

        /// <summary>
        /// Dispose the underlying stream if active
        /// </summary>
        /// <remarks>
        /// This is called by both the client IDisposable framework and also the destructor.
        /// </remarks>
        public void Dispose()
        {
            // Dispose closes the file but does not call OnReaderClosed; only Close notifies the
            // reader.
            if (stream != null)
            {
                stream.Close();
            }
            // No finalizer run is needed once the file is closed. FileStream accepts a repeated
            // Close, so Dispose after Close does not throw.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The length of the stream
        /// </summary>
        /// <remarks>
        /// The length of the underlying stream
        /// </remarks>
        public override long Length
        {
            get { return stream.Length; }
        }

        /// <summary>
        /// Set the length of the stream. Not supported.
        /// </summary>
        /// <remarks>
        /// Throws a NotSupportedException, not supported by this stream.
        /// </remarks>
        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Whether the stream supports read operations
        /// </summary>
        /// <remarks>
        /// Returns true as this stream supports read operations.
        /// </remarks>
        public override bool CanRead
        {
            get { return true; }
        }

        /// <summary>
        /// Whether the stream supports write operations, not supported.
        /// </summary>
        /// <remarks>
        /// Returns false as this stream does not support write operations.
        /// </remarks>
        public override bool CanWrite
        {
            get { return false; }
        }

        /// <summary>
        /// Whether the stream supports seek operations
        /// </summary>
        /// <remarks>
        /// Returns true as this stream supports seek operations.
        /// </remarks>
        public override bool CanSeek
        {
            get { return true; }
        }

        /// <summary>
        /// Whether the stream supports time-out operations
        /// </summary>
        /// <remarks>
        /// Returns the underlying stream's time-out status.
        /// </remarks>
        public override bool CanTimeout
        {
            get { return stream.CanTimeout; }
        }

        /// <summary>
        /// The current position of the stream
        /// </summary>
        /// <remarks>
        /// Obtains the position from the underlying stream.
        /// </remarks>
        public override long Position
        {
            get
            {
                return stream.Position;
            }
            set
            {
                stream.Position = value;
            }
        }

        /// <summary>
        /// Seek operation
        /// </summary>
        /// <remarks>
        /// Delegates to the underlying stream's seek operation.
        /// </remarks>
        public override long Seek(long offset, SeekOrigin origin)
        {
            return stream.Seek(offset, origin);
        }

        /// <summary>
        /// The read operation. 
        /// </summary>
        /// <remarks>
        /// Delegates the read operation to the underlying stream. 
        /// 
        /// This also checks the position of the stream after the read operation and triggers the 
        /// reader's OnReaderProgress with the new stream position.
        /// </remarks>
        public override int Read(byte[] buffer, int offset, int count)
        {
            // Progress is reported after every read, even a zero-byte read at end of file. It
            // carries the absolute file position, not the number of bytes read.
            int operation = stream.Read(buffer, offset, count);
            OnReaderProgress(Position);
            return operation;
        }

        /// <summary>
        /// The write operation. Not supported.
        /// </summary>
        /// <remarks>
        /// Throws a NotSupportedException, not supported by this stream.
        /// 
        /// Use a WriterStream for write operations.
        /// </remarks>
        /// <see cref="WriterStream">WriterStream Class</see>
        public override void Write(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Flush to disk. 
        /// </summary>
        /// <remarks>
        /// Delegates the flush operation to the underlying stream.
        /// </remarks>
        public override void Flush()
        {
            stream.Flush();
        }

        /// <summary>
        /// Close the stream. 
        /// </summary>
        /// <remarks>
        /// Closes the underlying stream and triggers the reader's OnReaderClosed method.
        /// </remarks>
        public override void Close()
        {
            // The finally block notifies the reader even if closing the file throws; the exception
            // still reaches the caller.
            try
            {
                stream.Close();
            }
            finally
            {
                OnReaderClosed();
            }
        }
    }
  }
}
