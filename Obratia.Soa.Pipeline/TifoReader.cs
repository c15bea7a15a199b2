using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using Obratia.Soa.Media.Tifo;
using Obratia.Soa.Media;
using Obratia.Soa.Net;
using AudioTrack = Obratia.Soa.Media.Tifo.AudioTrack;

namespace Obratia.Soa.Pipeline
{
	/// <summary>
	/// Reads a tifo file by pulling interleaved frames through the tifo reader and splitting them
	/// into one video frame and one combined multi-channel audio frame per call.
	/// </summary>
	public class TifoReader: Reader
	{
		private FileStream fileStream;
		private Obratia.Soa.Media.Tifo.Reader reader;

		private TimeCode time;
		private int duration;
		private List<AudioTrack> audioTracks;

		public TifoReader(Clip clip) : base(clip)
		{
			// FileShare.ReadWrite lets the file be opened while another handle still holds it for
			// writing.
			this.fileStream = new FileStream(Path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
			this.reader = new Obratia.Soa.Media.Tifo.Reader(fileStream);
			// Start is this timecode at the presentation frame rate until ReadIndex finds the first
			// video frame's; it is never advanced.
			this.time = new TimeCode(clip.Engine.Presentation.FrameRate, false);
		}

		~TifoReader()
		{
			this.Dispose();
		}

		/// <summary>
		/// Only suppresses finalization; the file stream is closed in EndMedia, not here.
		/// </summary>
		public override void Dispose()
		{
			GC.SuppressFinalize(this);
		}

		public override TimeCode Start
		{
			get
			{
				if (this.time == null)
				{
					throw new InvalidOperationException();
				}

				return this.time;
			}
		}

		public override int Duration
		{
			get
			{
				return duration;
			}
		}

		public override int AudioChannels
		{
			get
			{
				// Counts every channel of every audio track, so three stereo tracks report 6.
				return reader.Tracks.Where(t => t is AudioTrack).Sum(t => (t as AudioTrack).Channels);
			}
		}

		public override Metadata Metadata
		{
			get { return null; }
		}

		public override long GetSize()
		{
			long result = 0;

			return result;
		}

		public override TimeCode GetTimeCodeForFrame(int frame)
		{
			if (this.time == null)
			{
				throw new InvalidOperationException();
			}

			return null;
		}

		public override int GetFrameForTimeCode(TimeCode time)
		{
			if (this.time == null)
			{
				throw new InvalidOperationException();
			}

			return 0;
		}

		public override void ReadIndex()
		{
			reader.BeginRead();
			// ReadMedia indexes this list by track, so ReadIndex must run before the first
			// ReadMedia call.
			audioTracks = reader.Tracks.OfType<AudioTrack>().ToList();
			// The start is the first video frame's time code and the length the count of video
			// frames; reading then goes on from the first frame.
			long first = fileStream.Position;
			for (Frame frame = reader.ReadFrame(true); frame != null; frame = reader.ReadFrame(true))
			{
				if (frame is VideoFrame && duration++ == 0)
				{
					time = ((VideoFrame)frame).TimeCode;
				}
			}
			fileStream.Position = first;
		}

		public override void BeginMedia(TimeCode time)
		{
			// not applicable for tifo
		}

		public override void ReadMedia(TimeCode time, RtpVideoFrame video, RtpAudioFrame audio, RtpApplicationFrame application)
		{
			int trackIndex = 0;
			// The loop below ends once one frame per audio track has been read (the writer puts a
			// frame's video before its audio) or, with no audio tracks, once a video frame has.
			int trackCount = audioTracks.Count();

			audio.Length = 0;
			audio.Samples = 0;

			int channelPosition = 0;
			bool videoRead = false;

			// this loop will keep reading interleaved frames from file until end of clip or until a full word (video and audio) is read
			while (trackIndex < trackCount || (trackCount == 0 && !videoRead))
			{
				Frame frame = null;

				try
				{
					// read next tifo frame (video or audio)
					frame = reader.ReadFrame(false);
				}
				catch (Exception)
				{
					// this usually, happens if we hit end of clip
					// in this case we want to break the loop and return data we've already read
					// player will take its time loading stuff in memory and, most probably, next read command
					// will fail as well
					break;
				}

				if (frame == null)
				{
					// A null frame returns at once, leaving audio with whatever samples were
					// already placed.
					return;
				}

				switch (frame.MediaType)
				{
					// audio
					case TifoMediaType.Audio:

						PcmAudioFrame pcmFrame = audio as PcmAudioFrame;
						AudioFrame tifoFrame = frame as AudioFrame;

						// Tracks are taken in file order, so the n-th audio frame read must belong
						// to the n-th track.
						int channels = audioTracks[trackIndex].Channels;

						// read all channels from this audio track
						// do so in deterministic fashion so that end result
						// is a file that has all channels in proper, channel order

						if (audio.Samples == 0)
						{
							// Sizes the output from the first track only; for example, 3840 bytes
							// of 2-byte stereo samples gives 960 samples, and Length then covers
							// all output channels.
							pcmFrame.Samples = frame.Length / (pcmFrame.SampleSize * channels);
							pcmFrame.Length = pcmFrame.Samples * pcmFrame.SampleSize * pcmFrame.Channels;
						}

						// de-interleave this audio frame into player buffer
						// frames in tifo are interleaved by track, while rtp is interleaved by sample
						// here we apply a little magic to preserve "track order"
						//
						// suppose audio is 5.1
						//
						// tifo stream will contain 0-1, 2-3, 4-5 (3 stereo tracks)
						// rtp is going to read frames from tracks specified to preserve order as specified in tifo
						// so <frame 0-(x=0, y=1)> followed by <frame x=2, y=3> and <x=4, y=5>
						for (int channel = 0; channel < audioTracks[trackIndex].Channels; channel++)
						{
							// channelPosition keeps rising across tracks, so stereo tracks 0-1,
							// 2-3, 4-5 land at output channels 0 to 5.
							pcmFrame.PutChannel(channelPosition++, channel, (short)channels, frame.Buffer);
						}

						// next track
						trackIndex++;

						// handle last frame where we may end up with fewer audio samples
						audio.Samples = tifoFrame.Samples;

						break;

					// video

					case TifoMediaType.Video:
						// easy, rtp video frame is a copy of a tifo one

						video.Length = frame.Length;

						// Copies straight into the existing buffer, which must already be at least
						// frame.Length bytes.
						System.Buffer.BlockCopy(frame.Buffer, 0, video.Buffer, 0, video.Length);

						// track current channel
						channelPosition = 0;
						videoRead = true;
						break;
				}
			}
		}

		public override void EndMedia()
		{
			fileStream.Close();
		}
	}
}
