/*
 * Writes a QuickTime movie whose complete index is laid out before any media arrives. WriteIndex
 * estimates how much space the header needs and pre-indexes every chunk of the expected duration
 * past that point. It then writes the file type and movie at the start and pads with a skip box up
 * to the media data. WriteMedia then fills the pre-indexed slots, optionally jumping the sample
 * positions to follow the incoming timecode. EndMedia trims unused space and, when
 * WillRewriteMovie is set, rewrites the movie in the same reserved area with the real durations.
 */
using System;
using Obratia.Soa;
using Obratia.Soa.Media;
using Obratia.Soa.Media.Mp4;
using Mp4 = Obratia.Soa.Media.Mp4;
using Obratia.Soa.Net;

namespace Obratia.Soa.Pipeline
{
    public class OpenMovWriter : MovWriter
    {
        /// <summary>
        /// When set, EndMedia rewrites the movie with updated durations; otherwise the movie
        /// written in WriteIndex is kept.
        /// </summary>
        private bool willRewriteMovie;
        /// <summary>
        /// When set, WriteMedia moves the sample positions to match the incoming timecode instead
        /// of assuming consecutive frames.
        /// </summary>
        private bool timecodeCoherence;
        /// <summary>
        /// Start of the media data; this default is replaced by the estimate computed in
        /// WriteIndex.
        /// </summary>
        private long mediaDataOffset = 8388608L;

        public OpenMovWriter(MovContainer container, Clip clip, TimeCode start, int duration, bool insertCaptionTrack, bool timecodeCoherence, bool enableTimeCodeTrack)
            : base(container, clip, start, duration, insertCaptionTrack, enableTimeCodeTrack)
        {

            this.timecodeCoherence = timecodeCoherence;
        }

        public bool WillRewriteMovie
        {
            get { return willRewriteMovie; }
            set { willRewriteMovie = value; }
        }

        public override void WriteIndex(TimeCode time)
        {
            // Shortens the requested duration by the frames between the old start and time.
            this.duration -= (time - this.start.TotalFrames).TotalFrames;
            this.start = time;
            this.timecode = new TimeCodeStream(this);
            this.video = new VideoStream(this);
            this.audio = new AudioStream(this);

            if (this.insertCaptionTrack)
            {
                // Captions use EIA-708 above a display width of 720 and EIA-608 otherwise.
                if (this.clip.Engine.Presentation.DisplayWidth > 720)
                {
                    this.caption = new EIA708CaptionStream(this);
                }
                else
                {
                    this.caption = new EIA608CaptionStream(this);
                }
            }

            this.writer = new Mp4.Writer(FileType.QuickTimeFileType, 0x20070200, (uint)this.Clip.Engine.Presentation.TimeScale);
            this.stream = this.container.GetWriterStream(this);
            this.stream.ReportProgress = false;

            // Metadata is added before the movie is written below, so it becomes part of the
            // header.
            AddMetadata();

            int frames = this.GetFramesInChunk(ChunkSize);
            int audioTrackCount = this.clip.Engine.Presentation.AudioTracks.Count;
            // The header reserve grows with the chunk count and the track count. For example,
            // duration 9000, 30-frame chunks and 2 audio tracks give 0x200000 + (72000 / 30) * 4 =
            // 2106752.
            this.mediaDataOffset = 0x200000L + (((8 * this.duration) / frames) * (2 + audioTrackCount));
            // Index offsets start 16 bytes past the reserved header, leaving room for the media
            // data opening written at the end.
            long offset = this.mediaDataOffset + 0x10L;

            this.timecode.BeginIndex(this.start);
            this.timecode.IndexFrames(ref offset, this.duration);
            this.timecode.EndIndex(ref offset);

            this.video.BeginIndex(this.timecode.TrackIdentifier);
            this.audio.BeginIndex(this.timecode.TrackIdentifier);
            if (this.caption != null)
            {
                this.caption.BeginIndex();
            }

            // Every chunk is indexed up front, with the last one possibly shorter: duration 100
            // with 30-frame chunks gives 30, 30, 30 and 10.
            for (int i = 0; i < this.duration; i += frames )
            {
                int chunkFrames = this.duration - i;
                if (chunkFrames > frames)
                {
                    chunkFrames = frames;
                }

                this.video.IndexFrames(ref offset, chunkFrames);
                this.audio.IndexFrames(ref offset, chunkFrames);
                if (this.caption != null)
                {
                    this.caption.IndexFrames(ref offset, chunkFrames);
                }
            }

            this.video.EndIndex(ref offset);
            this.audio.EndIndex(ref offset);
            if (this.caption != null)
            {
                this.caption.EndIndex(ref offset);
            }

            // Presizes the stream to the end of all pre-indexed media before the header is written
            // at offset 0.
            this.stream.SetLength(offset);
            offset = 0L;

            this.WriteFileType(ref offset);
            this.WriteMovie(ref offset);

            long skipLength = this.mediaDataOffset - offset;
            // The gap before the media data must hold at least an 8-byte skip box header;
            // otherwise the reserve was too small for the movie.
            if(skipLength < 8L)
            {
                throw new System.ApplicationException("OpenMovWriter.MediaDataOffset is too small");
            }

            this.WriteSkip(ref offset, skipLength);
            // The header and padding are committed now, ahead of any media.
            this.stream.Commit(this.stream.Position);

            this.OpenMediaData(ref offset);
            this.stream.ReportProgress = true;
        }

        public override void BeginMedia(TimeCode time)
        {
            if (this.stream == null)
            {
                return;
            }

            this.duration = 0;

            this.timecode.BeginMedia(time);
            this.video.BeginMedia(time);
            this.audio.BeginMedia(time);
            if (this.caption != null)
            {
                this.caption.BeginMedia(time);
            }

            // The single timecode sample holding the start time is written once per media run.
            timecode.WriteMedia(time);
        }

        public override void WriteMedia(TimeCode time, RtpVideoFrame video, RtpAudioFrame audio, RtpApplicationFrame application)
        {
            if (this.stream == null)
            {
                return;
            }

            // With coherence on, a timecode at or after Start that is not the next expected frame
            // moves every track to the slot for that time, leaving a gap in the pre-indexed file.
            if (timecodeCoherence && time >= Start && time != Start + duration)
            {
                duration = time.TotalFrames - Start.TotalFrames;
                this.video.Sample = duration;
                // Audio position in samples, computed in 64 bits. For example, 60 frames at 48000
                // Hz with FrameDuration 1001 and TimeScale 30000 give 96096.
                this.audio.Sample = (long)duration * this.Clip.Engine.Presentation.SampleRate * time.FrameDuration / time.TimeScale;
                if (this.caption != null)
                {
                    this.caption.Sample = duration;
                }
            }

            this.video.WriteMedia(time, video);
            this.audio.WriteMedia(time, audio);
            if (this.caption != null)
            {
                if (typeof(EIA608CaptionStream).IsAssignableFrom(this.caption.GetType()))
                {
                    // EIA-608 captions come from the video frame, EIA-708 captions from the
                    // application frame.
                    this.caption.WriteMedia(time, video);
                }
                else if (typeof(EIA708CaptionStream).IsAssignableFrom(this.caption.GetType()))
                {
                    this.caption.WriteMedia(time, application);
                }
            }

            duration++;

            // Commit is limited to the least advanced track's media offset.
            long minOffset = Math.Min(this.video.GetMediaOffset(), this.audio.GetMediaOffset());
            if (this.caption != null)
            {
                minOffset = Math.Min(minOffset, this.caption.GetMediaOffset());
            }

            this.stream.Commit(minOffset);
        }

        public override void EndMedia()
        {
            if (this.stream == null)
            {
                return;
            }

            this.stream.ReportProgress = false;
            try
            {
                // The furthest point any track reached; audio contributes its data end rather than
                // its media offset.
                long offset = this.video.GetMediaOffset();
                offset = Math.Max(offset, this.audio.GetDataEnd());
                if (this.caption != null)
                {
                    offset = Math.Max(offset, this.caption.GetMediaOffset());
                }
                offset = Math.Max(offset, this.timecode.GetMediaOffset());
                // If fewer frames arrived than were pre-indexed, the stream is cut back to the
                // data actually written.
                if (offset < this.stream.Length)
                {
                    this.stream.SetLength(offset);
                }

                timecode.EndMedia();
                video.EndMedia();
                audio.EndMedia();
                if (this.caption != null)
                {
                    this.caption.EndMedia();
                }

                if (this.willRewriteMovie)
                {
                    this.video.UpdateDuration();
                    this.audio.UpdateDuration();
                    if (this.caption != null)
                    {
                        this.caption.UpdateDuration();
                    }
                    this.timecode.UpdateDuration(this.video.Sample);

                    // The movie is rewritten from where the header movie starts, and must again
                    // fit before mediaDataOffset with room for a skip box.
                    offset = this.writer.Movie.Position;
                    this.WriteMovie(ref offset);                    
                    long skipLength = this.mediaDataOffset - offset;
                    if (skipLength < 8L)
                    {
                        throw new System.ApplicationException("OpenMovWriter.MediaDataOffset is too small");
                    }
                    this.WriteSkip(ref offset, skipLength);
                }
            }
            finally
            {
                // The stream is closed even if finishing the file throws.
                this.Close();
            }
        }
    }
}
