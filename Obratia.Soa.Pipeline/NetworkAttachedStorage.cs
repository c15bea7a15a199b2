/*
 * Writes output through a local temporary file, and one background thread copies that file into
 * the final path. GetWriterStream creates a NasWriterStream over a randomly named temporary file
 * and queues it. The Service thread takes queued streams one at a time, opens each target and
 * copies committed bytes in 2 MiB chunks whenever Commit or Close signals it. Once the writer
 * closes, it drains whatever is left. The storage object is the lock shared by the queue, the
 * current stream and WriterDelay. Start must run before GetWriterStream accepts any stream.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using System.IO;

using System.Diagnostics;

using Obratia.Soa.Media;
using Obratia.Soa.Net;

namespace Obratia.Soa.Pipeline
{
    /// <summary>
    /// <para>Storage model for NAS style storage.</para>
    /// <para>Output goes through an intermediate temporary file and a background thread reads from
    /// the temporary file and writes it out to the exposed file.</para>
    /// </summary>
    public class NetworkAttachedStorage
       : StorageModel
    {
        /// <summary>
        /// One queued output. The writer fills the temporary file through the base class, and the
        /// transfer thread reads it back through sourceRead and appends it to target. Transfer
        /// copies up to offset, so offset marks the end of the usable data in the temporary file,
        /// and target.Position marks how much of it has been copied.
        /// </summary>
        public class NasWriterStream : BufferedWriterStream, IDisposable
        {
            private NetworkAttachedStorage storage;
            private FileStream sourceRead;
            private FileStream target;
            private string targetPath;
            private bool closed = false;
            private FileOptions fileOptions;

            /// <summary>
            /// Auto-reset signal set by Commit and Close. WaitForDelay sleeps on it between checks,
            /// so each signal wakes the transfer thread once to re-measure the pending bytes.
            /// </summary>
            private AutoResetEvent transferEvent = new AutoResetEvent(false);

            protected internal NasWriterStream(NetworkAttachedStorage storage, Writer writer,
                string tempPath, string targetPath, FileOptions fileOptions, FileIOBuffer buffer)
                : base(writer, buffer, tempPath, fileOptions)
            {

                this.storage = storage;
                this.fileOptions = fileOptions;
                this.targetPath = targetPath;

                // The write handle allows readers, and the read handle below allows writers. Both
                // share flags are needed for the two handles on one file to coexist.
                stream = new FileStream(Path, FileMode.Create, FileAccess.Write,
                    FileShare.Read, 8192, FileOptions.None);

                // This must come after the write handle, because FileMode.Open needs the file that
                // FileMode.Create just made.
                sourceRead = new FileStream(Path, FileMode.Open, FileAccess.Read,
                    FileShare.Write, 8192, FileOptions.None);
            }

            /// <summary>
            /// Falls back to Dispose. If the transfer thread is still alive, the finalizer only
            /// closes the stream, like any other caller that is not that thread.
            /// </summary>
            ~NasWriterStream()
            {
                Dispose();
            }

            /// <summary>
            /// Close failures are swallowed so the temporary file is still removed and the target
            /// closed. The null checks in RemoveSource and here make a second call return without
            /// repeating work. While the transfer thread is running, other callers only close the
            /// stream and that thread releases the files.
            /// </summary>
            public void Dispose()
            {
                try
                {
                    Close();
                }
                catch (Exception)
                {
                }

                Thread transferThread = storage.thread;
                if (transferThread != null && transferThread.IsAlive && Thread.CurrentThread != transferThread)
                {
                    return;
                }

                // In normal operation this point is reached from Transfer's finally block, which
                // runs on the transfer thread.
                RemoveSource();

                if (target != null)
                {
                    target.Close();
                    target = null;
                }
                GC.SuppressFinalize(this);
            }

            protected internal FileStream Target
            {
                get
                {
                    return target;
                }
            }

            /// <summary>
            /// Bytes committed to the temporary file but not yet copied. Before OpenTarget it is
            /// simply offset, which is how WriterDelay counts streams still waiting in the queue.
            /// Example: offset 5 MiB with target at 3 MiB gives 2 MiB.
            /// </summary>
            protected internal long Delay
            {
                get
                {
                    long delay = offset;
                    if (target != null)
                    {
                        delay -= target.Position;
                    }
                    return delay;
                }
            }

            /// <summary>
            /// Called once, by the transfer thread, when the stream reaches the head of the queue.
            /// FileMode.Create truncates any existing file at the target path, and the caller's
            /// FileOptions apply here only, not to the temporary file.
            /// </summary>
            protected internal void OpenTarget()
            {
                lock (this)
                {
                    if (target != null)
                    {
                        throw new InvalidOperationException("Target stream has already been opened");
                    }

                    target = new FileStream(targetPath, FileMode.Create, FileAccess.Write,
                        FileShare.Read, 8192, fileOptions);
                }
            }

            /// <summary>
            /// The sourceRead null check makes repeat calls return at once, and the lock keeps two
            /// concurrent callers from deleting twice.
            /// </summary>
            protected internal void RemoveSource()
            {
                lock (this)
                {
                    if (sourceRead == null)
                    {
                        return;
                    }

                    sourceRead.Close();
                    // Blocks until isClosed is signalled, so the temporary file is deleted only
                    // after the writing side is done with it. On the OpenTarget failure path, the
                    // transfer thread waits here for the writer to close.
                    isClosed.WaitOne();

                    File.Delete(sourceRead.Name);
                    sourceRead = null;
                }
            }

            /// <summary>
            /// Returns false as soon as at least value bytes are pending, and true once the stream
            /// is closed, so the caller copies only full chunks while writing goes on. Example with
            /// value 2 MiB: offset 3 MiB and target at 0 returns false at once, while offset 1 MiB
            /// sleeps until the next Commit or Close.
            /// </summary>
            protected internal bool WaitForDelay(int value)
            {
                while (!closed)
                {
                    long delay = offset;
                    if (target != null)
                    {
                        delay -= target.Position;
                    }

                    if (delay >= value)
                    {
                        break;
                    }

                    transferEvent.WaitOne();
                }

                return closed;
            }

            /// <summary>
            /// Copies the smaller of the pending bytes and buffer.Length, and returns the count
            /// actually read, or 0 when nothing is pending. Example: offset 3 MiB, target at 2 MiB
            /// and a 2 MiB buffer copy 1 MiB.
            /// </summary>
            protected internal int Transfer(byte[] buffer)
            {
                long delay = 0;
                delay = offset - target.Position;
                if (delay <= 0)
                {
                    return 0;
                }

                if (delay > buffer.Length)
                {
                    delay = buffer.Length;
                }

                // The read position is re-derived from target.Position on every call, so both
                // files stay aligned byte for byte even after a short read.
                sourceRead.Seek(target.Position, SeekOrigin.Begin);
                delay = sourceRead.Read(buffer, 0, (int)delay);
                target.Write(buffer, 0, (int)delay);

                OnWriterProgress(target.Position);
                return (int)delay;
            }

            public override long Length
            {
                get
                {
                    return length;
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
                    position = value;
                }
            }

            public override bool CanRead
            {
                get
                {
                    return false;
                }
            }

            public override bool CanSeek
            {
                get
                {
                    return true;
                }
            }

            public override bool CanWrite
            {
                get
                {
                    return true;
                }
            }

            public override int Read(byte[] buffer, int offset, int count)
            {
                throw new NotSupportedException();
            }

            /// <summary>
            /// closed and the signal are set in finally, so a waiting transfer thread always wakes
            /// and drains, even when base.Close throws.
            /// </summary>
            public override void Close()
            {
                try
                {
                    base.Close();
                }
                finally
                {
                    closed = true;
                    transferEvent.Set();
                }
            }

            /// <summary>
            /// commits buffered data and signals the transfer thread
            /// </summary>
            /// <param name="position"> update position </param>
            public override bool Commit(long position)
            {
                try
                {
                    if (base.Commit(position))
                    {
                        transferEvent.Set();
                        return true;
                    }
                }
                catch (IOException ex)
                {
                    // The transfer thread is woken before the error propagates, so it re-checks
                    // state rather than waiting on a commit that did not happen.
                    transferEvent.Set();
                    throw new Exception("Could not write to temporary buffer location", ex);
                }

                return false;
            }
        };

        private string path;
        /// <summary>
        /// NasWriterStream.Dispose reads this to tell whether it is running on the transfer thread.
        /// </summary>
        private Thread thread;
        private bool active;
        /// <summary>
        /// Stream currently being copied. It is cleared under the lock between streams, so
        /// WriterDelay never counts one that has finished.
        /// </summary>
        private NasWriterStream stream;
        private Queue<NasWriterStream> queue = new Queue<NasWriterStream>();

        public NetworkAttachedStorage(Container container)
            : base(container)
        {
        }

        public override bool IsActive
        {
            get
            {
                return active;
            }
        }

        public override Guid Identifier
        {
            get
            {
                return StorageModel.NAS;
            }
        }

        public virtual string Path
        {
            get
            {
                return path;
            }
            set
            {
                path = value;
            }
        }

        /// <summary>
        /// Total bytes still waiting to reach their targets across the current and queued streams.
        /// It is taken under the same lock Service uses to move a stream out of the queue, so no
        /// stream is missed or counted twice.
        /// </summary>
        public override long WriterDelay
        {
            get
            {
                lock (this)
                {
                    long delay = 0;
                    if (stream != null)
                    {
                        delay += stream.Delay;
                    }

                    NasWriterStream[] streams = queue.ToArray();
                    for (int i = 0; i < streams.Length; i++)
                    {
                        delay += streams[i].Delay;
                    }

                    return delay;
                }
            }
        }

        /// <summary>
        /// active is set before the thread starts, so Service does not see false and exit at once.
        /// </summary>
        public override void Start()
        {
            thread = new Thread(new ThreadStart(Service));
            thread.Priority = ThreadPriority.BelowNormal;
            active = true;
            thread.Start();
        }

        /// <summary>
        /// PulseAll wakes Service from Monitor.Wait. Join then waits while it drains every stream
        /// still queued, and each of those finishes only after its writer closes. Buffers are
        /// cleared only once the thread has ended.
        /// </summary>
        public override void Stop()
        {
            if (thread == null)
            {
                return;
            }

            lock (this)
            {
                active = false;
                Monitor.PulseAll(this);
            }
            thread.Join();
            ClearFileIOBuffers();
            thread = null;
        }

        public override ReaderStream GetReaderStream(Reader reader, string path)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The returned stream can be written at once, but its target is not opened, and
        /// OnWriterOpen is not raised, until the transfer thread reaches it. Until then its data
        /// only piles up in the temporary file.
        /// </summary>
        public override WriterStream GetWriterStream(Writer writer,
            string path, FileOptions fileOptions, EssenceType essenceFlags)
        {
            lock (this)
            {
                if (active == false)
                {
                    throw new InvalidOperationException();
                }

                string temp = Container.TempPath;
                if (temp == null)
                {
                    temp = System.IO.Path.GetTempPath();
                }

                // GetRandomFileName only makes a name; the NasWriterStream constructor creates the
                // file.
                temp = System.IO.Path.Combine(temp, System.IO.Path.GetRandomFileName());

                FileIOBuffer buffer = AcquireFileIOBuffer(writer.Clip.Engine.Presentation, 2 * 1024 * 1024, essenceFlags);
                NasWriterStream stream = new NasWriterStream(this, writer, temp, path, fileOptions, buffer);

                queue.Enqueue(stream);
                Monitor.PulseAll(this);

                return stream;
            }
        }

        //
        // Transfer thread.
        //
        private void Service()
        {
            System.Diagnostics.Trace.WriteLineIf(Namespace.TraceVerbose,
                String.Format("thread started, path '{0}'", path), "NetworkAttachedStorage.Service");

            try
            {
                // Runs while active. Each pass waits for a stream and then copies it outside the
                // lock, so GetWriterStream and WriterDelay are not blocked during a copy.
                for (; ; )
                {
                    lock (this)
                    {
                        this.stream = null;
                        if (active == false)
                        {
                            break;
                        }

                        if (queue.Count == 0)
                        {
                            Monitor.Wait(this);
                        }

                        // Re-checked because the wake may come from Stop rather than from an
                        // enqueue.
                        if (queue.Count == 0)
                        {
                            continue;
                        }

                        this.stream = queue.Dequeue();
                    }

                    Transfer();
                }

                // After Stop, streams still in the queue are copied before the thread exits.
                for (; ; )
                {
                    lock (this)
                    {
                        this.stream = null;
                        if (queue.Count == 0)
                        {
                            break;
                        }

                        this.stream = queue.Dequeue();
                    }

                    Transfer();
                }

                System.Diagnostics.Trace.WriteLineIf(Namespace.TraceVerbose,
                    String.Format("thread exiting normally"), "NetworkAttachedStorage.Service");
            }
            catch (Exception ex)
            {
                // An exception escaping Transfer ends the thread, and any streams still queued are
                // not copied.
                System.Diagnostics.Trace.WriteLineIf(Namespace.TraceVerbose,
                    String.Format("thread exiting due to exception: {0}", ex), "NetworkAttachedStorage.Service");
            }
        }

        /// <summary>
        /// Handles one stream end to end. It opens the target, raises OnWriterOpen, copies while
        /// writing continues, drains after close, and then raises OnWriterClose and calls Dispose
        /// on this thread.
        /// </summary>
        private void Transfer()
        {
            if (stream == null)
            {
                throw new NullReferenceException("Current stream is null");
            }

            try
            {
                stream.OpenTarget();
            }
            catch (Exception ex)
            {
                // If the target cannot be opened, the writer gets the error and a close notice,
                // and the temporary file is removed without any copy.
                stream.Writer.OnWriterError(ex);
                stream.Writer.OnWriterClose(stream);
                stream.RemoveSource();
                return;
            }

            stream.Writer.OnWriterOpen(stream);
            System.Diagnostics.Trace.WriteLineIf(Namespace.TraceVerbose,
                String.Format("starting transfer to '{0}')", stream.Target.Name), "NetworkAttachedStorage.Transfer");

            try
            {
                byte[] buffer = new byte[2 * 1024 * 1024];

                // While writing continues, data is copied only in full 2 MiB chunks. Once the
                // stream is closed, whatever remains is drained, up to the end of the temporary
                // file.
                while (!stream.WaitForDelay(buffer.Length))
                {
                    stream.Transfer(buffer);
                }

                // After close, Delay reaches 0 once everything is copied. A transfer that reads
                // nothing also ends the loop, so it cannot spin.
                while (stream.Delay != 0)
                {
                    if (stream.Transfer(buffer) == 0)
                    {
                        break;
                    }
                }

                System.Diagnostics.Trace.WriteLineIf(Namespace.TraceVerbose,
                    String.Format("transfer to '{0}' complete ({1} bytes)", stream.Target.Name, stream.Length),
                        "NetworkAttachedStorage.Transfer");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLineIf(Namespace.TraceVerbose,
                    String.Format("transfer to '{0}' failed ({1})", stream.Target.Name, ex),
                        "NetworkAttachedStorage.Transfer");

                stream.Writer.OnWriterError(ex); 
            }
            finally
            {
                stream.Writer.OnWriterClose(stream);
                // Because this runs on the transfer thread, Dispose passes its thread check,
                // closes the target and deletes the temporary file.
                stream.Dispose();
            }
        }
    }
}
