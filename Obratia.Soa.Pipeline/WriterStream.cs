using System.IO;

namespace Obratia.Soa.Pipeline
{
    /// <summary>
    /// Output stream of a clip writer, given by the container's storage model. It reports open,
    /// progress and close to its writer, and Commit tells the storage how far the data is final.
    /// </summary>
    public abstract class WriterStream : Stream
    {
        private Writer writer;
        private string path;
        private bool reportProgress = true;

        protected WriterStream(Writer writer)
            : this(writer, null)
        {
        }

        protected WriterStream(Writer writer, string path)
        {
            this.writer = writer;
            this.path = path;
        }

        public Writer Writer
        {
            get { return writer; }
        }

        /// <summary>
        /// Path of the file written; the clip's path when the stream was not given one.
        /// </summary>
        public string Path
        {
            get { return path ?? writer.Clip.Path; }
        }

        /// <summary>
        /// While false, progress is not reported to the writer.
        /// </summary>
        public bool ReportProgress
        {
            get { return reportProgress; }
            set { reportProgress = value; }
        }

        /// <summary>
        /// Marks the data before the given position as final.
        /// </summary>
        public abstract void Commit(long length);

        protected void OnWriterOpened()
        {
            writer.OnWriterOpen(this);
        }

        protected void OnWriterProgress(long position)
        {
            if (reportProgress)
                writer.OnWriterProgress(this, position);
        }

        protected void OnWriterClosed()
        {
            writer.OnWriterClose(this);
        }
    }
}
