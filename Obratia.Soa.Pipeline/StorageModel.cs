using System;
using System.Collections.Generic;
using System.IO;

namespace Obratia.Soa.Pipeline
{
    /// <summary>
    /// Storage evaluation model of a container: gives the reader and writer streams of its clips.
    /// </summary>
    public abstract class StorageModel
    {
        /// <summary>Direct attached storage.</summary>
        public static readonly Guid DAS = new Guid("618f6106-a9b7-47dc-9314-0138ec4da6c6");

        /// <summary>Storage area network.</summary>
        public static readonly Guid SAN = new Guid("b5980078-5a26-4134-8ff6-e0b33f424f98");

        /// <summary>Network attached storage.</summary>
        public static readonly Guid NAS = new Guid("49a4ce49-e558-4d2a-933c-4e1b9eabc470");

        /// <summary>
        /// Kinds of essence a stream carries.
        /// </summary>
        [Flags]
        public enum EssenceType
        {
            Video = 1,
            Audio = 2,
            Data = 4,
            All = Video | Audio | Data
        }

        /// <summary>
        /// Ring buffer of a stream, taken from the storage's pool and given back by Release.
        /// </summary>
        public class FileIOBuffer
        {
            private StorageModel storage;
            private byte[] buffer;

            internal FileIOBuffer(StorageModel storage, int length)
            {
                this.storage = storage;
                this.buffer = new byte[length];
            }

            public byte[] Buffer
            {
                get { return buffer; }
            }

            public int Length
            {
                get { return buffer.Length; }
            }

            public void Release()
            {
                lock (storage.buffers)
                    storage.buffers.Add(this);
            }
        }

        private Container container;

        /// <summary>
        /// Released buffers, kept for the next stream.
        /// </summary>
        private List<FileIOBuffer> buffers = new List<FileIOBuffer>();

        protected StorageModel(Container container)
        {
            this.container = container;
        }

        public Container Container
        {
            get { return container; }
        }

        public abstract Guid Identifier { get; }

        public virtual bool IsActive
        {
            get { return false; }
        }

        /// <summary>
        /// Bytes written by the writers but not yet at their final location.
        /// </summary>
        public virtual long WriterDelay
        {
            get { return 0; }
        }

        public virtual void Start()
        {
        }

        public virtual void Stop()
        {
        }

        public abstract ReaderStream GetReaderStream(Reader reader, string path);

        public abstract WriterStream GetWriterStream(Writer writer, string path, FileOptions fileOptions, EssenceType essenceFlags);

        /// <summary>
        /// Gets a ring buffer of whole chunks of size bytes: three chunks plus room for one frame of
        /// the given essence, so a writer can lay down a frame while a chunk goes to disk.
        /// </summary>
        protected FileIOBuffer AcquireFileIOBuffer(Presentation presentation, int size, EssenceType essenceFlags)
        {
            long frame = 0;
            if ((essenceFlags & EssenceType.Video) != 0)
                frame += presentation.FrameSize;
            if ((essenceFlags & EssenceType.Audio) != 0)
                frame += presentation.FramesToSamples(1) * presentation.Channels * presentation.SampleSize;
            if ((essenceFlags & EssenceType.Data) != 0)
                frame += 65536;

            int length = (int)(size * (3 + (frame + size - 1) / size));
            lock (buffers)
            {
                FileIOBuffer buffer = buffers.Find(b => b.Length == length);
                if (buffer == null)
                    return new FileIOBuffer(this, length);
                buffers.Remove(buffer);
                return buffer;
            }
        }

        protected void ClearFileIOBuffers()
        {
            lock (buffers)
                buffers.Clear();
        }
    }
}
