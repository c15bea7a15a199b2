using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using Obratia.Soa.Media;
using Obratia.Soa.Media.QuickTime;
using Obratia.Soa.Net;
using Obratia.Soa.Pipeline.Properties;

namespace Obratia.Soa.Pipeline
{
    /// <summary>
    /// Base class for writing QuickTime (.mov) files.
    /// </summary>
    public abstract class QuickTimeWriter : Writer
    {
        /// <summary>
        /// The container
        /// </summary>
        protected QuickTimeContainer container;
        /// <summary>
        /// The reference
        /// </summary>
        protected DataReference reference;
        /// <summary>
        /// The stream
        /// </summary>
        protected WriterStream stream;

        /// <summary>
        /// The movie
        /// </summary>
        protected IntPtr movie;     // QuickTime movie pointer
        /// <summary>
        /// The timecode
        /// </summary>
        protected TimeCodeStream timecode;
        /// <summary>
        /// The video
        /// </summary>
        protected VideoStream video;
        /// <summary>
        /// The audio
        /// </summary>
        protected AudioStream audio;
        /// <summary>
        /// The caption
        /// </summary>
        protected CaptionStream caption;

        /// <summary>
        /// Initializes a new instance of the <see cref="QuickTimeWriter"/> class.
        /// </summary>
        /// <param name="container">The container.</param>
        /// <param name="clip">The clip.</param>
        /// <param name="start">The start.</param>
        /// <param name="duration">The duration.</param>
        public QuickTimeWriter(QuickTimeContainer container, Clip clip, TimeCode start, int duration)
            : base(clip, start, duration)
        {
            // The base Writer receives the clip, start and duration; the container is kept because
            // the streams read the channel count and frame size from it.
            this.container = container;
            // initialize the QuickTime library
            QTML.Initialize(QTML.Options.None);
            Movies.EnterMovies();
        }
        // the destructor to make sure we free our resources
        /// <summary>
        /// Finalizes an instance of the <see cref="QuickTimeWriter"/> class.
        /// </summary>
        ~QuickTimeWriter()
        {
            // The finalizer runs the same teardown as Dispose, so native movie, handle and
            // sample-table resources are released even when the caller forgets to dispose.
            Dispose();
        }
        /// <summary>
        /// Used for disposing even if the writer is not done writing.
        /// </summary>
        public override void Dispose()
        {
            // The file is closed before the movie and QuickTime are torn down, so no pending write
            // can reach a stream whose native state is already gone.
            Close();        // make sure the file is closed
            if (video != null)
                video.Dispose();
            if (audio != null)
                audio.Dispose();
            if (timecode != null)
                timecode.Dispose();
            // The pointer is zeroed after disposal so that a second Dispose, for example from the
            // finalizer, does not free the movie twice.
            if (movie != IntPtr.Zero)
            {
                Movies.DisposeMovie(movie);
                movie = IntPtr.Zero;
            }
            if (reference != null)
                reference.Dispose();
            // Leaving Movies and terminating QTML come last, after every track, media and data
            // reference created under them has been released.
            Movies.ExitMovies();
            QTML.Terminate();
            // Once teardown has run explicitly, the finalizer is suppressed so it will not repeat
            // it.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Gets the movie.
        /// </summary>
        /// <value>The movie.</value>
        protected IntPtr Movie
        { get { return movie; } }

        // we need to be able to write directly into the destination buffer
        // because we are sometimes writing out of order and need to do seek
        // operations to go back and write additional buffers (like header
        // updates) later on
        /// <summary>
        /// Writes a big-endian integer to the output buffer/stream.
        /// </summary>
        /// <param name="value">The value.</param>
        protected void Write(ref long offset, int value)
        {
            // QuickTime stores its atoms and sample data big-endian, so on little-endian hosts the
            // four bytes are reversed. For example, 0x01020304 is written as 01 02 03 04.
            byte[] bytes = BitConverter.GetBytes(value);
            if (BitConverter.IsLittleEndian)
            {   // make sure the value is in the proper endian
                byte temp = bytes[0];
                bytes[0] = bytes[3];
                bytes[3] = temp;
                temp = bytes[1];
                bytes[1] = bytes[2];
                bytes[2] = temp;
            }
            Write(ref offset, bytes);
        }
        /// <summary>
        /// Writes a big-endian unsigned integer to the output buffer/stream.
        /// </summary>
        /// <param name="value">The value.</param>
        protected void Write(ref long offset, uint value)
        {
            // This does the same four-byte reversal as the signed overload; the unsigned bit
            // pattern is written unchanged.
            byte[] bytes = BitConverter.GetBytes(value);
            if (BitConverter.IsLittleEndian)
            {   // make sure the value is in the proper endian
                byte temp = bytes[0];
                bytes[0] = bytes[3];
                bytes[3] = temp;
                temp = bytes[1];
                bytes[1] = bytes[2];
                bytes[2] = temp;
            }
            Write(ref offset, bytes);
        }
        /// <summary>
        /// Writes a long integer to the output buffer/stream.
        /// </summary>
        /// <param name="value">The value.</param>
        protected void Write(ref long offset, long value)
        {
            // The eight bytes are mirrored pairwise (0↔7, 1↔6, 2↔5, 3↔4), which turns the
            // little-endian layout into big-endian.
            byte[] bytes = BitConverter.GetBytes(value);
            if (BitConverter.IsLittleEndian)
            {   // make sure the value is in the proper endian
                byte temp = bytes[0];
                bytes[0] = bytes[7];
                bytes[7] = temp;
                temp = bytes[1];
                bytes[1] = bytes[6];
                bytes[6] = temp;
                temp = bytes[2];
                bytes[2] = bytes[5];
                bytes[5] = temp;
                temp = bytes[3];
                bytes[3] = bytes[4];
                bytes[4] = temp;
            }
            Write(ref offset, bytes);
        }
        /// <summary>
        /// Writes a buffer to the output buffer/stream.
        /// </summary>
        /// <param name="buffer">The buffer.</param>
        protected void Write(ref long offset, byte[] buffer)
        {
            // Writes are only valid while the file is open; after Close the stream is null and any
            // write throws.
            if (stream == null)
                throw new InvalidOperationException();
            // Every write seeks first because samples land at pre-indexed offsets and may arrive
            // out of file order.
            stream.Seek(offset, SeekOrigin.Begin);
            stream.Write(buffer, 0, buffer.Length);
            // The offset is advanced by ref so that consecutive calls write back to back without
            // the caller recomputing the position.
            offset += buffer.Length;
        }
        /// <summary>
        /// Writes a buffer to the output buffer/stream.
        /// </summary>
        /// <param name="buffer">The buffer.</param>
        /// <param name="index">The index.</param>
        /// <param name="count">The count.</param>
        protected void Write(ref long offset, byte[] buffer, int index, int count)
        {
            if (stream == null)
                throw new InvalidOperationException();
            // Index and count are each checked on their own and then together, so a slice that
            // runs past the end of the buffer is rejected before any seek.
            if (index < 0 || index > buffer.Length)
                throw new ArgumentOutOfRangeException();
            if (count < 0 || count > buffer.Length)
                throw new ArgumentOutOfRangeException();
            if (index + count > buffer.Length)
                throw new ArgumentOutOfRangeException();
            stream.Seek(offset, SeekOrigin.Begin);
            stream.Write(buffer, index, count);
            offset += count;
        }
        /// <summary>
        /// Closes this instance.
        /// </summary>
        protected void Close()
        {
            // Close must never throw, because Dispose and the finalizer call it; the stream is set
            // to null so it cannot be closed twice.
            try
            {
                if (stream != null)
                    stream.Close();
                stream = null;
            }
            catch (Exception)
            {
                // nothing really to be done in this scenario
            }
        }
        /// <summary>
        /// Adds the metadata.
        /// </summary>
        protected void AddMetadata()
        {
            // With no metadata attached to the clip, nothing is copied or added.
            if (clip.Metadata == null)
                return;
            IntPtr metadata;
            // The movie's metadata container is obtained first; every item below is added to it
            // under the QuickTime 'mdta' key namespace.
            OSErr err = Movies.QTCopyMovieMetaData(movie, out metadata);
            if (err != OSErr.NoErr)
                throw new QuickTimeException(Resources.ErrorGettingMovieMetadata, err);

            AddMetadataItem(metadata, "com.apple.quicktime.author", clip.Metadata.Author);
            AddMetadataItem(metadata, "com.apple.quicktime.comment", clip.Metadata.Comment);
            AddMetadataItem(metadata, "com.apple.quicktime.creationdate", clip.Metadata.Created);
            AddMetadataItem(metadata, "com.apple.quicktime.copyright", clip.Metadata.Copyright);
            AddMetadataItem(metadata, "com.apple.quicktime.description", clip.Metadata.Description);
            AddMetadataItem(metadata, "com.apple.quicktime.director", clip.Metadata.Director);
            AddMetadataItem(metadata, "com.apple.quicktime.genre", clip.Metadata.Genre);
            AddMetadataItem(metadata, "com.apple.quicktime.information", clip.Metadata.Information);
            AddMetadataItem(metadata, "com.apple.quicktime.keywords", clip.Metadata.Keywords);
            AddMetadataItem(metadata, "com.apple.quicktime.producer", clip.Metadata.Producer);
            AddMetadataItem(metadata, "com.apple.quicktime.displayname", clip.Metadata.Title);
        }
        /// <summary>
        /// Adds the metadata item.
        /// </summary>
        /// <param name="metadata">The metadata.</param>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        protected void AddMetadataItem(IntPtr metadata, string key, string value)
        {
            // Null fields are skipped, so only values that are present become metadata items.
            if (value == null)
                return;

            // The key, value and locale are UTF-8 encoded and pinned, because the native call
            // reads them through raw pointers while the managed arrays must not move.
            byte[] keyBytes = Encoding.UTF8.GetBytes(key);
            GCHandle keyInHandle = GCHandle.Alloc(keyBytes, GCHandleType.Pinned);
            IntPtr keyIn = keyInHandle.AddrOfPinnedObject();

            byte[] valueBytes = Encoding.UTF8.GetBytes(value);
            GCHandle valueInHandle = GCHandle.Alloc(valueBytes, GCHandleType.Pinned);
            IntPtr valueIn = valueInHandle.AddrOfPinnedObject();

            // The UTF-8 items are tagged with the "en" locale.
            byte[] localeBytes = Encoding.UTF8.GetBytes("en");
            GCHandle localeInHandle = GCHandle.Alloc(localeBytes, GCHandleType.Pinned);
            IntPtr localeIn = localeInHandle.AddrOfPinnedObject();

            try
            {
                ulong itemId;
                // Lengths are passed in bytes rather than characters, so multi-byte UTF-8 text is
                // stored whole.
                OSStatus err = Movies.QTMetaDataAddItem(metadata,
                    QTMetaDataStorageFormat.QuickTime, // 'mdta'
                    QTMetaDataKeyFormat.QuickTime, // 'mdta'
                    keyIn, keyBytes.Length,
                    valueIn, valueBytes.Length,
                    QTMetaDataType.Utf8,
                    out itemId);
                if (err != OSStatus.NoErr)
                    throw new QuickTimeException(Resources.ErrorAddingMetadataItem, err);
                // if we are writing a utf8 string we need to set the locale
                err = Movies.QTMetaDataSetItemProperty(metadata, itemId,
                    QTPropertyClass.MetaDataItem, // 'mdit'
                    QTPropertyIdentifier.Locale, // 'loc '
                    localeBytes.Length,
                    localeIn);
                if (err != OSStatus.NoErr)
                    throw new QuickTimeException(Resources.ErrorSettingMetadataItemProperty, err);
            }
            finally
            {
                // All three pins are released in finally, so a failure while adding or tagging an
                // item does not leave the arrays pinned.
                keyInHandle.Free();
                valueInHandle.Free();
                localeInHandle.Free();
            }
        }

        /// <summary>
        /// Number of frames to be written for each index entry
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        protected abstract int FramesPerIndexEntry(Stream stream);
        // provide a common base class for all our writer streams

        protected abstract class Stream
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="Stream"/> class.
            /// </summary>
            /// <param name="writer">The writer.</param>
            public Stream(QuickTimeWriter writer)
            {
                // The back reference gives each stream access to the clip, the container, the
                // duration and the shared Write methods.
                this.writer = writer;
            }
            /// <summary>
            /// Our reference back to the pipeline writer
            /// </summary>
            protected QuickTimeWriter writer;
            /// <summary>
            /// Current sample we are about to write
            /// </summary>
            protected long sample = long.MaxValue;
            /// <summary>
            /// Must be called before you call our FrameIndex function.
            /// </summary>
            /// <param name="time">The time.</param>
            public virtual void BeginMedia(TimeCode time)
            {
                // Sample counting restarts at zero per media. Until this is called, the count
                // stays at long.MaxValue, so the table-driven write paths find no room and write
                // nothing.
                sample = 0;
            }
            /// <summary>
            /// Must be called after you call our FrameIndex function.
            /// </summary>
            public virtual void EndMedia()
            {
            }
        }
        // support writing timecode for quicktime files
        protected class TimeCodeStream : Stream, IDisposable
        {
            /// <summary>
            /// Per frame, TimeScale and FrameDuration are given in the same units. For example, a
            /// scale of 30000 with a frame of 1001 gives 29.97 fps.
            /// </summary>
            private int scale;     // the time scale to use for the movie (frame rate encoded in useconds)
            private int frame;     // the frame duration in time scale units
            private IntPtr track = IntPtr.Zero;         // the movie track reference for our movie track
            private IntPtr media = IntPtr.Zero;
            private IntPtr description = IntPtr.Zero;
            private IntPtr table = IntPtr.Zero;
            private int identifier;             // the sample table identifier
            private TimeCode start;             // the starting time code (sometimes changes based on edit-in/edit-out)
            private int duration;               // the duration of the movie
            private List<long> indexOffsets;

            /// <param name="writer"></param>
            public TimeCodeStream(QuickTimeWriter writer)
                : base(writer)
            {
            }
            // the destructor to make sure we free our resources
            ~TimeCodeStream()
            {
                Dispose();
            }
            /// <summary>
            /// Used for disposing even if the writer is not done writing.
            /// </summary>
            public void Dispose()
            {
                if (description != IntPtr.Zero)
                {
                    Memory.DisposeHandle(description);
                    description = IntPtr.Zero;
                }
                if (table != IntPtr.Zero)
                {
                    Movies.QTSampleTableRelease(table);
                    table = IntPtr.Zero;
                }
                GC.SuppressFinalize(this);
            }
            public IntPtr Track
            {
                get { return track; }
            }

            /// <summary>
            /// So edit-in/edit-out can be supported we need to be able to change our track start/end
            /// </summary>
            public TimeCode Start
            {
                set { start = value; }
                get { return start; }
            }

            /// <summary>
            /// So edit-in/edit-outcan be supported we need to be able to change our track start/end
            /// </summary>
            public int Duration
            {
                set { duration = value; }
                get { return duration; }
            }
            public void BeginIndex(TimeCode time)
            {
                // Timecode entries are recorded in a list with one offset per IndexFrames call, so
                // the list index equals the timecode sample number.
                indexOffsets = null;

                scale = (int)writer.Clip.Engine.Presentation.TimeScale;
                frame = (int)writer.Clip.Engine.Presentation.FrameDuration;

                Fixed width = new Fixed(writer.Clip.Engine.Presentation.DisplayWidth);
                Fixed height = new Fixed(writer.Clip.Engine.Presentation.DisplayHeight);

                track = Movies.NewMovieTrack(writer.Movie, width, height, Volume.None);
                if (track == IntPtr.Zero)
                    throw new NullReferenceException(Resources.UnableToCreateTrack);
                // The timecode track only carries references for the other tracks and is not
                // presented, so it is created disabled.
                Movies.SetTrackEnabled(track, 0);   // 0 = disabled 1 = enabled

                media = Movies.NewTrackMedia(track, OSType.TimeCodeMediaType, scale, IntPtr.Zero, OSType.Reserved);
                if (media == IntPtr.Zero)
                    throw new NullReferenceException(Resources.UnableToCreateMedia);

                // create our time code description
                description = Memory.NewHandleClear(Marshal.SizeOf(typeof(TimeCodeDescription)));
                // The description is a handle, which is a pointer to a pointer; it is dereferenced
                // once to reach the struct, edited, and then copied back to the same place.
                TimeCodeDescription descriptor = (TimeCodeDescription)Marshal.PtrToStructure(Marshal.ReadIntPtr(description), typeof(TimeCodeDescription));
                descriptor.Size = Marshal.SizeOf(typeof(TimeCodeDescription));
                descriptor.Format = OSType.TimeCodeMediaType;
                descriptor.DataRefIndex = 1;
                descriptor.Definition.TimeScale = scale;
                descriptor.Definition.FrameDuration = frame;
                // NumberOfFrames holds the timecode modulus (frames per second counted), truncated
                // to a byte.
                descriptor.Definition.NumberOfFrames = (byte)time.Modulus;
                // The count wraps at 24 hours; drop-frame is flagged only when the start timecode
                // uses it.
                descriptor.Definition.Flags = TimeCodeFlags._24HourMax;
                if (time.DropFrame)
                    descriptor.Definition.Flags |= TimeCodeFlags.DropFrame;
                Marshal.StructureToPtr(descriptor, Marshal.ReadIntPtr(description), false);

                // create our new sample table
                IntPtr allocator = CoreFoundation.CFAllocatorGetDefault();
                OSStatus err = Movies.QTSampleTableCreateMutable(allocator, scale, IntPtr.Zero, out table);
                if (err != OSStatus.NoErr)
                    throw new QuickTimeException(Resources.ErrorCreatingSampleTable, err);

                err = Movies.QTSampleTableAddSampleDescription(table, description, 0, out identifier);
                if (err != OSStatus.NoErr)
                    throw new QuickTimeException(Resources.ErrorAddingSampleDescriptionTable, err);
            }

            /// <summary>
            /// Index the specified frames
            /// </summary>
            /// <param name="offset">The media offset the data resides at</param>
            /// <param name="frames">The number of frames covered by the entry</param>
            public void IndexFrames(ref long offset, int frames)
            {
                if (indexOffsets == null)
                    indexOffsets = new List<long>();

                long r;
                // One timecode sample covers a whole index entry. For example, 30 frames at a
                // frame duration of 1001 give a media duration of 30030.
                long mediaDuration = frames * frame;
                // Each sample is a single 4-byte frame count; its byte size is 4 and its count is
                // 1.
                OSStatus err = Movies.QTSampleTableAddSampleReferences(
                    table,
                    offset,
                    4,
                    mediaDuration,
                    0, 1,
                    MediaSampleFlags.None,
                    identifier, 
                    out r);
                if (err != OSStatus.NoErr)
                    throw new QuickTimeException(Resources.ErrorAddingSampleReferenceToTable, err);

                indexOffsets.Add(offset);
                // The 4-byte slot reserved here is filled later by WriteFrame.
                offset += 4;
            }

            public void EndIndex(ref long offset)
            {
                long count = Movies.QTSampleTableGetNumberOfSamples(table);
                // With no samples there is nothing to add to the media and no empty edit is
                // inserted into the track.
                if (count == 0)
                    return;
                long sampleId;
                OSErr err = Movies.AddSampleTableToMedia(media, table, 1, count, out sampleId);
                if (err != OSErr.NoErr)
                    throw new QuickTimeException(Resources.ErrorAddingSampleTableToMedia, err);

                // -1 appends the edit at the end of the track. The full media duration is inserted
                // at normal rate (Fixed.One).
                err = Movies.InsertMediaIntoTrack(track, -1, 0, (int)Movies.GetMediaDuration(media), Fixed.One);
                if (err != OSErr.NoErr)
                    throw new QuickTimeException(Resources.ErrorInsertingMediaIntoTrack, err);
            }
            /// <summary>
            /// Write's the given time code the next sample of the output stream.
            /// </summary>
            /// <param name="time">The time.</param>
            public void WriteFrame(TimeCode time)
            {
                long offset = 0;
                if (indexOffsets == null)
                {
                    if (sample >= Movies.QTSampleTableGetNumberOfSamples(table))
                        return;
                    // QuickTime sample numbers start at 1, so the zero-based counter is offset by
                    // one.
                    offset = Movies.QTSampleTableGetDataOffset(table, sample + 1);
                }
                else
                {
                    offset = indexOffsets[(int)sample];

                    // An offset of zero marks a slot that was never indexed, so that timecode is
                    // dropped.
                    if (offset == 0)
                        return;
                }
                // The timecode is stored as an absolute frame count in the 4-byte big-endian slot.
                writer.Write(ref offset, time.TotalFrames);
                sample++;
            }
        }
        protected class VideoStream : Stream, IDisposable
        {
            private int scale;     // the time scale to use for the movie (frame rate encoded in useconds)
            private int frame;     // the frame duration in time scale units
            private IntPtr track = IntPtr.Zero;         // the movie track reference for our movie track
            private IntPtr media = IntPtr.Zero;
            private IntPtr description = IntPtr.Zero;
            private IntPtr table = IntPtr.Zero;
            private int identifier;             // the sample table identifier
            private int size;                   // the frame size in bytes
            /// <summary>
            /// Each entry holds the file offset of the first frame of one index entry; entries that
            /// were never indexed stay zero.
            /// </summary>
            public long[] indexOffsets;

            /// <param name="writer"></param>
            public VideoStream(QuickTimeWriter writer)
                : base(writer)
            {
            }
            // the destructor to make sure we free our resources
            ~VideoStream()
            {
                Dispose();
            }
            /// <summary>
            /// Used for disposing even if the writer is not done writing.
            /// </summary>
            public void Dispose()
            {
                if (description != IntPtr.Zero)
                {
                    Memory.DisposeHandle(description);
                    description = IntPtr.Zero;
                }
                if (table != IntPtr.Zero)
                {
                    Movies.QTSampleTableRelease(table);
                    table = IntPtr.Zero;
                }
                GC.SuppressFinalize(this);
            }

            /// <summary>
            /// Start a new sample index
            /// </summary>
            public void BeginIndex(TimeCodeStream timeCodeStream)
            {
                scale = (int)writer.Clip.Engine.Presentation.TimeScale;
                frame = (int)writer.Clip.Engine.Presentation.FrameDuration;

                // create our image description
                description = QuickTimePresentation.CreateImageDescription(writer.Clip.Engine.Presentation);
                ImageDescription imageDescription = (ImageDescription)Marshal.PtrToStructure(Marshal.ReadIntPtr(description), typeof(ImageDescription));

                // get a pointer to our compression component
                ComponentDescription compress = new ComponentDescription();
                compress.Type = OSType.ImageCompressor;
                compress.SubType = imageDescription.CodecType;
                compress.Manufacturer = OSType.Apple;
                compress.Flags = 0;
                compress.FlagsMask = 0;
                IntPtr component = Components.FindNextComponent(IntPtr.Zero, ref compress);
                IntPtr unknown = IntPtr.Zero;
                // This opens the Apple compressor for the description's codec type; its result is
                // not used further here.
                Components.OpenAComponent(component, out unknown);

                // All video frames share one fixed byte size, which is what makes per-frame
                // offsets computable from an entry's base offset.
                size = writer.container.GetFrameSize(writer.Clip.Engine.Presentation);
                int modulus = writer.Clip.Engine.Presentation.Modulus;

                Fixed width = new Fixed(writer.Clip.Engine.Presentation.Width);
                Fixed height = new Fixed(writer.Clip.Engine.Presentation.Height);

                track = Movies.NewMovieTrack(writer.Movie, width, height, Volume.None);
                if (track == IntPtr.Zero)
                    throw new NullReferenceException(Resources.UnableToCreateTrack);

                if (timeCodeStream != null)
                {
                    int index = 0;
                    // Linking to the timecode track lets players show source timecode for this
                    // video track.
                    Movies.AddTrackReference(track, timeCodeStream.Track, OSType.TimeCodeMediaType, ref index);
                }
                Movies.SetTrackLoadSettings(track, 0, 0, PreloadFlags.None, PlaybackHints.HighQuality);

                media = Movies.NewTrackMedia(track, OSType.VideoMediaType, scale, IntPtr.Zero, OSType.Reserved);
                if (media == IntPtr.Zero)
                    throw new NullReferenceException(Resources.UnableToCreateMedia);

                // Preferring chunks of one modulus of frames (for example 30 × size) keeps a
                // second of video contiguous.
                Movies.SetMediaPreferredChunkSize(media, size * modulus);

                // create our new sample table
                IntPtr allocator = CoreFoundation.CFAllocatorGetDefault();
                OSStatus err = Movies.QTSampleTableCreateMutable(allocator, scale, IntPtr.Zero, out table);
                if (err != OSStatus.NoErr)
                    throw new QuickTimeException(Resources.ErrorCreatingSampleTable, err);

                err = Movies.QTSampleTableAddSampleDescription(table, description, 0, out identifier);
                if (err != OSStatus.NoErr)
                    throw new QuickTimeException(Resources.ErrorAddingSampleDescriptionTable, err);
            }
            /// <summary>
            /// Index the specified frames
            /// </summary>
            /// <param name="offset">The media offset the data resides at</param>
            /// <param name="frames">The number of frames to index</param>
            public void IndexFrames(ref long offset, int frames)
            {
                IndexSamples(ref offset, frames);
            }
            /// <summary>
            /// Index the specified samples
            /// </summary>
            /// <param name="offset">The media offset the data resides at</param>
            /// <param name="samples">The number of samples to index</param>
            protected void IndexSamples(ref long offset, long samples)
            {
                if (indexOffsets == null)
                    indexOffsets = new long[31 + (int)(writer.duration / writer.FramesPerIndexEntry(this))];

                // make sure our offset is a multiple of 512 (padded)
                int padding = (int)(offset % 512);
                if (padding != 0)
                {
                    // frame needs to be 512 aligned
                    offset += 512 - padding;
                }

                long sample;
                // The call returns the 1-based number of the first sample it added, which is used
                // below to choose the index slot.
                OSStatus err = Movies.QTSampleTableAddSampleReferences(
                    table,
                    offset,
                    size,   // dwElementSize
                    frame,
                    0, samples, // dwRelativeTime, dwSampleCount
                    MediaSampleFlags.None,
                    identifier,
                    out sample);
                if (err != OSStatus.NoErr)
                    throw new QuickTimeException(Resources.ErrorAddingSampleReferenceToTable, err);
                // The slot is the entry containing the run's first sample. For example, with first
                // sample 61 and 30 frames per entry, the slot is (61-1)/30 = 2.
                indexOffsets[(int)((sample - 1) / writer.FramesPerIndexEntry(this))] = offset;

                // The offset moves past the reserved frames, so the next stream or entry starts
                // after this data (before its own alignment).
                offset += size * samples;
            }

            /// <summary>
            /// End the current sample index
            /// </summary>
            public void EndIndex(ref long offset)
            {
                long count = Movies.QTSampleTableGetNumberOfSamples(table);
                // Only frames actually written are committed, so a capture that ends early does
                // not reference reserved but unwritten space.
                if (sample < count)
                    count = sample;
                long sampleId;
                OSErr err = Movies.AddSampleTableToMedia(media, table, 1, count, out sampleId);
                if (err != OSErr.NoErr)
                    throw new QuickTimeException(Resources.ErrorAddingSampleTableToMedia, err);
                // The edit duration is in time-scale units. For example, 300 frames × 1001 =
                // 300300.
                int samples = (int)(count * frame);
                err = Movies.InsertMediaIntoTrack(track, -1, 0, samples, Fixed.One);
                if (err != OSErr.NoErr)
                    throw new QuickTimeException(Resources.ErrorInsertingMediaIntoTrack, err);
            }

            /// <summary>
            /// Write a RTP video frame into our track
            /// </summary>
            /// <param name="frame"></param>
            public void WriteFrame(TimeCode time, RtpFrame frame)
            {
                // The stream accepts only video frames.
                if (frame.MediaType != SdpMediaType.Video)
                    throw new ArgumentException(Resources.ExpectingVideoFrame);

                long offset = 0;
                if (indexOffsets == null)
                {
                    long count = Movies.QTSampleTableGetNumberOfSamples(table);
                    if (sample >= count)
                        return; // do nothing if we are at the end of our sample table
                    else
                    {
                        int size = Movies.QTSampleTableGetDataSizePerSample(table, sample + 1);
                        // Each frame must exactly fill its reserved slot; any other length is
                        // rejected.
                        if (frame.Length != size)
                            throw new ArgumentException();
                    }
                    offset = Movies.QTSampleTableGetDataOffset(table, sample + 1);
                }
                else
                {
                    // This is the entry's base offset plus the frame's position within the entry.
                    // For example, with 30 per entry, sample 65 is at entry 2 plus 5 × size.
                    offset = indexOffsets[sample / writer.FramesPerIndexEntry(this)];
                    // A zero base means the entry was never indexed, so the frame is skipped
                    // without advancing the count.
                    if (offset == 0)
                        return; // we are skipping/ignoring this frame
                    offset += (sample % writer.FramesPerIndexEntry(this)) * size;
                }
                writer.Write(ref offset, frame.Buffer);
                sample++;
            }

            /// <summary>
            /// Gives the file position of the next frame, or long.MaxValue when none remains, so
            /// callers can compare positions across streams.
            /// </summary>
            public long GetMediaOffset()
            {
                if (indexOffsets == null)
                {
                    if (sample >= Movies.QTSampleTableGetNumberOfSamples(table))
                        return long.MaxValue;
                    return Movies.QTSampleTableGetDataOffset(table, sample + 1);
                }

                long offset = indexOffsets[sample / writer.FramesPerIndexEntry(this)];
                if (offset == 0)
                    return long.MaxValue;
                return offset + (sample % writer.FramesPerIndexEntry(this)) * size;
            }
        }

        /// <summary>
        /// Holds the native track, media, sample table and index for one group of audio channels.
        /// </summary>
        protected class AudioTrack : IDisposable
        {
            public long[] IndexOffsets
            {
                set { indexOffsets = value; }
                get { return indexOffsets; }
            }
            public AudioTrack()
            {
                table = IntPtr.Zero;
            }
            // the destructor to make sure we free our resources
            ~AudioTrack()
            {
                Dispose();
            }
            /// <summary>
            /// Used for disposing even if the writer is not done writing.
            /// </summary>
            public void Dispose()
            {
                if (table != IntPtr.Zero)
                {
                    Movies.QTSampleTableRelease(table);
                    table = IntPtr.Zero;
                }
                GC.SuppressFinalize(this);
            }
            /// <summary>
            /// Gets/sets the track.
            /// </summary>
            /// <value>The track.</value>
            public IntPtr Track
            {
                set { track = value; }
                get { return track; }
            }
            /// <summary>
            /// Gets or sets the media.
            /// </summary>
            /// <value>The media.</value>
            public IntPtr Media
            {
                set { media = value; }
                get { return media; }
            }
            /// <summary>
            /// Gets and sets the sample table.
            /// </summary>
            /// <value>The table.</value>
            public IntPtr Table
            {
                set { table = value; }
                get { return table; }
            }
            /// <summary>
            /// Gets or sets the ID of the sample.
            /// </summary>
            /// <value>The ID.</value>
            public int Identifier
            {
                set { identifier = value; }
                get { return identifier; }
            }

            private IntPtr track = IntPtr.Zero;         // the movie track reference for our movie track
            private IntPtr media = IntPtr.Zero;
            private IntPtr table;               // the sample table we are writing to
            private int identifier;             // the sample table identifier
            public long[] indexOffsets;
        }

        protected class AudioStream : Stream, IDisposable
        {
            private int scale;     // the time scale to use for the movie (sample rate)
            private AudioFormat format;  // the format of the media
            private int channels;   // the number of channels in the source
            private int size;       // the number of bytes per channel in a sample
            private IntPtr description = IntPtr.Zero;

            #region AudioTrack
			private List<AudioTrack> tracks;

            #endregion
            /// <param name="writer"></param>
            public AudioStream(QuickTimeWriter writer)
                : base(writer)
            {
                // This is how many channels each audio track carries, taken from the container.
                channels = writer.container.Channels;
				tracks = new List<AudioTrack>();
            }
            // the destructor to make sure we free our resources
			~AudioStream()
            {
                Dispose();
            }
            /// <summary>
            /// Used for disposing even if the writer is not done writing.
            /// </summary>
            public void Dispose()
            {
                if (description != IntPtr.Zero)
                {
                    Memory.DisposeHandle(description);
                    description = IntPtr.Zero;
                }
  				for (int t = 0; t < tracks.Count; t++)
                    tracks[t].Dispose();
                tracks.Clear();
                GC.SuppressFinalize(this);
            }

            /// <summary>
            /// Begins a new index of media.
            /// </summary>
            /// <param name="timeCodeStream">The time code stream.</param>
            public void BeginIndex(TimeCodeStream timeCodeStream)
            {
                // The audio time scale is the sample rate, so each sample lasts exactly one unit.
                scale = writer.Clip.Engine.Presentation.SampleRate;
                format = writer.Clip.Engine.Presentation.AudioFormat;
                size = writer.Clip.Engine.Presentation.SampleSize;

                // create our sound description
                SoundDescription descriptor = new SoundDescription();
                descriptor.Size = Marshal.SizeOf(typeof(SoundDescription));
                descriptor.Format = format;
                descriptor.Reserved1 = 0;
                descriptor.Reserved2 = 0;
                descriptor.DataRefIndex = 1;
                descriptor.Version = 1;
                descriptor.RevisionLevel = 1;
                descriptor.Vendor = OSType.Apple;
                descriptor.Channels = (short)channels;
                descriptor.SampleSize = (short)(writer.Clip.Engine.Presentation.BitsPerSample);
                descriptor.CompressionID = 0;
                descriptor.PacketSize = 0;
                descriptor.SampleRate = new UnsignedFixed((uint)scale);
                descriptor.SamplePerPacket = 1;
                // One interleaved frame holds one sample for each channel. For example, 2 channels
                // of 3 bytes give 6 bytes.
                descriptor.BytesPerFrame = channels * size;
                descriptor.BytesPerPacket = channels * size;
                descriptor.BytesPerSample = size;
                // The struct is copied into a cleared handle, because the sample table takes a
                // handle-based description.
                description = Memory.NewHandleClear(Marshal.SizeOf(typeof(SoundDescription)));
                Marshal.StructureToPtr(descriptor, Marshal.ReadIntPtr(description), false);

                // create a new track for each audio track
                int layer = writer.Clip.Engine.Presentation.Channels;
                // A track is created for each group of channels until all are covered. For
                // example, 8 presentation channels with 2 per track give 4 tracks.
                while (layer > 0)
                {
                    AudioTrack track = new AudioTrack();
                    layer -= channels;
					tracks.Add(track);

					track.Track = Movies.NewMovieTrack(writer.Movie, Fixed.Zero, Fixed.Zero, Volume.Full);
					if (track.Track == IntPtr.Zero)
						throw new NullReferenceException(Resources.UnableToCreateTrack);

                    if (timeCodeStream != null)
                    {
                        int index = 0;
                        // Each audio track references the timecode track in the same way the video
                        // track does.
                        Movies.AddTrackReference(track.Track, timeCodeStream.Track, OSType.TimeCodeMediaType, ref index);
                    }

					track.Media = Movies.NewTrackMedia(track.Track, OSType.AudioMediaType, scale, IntPtr.Zero, OSType.Reserved);
					if (track.Media == IntPtr.Zero)
						throw new NullReferenceException(Resources.UnableToCreateMedia);

					IntPtr allocator = CoreFoundation.CFAllocatorGetDefault();
					IntPtr index_table = IntPtr.Zero;
					OSStatus err = Movies.QTSampleTableCreateMutable(allocator, scale, IntPtr.Zero, out index_table);
					if (err != OSStatus.NoErr)
						throw new QuickTimeException(Resources.ErrorCreatingSampleTable, err);
					track.Table = index_table;

					int sample_id;
					err = Movies.QTSampleTableAddSampleDescription(track.Table, description, 0, out sample_id);
					if (err != OSStatus.NoErr)
						throw new QuickTimeException(Resources.ErrorAddingSampleDescriptionTable, err);
					track.Identifier = sample_id;
                }
            }

            /// <summary>
            /// Index the specified frames
            /// </summary>
            /// <param name="offset">The media offset the data resides at</param>
            /// <param name="frames">The number of frames to index</param>
            public void IndexFrames(ref long offset, int frames)
            {
                // Frames are converted to audio samples, and each track reserves its own
                // contiguous run in turn.
                long samples = writer.Clip.Engine.Presentation.FramesToSamples(frames);
				for (int t = 0; t < tracks.Count; t++)
                    IndexSamples(ref offset, samples, tracks[t]);
            }
            /// <summary>
            /// Index the specified samples
            /// </summary>
            /// <param name="offset">The media offset the data resides at</param>
            /// <param name="samples">The number of samples to index</param>
            /// <param name="track">The track to index.</param>
            public void IndexSamples(ref long offset, long samples, AudioTrack track)
            {
                if (track.IndexOffsets == null)
                    track.IndexOffsets = new long[31 + (int)(writer.duration / writer.FramesPerIndexEntry(this))];

                // make sure our offset is a multiple of 512 (padded)
                int padding = (int)(offset % 512);
                if (padding != 0)
                {
                    // sample needs to be 512 aligned
                    offset += (512 - padding);
                }

                // count might not reflect our total number of samples since we are appending to them!
                long sample;
                // The element size is one multichannel frame and the duration is 1 because the
                // scale is the sample rate.
                OSStatus err = Movies.QTSampleTableAddSampleReferences(
                    track.Table,
                    offset,
                    channels * size,   // dwElementSize
                    1,
                    0, samples, // dwRelativeTime, dwSampleCount
                    MediaSampleFlags.None,
                    track.Identifier,
                    out sample);
                if (err != OSStatus.NoErr)
                    throw new QuickTimeException(Resources.ErrorAddingSampleReferenceToTable, err);
                // Slots are counted in audio samples per index entry, so the 1-based first sample
                // maps to slot (sample-1)/samplesPerEntry.
                long frameSize = writer.Clip.Engine.Presentation.FramesToSamples(writer.FramesPerIndexEntry(this));
                track.IndexOffsets[(int)((sample - 1) / frameSize)] = offset;

                // The offset moves past the interleaved bytes of every channel for this run.
                offset += samples * channels * size;
            }

            /// <summary>
            /// Ends the index of media.
            /// </summary>
            public void EndIndex(ref long offset)
            {
				for (int t = 0; t < tracks.Count; t++)
                {
					long count = Movies.QTSampleTableGetNumberOfSamples(tracks[t].Table);
					if (sample < count)
						count = sample;
					// InsertMediaIntoTrack takes an int duration, so larger counts are refused
					// rather than truncated.
					if (count > int.MaxValue)
						throw new ApplicationException(Resources.ErrorInsertingMediaIntoTrack);
					long sampleId;
					OSErr err = Movies.AddSampleTableToMedia(tracks[t].Media, tracks[t].Table, 1, count, out sampleId);
					if (err != OSErr.NoErr)
						throw new QuickTimeException(Resources.ErrorAddingSampleTableToMedia, err);
					// With a unit duration per sample, the sample count is also the edit duration.
					err = Movies.InsertMediaIntoTrack(tracks[t].Track, -1, 0, (int)count, Fixed.One);
					if (err != OSErr.NoErr)
						throw new QuickTimeException(Resources.ErrorInsertingMediaIntoTrack, err);
                }
            }
            /// <summary>
            /// Write's a audio frame to the output stream.
            /// </summary>
            /// <param name="time">The time.</param>
            /// <param name="frame">The frame.</param>
            public void WriteFrame(TimeCode time, RtpFrame frame)
            {
                if (frame.MediaType != SdpMediaType.Audio)
                    throw new ArgumentException(Resources.ExpectingAudioFrame);

                // Frames that are not PCM arrive here as null.
                WriteMedia(time, frame as PcmAudioFrame);
            }

            /// <summary>
            /// Writes the specified PCM frame to the device buffer. This is to be used when the channels will be out of order.
            /// </summary>
            /// <param name="frame">The frame.</param>
            public void WriteMedia(TimeCode time, PcmAudioFrame frame)
            {
                // get a channel buffer for each track
                int i = 0;
				for (int t = 0; t < tracks.Count; t++)
				{
                    long sample;

					if (tracks[t].IndexOffsets == null)
					{   // no index, original behavior
						if (this.sample >= Movies.QTSampleTableGetNumberOfSamples(tracks[t].Table))
							continue;
					}
					else
					{   // every nth frame is indexed, all other frames are located
						long samples = writer.Clip.Engine.Presentation.FramesToSamples(writer.FramesPerIndexEntry(this));
						sample = this.sample % samples;
						long offset = tracks[t].IndexOffsets[this.sample / samples] + (this.sample % samples) * size;
						// A zero base marks an unindexed entry, and this track's share of the
						// frame is skipped.
						if (offset == 0)
							continue; // we are skipping/ignoring this frame
					}

                    // The channels for this track are extracted into one buffer in the track's own
                    // interleaved layout.
                    AudioWriter channels_buffer = AudioWriter.GetWriter(format, channels, frame.Samples);

					for (int c = 0; c < channels; c++)
                    {
                        frame.GetChannel(i, c, channels_buffer);
                        i++;
                    }
                    byte[] buffer = channels_buffer.Buffer;

					WriteMedia(time, tracks[t], frame.Samples, buffer);
				}
                // The shared counter advances once per frame, after every track has been written.
                sample += frame.Samples;
            }

            /// <summary>
            /// Writes a set of audio samples for a given track to the output stream.
            /// </summary>
            /// <param name="time">The time.</param>
            /// <param name="track">The track.</param>
            /// <param name="samples">The samples.</param>
            /// <param name="buffer">The buffer.</param>
            public void WriteMedia(TimeCode time, AudioTrack track, int samples, byte[] buffer)
            {
                int offset = 0;
                // The sample number is 1-based for the QuickTime table calls.
                long sample = this.sample + 1;
                // The buffer may span more than one contiguous run, so it is written in pieces,
                // each ending where the next run starts.
                while (samples > 0)
                {
                    // if we are indexing only some frames, we may jump to a beginning offset
                    long jumpOffset = 0;

                    // because we need to write the audio rates per chunk, we need to get the total duration
                    long end = 0;
                    if (track.IndexOffsets == null)
                    {   // no index, original behavior
                        if (sample > Movies.QTSampleTableGetNumberOfSamples(track.Table))
                            return;
                        // end is the first sample whose byte offset breaks contiguity, which is
                        // where this piece must stop.
                        OSStatus status = Movies.QTSampleTableGetNextAttributeChange(track.Table, sample, QTSampleTableAttribute.ByteOffset, out end);
                        if (status != OSStatus.NoErr)
                            throw new QuickTimeException(Resources.ErrorFindingNextSampleTableAttributeChange, status);

                        jumpOffset = Movies.QTSampleTableGetDataOffset(track.Table, sample);
                    }
                    else
                    {
                        // every nth frame is indexed, all other frames are located
                        long sampleSize = writer.Clip.Engine.Presentation.FramesToSamples(writer.FramesPerIndexEntry(this));
                        long index2 = this.sample % sampleSize;
                        // In index mode, a run ends at the next entry boundary. For example, 1600
                        // per entry at position 100 leaves 1500 samples.
                        end = sample + sampleSize - index2;
                        jumpOffset = track.IndexOffsets[(sample - 1) / sampleSize];
                        if (jumpOffset == 0)
                            return; // we are skipping/ignoring this frame
                        jumpOffset += ((sample - 1) % sampleSize) * channels * size;
                    }

                    // The piece is capped at whatever remains in the buffer.
                    int count = (int)(end - sample); // back to what we want to write this go-round
                    if (count > samples)
                        count = samples; // if count is less than we need to write then we just write what we need
                    // A piece of 100 samples across 2 channels of 3 bytes is 600 bytes.
                    int bytes = count * channels * size;
                    writer.Write(ref jumpOffset, buffer, offset, bytes);
                    sample = end;
                    samples -= count;
                    offset += bytes;
                }
            }
            /// <summary>
            /// Gets the media offset.
            /// </summary>
            /// <returns></returns>
			public long GetMediaOffset()
            {
                // Reports the lowest next-write offset among all tracks, or long.MaxValue when
                // none has room.
                long min = long.MaxValue;
				for (int t = 0; t < tracks.Count; t++)
                {
                    long offset = 0;
					if (tracks[t].indexOffsets == null)
					{
						if (sample >= Movies.QTSampleTableGetNumberOfSamples(tracks[t].Table))
							continue;
						offset = Movies.QTSampleTableGetDataOffset(tracks[t].Table, sample + 1);
					}
					else
					{
						long samples = writer.Clip.Engine.Presentation.FramesToSamples(writer.FramesPerIndexEntry(this));
						offset = tracks[t].indexOffsets[sample / samples];
						if (offset == 0)
							continue;
						offset += (sample % samples) * channels * size;
					}
                    if (offset < min)
                        min = offset;
                }
                return min;
            }
        }
        protected class CaptionStream : Stream, IDisposable
		{
            /// <summary>
            /// Each EIA-608 caption sample is two bytes per video frame.
            /// </summary>
            public const int EIA608CaptionSize = 2;

            private const int GraphicsModePreBlackAlpha = 258;

            private int scale;     // the time scale to use for the movie (frame rate encoded in useconds)
            private int frame;     // the frame duration in time scale units
            private IntPtr track = IntPtr.Zero;         // the movie track reference for our movie track
            private IntPtr media = IntPtr.Zero;
            private IntPtr description = IntPtr.Zero;
            private IntPtr table = IntPtr.Zero;
            private int identifier;             // the sample table identifier
            public long[] indexOffsets;

            public CaptionStream(QuickTimeWriter writer)
                : base(writer)
            {
            }
            // the destructor to make sure we free our resources
            ~CaptionStream()
            {
                Dispose();
            }
            /// <summary>
            /// Used for disposing even if the writer is not done writing.
            /// </summary>
            public void Dispose()
            {
                if (description != IntPtr.Zero)
                {
                    Memory.DisposeHandle(description);
                    description = IntPtr.Zero;
                }
                if (table != IntPtr.Zero)
                {
                    Movies.QTSampleTableRelease(table);
                    table = IntPtr.Zero;
                }
                GC.SuppressFinalize(this);
            }

            public void BeginIndex()
            {
                scale = (int)writer.Clip.Engine.Presentation.TimeScale;
                frame = (int)writer.Clip.Engine.Presentation.FrameDuration;

                int modulus = writer.Clip.Engine.Presentation.Modulus;

                // The caption track is sized to the smaller of the coded and display dimensions.
                Fixed width = new Fixed(Math.Min(writer.Clip.Engine.Presentation.Width, writer.Clip.Engine.Presentation.DisplayWidth));
                Fixed height = new Fixed(Math.Min(writer.Clip.Engine.Presentation.Height, writer.Clip.Engine.Presentation.DisplayHeight));

                track = Movies.NewMovieTrack(writer.Movie, width, height, Volume.None);
                if (track == IntPtr.Zero)
                    throw new NullReferenceException(Resources.UnableToCreateTrack);

                media = Movies.NewTrackMedia(track, OSType.CaptionMediaType, scale, IntPtr.Zero, OSType.Reserved);
                if (media == IntPtr.Zero)
                    throw new NullReferenceException(Resources.UnableToCreateMedia);

                IntPtr mediaHandler = Movies.GetMediaHandler(media);
                if (mediaHandler == IntPtr.Zero)
                    throw new NullReferenceException("Unable to get media handler");
                RgbColor opColor = new RgbColor(0, 0, 0);
                // Composites the captions over video using a pre-multiplied black alpha mode.
                MediaHandlers.MediaSetGraphicsMode(mediaHandler, GraphicsModePreBlackAlpha, ref opColor);

                // create our caption description
                description = Memory.NewHandleClear(Marshal.SizeOf(typeof(SampleDescription)));
                SampleDescription sample = (SampleDescription)Marshal.PtrToStructure(Marshal.ReadIntPtr(description), typeof(SampleDescription));
                sample.Size = Marshal.SizeOf(typeof(SampleDescription));
                sample.Format = OSType.EIA608CaptionSampleType;
                sample.DataRefIndex = 1;
                Marshal.StructureToPtr(sample, Marshal.ReadIntPtr(description), false);

                // create our new sample table
                IntPtr allocator = CoreFoundation.CFAllocatorGetDefault();
                OSStatus err = Movies.QTSampleTableCreateMutable(allocator, scale, IntPtr.Zero, out table);
                if (err != OSStatus.NoErr)
                    throw new QuickTimeException(Resources.ErrorCreatingSampleTable, err);

                err = Movies.QTSampleTableAddSampleDescription(table, description, 0, out identifier);
                if (err != OSStatus.NoErr)
                    throw new QuickTimeException(Resources.ErrorAddingSampleDescriptionTable, err);
            }
            /// <summary>
            /// Index the specified frames
            /// </summary>
            /// <param name="offset">The media offset the data resides at</param>
            /// <param name="frames">The number of frames to index</param>
            public void IndexFrames(ref long offset, int frames)
            {
                IndexSamples(ref offset, frames);
            }
            /// <summary>
            /// Index the specified samples
            /// </summary>
            /// <param name="offset">The media offset the data resides at</param>
            /// <param name="samples">The number of samples to index</param>
            protected void IndexSamples(ref long offset, long samples)
            {
                if (indexOffsets == null)
                    indexOffsets = new long[31 + (int)(writer.duration / writer.FramesPerIndexEntry(this))];

                // make sure our offset is a multiple of 512 (padded)
                int padding = (int)(offset % 512);
                if (padding != 0)
                {
                    // frame needs to be 512 aligned
                    offset += (512 - padding);
                }

                long sample;
                OSStatus err = Movies.QTSampleTableAddSampleReferences(
                    table,
                    offset,
                    EIA608CaptionSize,   // dwElementSize
                    frame,
                    0, samples, // dwRelativeTime, dwSampleCount
                    MediaSampleFlags.None,
                    identifier,
                    out sample);
                if (err != OSStatus.NoErr)
                    throw new QuickTimeException(Resources.ErrorAddingSampleReferenceToTable, err);

                indexOffsets[(int)((sample - 1) / writer.FramesPerIndexEntry(this))] = offset;
                // The offset moves past two bytes per caption sample.
                offset += 2 * samples;
            }
            public void EndIndex(ref long offset)
            {
                long count = Movies.QTSampleTableGetNumberOfSamples(table);
                if (sample < count)
                    count = sample;
                long sampleId;
                OSErr err = Movies.AddSampleTableToMedia(media, table, 1, count, out sampleId);
                if (err != OSErr.NoErr)
                    throw new QuickTimeException(Resources.ErrorAddingSampleTableToMedia, err);
                int samples = (int)(count * frame);
                err = Movies.InsertMediaIntoTrack(track, -1, 0, samples, Fixed.One);
                if (err != OSErr.NoErr)
                    throw new QuickTimeException(Resources.ErrorInsertingMediaIntoTrack, err);
            }
            public void WriteFrame(TimeCode time, RtpFrame frame)
            {
                // Captions travel inside video frames, so only video frames are accepted.
                if (frame.MediaType != SdpMediaType.Video)
                    throw new ArgumentException(Resources.ExpectingVideoFrame);

                WriteFrame(time, frame as RtpVideoFrame);
            }
            /// <summary>
            /// Writes the caption data from the specified RTP video frame.
            /// </summary>
            /// <param name="frame"></param>
            public void WriteFrame(TimeCode time, RtpVideoFrame frame)
            {
                long offset = 0;
                if (indexOffsets == null)
                {
                    long count = Movies.QTSampleTableGetNumberOfSamples(table);
                    if (this.sample >= count)
                        return; // do nothing if we are at the end of our sample table
                    offset = Movies.QTSampleTableGetDataOffset(table, this.sample + 1);
                }
                else
                {
                    offset = indexOffsets[this.sample / writer.FramesPerIndexEntry(this)];
                    if (offset == 0)
                        return; // we are skipping/ignoring this frame
                    offset += (this.sample % writer.FramesPerIndexEntry(this)) * 2;
                }

                byte[] buffer = frame.CaptionData;
                if (buffer == null)
                {
                    // write a NULL caption
                    buffer = new byte[2] { 0x80, 0x80 };
                }
                // Exactly two bytes are written, so any longer caption buffer is truncated to one
                // pair.
                writer.Write(ref offset, buffer, 0, EIA608CaptionSize);
                this.sample++;
            }
            public long GetMediaOffset()
            {
                if (indexOffsets == null)
                {
                    if (sample >= Movies.QTSampleTableGetNumberOfSamples(table))
                        return long.MaxValue;
                    return Movies.QTSampleTableGetDataOffset(table, sample + 1);
                }

                // Offsets advance two bytes per frame from the base of the entry.
                long offset = indexOffsets[sample / writer.FramesPerIndexEntry(this)];
                if (offset == 0)
                    return long.MaxValue;
                return offset + (sample % writer.FramesPerIndexEntry(this)) * 2;
            }
        }
    }
}
