/*
 * Writes a clip's captured media into a Tifo container stream, as one video track plus one audio
 * track per presentation audio track. WriteIndex must run first: it trims the frame budget to the
 * given time, opens the container stream, builds the Tifo writer and the VideoStream and
 * AudioStream helpers, which register their tracks through AddTrack, and begins writing.
 * BeginMedia resets the counters. Each WriteMedia call hands one frame set to both helpers, which
 * call back WriteFrame and read the shared mark-out flag. EndMedia closes the stream.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Obratia.Soa.Net;

using Tifo = Obratia.Soa.Media.Tifo;
using Timecode = Obratia.Soa.Media.TimeCode;
using AudioReader = Obratia.Soa.Media.AudioReader;
using AudioWriter = Obratia.Soa.Media.AudioWriter;
using MpegPictureType = Obratia.Soa.Pipeline.MpegPayload.MpegPictureType;
using Debug = System.Diagnostics.Debug;

namespace Obratia.Soa.Pipeline
{
	public class TifoWriter : Writer
	{
		private TifoContainer container;
		private WriterStream stream;

		private Tifo.Writer writer;

		private VideoStream video;
		private AudioStream audio;

		/// <summary>
		/// Set by MarkOut and cleared by MarkIn; while it is set, every video and audio frame
		/// written gets an "out" parameter holding the single byte 1.
		/// </summary>
		private bool markOut;

		public TifoWriter(TifoContainer container, Clip clip, Timecode start, int duration)
			: base(clip, start, duration)
		{
			this.container = container;
		}

		public override void Dispose()
		{
			Close();
		}

		/// <summary>
		/// Closing nulls the stream, so a later Close, Dispose or EndMedia does nothing more and
		/// WriteMedia stops writing.
		/// </summary>
		protected void Close()
		{
			if (stream != null)
			{
				stream.Close();
			}

			stream = null;
		}

		protected void AddTrack(Tifo.Track track)
		{
			writer.AddTrack(track);
		}

		protected void WriteFrame(Tifo.Frame frame)
		{
			writer.WriteFrame(frame);
		}

		public override void WriteIndex(Timecode time)
		{
			// Removes the frames between the original start and the index time from the budget;
			// for a start 10 frames before time and a duration of 100, 90 frames remain.
			duration -= (time - start.TotalFrames).TotalFrames;

			start = time;

			stream = container.GetWriterStream(this);

			writer = new Tifo.Writer(container.Version, stream);

			// Converts frames to seconds: 90 frames at a FrameDuration of 1001 over a TimeScale of
			// 30000 give 90 × 1001 / 30000 = 3.003 seconds.
			double length = (double)(duration * Clip.Engine.Presentation.FrameDuration) / (double)Clip.Engine.Presentation.TimeScale;

			writer.Duration = length;

			// BeginMedia uses these helpers directly, so WriteIndex must have run before it.
			video = new VideoStream(this);
			audio = new AudioStream(this);

			video.AddTracks(length);
			audio.AddTracks(length);

			writer.BeginWrite();
		}

		public override void BeginMedia(Timecode time)
		{
			video.BeginMedia(time);
			audio.BeginMedia(time);

			// From here on, duration counts written frames, raised once per WriteMedia call,
			// instead of holding the remaining budget.
			duration = 0;
		}

		public override void WriteMedia(Timecode time, RtpVideoFrame video, RtpAudioFrame audio, RtpApplicationFrame application)
		{
			// The stream is null before WriteIndex and after Close, so frames arriving then are
			// dropped.
			if (stream == null)
			{
				return;
			}

			this.video.WriteMedia(time, video, application);
			this.audio.WriteMedia(time, audio);

			duration++;

			// Commits everything written so far after each frame set, passing the current stream
			// length.
			stream.Commit(stream.Length);
		}

		public override void MarkOut()
		{
			markOut = true;
		}

		public override void MarkIn()
		{
			markOut = false;
		}

		public bool IsMarkOut()
		{
			return markOut;
		}

		public override void EndMedia()
		{
			if (stream == null)
			{
				return;
			}

			video.EndMedia();
			audio.EndMedia();

			Close();
		}

		/// <summary>
		/// Base for the per-media helpers. It holds the owning TifoWriter, whose Clip supplies the
		/// presentation settings and whose AddTrack, WriteFrame and IsMarkOut are called back.
		/// </summary>
		protected abstract class Stream
		{
			protected TifoWriter writer;

			public Stream(TifoWriter writer)
			{
				this.writer = writer;
			}

			public abstract void AddTracks(double duration);
			public abstract void BeginMedia(Timecode time);

			public virtual void EndMedia()
			{
			}
		}

		protected class VideoStream : Stream
		{
			private Tifo.VideoTrack track;
			private int frames;

			public VideoStream(TifoWriter writer)
				: base(writer)
			{
			}

			public override void AddTracks(double duration)
			{
				Presentation presentation = writer.Clip.Engine.Presentation;

				Media.VideoFormat format = presentation.VideoFormat;
				Tifo.VideoTrack.FieldOrder order = 0;

				// Picks the stored format and field order. DV NTSC, DVCPRO NTSC and DV PAL are
				// swapped for their Avid variants, and all four DV kinds are lower field first.
				// MPEG-2 and IMX are upper field first. Any other format takes its order from the
				// vertical resolution, and a resolution not listed leaves order at 0.
				switch (format)
				{
					case Media.VideoFormat.DvNtsc:
						format = Media.VideoFormat.DvNtscAvid;
						order = Tifo.VideoTrack.FieldOrder.LowerFieldFirst;
						break;
					case Media.VideoFormat.DvcProNtsc:
						format = Media.VideoFormat.DvcProNtscAvid;
						order = Tifo.VideoTrack.FieldOrder.LowerFieldFirst;
						break;
					case Media.VideoFormat.DvPal:
						format = Media.VideoFormat.DvPalAvid;
						order = Tifo.VideoTrack.FieldOrder.LowerFieldFirst;
						break;
					case Media.VideoFormat.DvcProPal:
						// DVCPRO PAL is stored with its own DVCPRO format.
						format = Media.VideoFormat.DvcProPal;
						order = Tifo.VideoTrack.FieldOrder.LowerFieldFirst;
						break;
					case Media.VideoFormat.Mpeg2:
					case Media.VideoFormat.Imx30Ntsc:
					case Media.VideoFormat.Imx30Pal:
					case Media.VideoFormat.Imx40Ntsc:
					case Media.VideoFormat.Imx40Pal:
					case Media.VideoFormat.Imx50Ntsc:
					case Media.VideoFormat.Imx50Pal:
						order = Tifo.VideoTrack.FieldOrder.UpperFieldFirst;
						break;
					default:
						switch (writer.Clip.Engine.Presentation.VerticalResolution)
						{
							case VerticalResolution.p1080:
							case VerticalResolution.p240:
							case VerticalResolution.p288:
							case VerticalResolution.p720:
								order = Tifo.VideoTrack.FieldOrder.Progressive;
								break;
							case VerticalResolution.i480:
							case VerticalResolution.i486:
								order = Tifo.VideoTrack.FieldOrder.LowerFieldFirst;
								break;
							case VerticalResolution.i1080:
							case VerticalResolution.i576:
								order = Tifo.VideoTrack.FieldOrder.UpperFieldFirst;
								break;
						}

						break;
				}

				int width = writer.Clip.Engine.Presentation.Width;
				int height = writer.Clip.Engine.Presentation.Height;
				int pixelWidth = writer.Clip.Engine.Presentation.PixelWidth;
				int pixelHeight = writer.Clip.Engine.Presentation.PixelHeight;
				double rate = writer.Clip.Engine.Presentation.FrameRate;

				track = new Tifo.VideoTrack((uint)format, width, height, pixelWidth, pixelHeight, rate, order);

				// Seconds, as computed in WriteIndex.
				track.Duration = duration;

				writer.AddTrack(track);
			}

			public override void BeginMedia(Timecode time)
			{
				frames = 0;
			}

			public void WriteMedia(Timecode time, RtpFrame video, RtpApplicationFrame application)
			{
				if (video.MediaType != SdpMediaType.Video)
				{
					throw new ArgumentException("Expecting video frame.");
				}

				// Timestamp in seconds from the frame count: with 50 frames already written at 25
				// per second, this frame lands at 2.0 s and lasts 0.04 s.
				double duration = frames / track.Rate;
				double frameLengthSeconds = 1.0 / track.Rate;

				// frame type

				Tifo.VideoFrame.Type type = Tifo.VideoFrame.Type.I;

				if (video is Mpeg2LongGopVideoFrame)
				{
					switch ((video as Mpeg2LongGopVideoFrame).PictureType)
					{
						case MpegPictureType.P:
							type = Tifo.VideoFrame.Type.P;
							break;
						case MpegPictureType.B:
							type = Tifo.VideoFrame.Type.B;
							break;
					}
				}

				if (frames == 0)
				{
					if (type == Tifo.VideoFrame.Type.B || type == Tifo.VideoFrame.Type.P)
					{
						return;
					}
				}

				// The same timestamp is passed for both time arguments.
				Tifo.VideoFrame videoFrame = new Tifo.VideoFrame(track, type, duration, duration, frameLengthSeconds, video.Buffer, video.Length);

				videoFrame.TimeCode = time;

				// application properties

				PipelineAtomFrame atom = application as PipelineAtomFrame;

				// An application frame that is null or is not a PipelineAtomFrame adds nothing.
				if (atom != null)
				{
					Tifo.Parameter atomParameter = new Tifo.Parameter("atom", atom.Buffer, atom.Length);

					videoFrame.AddParameter(atomParameter);
				}

				// mark out

				if (writer.IsMarkOut())
				{
					byte[] b = { 0x01 };

					Tifo.Parameter p = new Tifo.Parameter("out", b, 1);

					videoFrame.AddParameter(p);
				}
				
				// write

				writer.WriteFrame(videoFrame);

				frames++;
			}
		}

		protected class AudioStream : Stream
		{
			private Media.AudioFormat format;
			private int channels;
			private List<Tifo.AudioTrack> tracks;

			/// <summary>
			/// Running sample count since BeginMedia, shared by all tracks. It is raised once per
			/// frame, after every track has been written, so all tracks of one frame get the same
			/// timestamp.
			/// </summary>
			private long samples;

			public AudioStream(TifoWriter writer)
				: base(writer)
			{
				tracks = new List<Tifo.AudioTrack>();
			}

			public override void AddTracks(double duration)
			{
				Presentation presentation = writer.Clip.Engine.Presentation;

				format = presentation.AudioFormat;
				channels = presentation.Channels;

				int sampleRate = presentation.SampleRate;
				int bitsPerSample = presentation.BitsPerSample;
				int sampleSize = presentation.SampleSize;

				// Builds one Tifo track per presentation audio track, in the same order the tracks
				// list is later walked by WriteFrame. The sample encoding comes from the
				// presentation-wide format, and a track whose own format is DolbyE gets the DolbyE
				// variant of it. Any non-PCM format throws NotSupportedException.
				for (int track = 0; track < presentation.AudioTracks.Count; track++)
				{
					Tifo.TifoAudioFormat type;

					switch (format)
					{
						case Media.AudioFormat.Pcm24LittleEndian:
							type = Tifo.TifoAudioFormat.Pcm24LittleEndian;
							if (presentation.AudioTracks[track].Format == Media.AudioFormat.DolbyE)
							{
								type = Tifo.TifoAudioFormat.Pcm24LittleEndianDolbyE;
							}
							break;
						case Media.AudioFormat.Pcm24BigEndian:
							type = Tifo.TifoAudioFormat.Pcm24BigEndian;
							if (presentation.AudioTracks[track].Format == Media.AudioFormat.DolbyE)
							{
								type = Tifo.TifoAudioFormat.Pcm24BigEndianDolbyE;
							}
							break;
						case Media.AudioFormat.Pcm16LittleEndian:
							type = Tifo.TifoAudioFormat.Pcm16LittleEndian;
							if (presentation.AudioTracks[track].Format == Media.AudioFormat.DolbyE)
							{
								type = Tifo.TifoAudioFormat.Pcm16LittleEndianDolbyE;
							}
							break;
						case Media.AudioFormat.Pcm16BigEndian:
							type = Tifo.TifoAudioFormat.Pcm16BigEndian;
							if (presentation.AudioTracks[track].Format == Media.AudioFormat.DolbyE)
							{
								type = Tifo.TifoAudioFormat.Pcm16BigEndianDolbyE;
							}
							break;
						default:
							throw new NotSupportedException();
					}

					Tifo.AudioTrack audioTrack = new Tifo.AudioTrack((uint)type, presentation.AudioTracks[track].Channels, bitsPerSample, sampleSize, sampleRate);

					audioTrack.Duration = duration;

					tracks.Add(audioTrack);

					writer.AddTrack(audioTrack);
				}
			}

			public override void BeginMedia(Timecode time)
			{
				samples = 0;
			}

			public void WriteMedia(Timecode time, RtpFrame frame)
			{
				if (frame.MediaType != SdpMediaType.Audio)
				{
					throw new ArgumentException("Expecting audio frame.");
				}

				WriteFrame(time, frame as PcmAudioFrame);
			}

			public void WriteFrame(Timecode time, PcmAudioFrame frame)
			{
				AudioReader reader = frame.GetReader();

				int samples = frame.Samples;

				int index = 0;

				// Source channels are dealt out to the tracks in order, because index is not reset
				// per track. With 4 presentation channels and two 2-channel tracks, track 0 takes
				// channels 0 and 1 and track 1 takes 2 and 3. Copying stops once index reaches the
				// presentation channel count.
				foreach (Tifo.AudioTrack track in tracks)
				{
					// This local writer shadows the TifoWriter field, hence this.writer below.
					AudioWriter writer = AudioWriter.GetWriter(format, track.Channels, samples);

					for (int channel = 0; index < channels && channel < track.Channels; index++, channel++)
					{
						// For each channel, the reader moves to that channel's first sample and
						// the writer to its target slot. Each pass then copies one sample and
						// skips the other interleaved channels on both sides.
						reader.Reset();
						reader.Skip(index);

						writer.Reset();
						writer.Skip(channel);

						for (int sample = 0; sample < samples; sample++)
						{
							int value = reader.ReadInt32();

							reader.Skip(reader.Channels - 1);

							writer.Write(value);

							writer.Skip(writer.Channels - 1);
						}
					}

					// this.samples is the count before this frame: after 10 frames of 1920 samples
					// at 48000 Hz, the timestamp is 19200 / 48000 = 0.4 s and the duration 0.04 s.
					double timeStamp = this.samples / track.Rate;
					double duration = samples / track.Rate;

					Tifo.AudioFrame audioFrame = new Tifo.AudioFrame(track, 1, samples, timeStamp, timeStamp, duration, writer.Buffer, writer.Length);

					if (this.writer.IsMarkOut())
					{
						byte[] b = { 0x01 };

						Tifo.Parameter p = new Tifo.Parameter("out", b, 1);

						audioFrame.AddParameter(p);
					}

					this.writer.WriteFrame(audioFrame);
				}

				this.samples += samples;
			}
		}
	}
}
