using System;
using System.IO;

namespace Obratia.Soa.Pipeline
{
    /** <summary>SAN Writer Stream</summary>
     * 
     * <remarks>
     * The SAN Writer Stream is designed for SAN disk storage. Written data is kept
     * in a container buffer and committed to disk in chunks.
     * </remarks>
     * 
     * <see cref="WriterStream">Writer Stream Class</see>
     * 
     * */
    public class SanWriterStream : WriterStream, IDisposable
    {
        FileStream stream;

        /// <summary>
        /// position is the logical write position, and length is the highest position written so
        /// far. Length reports the latter, not the file size.
        /// </summary>
        long position = 0;
        long length = 0;

        Container.FileIOBuffer buffer;
        /// <summary>
        /// File offset up to which ring data has been written to disk. Byte n is held at ring index
        /// n % Buffer.Length until it is committed.
        /// </summary>
        long offset = 0;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="writer">
        /// The corresponding container writer instance
        /// </param>
        /// <param name="fileOptions">
        /// The file IO options required for SAN storage
        /// </param>
        /// <param name="buffer">
        /// The container buffer to be used for intermediate storage
        /// </param>
        public SanWriterStream(Writer writer, FileOptions fileOptions, Container.FileIOBuffer buffer)
            : base(writer)
        {
            // FileMode.Create truncates an existing file, and FileShare.Read lets readers open the
            // clip while it is being written. The file options come from the caller.
            stream = new FileStream(writer.Clip.Path, FileMode.Create, FileAccess.ReadWrite, FileShare.Read, 8192, fileOptions);
            this.buffer = buffer;

            OnWriterOpened();
        }

        /// <summary>
        /// Destructor. 
        /// </summary>
        ~SanWriterStream()
        {
            Dispose();
        }

        /// <summary>
        /// Dispose of platform resources
        /// </summary>
        public void Dispose()
        {
            // Dispose closes the stream as Close does, writing data still held in the ring and
            // releasing the buffer; after Close there is nothing left to do.
            if (stream != null)
            {
                Close();
            }
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Whether the stream supports read operations. Not supported.
        /// </summary>
        public override bool CanRead
        {
            get { return false; }
        }

        /// <summary>
        /// Whether the stream supports write operations
        /// </summary>
        public override bool CanWrite
        {
            get { return true; }
        }

        /// <summary>
        /// Whether the stream supports seek operations
        /// </summary>
        /// <remarks>
        /// Returns true as seeking is supported.
        /// </remarks>
        public override bool CanSeek
        {
            get { return true; }
        }

        /// <summary>
        /// Whether the stream supports timeout operations
        /// </summary>
        public override bool CanTimeout
        {
            get { return stream.CanTimeout; }
        }

        /// <summary>
        /// The underlying position of the stream.
        /// </summary>
        public override long Position
        {
            get { return position; }
            set { position = value; }
        }

        /// <summary>
        /// The underlying length of the stream
        /// </summary>
        public override long Length
        {
            get { return length; }
        }

        /// <summary>
        /// Set the length of the stream. 
        /// </summary>
        /// <remarks>
        /// Requests the underlying stream to set its length. 
        /// </remarks>
        public override void SetLength(long value)
        {
            // Only the file size changes; the tracked length and the ring are untouched.
            stream.SetLength(value);
        }

        /// <summary>
        /// Relocate the position of the stream
        /// </summary>
        public override long Seek(long offset, SeekOrigin origin)
        {
            switch (origin)
            {
                case SeekOrigin.Begin:
                    position = offset;
                    break;
                case SeekOrigin.Current:
                    position += offset;
                    break;
                case SeekOrigin.End:
                    position = length + offset;
                    break;
                default:
                    throw new NotSupportedException();
            }

            // A seek more than one ring length past the committed offset restarts the window at
            // position. The file is moved there, and nothing in between is written from the ring.
            if (position > this.offset + buffer.Buffer.Length)
            {
                stream.Seek(position, SeekOrigin.Begin);

                this.offset = position;
            }

            return position;
        }

        /// <summary>
        /// Perform read operation. Not supported.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Perform write operation
        /// </summary>
        public override void Write(byte[] buffer, int offset, int count)
        {
            if (offset < 0 || offset + count > buffer.Length)
            {
                throw new ArgumentOutOfRangeException();
            }
            // Data must land in the uncommitted window, which runs from offset up to one ring
            // length ahead, exclusive. A write before offset or past the window throws, since it
            // would otherwise land on bytes already on disk or not yet committed.
            if (position < this.offset || position + count > this.offset + this.buffer.Buffer.Length)
            {
                throw new ArgumentOutOfRangeException();
            }

            while (count > 0)
            {
                int bp = (int)(position % this.buffer.Buffer.Length);
                int bool_length = this.buffer.Buffer.Length - bp;

                if (bool_length > count)
                {
                    bool_length = count;
                }

                System.Buffer.BlockCopy(buffer, offset, this.buffer.Buffer, bp, bool_length);

                position += bool_length;
                count -= bool_length;
                offset += bool_length;
            }

            if (position > length)
            {
                length = position;
            }

            // Progress reports the high-water length, not the current position.
            OnWriterProgress(length);
        }

        /// <summary>
        /// Commit the position of the stream
        /// </summary>
        /// <remarks>
        /// This is used by the SAN storage method to commit buffered pages in chunks
        /// to disk. The commit position is the position up to which the writer has
        /// initiated transfers.
        /// </remarks>
        public override void Commit(long position)
        {
            // Bytes before offset are already on disk and cannot be committed again. A position
            // past length is clamped to length.
            if (position < offset)
            {
                throw new ArgumentOutOfRangeException();
            }

            if (position > length)
            {
                position = length;
            }

            // Only whole 2 MiB chunks go to disk here. For example, with offset 0 and length
            // 5,000,000, committing 5,000,000 writes chunks at 0 and 2,097,152 and leaves offset
            // at 4,194,304. The remaining 805,696 bytes wait for a later Commit or Close.
            while (position >= offset + 2097152)
            {
                int bp = (int)(offset % buffer.Buffer.Length);

                // Each chunk is written from one contiguous stretch of the ring, so it must not
                // cross the ring's end. offset advances by 2,097,152 bytes, so the amount written
                // must match that for the file and the ring to stay in step.
                stream.Write(buffer.Buffer, bp, BufferSize);

                offset += 2097152;
            }
        }

        /// <summary>
        /// Flush the output to disk
        /// </summary>
        /// <remarks>
        /// Performs a flush of the underlying stream.
        /// </remarks>
        public override void Flush()
        {
            stream.Flush();
        }
        /// <summary>
        /// Close the stream. 
        /// </summary>
        /// <remarks>
        /// Writes the remaining buffered data, closes the underlying stream, releases the
        /// buffer and triggers the OnWriterClosed method for the underlying writer.
        /// </remarks>
        public override void Close()
        {
            try
            {
                if (stream != null)
                {
                    // Everything from offset to length is drained in pieces of at most 2 MiB
                    // before closing, including a final partial piece.
                    while (offset < length)
                    {
                        long true_length = length - offset;
                        if (true_length > 2097152)
                        {
                            true_length = 2097152;
                        }

                        int bp = (int)(offset % buffer.Buffer.Length);
                        stream.Write(buffer.Buffer, bp, (int)true_length);
                        offset += true_length;
                    }
                    stream.Close();
                    stream = null;
                }
                
                // The buffer is released once and then cleared, so a second Close skips the
                // release.
                if (buffer != null)
                {
                   buffer.Release();
                   buffer = null;
                }
            }
            finally
            {
                OnWriterClosed();
            }
        }
    }
}
