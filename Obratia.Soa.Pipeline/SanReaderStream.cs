using System;
using System.IO;

namespace Obratia.Soa.Pipeline
{
    /** <summary>SAN Reader Stream</summary>
     * 
     * <remarks>
     * It is assumed that the associated reader is set up to read a video or audio clip
     * using the pipeline resource reader scheme for fast asset transfer. This stream
     * reads the clip's file in large chunks into a supplied ring buffer and serves
     * read requests from that buffer.
     * </remarks>
     * 
     * <see cref="ReaderStream">ReaderStream Class</see>
     * 
     * */
    public class SanReaderStream : ReaderStream, IDisposable
    {
        /// <summary>
        /// The file's own position is kept at offset, the end of the data loaded into the ring.
        /// position is the caller's logical read position, and only Read moves the file.
        /// </summary>
        FileStream stream;

        long position = 0;

        /// <summary>
        /// Ring buffer supplied by the caller. Byte n of the file sits at index n % buffer.Length,
        /// and the ring holds the window from offset - buffer.Length up to offset.
        /// </summary>
        byte[] buffer;

        long offset = 0;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="reader">
        /// The corresponding container reader instance
        /// </param>
        /// <param name="storage">
        /// The buffer to store the read portions of the file in
        /// </param>
        public SanReaderStream(Reader reader, byte[] storage)
            : base(reader)
        {
            stream = new FileStream(reader.Clip.Path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 8192, FileOptions.SequentialScan);

            buffer = storage;

            OnReaderOpen();
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~SanReaderStream()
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
            if (stream != null)
            {
                Close();
            }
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
        /// The read position recorded by this stream.
        /// </remarks>
        public override long Position
        {
            get 
            {
                return position;
            }
            set 
            {
                position = value;
            }
        }

        /// <summary>
        /// Seek operation
        /// </summary>
        /// <remarks>
        /// Records the seek position of the stream for use by the read operation.
        /// </remarks>
        public override long Seek(long offset, SeekOrigin origin)
        {
            // Seeking only moves the logical position and is not range-checked. No disk access
            // happens until the next Read.
            switch (origin)
            {
                case SeekOrigin.Begin:
                    position = offset;
                    break;
                case SeekOrigin.Current:
                    position += offset;
                    break;
                case SeekOrigin.End:
                    position = Length + offset;
                    break;
                default:
                    throw new NotSupportedException();
            }

            return position;
        }

        /// <summary>
        /// Reads length bytes from the current file position into the ring, starting at offset's
        /// slot and wrapping once to index 0. length must not exceed the ring size.
        /// </summary>
        void ReadIntoBuffer(int length)
        {
            int bp = (int)(offset % this.buffer.Length);
            int bool_length = this.buffer.Length - bp;

            if (length < bool_length)
            {
                stream.Read(buffer, bp, length);
            }
            else
            {
                stream.Read(buffer, bp, bool_length);
                stream.Read(buffer, 0, length - bool_length);
            }
        }

        /// <summary>
        /// The read operation. 
        /// </summary>
        /// <remarks>
        /// Reads the underlying data stream if required into the buffer to be used by the 
        /// reader's recipient.
        /// </remarks>
        public override int Read(byte[] buffer, int offset, int count)
        {
            if (offset < 0 || offset + count > buffer.Length)
            {
                throw new ArgumentOutOfRangeException();
            }
            // The request starts before the window, so the window slides back. The gap is rounded
            // up to a whole MiB. For example, a gap of 3,000,000 bytes becomes 3 << 20 =
            // 3,145,728, and an exact MiB multiple gains one extra MiB.
            if (position < this.offset - this.buffer.Length)
            {
                long test;

                test = (this.offset - this.buffer.Length) - position;
                test = ((test >> 20) + 1) << 20;

                // Moves to the start of the bytes to load and reads them into their ring slots.
                // offset and the file are then put back at the new window end, which is the old
                // end minus test, or the ring size when the window would start before the file.
                this.offset -= this.buffer.Length + test;

                if (this.offset < 0)
                {
                    test += this.offset;
                    this.offset = 0;
                }

                stream.Seek(this.offset, SeekOrigin.Begin);

                // At most a full ring is read; when test is larger, the whole window is replaced.
                if (test > this.buffer.Length)
                {
                    test = this.buffer.Length;
                }

                ReadIntoBuffer((int)test);

                this.offset += this.buffer.Length;

                stream.Seek(this.offset, SeekOrigin.Begin);
            }
            else if (position + count > this.offset)
            {
                long test;

                test = (position + count) - this.offset;
                test = ((test >> 20) + 1) << 20;

                if (test > this.buffer.Length)
                {
                    // More than a ring's worth is needed, so the excess is skipped on disk rather
                    // than loaded. Only the last ring length before the new end is read.
                    long al = test - this.buffer.Length;

                    stream.Seek(al, SeekOrigin.Current);

                    test -= al;
                    this.offset += al;
                }

                ReadIntoBuffer((int)test);

                this.offset += test;
            }

            int length = 0;

            // At or past the end of the file, nothing is copied and zero is returned, though
            // progress is still reported.
            if (position < Length)
            {
                while (count > 0)
                {
                    int bp = (int)(position % this.buffer.Length);
                    int bo = (int)(this.offset % this.buffer.Length);

                    // Each pass copies the longest contiguous run. It is bounded by the ring end,
                    // the loaded end when that lies ahead in the same lap, the bytes still wanted,
                    // and the end of the file.
                    int bool_length = this.buffer.Length - bp;

                    if (bo > bp)
                    {
                        if (bo - bp < bool_length)
                        {
                            bool_length = bo - bp;
                        }
                    }

                    if (bool_length > count)
                    {
                        bool_length = count;
                    }

                    if (position + bool_length > Length)
                    {
                        bool_length = (int)(Length - position);
                    }

                    Array.Copy(this.buffer, bp, buffer, offset + length, bool_length);

                    position += bool_length;
                    count -= bool_length;
                    length += bool_length;

                    if (position >= Length)
                    {
                        break;
                    }
                }
            }

            OnReaderProgress(position);

            return length;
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
