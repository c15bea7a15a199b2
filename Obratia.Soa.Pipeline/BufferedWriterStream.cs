using System;
using System.IO;
using System.Threading;

namespace Obratia.Soa.Pipeline
{
    /// <summary>
    /// Hands WriterStream's Commit, which the writers call, to BufferedWriterStream's, which tells
    /// whether it wrote and which its subclasses override: C# lets no one class declare both.
    /// </summary>
    public abstract class CommittingWriterStream : WriterStream
    {
        protected CommittingWriterStream(Writer writer, string path)
            : base(writer, path)
        {
        }

        public override void Commit(long length)
        {
            CommitBuffered(length);
        }

        protected abstract bool CommitBuffered(long length);
    }

    /// <summary>
    /// Writer stream that keeps written data in a ring buffer and writes it to the file in chunks
    /// of BufferSize bytes as the writer commits it. Byte n is held at ring index
    /// n % ring length until it is on disk; data before offset is on disk already.
    /// The subclass opens the file into stream.
    /// </summary>
    public abstract class BufferedWriterStream : CommittingWriterStream
    {
        /// <summary>
        /// Size of the chunks written to disk.
        /// </summary>
        protected const int BufferSize = 2097152;

        protected FileStream stream;

        /// <summary>
        /// position is the logical write position, and length is the highest position written so
        /// far. Length reports the latter, or the file size where SetLength made the file longer
        /// (a preallocated file), so a writer can cut it back to the data written.
        /// </summary>
        protected long position = 0;
        protected long length = 0;

        /// <summary>
        /// File offset up to which ring data has been written to disk.
        /// </summary>
        protected long offset = 0;

        /// <summary>
        /// Set once Close has closed the file.
        /// </summary>
        protected ManualResetEvent isClosed = new ManualResetEvent(false);

        private StorageModel.FileIOBuffer buffer;

        protected BufferedWriterStream(Writer writer, StorageModel.FileIOBuffer buffer, string path, FileOptions fileOptions)
            : base(writer, path)
        {
            this.buffer = buffer;
        }

        public override long Position
        {
            get { return position; }
            set { position = value; }
        }

        public override long Length
        {
            get { return Math.Max(length, stream.Length); }
        }

        public override void SetLength(long value)
        {
            // The file size changes; data held in the ring past a shorter length is dropped.
            stream.SetLength(value);
            if (length > value)
            {
                length = Math.Max(value, offset);
                stream.Seek(offset, SeekOrigin.Begin);
            }
        }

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

            // A seek more than one ring length past the disk offset restarts the window at
            // position, once the data held in the ring is on disk.
            if (position > this.offset + buffer.Length)
            {
                WriteBuffer(length - this.offset);
                stream.Seek(position, SeekOrigin.Begin);
                this.offset = position;
            }

            return position;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            if (offset < 0 || offset + count > buffer.Length)
            {
                throw new ArgumentOutOfRangeException();
            }

            // Bytes before the disk offset are rewritten in the file itself, as when a header is
            // patched at the end of a clip.
            if (position < this.offset)
            {
                int n = (int)Math.Min(count, this.offset - position);
                stream.Seek(position, SeekOrigin.Begin);
                stream.Write(buffer, offset, n);
                stream.Seek(this.offset, SeekOrigin.Begin);
                position += n;
                offset += n;
                count -= n;
            }

            // The rest must land within one ring length of the disk offset.
            if (position + count > this.offset + this.buffer.Length)
            {
                throw new ArgumentOutOfRangeException();
            }

            while (count > 0)
            {
                int bp = (int)(position % this.buffer.Length);
                int n = this.buffer.Length - bp;

                if (n > count)
                {
                    n = count;
                }

                System.Buffer.BlockCopy(buffer, offset, this.buffer.Buffer, bp, n);

                position += n;
                count -= n;
                offset += n;
            }

            if (position > length)
            {
                length = position;
            }

            // Progress reports the high-water length, not the current position.
            OnWriterProgress(length);
        }

        protected override bool CommitBuffered(long position)
        {
            return Commit(position);
        }

        /// <summary>
        /// Writes the whole chunks before position to disk and tells whether any was written.
        /// A position past length is clamped to length.
        /// </summary>
        public new virtual bool Commit(long position)
        {
            if (position > length)
            {
                position = length;
            }

            bool written = false;
            while (position >= offset + BufferSize)
            {
                WriteBuffer(BufferSize);
                written = true;
            }
            return written;
        }

        /// <summary>
        /// Writes count bytes of the ring from the disk offset to the file.
        /// </summary>
        private void WriteBuffer(long count)
        {
            while (count > 0)
            {
                int bp = (int)(offset % buffer.Length);
                int n = (int)Math.Min(count, buffer.Length - bp);
                stream.Write(buffer.Buffer, bp, n);
                offset += n;
                count -= n;
            }
            // Data before offset must be in the file for a second handle to read it.
            stream.Flush();
        }

        public override void Flush()
        {
            stream.Flush();
        }

        /// <summary>
        /// Writes the remaining buffered data, closes the file and releases the buffer. The
        /// subclass reports the close to the writer.
        /// </summary>
        public override void Close()
        {
            try
            {
                if (stream != null)
                {
                    WriteBuffer(length - offset);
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
                isClosed.Set();
            }
        }
    }
}
