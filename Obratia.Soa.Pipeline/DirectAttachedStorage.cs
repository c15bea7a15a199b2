using System;
using System.IO;

namespace Obratia.Soa.Pipeline
{
    /// <summary>
    /// Storage model for disks attached to this computer: clips are read and written in place.
    /// </summary>
    public partial class DirectAttachedStorage
       : StorageModel
    {
        public DirectAttachedStorage(Container container)
            : base(container)
        {
        }

        public override Guid Identifier
        {
            get { return StorageModel.DAS; }
        }

        /// <summary>
        /// Enables the volume maintenance privilege that DasWriterStream.SetLength needs.
        /// </summary>
        public override void Start()
        {
            DasWriterStream.Start();
        }

        public override ReaderStream GetReaderStream(Reader reader, string path)
        {
            return new DasReaderStream(reader, path);
        }

        public override WriterStream GetWriterStream(Writer writer, string path, FileOptions fileOptions, EssenceType essenceFlags)
        {
            return new DasWriterStream(writer, path);
        }
    }
}
