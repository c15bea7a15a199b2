/*
 * Encoded output reaches a clip's path either directly or through a temporary spool file that a
 * background thread copies onward. BufferedContainer owns one Buffer and gives each writer a
 * stream. While the buffer's service runs, GetWriterStream queues a Buffer.Stream that spools to a
 * random file under the buffer path; otherwise it falls back to a FileWriterStream on the clip
 * path. The writer writes and commits into the spool, and the Buffer's single service thread takes
 * queued streams one at a time and copies committed bytes to the clip file. Commit and Close pulse
 * the worker, and Stop drains the queue before joining.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;

using Obratia.Soa.Media;
using Obratia.Soa.Net;
using Obratia.Soa.Vocabulary;

namespace Obratia.Soa.Pipeline
{
	/// <summary>
	/// Container base whose writers go through a spooling Buffer; the buffer's settings are exposed
	/// as properties and its pending bytes as the writer delay.
	/// </summary>
	public abstract class BufferedContainer : Container
	{
		private Buffer buffer;
		
		public BufferedContainer() : base() 
		{ 
			buffer = new Buffer(); 
		}
		
		[Obratia.Soa.Vocabulary.PropertyIdentifier("FD11A265-F8B3-4ded-8626-8F1FE53CB109")]
		public virtual string BufferPath 
		{
			get { return buffer.Path; }
			set { buffer.Path = value; }
		}
		
		[Obratia.Soa.Vocabulary.PropertyIdentifier("CB564959-9065-4b6c-8ED4-512694226BED")]
		public virtual int? CircularStreamSize 
		{
			get { return buffer.CircularStreamSize; }
			set { buffer.CircularStreamSize = value; }
		}
		
		/// <summary>
		/// Bytes committed by the writer but not yet copied to the clip file, as summed by the
		/// buffer.
		/// </summary>
		public override long WriterDelay 
		{
			get { return buffer.Delay; }
		}
		
		/// <summary>
		/// Adds the buffer path to the serialized container under the identifier from the
		/// BufferPath attribute, so SetContainer can find it again; only the buffer path is added
		/// here.
		/// </summary>
		public override Obratia.Soa.Vocabulary.Container GetContainer() 
		{
			Obratia.Soa.Vocabulary.Container container = base.GetContainer();
		
			Guid id = 
				Obratia.Soa.Vocabulary.PropertyIdentifierAttribute.FromType(
					GetType(), "BufferPath");
			
			Parameter parameter = container.AddParameter(id, typeof(String));
			
			parameter.Name = "Buffer Path";
			parameter.Value = buffer.Path;
			
			return container;
		}
		
		/// <summary>
		/// Restores the buffer path when the container carries that parameter. A missing parameter
		/// keeps the current path, and a non-string value sets it to null, which then keeps the
		/// service disabled at Start.
		/// </summary>
		public override void SetContainer(Obratia.Soa.Vocabulary.Container container) 
		{
			base.SetContainer(container);
		
			Guid id =
				Obratia.Soa.Vocabulary.PropertyIdentifierAttribute.FromType(
					GetType(), "BufferPath");
			
			Parameter parameter = container[id];
			
			if (parameter != null) 
				buffer.Path = parameter.Value as string;
		}
		
		/// <summary>
		/// Start the buffer service.
		/// </summary>
		public override void Start()
		{
			// The base starts first and the buffer last, and Stop reverses this so the buffer's
			// thread has drained every queued stream before the base stops.
			base.Start();
			buffer.Start();
		}
		
		/// <summary>
		/// Stop the buffer service.
		/// </summary>
		public override void Stop()
		{
			buffer.Stop();
			base.Stop();
		}
		
		/// <summary>
		/// Returns a new <see cref="WriterStream"/> instance.
		/// </summary>
		/// <param name="writer">The writer to return a stream for.</param>
		/// <returns>A <see cref="WriterStream"/> instance associated with the 
		/// specified <paramref name="writer"/>.</returns>
		public WriterStream GetWriterStream(Writer writer)
		{
			// Buffer returns null while its service is not active (no path, not started, or
			// stopped), so the writer then writes straight into the clip file.
			WriterStream stream = buffer.GetWriterStream(writer);
			
			if (stream == null) 
				stream = new FileWriterStream(writer);
			
			return stream;
		}
	}
	
	/// <summary>
	/// Writes straight to the clip path with no spooling; every call passes through to one
	/// FileStream.
	/// </summary>
	public class FileWriterStream : WriterStream
	{
		private FileStream stream;
		
		public FileWriterStream(Writer writer) : base(writer)
		{
			// FileMode.Create truncates an existing clip file; other processes may read it while
			// it is being written.
			this.stream = new FileStream(writer.Clip.Path, FileMode.Create, 
				FileAccess.ReadWrite, FileShare.Read, 8192, FileOptions.None);
			
			OnWriterOpened();
		}
		
		public override bool CanRead 
		{ 
			get { return this.stream.CanRead; }
		}
		
		public override bool CanWrite 
		{ 
			get { return this.stream.CanWrite; }
		}
		
		public override bool CanSeek 
		{ 
			get { return this.stream.CanSeek; }
		}
		
		public override bool CanTimeout 
		{ 
			get { return this.stream.CanTimeout; }
		}
		
		public override long Position 
		{ 
			get { return this.stream.Position;  } 
			set { this.stream.Position = value; }
		}
		
		public override long Length 
		{ 
			get { return this.stream.Length; }
		}
		
		public override void SetLength(long value) 
		{
			this.stream.SetLength(value);
		}
		 
		public override long Seek(long offset, SeekOrigin origin) 
		{
			return this.stream.Seek(offset, origin);
		}
		
		public override int Read(byte[] buffer, int offset, int count) 
		{
			return this.stream.Read(buffer, offset, count);
		}
		
		public override void Write(byte[] array, int offset, int count) 
		{
			this.stream.Write(array, offset, count);
			
			// Reports the file position after each write as progress.
			OnWriterProgress(stream.Position);
		}
		
		/// <summary>
		/// Nothing to do: bytes are in the final file as soon as they are written.
		/// </summary>
		public override void Commit(long length) 
		{}
		
		public override void Flush() 
		{
			this.stream.Flush();
		}
		
		public override void Close() 
		{
			try
			{ 
				this.stream.Close();
			}
			
			finally 
			{
				// Raised in finally so the writer hears of the close even when closing the file
				// throws.
				OnWriterClosed();
			}
		}
	}
	
	/// <summary>
	/// <para>The buffer class implements the buffered I/O behavior required by
	/// file containers like GXF and MOV.</para>
	/// 
	/// <para>Encoding progress is be delayed, but the Obratia.Soa.Pipeline.Buffer 
	/// includes a configurable service that asynchronously copies the encoded 
	/// data to the clip's output path.</para>
	/// </summary>
	public class Buffer
	{
		/// <summary>
		/// Directory for spool files; null disables the service.
		/// </summary>
		private string path;
		/// <summary>
		/// Streams waiting for the worker, in the order writers asked for them; guarded by locking
		/// this Buffer.
		/// </summary>
		private Queue<Stream> queue;
		private Thread thread;
		/// <summary>
		/// True between Start and Stop; GetWriterStream refuses new streams while it is false.
		/// </summary>
		private bool active;
		/// <summary>
		/// Stream the worker is copying now, or null between transfers; read by Delay under the
		/// same lock.
		/// </summary>
		private Stream stream;
		/// <summary>
		/// Power-of-two exponent for the ring size of each spool file; null spools to a plain
		/// growing file.
		/// </summary>
		private int? circularStreamSize = null;
		
		/// <summary>
		/// Constructs a new buffer instance.
		/// </summary>
		public Buffer() 
		{
			queue = new Queue<Stream>();
		}
		
		public string Path 
		{
			get { return path; }
			set { path = value; }
		}
		
		public int? CircularStreamSize
		{
			get { return circularStreamSize; }
			set { circularStreamSize = value; }
		}
		
		public long Delay 
		{
			get 
			{
				// Only the current stream can add to the total: queued streams have no target yet,
				// so their Delay is zero.
				lock (this) 
				{
					long delay = 0;
				
					if (stream != null) 
						delay += stream.Delay;
						
					Stream[] array = queue.ToArray();
		
					for (int i = 0; i < array.Length; ++i) 
						delay += array[i].Delay;
						
					return delay;
				}
			}
		}
		
		/// <summary>
		/// Start the buffer input service.
		/// </summary>
		public void Start()
		{
			// With no path, Start leaves active false, so GetWriterStream returns null and writers
			// bypass the buffer.
			if (this.path == null)
			{ 
				Trace.WriteLineIf(Namespace.TraceVerbose, "service is disabled", 
					"Buffer.Start");
				
				return;
			}
			
			// A missing directory throws before the thread exists, so the buffer stays inactive.
			if (!Directory.Exists(path)) 
				throw new System.InvalidOperationException(
					"Temporary path does not exists");
		
			thread = new Thread(new ThreadStart(Service));
			// active is set before the thread runs so its first check does not exit at once.
			active = true;
			thread.Start();
		}
		
		/// <summary>
		/// Stop the buffer service.
		/// </summary>
		public void Stop()
		{
			if (thread == null) 
				return;
				
			// Clearing active and pulsing under the lock wakes a worker waiting on an empty queue;
			// Join then waits until it has copied every stream still queued.
			lock (this) 
			{
				this.active = false;
				Monitor.PulseAll(this);
			}
			
			thread.Join();
			this.thread = null;
		}
		
		/// <summary>
		/// Returns a new <see cref="WriterStream"/> instance.
		/// </summary>
		/// <param name="writer">The writer to return a stream for.</param>
		/// <returns>A <see cref="WriterStream"/> instance associated with the 
		/// specified <paramref name="writer"/>.</returns>
		public WriterStream GetWriterStream(Writer writer)
		{
			lock (this) 
			{
				// Refused after Stop or without Start, which makes the container fall back to a
				// direct file stream.
				if (!active) return null;
				Stream stream = new Stream(this, writer, circularStreamSize);
				queue.Enqueue(stream);
				// Wakes the worker if it is waiting on an empty queue.
				Monitor.PulseAll(this);
				return stream;
			}
		}
		
		/// <summary>
		/// While active, the worker takes one queued stream at a time and copies it outside the
		/// lock, so writers can queue more meanwhile. After Stop, a second loop copies whatever is
		/// still queued without waiting. Any exception ends the thread and is only traced.
		/// </summary>
		private void Service()
		{
			Trace.WriteLineIf(Namespace.TraceVerbose, 
				String.Format("thread started, path '{0}'", path), "Buffer.Service");
			
			try
			{
				while (true) 
				{
					lock (this) 
					{
						// Cleared before each pick so Delay does not count a finished stream.
						this.stream = null;
					
						if (!active) 
							break;
						
						if (this.queue.Count == 0) 
							Monitor.Wait(this);
							
						// Woken by Stop, or spuriously, with nothing queued: loop back to recheck
						// active.
						if (this.queue.Count == 0) 
							continue;				
					
						this.stream = queue.Dequeue();
					}
					
					Transfer();
				}
			
				while (true) 
				{
					lock (this)
					{
						this.stream = null;
						
						if (queue.Count == 0) 
							break;
						
						this.stream = queue.Dequeue();
					} 
					 
					Transfer();
				}
				
				Trace.WriteLineIf(Namespace.TraceVerbose, "thread exiting normally", 
					"Delivery.Service");
			}
			
			catch (Exception e)
			{
				Trace.WriteLineIf(Namespace.TraceVerbose, 
					String.Format("thread exiting due to exception: {0}", e), 
					"Delivery.Service");
			}
		}
		
		/// <summary>
		/// Copies the current stream to its clip file and always ends with OnWriterClose and
		/// Dispose, which deletes the spool file. A failure to open the target reports the error
		/// and gives up on that stream only.
		/// </summary>
		private void Transfer()
		{
			if (stream == null) 
				throw new NullReferenceException("Current stream is null");
				
			try
			{
				stream.OpenTarget();
			}
			
			catch (Exception e)
			{
				stream.Writer.OnWriterError(e);
				stream.Writer.OnWriterClose(stream);
				stream.Dispose();
				return;
			}
			
			stream.Writer.OnWriterOpen(stream);
				
			Trace.WriteLineIf(Namespace.TraceVerbose, 
				String.Format("starting transfer to '{0}')", stream.Target.Name),  
				"Buffer.Transfer");
			
			try
			{
				// Copies in chunks of 0x200000 bytes, that is 2,097,152.
				byte[] data = new byte[0x200000];
				
				while (true) 
				{	//  Wait for the stream to commit more data.
					// WaitForDelay blocks until a full chunk is committed and uncopied, and
					// returns true once the writer has closed; each pass copies at most one chunk.
					if (stream.WaitForDelay(data.Length)) break;
					stream.Transfer(data);
				}
				
				while (true) 
				{	//  Transfer the remaining bytes, if any.
					// After close nothing more is committed, so copying until Delay reaches zero
					// empties the rest.
					if (stream.Delay == 0) break;
					stream.Transfer(data);
				}
				
				Trace.WriteLineIf(Namespace.TraceVerbose, 
					String.Format("transfer to '{0}' complete ({1} bytes)", 
					stream.Target.Name, stream.Length),  "Buffer.Transfer");
			}
			
			catch (Exception e)
			{
				Trace.WriteLineIf(Namespace.TraceVerbose, 
					String.Format("transfer to '{0}' failed ({1})", 
					stream.Target.Name, e),  "Buffer.Transfer");
				
				// An error while copying still reaches the finally block, which closes and
				// disposes the stream.
				stream.Writer.OnWriterError(e);
			}
			
			finally 
			{
				stream.Writer.OnWriterClose(stream);
				stream.Dispose();
			}
		}
		
		/// <summary>
		/// Class implements a specialized <see cref="Stream"/>.
		/// </summary>
		public class Stream : WriterStream, IDisposable
		{
			private Buffer buffer;
			private System.IO.Stream source;
			private FileStream target;
			/// <summary>
			/// Writer's logical position; with a ring it keeps growing and is reduced modulo the
			/// ring size only when the file is accessed.
			/// </summary>
			private long sourcePosition;
			private long sourceLength;
			/// <summary>
			/// Logical count of bytes copied to the target so far.
			/// </summary>
			private long targetPosition;
			/// <summary>
			/// Bytes below this logical offset are final: they may be copied and can no longer be
			/// rewritten.
			/// </summary>
			private long committed;
			private bool closed;
			/// <summary>
			/// Ring size in bytes, or null for a linear spool file.
			/// </summary>
			private long? circularStreamBytes;
			
			/// <summary>
			/// Constructs a new stream instance.
			/// </summary>
			/// <param name="buffer">The buffer instance creating this stream.</param>
			/// <param name="writer">A reference to the writer using this stream.</param>
			/// <param name="circularStreamSize">Set this parameter to the maximum 
			/// size of your transcoded file if you wish to buffer to a circular buffer 
			/// instead of to a file.</param>
			public Stream(Buffer buffer, Writer writer, int? circularStreamSize) : base(writer)
			{
				this.buffer = buffer;
				
				// Each stream spools into its own randomly named file under the buffer path.
				string path = System.IO.Path.Combine(this.buffer.Path,
					System.IO.Path.GetRandomFileName());
					
				this.source = new FileStream(path, FileMode.Create, 
					FileAccess.ReadWrite, FileShare.Read, 8192, FileOptions.None);
					
				this.sourcePosition = 0;
				this.targetPosition = 0;
				this.sourceLength = 0;
				this.committed = 0;
				this.closed = false;
				// The size is a power-of-two exponent: 20 gives 1 << 20 = 1,048,576 bytes.
				this.circularStreamBytes = circularStreamSize == null ? 
					null : (long?) (1 << circularStreamSize.Value);
			}
			
			~Stream() 
			{
				Dispose();
			}
			
			/// <summary>
			/// Closes both files and deletes the spool file; the null checks make repeated calls do
			/// nothing more.
			/// </summary>
			public void Dispose() 
			{
				if (source != null) 
				{
					source.Close();
					
					if (source is FileStream) 
						System.IO.File.Delete((source as FileStream).Name);
					
					source = null;
				}
				
				if (target != null) 
				{
					target.Close();
					target = null;
				}
				
				GC.SuppressFinalize(this);
			}
			
			protected internal System.IO.Stream Source 
			{
				get { return source; }
			}
			
			protected internal FileStream Target 
			{
				get { return target; }
			}
			
			/// <summary>
			/// Committed bytes not yet copied; zero until OpenTarget has run.
			/// </summary>
			protected internal long Delay
			{
				get 
				{
					if (this.target == null)
						return 0;
						
					lock (this)
						return this.committed - this.targetPosition;
				}
			}
		
			protected internal bool IsClosed 
			{
				get { lock (this) return this.closed; }
			}
			
			/// <summary>
			/// Opens the clip file for writing with write-through; a second call throws.
			/// </summary>
			protected internal void OpenTarget()
			{
				lock (this)
				{
					if (target != null) 
						throw new System.InvalidOperationException(
							"Target stream has already been opened");
							
					target = new FileStream(this.Writer.Clip.Path, 
						FileMode.Create, FileAccess.Write, FileShare.Read, 
						8192, FileOptions.WriteThrough);
				}
				
			}
			
			/// <summary>
			/// Blocks until at least value committed bytes wait to be copied or the stream is
			/// closed, woken by the pulses in Commit and Close. Returns true only when closed,
			/// which tells the caller to switch to draining.
			/// </summary>
			protected internal bool WaitForDelay(int value)
			{
				lock (this) 
				{ 
					while (true)
					{
						if (this.closed) 
							break;
							
						long delay = this.committed - this.targetPosition;
					
						if (delay >= value) break;
					
						Monitor.Wait(this);
					}
					
					return this.closed;
				}
			}
			
			/// <summary>
			/// Copies at most one chunk of committed data from the spool to the target and advances
			/// targetPosition. The read happens under the lock and the target write outside it, so
			/// the writer is not held up by the disk.
			/// </summary>
			protected internal int Transfer(byte[] data)
			{
				int count = 0;
			
				lock (this) 
				{
					long delay = this.committed - this.targetPosition;
					if (delay <= 0) return 0;
					if (delay > data.Length) delay = data.Length; 
					
					long t = this.targetPosition;
					if (circularStreamBytes != null)
					{
						// With a ring the read stops at the ring's end so it never crosses the
						// wrap, and the next call resumes at offset zero. Example: with a ring of
						// 1,048,576, targetPosition 2,000,000 and 200,000 bytes pending, t is
						// 951,424 and the read is cut to 97,152 bytes.
						t %= (long) circularStreamBytes;
						
						if (delay > circularStreamBytes - t)
							delay = (long) circularStreamBytes - t;
					}
					
					this.source.Seek(t, SeekOrigin.Begin);
					
					count = (int) delay;
					// Read may return fewer bytes than asked; only the returned count is written
					// and added to targetPosition.
					count = this.source.Read(data, 0, count);
				}
				
				this.target.Write(data, 0, count);
				this.targetPosition += count;
				
				this.OnWriterProgress(this.targetPosition);
				return count;
			}
		
			public override long Length
			{ 
				get { return this.sourceLength; }
			}
			
			public override long Position 
			{ 
				get { return this.sourcePosition; }
			
				set { this.sourcePosition = value; }
			}
			
			public override bool CanRead 
			{ 
				get { return false; }
			}
			
			public override bool CanSeek 
			{ 
				get { return true; }
			}
			
			public override bool CanWrite 
			{ 
				get { return true; }
			}
			
			public override void SetLength(long value)
			{
				source.SetLength(value);
			}
				
			/// <summary>
			/// Only moves the logical write position; the spool file itself is positioned inside
			/// each Write.
			/// </summary>
			public override long Seek(long offset, SeekOrigin origin) 
			{
				if (this.closed)
					throw new System.InvalidOperationException("Stream is closed");
				
				switch (origin)
				{
					case SeekOrigin.Begin: 
						this.sourcePosition = offset; 
						break;
							
					case SeekOrigin.Current: 
						this.sourcePosition += offset; 
						break;
							
					case SeekOrigin.End:
						throw new System.NotSupportedException();
				}
				
				return this.sourcePosition;
			}
			
			public override int Read(byte[] buffer, int offset, int count)
			{
				throw new System.NotSupportedException();
			}
			
			/// <summary>
			/// Writes at the logical position into the spool file. Rewriting bytes that are already
			/// committed throws, so a writer can go back and change data only until it commits past
			/// it.
			/// </summary>
			public override void Write(byte[] data, int offset, int count)
			{
				if (this.closed)
					throw new System.InvalidOperationException("Stream is closed");
				
				lock (this) 
				{
					if (this.sourcePosition < this.committed)
						throw new System.IO.IOException(
							"Attempted to write to committed data");
				
					long startingPosition = this.sourcePosition;
				
					if (circularStreamBytes != null)
					{ 
						// A write reaching more than one full ring past the bytes copied so far is
						// rejected, since it would overwrite bytes the worker has not copied yet.
						if (this.sourcePosition + count - this.targetPosition > 
							this.circularStreamBytes)
							throw new System.IO.IOException(
								"Circular disk buffer overflow");
					
						// Example with a 1,048,576-byte ring, targetPosition 600,000,
						// sourcePosition 1,048,000 and 1,000 bytes: the check sees 449,000 and
						// passes, 576 bytes go to offset 1,048,000 and the other 424 to offset 0,
						// moving sourcePosition by 1,000 in all.
						startingPosition %= (long) circularStreamBytes;
					
						if (count > circularStreamBytes - startingPosition)
						{	
							//  Handle wraparound case...
							int wrapCount = 
								(int) ((long) circularStreamBytes - startingPosition);
						
							this.source.Seek(startingPosition, SeekOrigin.Begin);
							this.source.Write(data, offset, wrapCount);
							
							startingPosition = 0;
							this.sourcePosition += wrapCount;
							offset += wrapCount;
							count -= wrapCount;
						}
					}
					
					source.Seek(startingPosition, SeekOrigin.Begin);
					source.Write(data, offset, count);
				}
				
				// sourceLength is the highest logical offset ever written, and Close commits up to
				// it.
				this.sourcePosition += count;
				this.sourceLength = Math.Max(this.sourceLength, this.sourcePosition);
			}
			
			public override void Flush()
			{
				lock (this) 
					if (this.source != null)
						this.source.Flush();
			}
			
			public override void Close() 
			{
				// Everything written is committed before closed is set, so the worker's final
				// drain sees all the data. closed is set even when the flush throws, so the
				// worker still drains and ends.
				try
				{
					this.Flush();	
					
					if (source != null)
						Commit(sourceLength);
				}
				
				finally
				{
					lock (this)
					{
						this.closed = true;
						Monitor.PulseAll(this);
					}
				}
			}
			
			/// <summary>
			/// Moves the committed mark forward only: values above sourceLength are clamped to it
			/// and values below the current mark are ignored. The pulse wakes WaitForDelay in the
			/// worker.
			/// </summary>
			public override void Commit(long value) 
			{
				lock (this) 
				{
					if (value < 0)
						throw new System.ArgumentOutOfRangeException(
							"Attempted to set the value parameter to less than 0");
							
					if (value > this.sourceLength)
						value = this.sourceLength;
				
					if (value < this.committed) return;
				
					this.committed = value;
					Monitor.PulseAll(this);
				}
			}
		}
	}
}
