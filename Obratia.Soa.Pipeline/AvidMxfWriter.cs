/*
 * Records one clip as Avid media through the media toolkit, with a video track and one mono track
 * per audio channel. The calls must come in order: WriteIndex creates and configures the toolkit
 * and opens the file, BeginMedia resets the frame count, WriteMedia is called once per frame, and
 * EndMedia closes the tracks and the file. Each frame's interleaved PCM audio is split into
 * per-channel buffers before it is written. The toolkit field exists only between WriteIndex and
 * EndMedia, and the other methods return early while it is null.
 */
using System;
using System.IO;

using Obratia.Soa.Net;
using Obratia.Soa.Media;
using Obratia.Soa.Media.Avid;

namespace Obratia.Soa.Pipeline
{
	public unsafe class AvidMxfWriter : Writer
	{
		/// <summary>
		/// Supplies the shared storage path and the Interplay settings that WriteIndex reads.
		/// </summary>
		MxfAvidContainer container;
		MediaToolkit toolkit;

		/// <summary>
		/// Running byte total reported through OnWriterProgress, reset on each WriteIndex.
		/// </summary>
		long estimatedBytesWritten;

		public AvidMxfWriter(MxfAvidContainer container, Clip clip, TimeCode start, int duration)
			: base (clip, start, duration)
		{
			this.container = container;
		}


		/// <summary>
		/// The finalizer reuses Dispose, which releases the toolkit if it is still open.
		/// </summary>
		~AvidMxfWriter()
		{
			Dispose();
		}


		/// <summary>
		/// Releases allocated resources.
		/// </summary>
		public override void Dispose()
		{
			if (toolkit != null)
			{
				toolkit.Dispose();
				toolkit = null;
			}

			GC.SuppressFinalize(this);
		}


		/// <summary>
		/// Prepares the object for writing at the given start time.
		/// </summary>
        /// <param name="time">The timecode of the item.</param>
		public override void WriteIndex(TimeCode time)
		{
			// Shortens the planned duration by the frames skipped between the old start and the
			// new time: with start at frame 100, duration 500 and time at frame 130, the duration
			// becomes 470.
			duration -= (time - start.TotalFrames).TotalFrames;
			start = time;

			estimatedBytesWritten = 0;

            // A new toolkit is created each time, so WriteIndex must run before BeginMedia,
            // WriteMedia or EndMedia do any work.
            toolkit = new MediaToolkit();
			toolkit.SharedPath = container.SharedPath;

			// Formats with no case leave the compression type unchanged, so the Unknown check
			// below rejects them.
			switch(clip.Engine.Presentation.VideoFormat)
			{
				// Dv/Dvc
				case VideoFormat.Ntsc: toolkit.Attributes.Format.CompressionType = MediaToolkit.VideoCompressionType.DV25; break;
                case VideoFormat.Pal: toolkit.Attributes.Format.CompressionType = MediaToolkit.VideoCompressionType.DV25; break;

                // DVCPro
                case VideoFormat.DvcProNtsc: toolkit.Attributes.Format.CompressionType = MediaToolkit.VideoCompressionType.DVCPRO25; break;
                case VideoFormat.DvcProPal: toolkit.Attributes.Format.CompressionType = MediaToolkit.VideoCompressionType.DVCPRO25; break;

                // DVCPro50
                case VideoFormat.DvcPro50Ntsc: toolkit.Attributes.Format.CompressionType = MediaToolkit.VideoCompressionType.DVCPRO50; break;
                case VideoFormat.DvcPro50Pal: toolkit.Attributes.Format.CompressionType = MediaToolkit.VideoCompressionType.DVCPRO50; break;

                // DVCProHd
                case VideoFormat.DvcProHd1080i50: toolkit.Attributes.Format.CompressionType = MediaToolkit.VideoCompressionType.DVCPRO100; break;
                case VideoFormat.DvcProHd1080i60: toolkit.Attributes.Format.CompressionType = MediaToolkit.VideoCompressionType.DVCPRO100; break;
                case VideoFormat.DvcProHd720p60: toolkit.Attributes.Format.CompressionType = MediaToolkit.VideoCompressionType.DVCPRO100; break;
                case VideoFormat.DvcProHd720p50: toolkit.Attributes.Format.CompressionType = MediaToolkit.VideoCompressionType.DVCPRO100; break;

                // Imx
                case VideoFormat.Imx30Ntsc: toolkit.Attributes.Format.CompressionType = MediaToolkit.VideoCompressionType.IMX30; break;
                case VideoFormat.Imx30Pal: toolkit.Attributes.Format.CompressionType = MediaToolkit.VideoCompressionType.IMX30; break;
                case VideoFormat.Imx40Ntsc: toolkit.Attributes.Format.CompressionType = MediaToolkit.VideoCompressionType.IMX40; break;
                case VideoFormat.Imx40Pal: toolkit.Attributes.Format.CompressionType = MediaToolkit.VideoCompressionType.IMX40; break;
                case VideoFormat.Imx50Ntsc: toolkit.Attributes.Format.CompressionType = MediaToolkit.VideoCompressionType.IMX50; break;
                case VideoFormat.Imx50Pal: toolkit.Attributes.Format.CompressionType = MediaToolkit.VideoCompressionType.IMX50; break;

                // Dnx and 10 Bit
                case VideoFormat.DnxHd: toolkit.Attributes.Format.CompressionType = MediaToolkit.VideoCompressionType.AvidHDDNxHD; toolkit.Attributes.Format.DnxBitRate = 220; toolkit.Attributes.Format.DnxComponentBits = 8; break;
                case VideoFormat.DnxHdSq: toolkit.Attributes.Format.CompressionType = MediaToolkit.VideoCompressionType.AvidHDDNxHD; toolkit.Attributes.Format.DnxBitRate = 145; toolkit.Attributes.Format.DnxComponentBits = 8; break;
                case VideoFormat.DnxHdPr: toolkit.Attributes.Format.CompressionType = MediaToolkit.VideoCompressionType.AvidHDDNxHD; toolkit.Attributes.Format.DnxBitRate = 220; toolkit.Attributes.Format.DnxComponentBits = 10; break;
                case VideoFormat.Dnx: toolkit.Attributes.Format.CompressionType = MediaToolkit.VideoCompressionType.AvidHDDNxHD; toolkit.Attributes.Format.DnxBitRate = 36; toolkit.Attributes.Format.DnxComponentBits = 8; break;
			}

            if (toolkit.Attributes.Format.CompressionType == MediaToolkit.VideoCompressionType.Unknown)
				throw new ApplicationException("Compression type not supported by AMT");

			toolkit.Attributes.Width = clip.Engine.Presentation.Width;

			// Interlaced resolutions get half the line count as height, so i480 gives 240 and
			// i1080 gives 540, while p720 and p1080 keep their full height.
			switch(clip.Engine.Presentation.VerticalResolution)
			{
				case VerticalResolution.i480: toolkit.Attributes.Format.SignalStandard = MediaToolkit.SignalStandardType.i525; toolkit.Attributes.Height = 240; break;
				case VerticalResolution.i486: toolkit.Attributes.Format.SignalStandard = MediaToolkit.SignalStandardType.i525; toolkit.Attributes.Height = 243; break;
				case VerticalResolution.i576: toolkit.Attributes.Format.SignalStandard = MediaToolkit.SignalStandardType.i625; toolkit.Attributes.Height = 288; break;

				case VerticalResolution.p720: toolkit.Attributes.Format.SignalStandard = MediaToolkit.SignalStandardType.p720; toolkit.Attributes.Height = 720; break;

				case VerticalResolution.i1080: toolkit.Attributes.Format.SignalStandard = MediaToolkit.SignalStandardType.i1080; toolkit.Attributes.Height = 540; break;
				case VerticalResolution.p1080: toolkit.Attributes.Format.SignalStandard = MediaToolkit.SignalStandardType.p1080; toolkit.Attributes.Height = 1080; break;
			}

			toolkit.Attributes.FrameRate = clip.Engine.Presentation.FrameRate;

			// Each audio channel becomes its own track, matching the per-channel split in
			// WriteAudioFrame.
			toolkit.Attributes.AudioTracks = clip.Engine.Presentation.Channels;
			toolkit.Attributes.AudioBits = clip.Engine.Presentation.BitsPerSample;
			toolkit.Attributes.AudioBitRate = clip.Engine.Presentation.SampleRate;
			toolkit.Attributes.AudioCompressionType = MediaToolkit.AudioCompressionType.PCM;

			toolkit.Attributes.TimeCode= start;
			toolkit.Attributes.Format.DropFrame = Start.DropFrame;

            toolkit.Attributes.TapeName = clip.Tape;

            // This runs before clip.Path is used below.
            container.SetClipPath(clip);

            // A non-empty web service URI sends the clip to Interplay, with "/services/Assets"
            // appended to that URI; otherwise a plain file is created at clip.Path.
            if (container.WebServiceUri != null && container.WebServiceUri != "")
            {
                toolkit.CreateInterplayClip(clip.Path, (container.WebServiceUri + "/services/Assets"), container.InterplayUri, container.Username, container.Password);
            }
            else
            {
                toolkit.CreateFile(clip.Path);
            }

			// Track 0 is video, and tracks 1 to Channels are audio. If getting a file
			// specification fails, the exception is ignored and the clip simply lacks that media
			// path.
			toolkit.CreateTrack(0);
			try { clip.AddMediaFilePath(toolkit.GetAmtFileSpecification(MediaToolkit.EssenceType.Video, 0)); }
			catch (Exception) { }

			for(int i = 0; i < clip.Engine.Presentation.Channels; i++)
			{
				toolkit.CreateTrack(i + 1);
				try { clip.AddMediaFilePath(toolkit.GetAmtFileSpecification(MediaToolkit.EssenceType.Audio, i + 1)); }
				catch (Exception) { }
			}

			OnWriterOpen(null);
		}


		/// <summary>
		/// Starts writing the media at the given start time.
		/// </summary>
        /// <param name="time">The timecode of the item.</param>
		public override void BeginMedia(TimeCode time)
		{
			if (toolkit == null)
				return;

			// Duration is counted again from zero by WriteMedia, so after recording it holds the
			// frames actually written.
			duration = 0;
		}


		/// <summary>
		/// Writes a video frame and associated audio frame.
		/// </summary>
        /// <param name="time">The timecode of the item.</param>
        /// <param name="video">The video frame.</param>
        /// <param name="audio">The audio frame.</param>
        /// <param name="application">Reserved.</param>
        public override void WriteMedia(TimeCode time, RtpVideoFrame video, RtpAudioFrame audio, RtpApplicationFrame application)
		{
			if (toolkit == null)
				return;

			// The audio frame must be PCM, and its channel count should match the tracks created
			// in WriteIndex, because channel i goes to track i+1.
			toolkit.WriteTrackSample(0, video.Buffer, video.Length);
			WriteAudioFrame(audio as PcmAudioFrame);
			duration++;

			// Whole buffer sizes are counted rather than payload lengths, so the total is an
			// estimate.
			estimatedBytesWritten += video.Buffer.Length + audio.Buffer.Length;
			OnWriterProgress(null, estimatedBytesWritten);
		}


		/// <summary>
		/// Writes an audio frame as separate audio tracks.
		/// </summary>
        /// <param name="frame"></param>
		private void WriteAudioFrame(PcmAudioFrame frame)
		{
			AudioReader src = frame.GetReader();

			int samples = frame.Samples;
			for (int i = 0; i < frame.Channels; i++)
			{
				// Each channel gets a fresh one-channel writer with the same format and sample
				// count as the source frame.
				AudioWriter dst = AudioWriter.GetWriter(frame.AudioFormat, 1, samples);
				// Deinterleaves by skipping i samples to reach channel i, then skipping Channels-1
				// samples after each read. With two channels stored as L0 R0 L1 R1, channel 1
				// reads R0 and then R1.
				src.Reset();
				src.Skip(i);

				for (int j = 0; j < samples; j++)
				{
					int value = src.ReadInt32();
					src.Skip((src.Channels - 1));
					dst.Write(value);
				}

				toolkit.WriteTrackSample(i + 1, dst.Buffer, dst.Length);
			}
		}


		/// <summary>
		/// Ends writing the media.
		/// </summary>
		public override void EndMedia()
		{
			if (toolkit == null)
				return;

			// Tracks are closed in the same numbering used to create them, and the file is closed
			// last.
			toolkit.CloseTrack(0);
			for (int i = 0; i < clip.Engine.Presentation.Channels; i++)
				toolkit.CloseTrack(i + 1);

			toolkit.CloseFile();
			// Clearing the field makes any later WriteMedia or EndMedia call return without doing
			// anything.
			toolkit = null;

			OnWriterClose(null);
		}
	}
}
