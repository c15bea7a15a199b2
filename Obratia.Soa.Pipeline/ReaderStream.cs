using System.IO;

namespace Obratia.Soa.Pipeline
{
    /// <summary>
    /// Input stream of a clip reader, given by the container's storage model. It reports open,
    /// progress and close to its reader.
    /// </summary>
    public abstract class ReaderStream : Stream
    {
        private Reader reader;
        private bool fastTraverse;

        protected ReaderStream(Reader reader)
        {
            this.reader = reader;
        }

        public Reader Reader
        {
            get { return reader; }
        }

        /// <summary>
        /// Set while the reader walks the file's boxes; a stream may then read around its cache.
        /// </summary>
        public virtual bool FastTraverse
        {
            get { return fastTraverse; }
            set { fastTraverse = value; }
        }

        protected void OnReaderOpen()
        {
            reader.OnReaderOpen();
        }

        protected void OnReaderProgress(long position)
        {
            reader.OnReaderProgress(position);
        }

        protected void OnReaderClosed()
        {
            reader.OnReaderClose();
        }
    }
}
