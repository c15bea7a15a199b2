/*
 * Exposes an unmanaged QuickTime data handler, held as an IntPtr, as a .NET Stream. The stream
 * keeps its own cursor and passes it by reference to each native call: DataHScheduleData64 for
 * reads, DataHWrite64 for writes, DataHGetFileSize64 for the size. Each transfer pins the managed
 * buffer, calls the handler, frees the pin and then checks the ComponentResult. Seeking moves only
 * the local cursor, so no native call happens until the next read or write.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Obratia.Soa.Media.QuickTime
{
    public class DataHandlerStream : Stream
    {
        /// <summary>
        /// Handle passed unchanged to every DataHandler call; nothing in this class creates or
        /// releases it.
        /// </summary>
        private IntPtr handler;
        private bool readable;
        private bool writable;
        /// <summary>
        /// Cursor starting at 0; every read and write uses it as the file offset, then moves it
        /// forward by the bytes transferred.
        /// </summary>
        private long position = 0;

        public DataHandlerStream(IntPtr handler, bool readable, bool writable)
        {
            this.handler = handler;
            this.readable = readable;
            this.writable = writable;
        }

        public override bool CanRead
        {
            get
            {
                return readable;
            }
        }

        public override bool CanWrite
        {
            get
            {
                return writable;
            }
        }

        public override bool CanSeek
        {
            get
            {
                // Always true, because Seek changes only the local cursor and never calls the
                // handler.
                return true;
            }
        }

        public override long Length
        {
            get
            {
                // Starts at -1, and Read treats any negative size as unknown and then skips
                // end-of-data clipping.
                long ret = -1L;

                DataHandler.DataHGetFileSize64(handler, out ret);

                return ret;
            }
        }

        public override long Position
        {
            get
            {
                return position;
            }
            set
            {
                Seek(value, SeekOrigin.Begin);
            }
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// No range check is made, so the cursor may go negative or past the end. For
        /// SeekOrigin.End the size is read again on each call: with size 100 and offset -10, the
        /// cursor becomes 90.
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
                    position = Length + offset;
                    break;
            }

            return position;
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            if (buffer == null)
                throw new ArgumentNullException();

            if (offset < 0 || count < 0)
                throw new ArgumentOutOfRangeException();

            if ((offset + count) > buffer.Length)
                throw new ArgumentOutOfRangeException();

            // Clipping example: with size 100, position 95 and count 10, count becomes 5; at
            // position 100 the method returns 0 before any native call.
            long length = Length;
            if (length >= 0)
            {
                if (position >= length)
                    return 0;
                if (count > length - position)
                    count = (int)(length - position);
            }

            // Pinning keeps the array from moving during the native call. The offset is added to
            // the pinned base address, and the pin is freed before the result check so a failed
            // read does not leave it pinned.
            GCHandle handle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            IntPtr b = new IntPtr(handle.AddrOfPinnedObject().ToInt64() + offset);
            {
                ComponentResult cr = DataHandler.DataHScheduleData64(handler,
                    b, ref position, count,
                    IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
                handle.Free();
                if (cr != ComponentResult.noErr)
                    throw new IOException();
            }

            // Advances by count, which is cut to the bytes left before the end when the size is
            // known, and returns it.
            position += count;

            return count;
        }

        /// <summary>
        /// Reports -1 on any non-noErr result instead of throwing, and does no size check first.
        /// </summary>
        public override int ReadByte()
        {
            byte[] buffer = new byte[1];

            GCHandle handle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            IntPtr b = handle.AddrOfPinnedObject();
            {
                ComponentResult cr = DataHandler.DataHScheduleData64(handler,
                    b, ref position, 1,
                    IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
                handle.Free();
                if (cr != ComponentResult.noErr)
                    return -1;
            }

            position++;

            return buffer[0];
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            if (buffer == null)
                throw new ArgumentNullException();

            if (offset < 0 || count < 0)
                throw new ArgumentOutOfRangeException();

            // Unlike Read, this does no size clipping, so a write goes to the handler at the
            // current cursor whatever the file size.
            if ((offset + count) > buffer.Length)
                throw new ArgumentException();

            GCHandle handle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            IntPtr b = new IntPtr(handle.AddrOfPinnedObject().ToInt64() + offset);
            {
                ComponentResult cr = DataHandler.DataHWrite64(handler,
                    b, ref position, count,
                    IntPtr.Zero, IntPtr.Zero);
                handle.Free();
                if (cr != ComponentResult.noErr)
                    throw new IOException();
            }

            position += count;
        }

        public override void WriteByte(byte value)
        {
            // Passing the byte boxes it, so the pinned address points at a boxed copy of the
            // value.
            GCHandle handle = GCHandle.Alloc(value, GCHandleType.Pinned);
            IntPtr b = handle.AddrOfPinnedObject();
            {
                ComponentResult cr = DataHandler.DataHWrite64(handler,
                    b, ref position, 1,
                    IntPtr.Zero, IntPtr.Zero);
                handle.Free();
                if (cr != ComponentResult.noErr)
                    throw new IOException();
            }

            position++;
        }

        public override void Flush()
        {
            // The ComponentResult of the flush is not checked.
            DataHandler.DataHFlushData(handler);
        }

        public override void Close()
        {
            // Only base Stream behaviour runs, so the handler is left open.
            base.Close();
        }
    }
}
