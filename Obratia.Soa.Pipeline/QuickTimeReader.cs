/*
 * Opens a clip's QuickTime movie through the QuickTime API and serves it frame by frame as RTP
 * video and PCM audio frames. The constructor starts QuickTime. ReadIndex then builds the movie
 * and indexes one timecode track, one matching video track, matching sound tracks of up to about
 * 16 channels, and the movie metadata. Start, Duration, the timecode conversions and the media
 * calls throw InvalidOperationException until ReadIndex has run. Playback runs BeginMedia, then
 * repeated ReadMedia, then EndMedia, and the reader tracks the next expected timecode and frame so
 * that consecutive reads need no re-seek. Sample bytes come through a shared ReaderStream by file
 * offset, timecode samples come through a QuickTime data handler, and Dispose releases all of it.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Text;

using Obratia.Soa.Media;
using Obratia.Soa.Media.QuickTime;
using Obratia.Soa.Net;

namespace Obratia.Soa.Pipeline
{
	public class QuickTimeReader : Reader, IDisposable
	{
		/// <summary>
		/// Data reference handle for the clip's file, set by ReadIndex and also by GetSize and
		/// released in Dispose; type holds its data reference type.
		/// </summary>
		private IntPtr reference = IntPtr.Zero;
		private OSType type;
		/// <summary>
		/// Movie built from reference in ReadIndex; the nested stream and timecode readers look up
		/// their tracks in it directly.
		/// </summary>
		private IntPtr movie;
		private TimeCodeReader timecode;
		private VideoStream video;
		private AudioStream audio;
		private Metadata metadata;

		/// <summary>
		/// Timecode expected on the next ReadMedia call; a request for any other timecode makes
		/// ReadMedia re-seek both streams.
		/// </summary>
		private TimeCode time;
		/// <summary>
		/// Frame index that matches time, counted from the start of the media.
		/// </summary>
		private int frame;

		/// <summary>
		/// Optional container; when it is null, ReadIndex falls back to a DasReaderStream.
		/// </summary>
		private Container container;
		/// <summary>
		/// Stream that the video and audio tracks read sample bytes from, by absolute file offset,
		/// through Read(long, ...).
		/// </summary>
		private ReaderStream stream;

		public QuickTimeReader(QuickTimeContainer container, Clip clip)
			: base(clip)
		{
			this.container = container;
			// Each reader instance makes one Initialize/EnterMovies pair here, and Dispose
			// balances it with ExitMovies/Terminate.
			QTML.Initialize (QTML.Options.Nothing);
			Movies.EnterMovies ();
		}

		~QuickTimeReader()
		{
			Dispose();
		}

		/// <summary>
		/// Releases the sample stream and the track readers, then the movie, then the data
		/// reference it was built from, and finally leaves QuickTime; the finalizer runs the same
		/// path.
		/// </summary>
		public override void Dispose ()
		{
			if (stream != null) {
				stream.Close ();
			}
			if (timecode != null) {
				timecode.Dispose();
			}
			if (video != null) {
				video.Dispose();
			}
			if (audio != null) {
				audio.Dispose();
			}
			if (movie != IntPtr.Zero) {
				Movies.DisposeMovie(movie);
				movie = IntPtr.Zero;
			}
			if (reference != IntPtr.Zero)
			{
				Memory.DisposeHandle(reference);
				reference = IntPtr.Zero;
			}
			Movies.ExitMovies ();
			QTML.Terminate ();
			GC.SuppressFinalize(this);
		}

		#region Implementation
		public override TimeCode Start
		{
			get
			{
				if (timecode == null)
				{
					throw new InvalidOperationException();
				}
				// Frame 0 is the first frame of the media, so this is the timecode the clip begins
				// at.
				return timecode.GetTimeCodeForFrame(0);
			}
		}

		public override int Duration
		{
			get
			{
				// We want to know how many frames we can actually read,
				// and we can't read any more frames that our minimum
				// stream length.
				if (video == null)
				{
					throw new InvalidOperationException();
				}
				if (audio == null)
				{
					throw new InvalidOperationException();
				}
				// For example, 250 video frames and 248 frames' worth of audio give 248.
				return Math.Min(video.Duration, audio.Duration);
			}
		}

		public override int AudioChannels
		{
			get
			{
				if (audio == null)
				{
					// Before ReadIndex, or when no sound track matched, there are no channels.
					return 0;
				}
				return audio.Channels;
			}
		}

		public override Metadata Metadata
		{
			get
			{
				return metadata;
			}
		}

		protected IntPtr Movie
		{
			get
			{
				return movie;
			}
		}

		protected int ReadInt32(IntPtr handler, long offset)
		{
			// Marshal.SizeOf(int) is 4, so exactly four bytes are read from the data handler.
			byte[] buffer = new byte[Marshal.SizeOf(typeof(int))];
			Read(handler, offset, buffer);
			// QuickTime stores the value big-endian; on a little-endian host the bytes are
			// reversed, so 00 00 01 2C becomes 300.
			if (BitConverter.IsLittleEndian)
			{
				// swap endianess
				byte temp = buffer[0];
				buffer[0] = buffer[3];
				buffer[3] = temp;
				temp = buffer[1];
				buffer[1] = buffer[2];
				buffer[2] = temp;
			}
			return BitConverter.ToInt32(buffer, 0);
		}

		protected void Read(IntPtr handler, long offset, byte[] buffer)
		{
			// The buffer is pinned so the native read can write into it without the GC moving it,
			// and the finally unpins it even when the read throws.
			GCHandle buf = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			IntPtr ptr = buf.AddrOfPinnedObject();
			try
			{
				Read(handler, offset, ptr, buffer.Length);
			}
			finally
			{
				buf.Free();
			}
		}

		protected void Read(IntPtr handler, long offset, byte[] buffer, int index, int count)
		{
			// Rejects a negative start or a range that runs past the end; the pinned address is
			// then advanced by index bytes.
			if (index < 0 || index + count > buffer.Length)
			{
				throw new ArgumentOutOfRangeException();
			}
			GCHandle buf = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			IntPtr ptr = new IntPtr(buf.AddrOfPinnedObject().ToInt64() + index);
			try
			{
				Read(handler, offset, ptr, count);
			}
			finally
			{
				buf.Free();
			}
		}

		protected void Read(IntPtr handler, long offset, IntPtr data, int size)
		{
			// offset is passed by reference, so the progress event below reports the value held
			// after the call; any result other than NoError becomes a QuickTimeException.
			ComponentResult result = DataHandler.DataHScheduleData64(handler, data, ref offset, size, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
			if (result != ComponentResult.NoError)
			{
				throw new QuickTimeException("Error reading data", result);
			}
			OnReaderProgress(offset);
		}

		protected void Read(long offset, byte[] buffer)
		{
			Read(offset, buffer, 0, buffer.Length);
		}

		/// <summary>
		/// Reads through the shared ReaderStream rather than a QuickTime handler; the stream is
		/// seeked to the absolute offset before each read, so calls need no particular order.
		/// </summary>
		protected void Read(long offset, byte[] buffer, int index, int count)
		{
			stream.Seek(offset, System.IO.SeekOrigin.Begin);
			stream.Read(buffer, index, count);
		}

		/// <summary>
		/// Opens the clip's file through a new data reference and a storage handler only to ask its
		/// 64-bit size; the data reference is left in the reference field, which Dispose releases.
		/// </summary>
		public override long GetSize()
		{
			IntPtr allocator = CoreFoundation.CFAllocatorGetDefault();
			IntPtr path = CoreFoundation.CFStringCreateWithCString(allocator, clip.Path, CFStringEncoding.ASCII);
			long size = 0;
			try
			{
				OSErr err = Movies.QTNewDataReferenceFromFullPathCFString(path, QTPathStyle.WindowsPath, 0, out reference, out type);
				if (err != OSErr.noErr)
				{
					throw new QuickTimeException("Error creating data reference", err);
				}
				IntPtr handler = IntPtr.Zero;
				err = Movies.OpenMovieStorage(reference, type, 1, out handler);
				ComponentResult result = DataHandler.DataHGetFileSize64(handler, out size);
				if (result != ComponentResult.NoError)
				{
					throw new QuickTimeException("Error getting file size", result);
				}
				Movies.CloseMovieStorage(handler);
			}
			finally
			{
				// The CFString is released whether or not the size query throws.
				CoreFoundation.CFRelease(path);
			}
			return size;
		}

		/// <summary>
		/// Both conversions delegate to the timecode reader built by ReadIndex.
		/// </summary>
		public override TimeCode GetTimeCodeForFrame(int frame)
		{
			if (timecode == null)
			{
				throw new InvalidOperationException();
			}
			return timecode.GetTimeCodeForFrame(frame);
		}

		public override int GetFrameForTimeCode(TimeCode time)
		{
			if (timecode == null)
			{
				throw new InvalidOperationException();
			}
			return timecode.GetFrameForTimeCode(time);
		}

		protected void ReadMetadata()
		{
			// Metadata is read once, and later calls keep the first result.
			if (metadata != null)
			{
				return;
			}

			metadata = new Metadata();
			IntPtr itemList = IntPtr.Zero;
			OSErr err = Movies.QTCopyMovieMetaData(movie, out itemList);
			if (err != OSErr.noErr)
			{
				throw new QuickTimeException("Error getting movie metadata", err);
			}
			try
			{
				// Each field is looked up by its QuickTime key, so a key the movie lacks leaves
				// that field null; the title comes from the display name key.
				metadata.Author = GetMetadataItem(itemList, "com.apple.quicktime.author");
				metadata.Comment = GetMetadataItem(itemList, "com.apple.quicktime.comment");
				metadata.Created = GetMetadataItem(itemList, "com.apple.quicktime.creationdate");
				metadata.Copyright = GetMetadataItem(itemList, "com.apple.quicktime.copyright");
				metadata.Description = GetMetadataItem(itemList, "com.apple.quicktime.description");
				metadata.Director = GetMetadataItem(itemList, "com.apple.quicktime.director");
				metadata.Genre = GetMetadataItem(itemList, "com.apple.quicktime.genre");
				metadata.Information = GetMetadataItem(itemList, "com.apple.quicktime.information");
				metadata.Keywords = GetMetadataItem(itemList, "com.apple.quicktime.keywords");
				metadata.Producer = GetMetadataItem(itemList, "com.apple.quicktime.producer");
				metadata.Title = GetMetadataItem(itemList, "com.apple.quicktime.displayname");
			}
			finally
			{
				if (itemList != IntPtr.Zero)
				{
					// The item list copied from the movie is released even when a lookup throws.
					Movies.QTMetaDataRelease(itemList);
				}
			}
		}

		protected string GetMetadataItem(IntPtr metadata, string name)
		{
			// The key is passed as its UTF-8 bytes with no terminator, and its length is given
			// explicitly.
			byte[] item = Encoding.UTF8.GetBytes(name);
			GCHandle ptr = GCHandle.Alloc(item, GCHandleType.Pinned);
			ulong key;
			// Starting from item 0 finds the first item with this key; a failed lookup is taken to
			// mean the key is absent and yields null rather than an exception.
			OSStatus result = Movies.QTMetaDataGetNextItem(metadata,
				QTMetaDataStorageFormat.QTMetaDataStorageFormatQuickTime, 0,
				QTMetaDataKeyFormat.QTMetaDataKeyFormatQuickTime,
				ptr.AddrOfPinnedObject(),
				item.Length,
				out key);
			ptr.Free();

			if (result != OSStatus.noErr)
			{
				return null;
			}

			// This takes two calls: the first asks for the value's byte size, and the second
			// copies that many bytes into a pinned array.
			QTPropertyValueType type = 0;
			int size = 0;
			ComponentPropertyFlags flags = 0;
			result = Movies.QTMetaDataGetItemPropertyInfo(metadata, key,
				QTPropertyClass.ClassMetaDataItem,
				QTPropertyIdentifier.MetaDataItemValue,
				out type, out size, out flags);
			if (result != OSStatus.noErr)
			{
				throw new QuickTimeException("Error getting metadata item property info", result);
			}

			byte[] value = new byte[size];
			ptr = GCHandle.Alloc(value, GCHandleType.Pinned);
			int readSize;
			result = Movies.QTMetaDataGetItemProperty(metadata, key,
				QTPropertyClass.ClassMetaDataItem,
				QTPropertyIdentifier.MetaDataItemValue,
				size,
				ptr.AddrOfPinnedObject(),
				out readSize);
			ptr.Free();
			if (result != OSStatus.noErr)
			{
				throw new QuickTimeException("Error getting metadata item property", result);
			}

			// The value bytes are decoded as UTF-8 as they stand.
			return Encoding.UTF8.GetString(value);
		}

		public override void ReadIndex()
		{
			// The nested readers are created before the movie exists; their constructors only
			// store the reader and, for the timecode reader, cache the presentation defaults.
			timecode = new TimeCodeReader(this);
			video = new VideoStream(this);
			audio = new AudioStream(this);

			if (container == null)
			{
				stream = new DasReaderStream(this);
			}
			else
			{
				stream = container.GetReaderStream(this);
			}

			IntPtr allocator = CoreFoundation.CFAllocatorGetDefault();
			// Path is converted as ASCII and passed on as a Windows-style path.
			IntPtr url = CoreFoundation.CFStringCreateWithCString(allocator, Path, CFStringEncoding.ASCII);
            if (url == IntPtr.Zero)
            {
                throw new NullReferenceException("Error creating CFStringRef");
            }
			try
			{
				// The data reference stays in the reference field for the movie's lifetime and is
				// released in Dispose.
				OSErr err = Movies.QTNewDataReferenceFromFullPathCFString(url, QTPathStyle.WindowsPath, 0, out reference, out type);
				if (err != OSErr.noErr)
				{
					throw new QuickTimeException("Error creating data reference", err);
				}
				short movieResId = 0;
                err = Movies.NewMovieFromDataRef(out movie, 
                    NewMovieFlags.DontAskUnresolvedDataRefs,
                    out movieResId, reference, type);
				if (err != OSErr.noErr)
				{
					throw new QuickTimeException("Error creating movie", err);
				}
				// Track indexing and metadata all need the movie, so they run only after
				// NewMovieFromDataRef succeeds.
				timecode.ReadIndex();
				video.ReadIndex();
				audio.ReadIndex();
				ReadMetadata();
			}
			finally
			{
				// Only the temporary CFString is released here; the movie and the reference are
				// kept.
				CoreFoundation.CFRelease(url);
			}
		}

		public override void BeginMedia(TimeCode time)
		{
			// Seeking starts at the frame for the requested timecode; any failure to convert it
			// leaves frame at 0, and a null timecode also maps to 0.
			this.time = time;
			frame = 0;
			try
			{
				frame = GetFrameForTimeCode(this.time);
			}
			catch (Exception)
			{
			}
			if (video == null)
			{
				throw new InvalidOperationException();
			}
			// Both streams are positioned at the same frame before OnReaderOpen is raised.
			video.BeginMedia(frame);
			if (audio == null)
			{
				throw new InvalidOperationException();
			}
			audio.BeginMedia(frame);
			OnReaderOpen();
		}

		public override void ReadMedia(TimeCode time, RtpVideoFrame video, RtpAudioFrame audio)
		{
			if (this.video == null)
			{
				throw new InvalidOperationException();
			}
			if (this.audio == null)
			{
				throw new InvalidOperationException();
			}
			// A timecode other than the expected next one means a jump, so both streams are
			// positioned again; consecutive timecodes skip this.
			if (time != this.time)
			{
				this.time = time;
				frame = GetFrameForTimeCode(this.time);
				this.video.BeginMedia(frame);
				this.audio.BeginMedia(frame);
			}
			// Each call fills one video frame and the matching audio, and a frame that already has
			// a buffer is left untouched by its stream.
			this.video.ReadFrame(video);
			this.audio.ReadFrame(audio);
			// With a null timecode, only the frame counter moves on.
			if (this.time != null)
			{
				this.time += 1;
			}
			frame += 1;
		}

		public override void EndMedia()
		{
			if (video == null)
			{
				throw new InvalidOperationException();
			}
			video.EndMedia();
			if (audio == null)
			{
				throw new InvalidOperationException();
			}
			audio.EndMedia();
			// The close event is raised before the sample stream is closed.
			OnReaderClose();
			if (stream != null)
			{
				stream.Close ();
			}
		}
		#endregion

		#region Class VideoStream
		/// <summary>
		/// Base for the per-media readers. Duration is in presentation frames, ReadIndex finds
		/// tracks in the reader's movie, BeginMedia positions the reader at a frame, and ReadFrame
		/// fills one RTP frame.
		/// </summary>
		protected abstract class Stream
		{
			protected QuickTimeReader reader;

			public abstract int Duration
			{
				get;
			}

			public abstract void ReadIndex();
			public abstract void BeginMedia(int frame);
			public abstract void ReadFrame(RtpFrame frame);
			public Stream(QuickTimeReader reader)
			{
				this.reader = reader;
			}
			public virtual void EndMedia()
			{
			}
		}

		/// <summary>
		/// Reads one video track at one sample per presentation frame and keeps the index of the
		/// next sample to deliver.
		/// </summary>
		protected class VideoStream : QuickTimeReader.Stream, IDisposable
		{
			private Track track;
			private long sample;

			public VideoStream(QuickTimeReader reader)
				: base(reader)
			{
			}

			~VideoStream()
			{
				Dispose();
			}

			public void Dispose()
			{
				if (track != null)
				{
					track.Dispose();
					track = null;
				}
				GC.SuppressFinalize(this);
			}

			public override int Duration
			{
				get
				{
					if (track == null)
					{
						return 0;
					}
					return (int)track.Duration;
				}
			}

			public override void ReadIndex()
			{
				// QuickTime track indices start at 1. Video tracks are tried in order, and the
				// first whose codec type equals the presentation's FourCC is kept; the others are
				// disposed, and when none matches, track stays null.
				int index = 1;
                while (true)
                {
                    IntPtr found = Movies.GetMovieIndTrackType(reader.movie, index, OSType.VideoMediaType, MovieTrackFlags.MediaType);
                    if (found == IntPtr.Zero)
                    {
                        track = null;
                        break;
                    }
                    track = new VideoStream.Track(this, found);
                    if (track.Format == reader.Clip.Engine.Presentation.QuickTimeFourCC)
                    {
                        break;
                    }
                    else
                    {
                        track.Dispose();
                        track = null;
                        index++;
                    }
                }
			}

			public override void BeginMedia(int frame)
			{
				sample = frame;
			}

			public override void ReadFrame(RtpFrame frame)
			{
				if (frame.MediaType != SdpMediaType.Video)
				{
					throw new ArgumentException("Expecting video frame.");
				}
				// A frame that already carries a buffer is not overwritten, and the sample
				// position does not move.
				if (frame.Buffer != null)
				{
					return;
				}
				if (track == null)
				{
					return;
				}
				// Past the last sample, ReadSample returns null, so the frame stays empty and
				// sample stays put.
				byte[] buffer = track.ReadSample(sample);
				if (buffer == null)
				{
					return;
				}
				frame.Buffer = buffer;
				sample++;
			}

			#region Class Track
			/// <summary>
			/// Wraps one video track: its media, its first sample description, a copy of its sample
			/// table and a data handler.
			/// </summary>
			protected class Track : IDisposable
			{
				private VideoStream stream;
				private IntPtr track = IntPtr.Zero;
				private IntPtr media = IntPtr.Zero;
				private IntPtr description = IntPtr.Zero;
				private IntPtr table = IntPtr.Zero;
				private IntPtr handler = IntPtr.Zero;

				public Track(VideoStream stream, IntPtr track)
				{
					this.stream = stream;
					this.track = track;
					media = Movies.GetTrackMedia(this.track);
					if (media == IntPtr.Zero)
					{
						throw new NullReferenceException("Invalid media");
					}
                    // An empty handle is allocated so that GetMediaSampleDescription can fill it
                    // with sample description 1.
                    description = Memory.NewHandleClear(0);
					if (description == IntPtr.Zero)
					{
						throw new System.OutOfMemoryException("Unable to allocate sound description");
					}
					Movies.GetMediaSampleDescription(media, 1, description);
					long sampleCount;
					// The copied sample table supplies the per-sample sizes and file offsets that
					// ReadSample relies on.
					OSErr err = Movies.CopyMediaMutableSampleTable(media, 0, out sampleCount, 0, 0, out table);
					if (err != OSErr.noErr)
					{
						throw new QuickTimeException("Error getting media sample table", err);
					}
					handler = Movies.GetMediaDataHandler(media, 1);
				}

				~Track()
				{
					Dispose();
				}

				public void Dispose()
				{
					if (handler != IntPtr.Zero)
					{
						Movies.CloseMovieStorage(handler);
						handler = IntPtr.Zero;
					}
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

				public int TimeScale
				{
					get
					{
						return Movies.GetMediaTimeScale(media);
					}
				}

				public long Duration
				{
					get
					{
						return Movies.QTSampleTableGetNumberOfSamples(table);
					}
				}

				public OSType Format
				{
					get
					{
						// description is a handle, a pointer to a pointer, so it is dereferenced
						// once before the ImageDescription is marshalled.
						ImageDescription desc = (ImageDescription)Marshal.PtrToStructure(Marshal.ReadIntPtr(description), typeof(ImageDescription));
						return desc.CodecType;
					}
				}

				public byte[] ReadSample(long sample)
				{
					// sample is 0-based while the sample table is 1-based, hence sample + 1 below;
					// an index at or past the count yields null.
					if (sample >= Movies.QTSampleTableGetNumberOfSamples(table))
					{
						return null;
					}
					int size = Movies.QTSampleTableGetDataSizePerSample(table, sample + 1);
					long offset = Movies.QTSampleTableGetDataOffset(table, sample + 1);
					// Bytes are read at the sample's absolute offset through the reader's shared
					// stream, not through this track's handler.
					byte[] buffer = stream.reader.GetBuffer(size);
					stream.reader.Read(offset, buffer);
					return buffer;
				}
			}
			#endregion
		}
		#endregion

		#region Class AudioStream
		/// <summary>
		/// Reads sound tracks that match the presentation's sample rate and audio format. It
		/// converts between presentation frames and audio samples with a chunk ratio in which
		/// framesPerChunk frames span samplesPerChunk samples.
		/// </summary>
		protected class AudioStream : QuickTimeReader.Stream, IDisposable
		{
			private int channels;
			private Track[] track;
			private long sample;
			private long samplesPerChunk;
			private long framesPerChunk;

			public AudioStream(QuickTimeReader reader)
				: base(reader)
			{
				track = new Track[16];
				for (int index = 0; index < 16; index++)
				{
					track[index] = null;
				}
			}

			~AudioStream()
			{
				Dispose();
			}

			public void Dispose()
			{
				for (int index = 0; index < 16; index++)
				{
					if (track[index] != null)
					{
						track[index].Dispose();
						track[index] = null;
					}
				}
				GC.SuppressFinalize(this);
			}

			public override int Duration
			{
				get
				{
					// With no accepted channels there is no audio, which makes the reader's
					// Duration 0.
					if (channels == 0)
					{
						return 0;
					}
					long duration = long.MaxValue;
					for (int index = 0; index < reader.Clip.Engine.Presentation.Channels; index++)
					{
						if (track[index] == null)
						{
							break;
						}
						// The shortest track sets the length, and the loop stops at the first
						// empty slot.
						duration = Math.Min(duration, track[index].Duration);
					}
					// Samples become frames through the chunk ratio. With Modulus 30,
					// FrameDuration 1001, SampleRate 48000 and TimeScale 30000, samplesPerChunk is
					// 30*1001*48000/30000 = 48048, so 480480 samples give 480480*30/48048 = 300
					// frames.
					return (int)(duration * framesPerChunk / samplesPerChunk);
				}
			}

			public override void ReadIndex()
			{
				Presentation presentation = reader.Clip.Engine.Presentation;
				framesPerChunk = presentation.Modulus;
				// The ratio is taken over a whole chunk of frames so that the sample count is a
				// whole number where a single frame's would not be; in the example above, 1601.6
				// samples per frame become 48048 per 30 frames.
				samplesPerChunk = framesPerChunk * presentation.FrameDuration * presentation.SampleRate / presentation.TimeScale;
				channels = 0;
				int index = 0;
				int trackIndex = 1;
				// Scanning stops when the sound tracks run out or 16 channels have been gathered;
				// because a track adds its channels all at once, the total can pass 16.
				while (channels < 16)
				{
					IntPtr found = Movies.GetMovieIndTrackType(
						reader.movie, trackIndex,
						OSType.SoundMediaType,
						MovieTrackFlags.MediaType);
					if (found == IntPtr.Zero)
					{
						break;
					}
					// Every sound track found is stored in the current slot. A track that does not
					// match the sample rate and format is released and the slot cleared, because
					// index is not advanced.
					track[index] = new Track(this, found);
					if (track[index].TimeScale == presentation.SampleRate &&
						track[index].Format == presentation.AudioFormat)
					{
						channels += track[index].Channels;
						index++;
					}
					else
					{
						track[index].Dispose();
						track[index] = null;
					}
					trackIndex++;
				}
			}

			public override void BeginMedia(int frame)
			{
				if (framesPerChunk != 0)
				{
					// Converts a frame to a sample with the same ratio, so frame 10 gives
					// 10*48048/30 = 16016; before ReadIndex the ratio is 0 and sample is left
					// unchanged.
					sample = frame * samplesPerChunk / framesPerChunk;
				}
			}

			public override void ReadFrame(RtpFrame frame)
			{
				if (frame.MediaType != SdpMediaType.Audio)
				{
					throw new ArgumentException("Expecting audio frame.");
				}
				if (frame.Buffer != null)
				{
					return;
				}
				if (track == null)
				{
					return;
				}
				ReadFrame(frame as PcmAudioFrame);
			}

			public void ReadFrame(PcmAudioFrame frame)
			{
				// Channels are laid out in slot order, and each source channel of each track gets
				// the next output channel, so two stereo tracks fill output channels 0-1 and 2-3.
				int channel = 0;
				for (int index = 0; index < track.Length; index++)
				{
					if (track[index] != null)
					{
						byte[] buffer = track[index].ReadSamples(sample, frame.Samples);
						if (buffer != null)
						{
							for (int c = 0; c < track[index].Channels; c++)
							{
								frame.PutChannel(channel++, c, track[index].Channels, buffer);
							}
						}
					}
				}
				// The position advances by the frame's sample count whether or not every track
				// delivered data.
				sample += frame.Samples;
			}

			public int Channels
			{
				get
				{
					return channels;
				}
			}

			#region Class Track
			/// <summary>
			/// Wraps one sound track the way the video Track does, and adds the channel count, the
			/// sample size and reads that span several runs.
			/// </summary>
			protected class Track : IDisposable
			{
				private AudioStream stream;
				private IntPtr track = IntPtr.Zero;
				private IntPtr media = IntPtr.Zero;
				private IntPtr description = IntPtr.Zero;
				private IntPtr table = IntPtr.Zero;
				private IntPtr handler = IntPtr.Zero;

				public Track(AudioStream stream, IntPtr track)
				{
					this.stream = stream;
					this.track = track;
					media = Movies.GetTrackMedia(this.track);
					if (media == IntPtr.Zero)
					{
						throw new NullReferenceException("Invalid media");
					}
                    description = Memory.NewHandleClear(0);
					if (description == IntPtr.Zero)
					{
						throw new System.OutOfMemoryException("Unable to allocate sound description");
					}
					Movies.GetMediaSampleDescription(media, 1, description);
					long sampleCount;
					OSErr err = Movies.CopyMediaMutableSampleTable(media, 0, out sampleCount, 0, 0, out table);
					if (err != OSErr.noErr)
					{
						throw new QuickTimeException("Error getting media sample table", err);
					}
					handler = Movies.GetMediaDataHandler(media, 1);
				}

				~Track()
				{
					Dispose();
				}

				public void Dispose()
				{
					if (handler != IntPtr.Zero)
					{
						Movies.CloseMovieStorage(handler);
						handler = IntPtr.Zero;
					}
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

				public int TimeScale
				{
					get
					{
						return Movies.GetMediaTimeScale(media);
					}
				}

				public long Duration
				{
					get
					{
						return Movies.QTSampleTableGetNumberOfSamples(table);
					}
				}

				public AudioFormat Format
				{
					get
					{
						// The description handle is dereferenced once to reach the
						// SoundDescription, as in Format.
						SoundDescription desc = (SoundDescription)Marshal.PtrToStructure(Marshal.ReadIntPtr(description), typeof(SoundDescription));
						return desc.Format;
					}
				}

				public short Channels
				{
					get
					{
						SoundDescription desc = (SoundDescription)Marshal.PtrToStructure(Marshal.ReadIntPtr(description), typeof(SoundDescription));
						return desc.Channels;
					}
				}

				private int SampleSize
				{
					get
					{
						// Bytes per sample per channel: 3 for the 24-bit formats and 2 for every
						// other format.
						switch (Format)
						{
						case AudioFormat.IntegerTwentyFourBit:
						case AudioFormat.IntelTwentyFourBit:
							return 3;
						case AudioFormat.IntegerSixteenBit:
						case AudioFormat.IntelInteger:
						default:
							return 2;
						}
					}
				}

				public byte[] ReadSamples(long sample, int count)
				{
					long duration = Movies.QTSampleTableGetNumberOfSamples(table);
					if (sample >= duration)
					{
						return null;
					}
					// The buffer is sized for count interleaved samples, so 1600 samples of 16-bit
					// stereo need 1600*2*2 = 6400 bytes.
					int size = count * SampleSize * Channels;
					byte[] buffer = stream.reader.GetBuffer(size);

					// Sample table numbers are 1-based, so reading starts at sample + 1.
					long sampleStart = sample + 1;
					long sampleEnd = 0;
					int offset = 0;
					// The read is split into runs between changes of the channel attribute, and
					// each run is read as one block starting at the data offset of its first
					// sample.
					while (count > 0)
					{
						OSStatus err = Movies.QTSampleTableGetNextAttributeChange(table, sampleStart,
							QTSampleTableAttribute.Channels, out sampleEnd);
						// Running out of attribute changes means the current run lasts until the
						// last sample of the table.
						if (err == OSStatus.cmpNoMoreInterfaces)
						{
							sampleEnd = duration + 1;
						}
						else if (err != OSStatus.noErr)
						{
							throw new QuickTimeException("Error finding next attribute change", err);
						}
						// The run length is capped by what is still wanted. Starting at sample 101
						// with no further changes and 480480 samples, sampleEnd is 480481, so a
						// request of 1600 reads 1600 samples in one run.
						long currentSamples = sampleEnd - sampleStart;
						if (currentSamples > count)
						{
							currentSamples = count;
						}
						// A zero-length run happens at the end of the table; the loop then stops
						// and the rest of the buffer is not filled.
						if (currentSamples == 0)
						{
							break;
						}
						long sampleOffset = Movies.QTSampleTableGetDataOffset(table, sampleStart);
						size = (int)currentSamples * SampleSize * Channels;
						stream.reader.Read(sampleOffset, buffer, offset, size);

						// Moving offset, count and sampleStart together keeps the next run
						// contiguous in the buffer.
						offset += size;
						count -= (int)currentSamples;
						sampleStart += currentSamples;
					}
					return buffer;
				}
			}
			#endregion
		}
		#endregion

		#region Class TimeCodeReader
		/// <summary>
		/// Maps between frame numbers and timecodes using the movie's first timecode track that has
		/// media, and falls back to the presentation settings cached at construction.
		/// </summary>
		protected class TimeCodeReader
		{
			private QuickTimeReader reader;
			private IntPtr track = IntPtr.Zero;
			private IntPtr media = IntPtr.Zero;
			private IntPtr table = IntPtr.Zero;
			private IntPtr handler = IntPtr.Zero;
			// cached time code parameters
			private long scale;
			private long duration;
			private int modulus;
			private bool drop;

			public TimeCodeReader(QuickTimeReader reader)
			{
				this.reader = reader;
				Presentation presentation = reader.Clip.Engine.Presentation;
				scale = presentation.TimeScale;
				duration = presentation.FrameDuration;
				modulus = presentation.Modulus;
				// The default assumes drop-frame when the frame duration is 1001.
				drop = presentation.FrameDuration == 1001;
			}

			~TimeCodeReader()
			{
				Dispose();
			}

			public void Dispose()
			{
				if (handler != IntPtr.Zero)
				{
					Movies.CloseMovieStorage(handler);
					handler = IntPtr.Zero;
				}
				if (table != IntPtr.Zero)
				{
					Movies.QTSampleTableRelease(table);
					table = IntPtr.Zero;
				}
				GC.SuppressFinalize(this);
			}

			public void ReadIndex()
			{
				int index = 1;
				// Timecode tracks are tried from index 1, and the first with media supplies the
				// handler and sample table; with none, track and media stay zero.
				while (true)
				{
					track = Movies.GetMovieIndTrackType(reader.movie, index, OSType.TimeCodeMediaType,
						MovieTrackFlags.MediaType);
					if (track  == IntPtr.Zero)
					{
						break;
					}
					media = Movies.GetTrackMedia(track);
					if (media == IntPtr.Zero)
					{
						index++;
						continue;
					}
					handler = Movies.GetMediaDataHandler(media, 1);

					long sampleCount;
					OSErr err = Movies.CopyMediaMutableSampleTable(media, 0, out sampleCount, 0, 0, out table);
					if (err != OSErr.noErr)
					{
						throw new QuickTimeException("Error getting timecode sample table", err);
					}
					break;
				}
			}

			public TimeCode GetTimeCodeForFrame(int frame)
			{
				TimeCode time = null;

				// This local is the media handler that answers timecode queries; the handler field
				// is the data handler used to read raw samples.
				IntPtr handler = Movies.GetMediaHandler(media);
				
				// Frame to track time: frame*duration gives presentation time units, which are
				// rescaled to the media's time scale. Frame 10 with duration 1001, scale 30000 and
				// media scale 30000 gives 10010.
				int trackTime = (int)((frame * duration * Movies.GetMediaTimeScale(media)) / (long)scale);
				TimeCodeDef def;
				TimeCodeRecord record;
				int theFrame = QuickTimeComponents.TrackTimeToMediaTime(trackTime,track);
				
				// The call writes into frame the frame number at that media time, together with
				// the definition in force there.
				ComponentResult result = QuickTimeComponents.TCGetTimeCodeAtTime(handler, theFrame, out frame, out def, out record, IntPtr.Zero);
				// When the query fails, the cached parameters stand in for the timecode
				// definition.
				if(result == ComponentResult.NoError)
					time = new TimeCode(def.TimeScale, def.FrameDuration, def.NumberOfFrames,
                        ((def.Flags & TimeCodeFormatFlags.DropFrame) != 0));
                else
					time = new TimeCode(scale, duration, modulus, drop);

				// TotalFrames comes from the frame value written through the out parameter.
				time.TotalFrames = frame;
				return time;
			}

			public int GetFrameForTimeCode(TimeCode time)
			{
				// A null timecode maps to frame 0.
				if (time == null)
				{
					return 0;
				}

				int count = time.TotalFrames;
				IntPtr context = Movies.GetMediaHandler(media);
				
				int value = 0;
				int start = 0;
				long number = Movies.QTSampleTableGetNumberOfSamples(table);
				int index;
				long sample;
				// Walks the timecode samples, each of which holds a 32-bit starting frame number
				// for a run of frames; start counts the frames of the runs already passed.
				for (sample = 0; sample < number; sample++)
				{
					index = Movies.QTSampleTableGetSampleDescriptionID(table, sample + 1);
					// When the sample description changes, the timecode definition is reloaded;
					// this overwrites the cached fields that GetTimeCodeForFrame falls back to.
					if (index != value)
					{
						IntPtr description = IntPtr.Zero;
						int type = 0;
						Movies.QTSampleTableCopySampleDescription(table, index, ref type, ref description);
						// The copied description is a handle that is dereferenced once, then
						// disposed after its definition is copied.
						TimeCodeDescription desc = (TimeCodeDescription)Marshal.PtrToStructure(Marshal.ReadIntPtr(description), typeof(TimeCodeDescription));
						scale = desc.Definition.TimeScale;
						duration = desc.Definition.FrameDuration;
						modulus = desc.Definition.NumberOfFrames;
						drop = ((desc.Definition.Flags & TimeCodeFormatFlags.DropFrame) != 0);
						value = index;
						Memory.DisposeHandle(description);
					}
					long offset = Movies.QTSampleTableGetDataOffset(table, sample + 1);
					// The start frame is read big-endian through the data handler, which also
					// raises a progress event.
					int frame = reader.ReadInt32(handler, offset);
					TimeCode zero = new TimeCode(scale, duration, modulus, drop);
					long zeroTime = QuickTimeComponents.TrackTimeToMediaTime(0, track);
					int mediaTimeScale = Movies.GetMediaTimeScale(media);
					// zero is the run's first timecode, shifted by the media time at the track's
					// start converted to frames.
					zero.TotalFrames = (int)((zeroTime * scale / (mediaTimeScale * duration)) + frame);
					long samples = Movies.QTSampleTableGetDecodeDuration(table, sample + 1);
					int timeScale = Movies.QTSampleTableGetTimeScale(table);
					// The sample's decode duration becomes frames: 300300 units at table scale
					// 30000, with scale 30000 and duration 1001, give 300300/1001 = 300 frames.
					samples = (samples * scale) / timeScale;
					samples = samples / duration;
					TimeCode end = zero + (int)samples;
					// A time inside [zero, end) maps to start plus its distance from zero; for
					// instance, a first run stored at frame 1000 maps a time at frame 1010 to 10.
					if (time >= zero && time < end)
					{
						count = start + (time - zero).TotalFrames;
						break;
					}
					start += (int)samples;
				}
				// If no run contains the time, the time's own TotalFrames is returned.
				return count;
			}
		}
		#endregion
	}
}
