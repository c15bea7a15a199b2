/*
 * Storage model that reads and writes files directly at their final paths, each stream asking the
 * base model for a 2 MiB FileIOBuffer. SanReaderStream keeps a sliding window of the file in that
 * buffer, used as a ring, and refills it in 1 MiB-rounded steps when a read falls outside. With
 * FastTraverse on, it reads the file directly instead. SanWriterStream leaves buffering to
 * BufferedWriterStream over a FileStream on the target path, and announces itself open as soon as
 * it is created.
 */
using System;
using System.IO;

using Obratia.Soa.Media;
using Obratia.Soa.Net;

namespace Obratia.Soa.Pipeline
{
    /// <summary>
    /// provides containers for manipulating SAN storage
    /// </summary>
    public class StorageAreaNetwork
       : StorageModel
    {
        /// <summary>Input stream for SAN storage model</summary>
        public class SanReaderStream : ReaderStream, IDisposable
        {
            /// <summary>
            /// Outside FastTraverse, its file position is kept equal to offset, so forward refills
            /// can seek relative to Current.
            /// </summary>
            private FileStream stream;
            /// <summary>
            /// Logical read position. Seek and the Position setter move only this; file I/O happens
            /// in Read.
            /// </summary>
            private long position;

            private FileIOBuffer buffer;
            /// <summary>
            /// File offset just past the cached window, which covers offset minus buffer.Length up
            /// to offset. Byte p of the file lives at ring index p modulo buffer.Length.
            /// </summary>
            private long offset;

            public SanReaderStream(Reader reader, string path, FileIOBuffer buffer)
                : base(reader)
            {
                // ReadWrite sharing lets a file that another handle is still writing be opened and
                // read.
                this.stream = new FileStream(path, FileMode.Open, FileAccess.Read,
                    FileShare.ReadWrite, 8192, FileOptions.SequentialScan);
                this.buffer = buffer;

                OnReaderOpen();
            }

            ~SanReaderStream()
            {
                Dispose();
            }

            public void Dispose()
            {
                if (stream != null)
                {
                    Close();
                }
                GC.SuppressFinalize(this);
            }

            public override long Length
            {
                get { return stream.Length; }
            }

            public override void SetLength(long value)
            {
                throw new NotSupportedException();
            }

            public override bool CanRead
            {
                get { return true; }
            }

            public override bool CanWrite
            {
                get { return false; }
            }

            public override bool CanSeek
            {
                get { return true; }
            }

            public override bool CanTimeout
            {
                get { return stream.CanTimeout; }
            }

            public override long Position
            {
                get { return position; }
                set
                {
                    position = value;
                }
            }

            /// <summary>
            /// Fills length bytes from the current file position into the ring, starting at the
            /// slot of offset and wrapping at the ring end; it stops early at end of file. Example:
            /// with a 2 MiB ring and offset 3 MiB, filling starts at slot 1 MiB. The caller then
            /// advances offset.
            /// </summary>
            private void ReadIntoBuffer(int length)
            {
                int j = (int)(offset % buffer.Length);
                int k = buffer.Length - j;
                int total = 0;
                while (total < length)
                {
                    int n = stream.Read(buffer.Buffer, j, (length - total < k) ? length - total : k);
                    if (n <= 0)
                    {
                        break;
                    }
                    total += n;
                    j = (j + n) % buffer.Length;
                    k = buffer.Length - j;
                }

                // Bytes not yet in the file are not read, so the window end is pulled back by the
                // shortfall before the caller moves offset forward.
                offset -= length - total;

                OnReaderProgress(position);
            }

            /// <summary>
            /// Only records the new position. SeekOrigin.End uses the file length at the moment of
            /// the call.
            /// </summary>
            public override long Seek(long offset, SeekOrigin origin)
            {
                long position = 0;

                switch (origin)
                {
                    case SeekOrigin.Begin:
                        position = offset;
                        break;
                    case SeekOrigin.Current:
                        position = this.position + offset;
                        break;
                    case SeekOrigin.End:
                        position = Length + offset;
                        break;
                    default:
                        throw new NotSupportedException();
                }

                this.position = position;
                return this.position;
            }

            /// <summary>
            /// Turning FastTraverse off empties the window and rewinds the file. Direct reads move
            /// the file position freely, so this restores the rule that the file position equals
            /// offset.
            /// </summary>
            public override bool FastTraverse
            {
                get
                {
                    return base.FastTraverse;
                }
                set
                {
                    base.FastTraverse = value;
                    if (!value)
                    {
                        offset = 0;
                        stream.Seek(0, SeekOrigin.Begin);
                    }
                }
            }

            public override int Read(byte[] buffer, int offset, int count)
            {
                // Direct read at position that bypasses the ring. The argument range check below
                // applies only to the cached path.
                if (FastTraverse)
                {
                    stream.Seek(position, SeekOrigin.Begin);
                    int length = stream.Read(buffer, offset, count);
                    this.position += length;
                    return length;
                }

                if (offset < 0 || offset + count > buffer.Length)
                {
                    throw new ArgumentOutOfRangeException();
                }

                // A cached read returns at most one ring's worth of bytes.
                if (count > this.buffer.Length)
                {
                    count = this.buffer.Length;
                }

                long temp;
                long length2;

                // if the position is before the buffer we've cached, we've got a backward seek.
                if (position < (this.offset - this.buffer.Length))
                {
                    // Example with a 2 MiB ring and window [4 MiB, 6 MiB): position 3.7 MiB is 0.3
                    // MiB before the window, rounded up to 1 MiB. offset becomes 3 MiB, 1 MiB is
                    // read there, and offset ends at 5 MiB. The window is now [3 MiB, 5 MiB), and
                    // its upper part is reused from the old window.
                    temp = (this.offset - this.buffer.Length) - position;

                    // Rounds up to the next 1 MiB multiple and always adds at least one step: 0.3
                    // MiB becomes 1 MiB, and exactly 1 MiB becomes 2 MiB.
                    temp = (temp >> 20) + 1;
                    temp <<= 20;

                    // The new window never starts before the start of the file.
                    if (temp > this.offset - this.buffer.Length)
                    {
                        temp = this.offset - this.buffer.Length;
                    }

                    this.offset -= this.buffer.Length + temp;
                    stream.Seek(this.offset, SeekOrigin.Begin);

                    // When the jump is larger than the ring, the whole ring is reloaded from the
                    // new start.
                    if (temp > this.buffer.Length)
                    {
                        temp = this.buffer.Length;
                    }

                    ReadIntoBuffer((int)temp);

                    this.offset += this.buffer.Length;
                    stream.Seek(this.offset, SeekOrigin.Begin);
                }
                // Example with a 2 MiB ring and window [0, 2 MiB): reading 1 MiB at 1.5 MiB needs
                // 0.5 MiB more. That is rounded up to 1 MiB, which is read at 2 MiB, giving the
                // window [1 MiB, 3 MiB).
                if ((position + count) > this.offset)
                {
                    temp = position + count - this.offset;

                    temp = (temp >> 20) + 1;
                    temp <<= 20;

                    // The new window must still start at or before the read position.
                    if (this.offset + temp - this.buffer.Length > position)
                    {
                        // Example: window end 2 MiB, position 2.9 MiB and count 1.5 MiB round up
                        // to a 3 MiB step, which would start the window at 3 MiB. The step is cut
                        // to 2.9 MiB, so the window becomes [2.9 MiB, 4.9 MiB).
                        temp = position + this.buffer.Length - this.offset;
                    }

                    // A step larger than the ring skips the gap in the file rather than reading
                    // bytes that would be overwritten, then fills the whole ring.
                    if (temp > this.buffer.Length)
                    {
                        length2 = temp - this.buffer.Length;
                        stream.Seek(length2, SeekOrigin.Current);
                        temp -= length2;
                        this.offset += length2;
                    }

                    ReadIntoBuffer((int)temp);
                    this.offset += temp;
                }

                //
                //	Now we should have all the data from this period read into the current buffer.
                //	Fill from current buffer.
                //

                int k = 0;

                // Copies in runs that stop at the ring end, at the window-end slot when it lies
                // ahead, at count, and at the file length. A position at or past the file length
                // returns 0.
                if (position < Length)
                {
                    while (count > 0)
                    {
                        int l = (int)(position % this.buffer.Length);
                        int m = (int)(this.offset % this.buffer.Length);
                        int n = this.buffer.Length - l;

                        if (m > l && (m - l) < n)
                        {
                            n = m - l;
                        }

                        if (n > count)
                        {
                            n = count;
                        }

                        if ((position + n) > Length)
                        {
                            n = (int)(Length - position);
                        }

                        Array.Copy(this.buffer.Buffer, l, buffer, offset + k, n);
                        position += n;
                        count -= n;
                        k += n;

                        if (position >= Length)
                        {
                            break;
                        }
                    }
                }

                return k;
            }

            public override void Write(byte[] buffer, int offset, int count)
            {
                throw new NotSupportedException();
            }

            public override void Flush()
            {
                stream.Flush();
            }

            /// <summary>
            /// Nulling both fields lets Close run again without repeating work. OnReaderClosed
            /// fires even when closing fails.
            /// </summary>
            public override void Close()
            {
                try
                {
                    if (stream != null)
                    {
                        stream.Close();
                        stream = null;
                    }

                    if (buffer != null)
                    {
                        buffer.Release();
                        buffer = null;
                    }
                }
                finally
                {
                    OnReaderClosed();
                }
            }
        }

        /// <summary>
        /// output stream for san storage model
        /// </summary>
        public class SanWriterStream : BufferedWriterStream, IDisposable
        {
            public SanWriterStream(Writer writer, string path, FileOptions fileOptions, FileIOBuffer buffer)
                : base(writer, buffer, path, fileOptions)
            {
                // Writes straight to the final path, and FileMode.Create truncates any existing
                // file. OnWriterOpened fires here, on the caller's thread, at creation.
                stream = new FileStream(path, FileMode.Create, FileAccess.ReadWrite, FileShare.Read, 8192, fileOptions);

                OnWriterOpened();
            }

            ~SanWriterStream()
            {
                Dispose();
            }

            /// <summary>
            /// Nulling stream after Close keeps a later Dispose, such as the finalizer's, from
            /// closing again.
            /// </summary>
            public void Dispose()
            {
                if (stream != null)
                {
                    Close();
                    stream = null;
                }
                GC.SuppressFinalize(this);
            }

            public override bool CanRead
            {
                get
                {
                    return false;
                }
            }

            public override bool CanWrite
            {
                get
                {
                    return true;
                }
            }

            public override bool CanSeek
            {
                get
                {
                    return true;
                }
            }

            public override bool CanTimeout
            {
                get
                {
                    return stream.CanTimeout;
                }
            }

            public override int Read(byte[] buffer, int offset, int count)
            {
                throw new NotSupportedException();
            }

            public override void Close()
            {
                base.Close();
                OnWriterClosed();
            }
        }

        public StorageAreaNetwork(Container container)
            : base(container)
        {
        }

        public override Guid Identifier
        {
            get
            {
                return StorageModel.SAN;
            }
        }

        /// <summary>
        /// Streams do their I/O on the caller's thread, so Start and Stop only trace; Stop also
        /// clears the file I/O buffers.
        /// </summary>
        public override void Start()
        {
            System.Diagnostics.Trace.WriteLineIf(Namespace.TraceVerbose, String.Empty, "StorageAreaNetwork.Start");
        }

        public override void Stop()
        {
            System.Diagnostics.Trace.WriteLineIf(Namespace.TraceVerbose, String.Empty, "StorageAreaNetwork.Stop");
            ClearFileIOBuffers();
        }

        public override ReaderStream GetReaderStream(Reader reader, string path)
        {
            // Readers ask for their buffer with every essence type, while writers pass the
            // caller's flags.
            FileIOBuffer buffer = AcquireFileIOBuffer(reader.Clip.Engine.Presentation, 2 * 1024 * 1024, EssenceType.All);
            return new SanReaderStream(reader, path, buffer);
        }

        public override WriterStream GetWriterStream(Writer writer, string path, FileOptions fileOptions, EssenceType essenceFlags)
        {
            FileIOBuffer buffer = AcquireFileIOBuffer(writer.Clip.Engine.Presentation, 2 * 1024 * 1024, essenceFlags);
            return new SanWriterStream(writer, path, fileOptions, buffer);
        }
    }
}
