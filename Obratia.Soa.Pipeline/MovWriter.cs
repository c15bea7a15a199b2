using System;
using System.Collections.Generic;
using Obratia.Soa.IO;
using Obratia.Soa.Media;
using Obratia.Soa.Net;
using Mp4 = Obratia.Soa.Media.Mp4;

namespace Obratia.Soa.Pipeline
{
	/// <summary>
	/// Base of the QuickTime movie writers: one time code track, one video track, one sound track
	/// per audio track of the presentation and an optional closed caption track, written with the
	/// Mp4 boxes. The subclasses choose where the index and the media go; the streams here index
	/// samples at given offsets (IndexFrames) and then write each frame at the offset of its sample.
	/// </summary>
	public abstract class MovWriter : Writer
	{
		/// <summary>Writer styles, as MovContainer.Style stores them.</summary>
		public static readonly Guid Open = new Guid("531756f9-a02a-4f40-8c16-3a279cbd36a1");
		public static readonly Guid Closed = new Guid("2e5aed99-6e69-4468-94c2-955b43955b3d");
		public static readonly Guid Segmented = new Guid("f77d0d10-ac6b-4e56-98fa-cb5f79146c8d");
		public static readonly Guid Reference = new Guid("0c3f2b7e-5d41-4a8e-9b6a-7e2d94c1f358");

		/// <summary>
		/// Bytes of media in one chunk, which is the storage's write size.
		/// </summary>
		protected const int ChunkSize = 0x200000;

		#region Streams

		/// <summary>
		/// One kind of track. Sample counts the samples written; MarkOut and MarkIn leave the
		/// samples between them out of the track's edit list.
		/// </summary>
		protected abstract class Stream
		{
			protected MovWriter writer;
			protected long sample;
			protected long mediaOffset;
			private List<long> marks = new List<long>();
			private int alignmentSize = 512;

			public Stream(MovWriter writer)
			{
				this.writer = writer;
			}

			public long Sample
			{
				get { return sample; }
				set { sample = value; }
			}

			/// <summary>
			/// Gets or sets the alignment of the chunks this stream indexes.
			/// </summary>
			public int AlignmentSize
			{
				get { return alignmentSize; }
				set { alignmentSize = value; }
			}

			/// <summary>
			/// Gets the end of the data written last, before which this stream writes no more.
			/// </summary>
			public virtual long GetMediaOffset()
			{
				return mediaOffset;
			}

			public virtual void BeginMedia(TimeCode time)
			{
			}

			public virtual void EndMedia()
			{
			}

			public void MarkOut()
			{
				MarkOut(sample);
			}

			public void MarkIn()
			{
				MarkIn(sample);
			}

			public void MarkOut(long sample)
			{
				if (marks.Count % 2 == 0)
					marks.Add(sample);
			}

			public void MarkIn(long sample)
			{
				if (marks.Count % 2 == 1)
					marks.Add(sample);
			}

			protected void Align(ref long offset)
			{
				offset = (offset + alignmentSize - 1) / alignmentSize * alignmentSize;
			}

			protected Mp4.Track NewTrack(FourCharacterCode type, uint scale, Mp4.SampleDescription description, out Mp4.Media media)
			{
				Mp4.Track track = writer.writer.Movie.NewTrack();
				media = track.NewMedia(type, scale);
				media.AddDataReference(new Mp4.Apple.AliasDataReference(null) { SelfContained = true });
				media.AddSampleDescription(description);
				return track;
			}

			/// <summary>
			/// Gives the track the duration of its media, then an edit per part not marked out.
			/// </summary>
			protected void SetDuration(Mp4.Track track, long duration, long unit)
			{
				Mp4.Media media = track.Media;
				long movie = writer.writer.Movie.TimeScale;
				if (track.Edit == null)
					track.AddMedia(0, media.Duration);
				// A track indexed for more than was written (an open movie stopped early) is cut.
				if (duration < media.Duration)
				{
					// Rounded up in movie units, then the media cut at its own length.
					track.Duration = (duration * movie + media.TimeScale - 1) / media.TimeScale;
					media.Duration = duration;
				}
				if (marks.Count == 0)
					return;

				Mp4.Edit edit = new Mp4.Edit();
				for (int i = 0; i <= marks.Count; i += 2)
				{
					long start = i == 0 ? 0 : marks[i - 1];
					long end = i < marks.Count ? marks[i] : duration / unit;
					if (end > start)
						edit.AddEdit(start * unit, (end - start) * unit * movie / media.TimeScale, 1 << 16);
				}
				track.Edit = edit;
			}

			/// <summary>
			/// Writes count bytes at offset, the part past length as zeros.
			/// </summary>
			protected void Write(long offset, byte[] buffer, int index, int length, int count)
			{
				System.IO.Stream stream = writer.stream;
				stream.Seek(offset, System.IO.SeekOrigin.Begin);
				length = Math.Max(0, Math.Min(length, count));
				stream.Write(buffer, index, length);
				if (count > length)
					stream.Write(new byte[count - length], 0, count - length);
				mediaOffset = offset + count;
			}
		}

		/// <summary>
		/// The time code track: each sample holds the frame count of a run of frames.
		/// </summary>
		protected class TimeCodeStream : Stream
		{
			private Mp4.Track track;
			private Mp4.Media media;
			private TimeCode start;
			private int frames;
			private Queue<long> offsets = new Queue<long>();

			public TimeCodeStream(MovWriter writer) : base(writer)
			{
			}

			public uint TrackIdentifier
			{
				get { return track.Identifier; }
			}

			/// <summary>
			/// Gets or sets the start of the run being written.
			/// </summary>
			public TimeCode Start
			{
				get { return start; }
				set { start = value; }
			}

			/// <summary>
			/// Gets or sets the frames of the run being written.
			/// </summary>
			public int Frames
			{
				get { return frames; }
				set { frames = value; }
			}

			public void BeginIndex(TimeCode start)
			{
				this.start = start;
				Mp4.Apple.TimeCodeDescription description = new Mp4.Apple.TimeCodeDescription((int) start.TimeScale, (uint) start.FrameDuration, (byte) start.Modulus, start.DropFrame);
				track = NewTrack(Mp4.Media.TimeCodeMediaType, (uint) start.TimeScale, description, out media);
				track.Enabled = writer.enableTimeCodeTrack;
				media.Information.TimeCodeMediaInfo = new Mp4.TimeCodeMediaInfo();
			}

			/// <summary>
			/// Indexes one sample for a run of frames.
			/// </summary>
			public void IndexFrames(ref long offset, int frames)
			{
				media.AddSampleReferences(1, offset, 4, (uint) (frames * start.FrameDuration), 0);
				offsets.Enqueue(offset);
				offset += 4;
			}

			public void EndIndex(ref long offset)
			{
				track.AddMedia(0, media.Duration);
			}

			/// <summary>
			/// Writes the frame count of a run's first frame into the next indexed sample.
			/// </summary>
			public void WriteMedia(TimeCode time)
			{
				if (offsets.Count == 0)
					return;
				byte[] value = BitConverter.GetBytes(time.TotalFrames);
				if (BitConverter.IsLittleEndian)
					Array.Reverse(value);
				Write(offsets.Dequeue(), value, 0, 4, 4);
			}

			/// <summary>
			/// Gives the track the duration of the video samples written.
			/// </summary>
			public void UpdateDuration(long videoSamples)
			{
				SetDuration(track, videoSamples * start.FrameDuration, start.FrameDuration);
			}
		}

		/// <summary>
		/// The video track, in the presentation's QuickTime format.
		/// </summary>
		protected class VideoStream : Stream
		{
			private Mp4.Track track;
			private Mp4.Media media;
			private long duration;
			private int size;

			public VideoStream(MovWriter writer) : base(writer)
			{
			}

			public void BeginIndex(uint timeCodeTrack)
			{
				Presentation presentation = writer.clip.Engine.Presentation;
				duration = presentation.FrameDuration;
				size = writer.container.GetFrameSize(presentation);

				Mp4.ImageDescription description = new Mp4.ImageDescription((Mp4.BoxType) presentation.QuickTimeFourCC.Value);
				description.Width = (ushort) presentation.Width;
				description.Height = (ushort) presentation.Height;
				if (presentation.PixelWidth != presentation.PixelHeight)
					description.Extensions.Add(new Mp4.Apple.PixelAspectRatio { HorizontalSpacing = (uint) presentation.PixelWidth, VerticalSpacing = (uint) presentation.PixelHeight });

				track = NewTrack(Mp4.Media.VideoMediaType, (uint) presentation.TimeScale, description, out media);
				track.Width = presentation.DisplayWidth;
				track.Height = presentation.DisplayHeight;
				track.NewReference(Mp4.BoxType.tmcd, timeCodeTrack);
			}

			/// <summary>
			/// Indexes a chunk of frames of the format's frame size.
			/// </summary>
			public void IndexFrames(ref long offset, int frames)
			{
				Align(ref offset);
				media.AddSampleReferences((uint) frames, offset, (uint) size, (uint) duration, 0);
				offset += (long) frames * size;
			}

			/// <summary>
			/// Indexes one frame of its own length, for formats of variable frame size.
			/// </summary>
			public void IndexFrame(ref long offset, int length, bool first)
			{
				if (first)
					Align(ref offset);
				media.AddSampleReferences(1, offset, (uint) length, (uint) duration, 0);
				offset += length;
			}

			public void EndIndex(ref long offset)
			{
				track.AddMedia(0, media.Duration);
			}

			public void WriteMedia(TimeCode time, RtpFrame frame)
			{
				if (sample >= media.SampleCount)
					return;
				Write(media.GetSampleOffset(sample), frame.Buffer, 0, frame.Length, (int) media.GetSampleSize(sample));
				sample++;
			}

			public void UpdateDuration()
			{
				SetDuration(track, sample * duration, duration);
			}
		}

		/// <summary>
		/// The sound tracks: each audio track of the presentation takes its channels of the frames.
		/// Every frame gives the samples of one frame time; missing samples are silence.
		/// </summary>
		protected class AudioStream : Stream
		{
			private List<Mp4.Track> tracks = new List<Mp4.Track>();
			private List<int> channels = new List<int>();
			private Presentation presentation;
			private long indexed;
			private byte[] buffer;
			private long dataEnd;

			public AudioStream(MovWriter writer) : base(writer)
			{
			}

			public void BeginIndex(uint timeCodeTrack)
			{
				presentation = writer.clip.Engine.Presentation;
				int size = presentation.SampleSize;
				foreach (Presentation.AudioTrack audioTrack in presentation.AudioTracks)
				{
					// 24 bit little-endian samples are 'in24' with a little-endian flag.
					AudioFormat format = presentation.AudioFormat == AudioFormat.In24LittleEndian ? AudioFormat.In24 : presentation.AudioFormat;
					Mp4.Apple.SoundDescriptionV1 description = new Mp4.Apple.SoundDescriptionV1((Mp4.BoxType) format)
					{
						Channels = (ushort) audioTrack.Channels,
						BitsPerSample = (uint) presentation.BitsPerSample,
						SampleRate = (uint) presentation.SampleRate,
						SamplesPerPacket = 1,
						BytesPerPacket = (uint) size,
						BytesPerFrame = (uint) (size * audioTrack.Channels),
						BytesPerSample = (uint) size
					};
					if (format != presentation.AudioFormat)
						description.Extensions.Add(new Mp4.Apple.AudioDecompressionParams(format, true));

					Mp4.Media media;
					Mp4.Track track = NewTrack(Mp4.Media.SoundMediaType, (uint) presentation.SampleRate, description, out media);
					track.Volume = 1 << 8;
					track.NewReference(Mp4.BoxType.tmcd, timeCodeTrack);
					tracks.Add(track);
					channels.Add(audioTrack.Channels);
				}
			}

			/// <summary>
			/// Indexes the samples of a chunk of frames, one chunk per track.
			/// </summary>
			public void IndexFrames(ref long offset, int frames)
			{
				long samples = presentation.FramesToSamples((int) (indexed + frames)) - presentation.FramesToSamples((int) indexed);
				indexed += frames;
				for (int i = 0; i < tracks.Count; i++)
				{
					Align(ref offset);
					int size = presentation.SampleSize * channels[i];
					tracks[i].Media.AddSampleReferences((uint) samples, offset, (uint) size, 1, 0);
					offset += samples * size;
				}
			}

			public void EndIndex(ref long offset)
			{
				foreach (Mp4.Track track in tracks)
					track.AddMedia(0, track.Media.Duration);
			}

			public void WriteMedia(TimeCode time, RtpFrame frame)
			{
				PcmAudioFrame audio = frame as PcmAudioFrame;
				// The samples of the frame time that follows the last one written.
				long rate = presentation.FrameDuration * presentation.SampleRate;
				long frameIndex = (sample * presentation.TimeScale + rate - 1) / rate;
				int count = (int) (presentation.FramesToSamples((int) frameIndex + 1) - sample);
				int frameChannels = audio == null ? 0 : audio.Channels;
				int available = audio == null ? 0 : audio.Samples;
				int size = presentation.SampleSize;

				long end = long.MaxValue;
				for (int i = 0, first = 0; i < tracks.Count; first += channels[i], i++)
				{
					// The track's channels of each sample, one after the other.
					int bytes = size * channels[i];
					if (buffer == null || buffer.Length < count * bytes)
						buffer = new byte[count * bytes];
					Array.Clear(buffer, 0, count * bytes);
					for (int s = 0; s < Math.Min(count, available); s++)
						for (int c = 0; c < channels[i] && first + c < frameChannels; c++)
							System.Buffer.BlockCopy(audio.Buffer, (s * frameChannels + first + c) * size, buffer, s * bytes + c * size, size);

					Mp4.Media media = tracks[i].Media;
					for (long s = sample; s < sample + count && s < media.SampleCount; )
					{
						long next = Math.Min(Math.Min(media.GetNextDiscontiguousSample(s), sample + count), media.SampleCount);
						Write(media.GetSampleOffset(s), buffer, (int) (s - sample) * bytes, (int) (next - s) * bytes, (int) (next - s) * bytes);
						s = next;
					}
					end = Math.Min(end, mediaOffset);
				}
				dataEnd = mediaOffset;
				if (tracks.Count > 0)
					mediaOffset = end;
				sample += count;
			}

			/// <summary>
			/// Gets the end of the data written last by the last track, which each chunk holds
			/// after the other tracks': the end of all the sound written.
			/// </summary>
			public long GetDataEnd()
			{
				return dataEnd;
			}

			public void UpdateDuration()
			{
				foreach (Mp4.Track track in tracks)
					SetDuration(track, sample, 1);
			}
		}

		/// <summary>
		/// The closed caption track: one sample of a fixed size per frame.
		/// </summary>
		protected abstract class CaptionStream : Stream
		{
			protected Mp4.Track track;
			protected Mp4.Media media;
			private long duration;

			public CaptionStream(MovWriter writer) : base(writer)
			{
			}

			protected abstract uint Format { get; }

			protected abstract int Size { get; }

			/// <summary>
			/// Gets the sample of a frame, at most Size bytes.
			/// </summary>
			protected abstract byte[] GetSample(RtpFrame frame);

			public void BeginIndex()
			{
				Presentation presentation = writer.clip.Engine.Presentation;
				duration = presentation.FrameDuration;
				track = NewTrack(Mp4.Media.ClosedCaptionMediaType, (uint) presentation.TimeScale, new Mp4.SampleDescription((Mp4.BoxType) Format), out media);
			}

			public void IndexFrames(ref long offset, int frames)
			{
				Align(ref offset);
				media.AddSampleReferences((uint) frames, offset, (uint) Size, (uint) duration, 0);
				offset += (long) frames * Size;
			}

			public void EndIndex(ref long offset)
			{
				track.AddMedia(0, media.Duration);
			}

			public void WriteMedia(TimeCode time, RtpFrame frame)
			{
				if (sample >= media.SampleCount)
					return;
				byte[] data = GetSample(frame);
				Write(media.GetSampleOffset(sample), data, 0, data.Length, Size);
				sample++;
			}

			public void UpdateDuration()
			{
				SetDuration(track, sample * duration, duration);
			}

			/// <summary>
			/// An atom: 32 bit size, type, data.
			/// </summary>
			protected static byte[] GetAtom(string type, byte[] data, int length)
			{
				byte[] atom = new byte[8 + length];
				atom[0] = (byte) (atom.Length >> 24);
				atom[1] = (byte) (atom.Length >> 16);
				atom[2] = (byte) (atom.Length >> 8);
				atom[3] = (byte) atom.Length;
				System.Text.Encoding.ASCII.GetBytes(type, 0, 4, atom, 4);
				Array.Copy(data, 0, atom, 8, Math.Min(length, data.Length));
				return atom;
			}
		}

		/// <summary>
		/// EIA-608 captions ('c608'): the caption bytes of the video frame in a 'cdat' atom.
		/// </summary>
		protected class EIA608CaptionStream : CaptionStream
		{
			public EIA608CaptionStream(MovWriter writer) : base(writer)
			{
			}

			protected override uint Format { get { return 0x63363038; } }

			protected override int Size { get { return 12; } }

			protected override byte[] GetSample(RtpFrame frame)
			{
				byte[] pairs = { 0x80, 0x80, 0x80, 0x80 };
				byte[] data = frame is RtpVideoFrame ? (frame as RtpVideoFrame).CaptionData : null;
				if (data != null)
					Array.Copy(data, pairs, Math.Min(data.Length, 4));
				return GetAtom("cdat", pairs, 4);
			}
		}

		/// <summary>
		/// EIA-708 captions ('c708'): the caption data packet that the application frame's VANC atom
		/// carries (DID 0x61, SDID 0x01), in a 'ccdp' atom.
		/// </summary>
		protected class EIA708CaptionStream : CaptionStream
		{
			public EIA708CaptionStream(MovWriter writer) : base(writer)
			{
			}

			protected override uint Format { get { return 0x63373038; } }

			protected override int Size { get { return 8 + 255; } }

			protected override byte[] GetSample(RtpFrame frame)
			{
				PipelineAtomFrame application = frame as PipelineAtomFrame;
				Atom atom = null;
				try
				{
					atom = application == null ? null : application.GetAtom(AtomType.Vanc);
				}
				catch (Exception)
				{
				}
				byte[] cdp = atom == null ? null : FindPacket(atom.Data, 0x61, 0x01);
				return cdp == null ? new byte[0] : GetAtom("ccdp", cdp, cdp.Length);
			}

			/// <summary>
			/// Finds the user data words of a packet in the VANC atom's data: version, length and
			/// space count, then per space its line, type and packet count, then each packet after
			/// its length; a packet is 0, FF, FF, DID, SDID, DC and the DC data words.
			/// </summary>
			private static byte[] FindPacket(byte[] data, byte did, byte sdid)
			{
				ByteOrder order = BitConverter.ToUInt32(data, 0) == 1 ? ByteOrder.LittleEndian : ByteOrder.BigEndian;
				Obratia.Soa.IO.BinaryReader reader = new Obratia.Soa.IO.BinaryReader(new System.IO.MemoryStream(data), order);
				reader.ReadUInt32();
				reader.ReadUInt32();
				uint spaces = reader.ReadUInt32();
				for (uint i = 0; i < spaces; i++)
				{
					reader.ReadUInt32();
					reader.ReadUInt32();
					uint packets = reader.ReadUInt32();
					for (uint j = 0; j < packets; j++)
					{
						byte[] packet = reader.ReadBytes((int) reader.ReadUInt32());
						if (packet.Length >= 6 && packet[3] == did && packet[4] == sdid)
						{
							byte[] words = new byte[Math.Min(packet[5], packet.Length - 6)];
							Array.Copy(packet, 6, words, 0, words.Length);
							return words;
						}
					}
				}
				return null;
			}
		}

		#endregion

		protected MovContainer container;
		protected bool insertCaptionTrack;
		protected bool enableTimeCodeTrack;
		protected WriterStream stream;
		protected Mp4.Writer writer;
		protected TimeCodeStream timecode;
		protected VideoStream video;
		protected AudioStream audio;
		protected CaptionStream caption;

		protected MovWriter(MovContainer container, Clip clip, TimeCode start, int duration, bool insertCaptionTrack, bool enableTimeCodeTrack)
			: base(clip, start, duration)
		{
			this.container = container;
			this.insertCaptionTrack = insertCaptionTrack;
			this.enableTimeCodeTrack = enableTimeCodeTrack;
		}

		public override void Dispose()
		{
			Close();
		}

		/// <summary>
		/// Closes the stream, which reports the writer closed.
		/// </summary>
		protected void Close()
		{
			if (stream != null)
				stream.Close();
			stream = null;
		}

		/// <summary>
		/// Puts the clip's metadata in the movie, under the QuickTime keys the reader reads.
		/// </summary>
		protected void AddMetadata()
		{
			Metadata metadata = clip.Metadata;
			if (metadata == null)
				return;

			Mp4.Metadata box = new Mp4.Metadata();
			string[,] items = {
				{ "author", metadata.Author }, { "comment", metadata.Comment }, { "creationdate", metadata.Created },
				{ "copyright", metadata.Copyright }, { "description", metadata.Description }, { "director", metadata.Director },
				{ "genre", metadata.Genre }, { "information", metadata.Information }, { "keywords", metadata.Keywords },
				{ "producer", metadata.Producer }, { "displayname", metadata.Title } };
			for (int i = 0; i < items.GetLength(0); i++)
				if (items[i, 1] != null)
					box.AddItem("com.apple.quicktime." + items[i, 0], Mp4.MetadataDataType.MacEncodedText, System.Text.Encoding.ASCII.GetBytes(items[i, 1]));
			writer.Movie.Metadata = box;
		}

		/// <summary>
		/// Gets the frames whose video and audio fill the given bytes: at least one, at most a
		/// second.
		/// </summary>
		protected int GetFramesInChunk(int bytes)
		{
			Presentation presentation = clip.Engine.Presentation;
			long frame = container.GetFrameSize(presentation) + presentation.FramesToSamples(1) * presentation.SampleSize * presentation.Channels;
			return (int) Math.Max(1, Math.Min(presentation.Modulus, bytes / Math.Max(frame, 1)));
		}

		protected void WriteFileType(ref long offset)
		{
			writer.WriteFileType(stream, offset);
			offset = stream.Position;
		}

		protected void WriteMovie(ref long offset)
		{
			writer.WriteMovie(stream, offset);
			offset = stream.Position;
		}

		protected void WriteSkip(ref long offset, long size)
		{
			writer.WriteSkip(stream, offset, size);
			offset = stream.Position;
		}

		protected void OpenMediaData(ref long offset)
		{
			writer.OpenMediaData(stream, offset);
			offset = stream.Position;
		}

		protected void CloseMediaData(long offset, bool doSeek)
		{
			writer.CloseMediaData(stream, offset, doSeek);
		}
	}
}
