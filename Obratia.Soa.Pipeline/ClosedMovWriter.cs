/*
 * Writes a QuickTime movie in one forward pass: media data comes first, and the movie index is
 * written after it once the clip ends. WriteIndex creates the track streams, writes the file type
 * and opens the media data. Each WriteMedia call then writes one frame per track and, at every
 * chunk boundary, reserves index entries for the next chunk. Breaks in the incoming timecode are
 * collected as runs and indexed at those boundaries. EndMedia flushes the last run, finishes each
 * track's index, writes the movie after the media and closes the stream. Both MarkIn and MarkOut
 * pass the video sample position to the timecode track.
 */
using System;
using System.Collections.Generic;
using Obratia.Soa;
using Obratia.Soa.Media;
using Obratia.Soa.Media.Mp4;
using Mp4 = Obratia.Soa.Media.Mp4;
using Obratia.Soa.Net;

namespace Obratia.Soa.Pipeline
{
    public class ClosedMovWriter : MovWriter
    {
        /// <summary>
        /// Running file position shared by WriteIndex, WriteMedia and EndMedia; it is passed by ref
        /// to every indexing call and to WriteMovie, so each call places its data after the
        /// previous one.
        /// </summary>
        private long offset;
        /// <summary>
        /// Frames left in the current chunk; when it reaches zero, the next WriteMedia call
        /// reserves index entries for a new chunk.
        /// </summary>
        private int frames;
        /// <summary>
        /// Timecode runs ended by a jump, each held as its start and frame count, waiting to be
        /// indexed at the next chunk boundary or in EndMedia.
        /// </summary>
        private List<KeyValuePair<TimeCode, int>> discontinousTimecodes = new List<KeyValuePair<TimeCode, int>>();

        public ClosedMovWriter(MovContainer container, Clip clip, TimeCode start, int duration, bool insertCaptionTrack, bool enableTimeCodeTrack)
            : base(container, clip, start, duration, insertCaptionTrack, enableTimeCodeTrack)
        {
            offset = 0L;
        }

        public override void WriteIndex(TimeCode time)
        {
            // Shortens the requested duration by the frames between the old start and the new one,
            // e.g. start 100, time 110 and duration 500 give 490.
            this.duration -= (time - this.start.TotalFrames).TotalFrames;
            this.start = time;
            this.timecode = new TimeCodeStream(this);
            this.video = new VideoStream(this);
            this.audio = new AudioStream(this);

            if (this.insertCaptionTrack)
            {
                // A presentation wider than 720 (e.g. 1920) gets an EIA-708 caption track; 720 or
                // narrower gets EIA-608.
                if (this.clip.Engine.Presentation.Width > 720)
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
            // Progress reporting stays off while header data is written and is turned back on at
            // the end of this method.
            this.stream.ReportProgress = false;

            this.frames = 0;

            // The timecode track is started first because the video and audio tracks reference its
            // TrackIdentifier.
            this.timecode.BeginIndex(this.start); 
            this.video.BeginIndex(this.timecode.TrackIdentifier);
            this.audio.BeginIndex( this.timecode.TrackIdentifier );
            if (this.caption != null)
            {
                this.caption.BeginIndex();
            }            

            this.offset = 0L;
            // Only the file type and the media data opening are written here; the movie index
            // follows the media in EndMedia.
            this.WriteFileType(ref this.offset);
            this.OpenMediaData(ref this.offset);

            this.stream.ReportProgress = true;
        }

        public override void MarkOut()
        {           
            this.video.MarkOut();
            this.audio.MarkOut();
            if( this.caption != null)
            {
                this.caption.MarkOut();
            }
            // The timecode track is marked last and receives the video track's current sample
            // number.
            timecode.MarkOut(this.video.Sample);
        }

        public override void MarkIn()
        {
            this.video.MarkIn();
            this.audio.MarkIn();
            if( this.caption != null )
            {
                this.caption.MarkIn();
            }
            this.timecode.MarkIn(this.video.Sample);
        }

        public override void BeginMedia(TimeCode time)
        {
            // Without a stream from WriteIndex, nothing is written.
            if (this.stream == null)
            {
                return;
            }

            // Starts a new timecode run at time with no frames counted yet.
            this.timecode.Start = time;
            this.timecode.Frames = 0;

            this.timecode.BeginMedia(time);
            // From here on, duration counts the frames actually written.
            this.duration = 0;
            this.video.BeginMedia(time);
            this.audio.BeginMedia(time);
            if (this.caption != null)
            {
                this.caption.BeginMedia(time);            
            }
        }

        public override void WriteMedia(TimeCode time, RtpVideoFrame video, RtpAudioFrame audio, RtpApplicationFrame application)
        {
            if (this.stream == null)
            {
                return;
            }

            // A frame that does not continue the current run closes it. For example, a run
            // starting at frame 100 with 5 frames expects 105; if 120 arrives, (100, 5) is queued
            // and a new run starts at 120.
            if (time != timecode.Start + timecode.Frames)
            {
                if (timecode.Frames > 0)
                {
                    this.discontinousTimecodes.Add(new KeyValuePair<TimeCode, int>(timecode.Start.Clone(), timecode.Frames));
                }

                timecode.Start = time.Clone();
                timecode.Frames = 0;
            }
            timecode.Frames++;

            VideoProfile profile = video.Profile as VideoProfile;
            // This local chunk size shadows the field; the field counts down while the local stays
            // fixed.
            int frames = this.GetFramesInChunk(MovWriter.ChunkSize);
            if (this.frames == 0)
            {
                this.frames = frames;                

                // Fixed-length video gets its chunk indexed ahead here; variable-length video is
                // indexed frame by frame below.
                if(!profile.HasVariableLengthFrames)
                {
                    this.video.IndexFrames(ref this.offset, this.frames);
                }

                this.audio.IndexFrames(ref this.offset, this.frames);
                if (this.caption != null)
                {
                    caption.IndexFrames(ref this.offset, this.frames);
                }

                // Queued timecode runs are indexed only at chunk boundaries, interleaved after the
                // tracks' chunk entries.
                foreach (KeyValuePair<TimeCode, int> discontinuity in this.discontinousTimecodes)
                {
                    this.timecode.IndexFrames(ref this.offset, discontinuity.Value);
                    this.timecode.WriteMedia(discontinuity.Key);
                }
                this.discontinousTimecodes.Clear();
            }

            if (profile.HasVariableLengthFrames)
            {
                // The last argument is true only on the first frame of a chunk, e.g. with 30-frame
                // chunks it holds when the counter is 30 and not for 29 down to 1.
                this.video.IndexFrame(ref this.offset, video.Length, this.frames == frames);
            }

            this.video.WriteMedia(null, video);
            this.audio.WriteMedia(time, audio);
            if (this.caption != null)
            {
                // EIA-608 captions are taken from the video frame, EIA-708 captions from the
                // application frame.
                if (typeof(EIA608CaptionStream).IsAssignableFrom(this.caption.GetType()))
                {
                    this.caption.WriteMedia(time, video);
                }
                else if (typeof(EIA708CaptionStream).IsAssignableFrom(this.caption.GetType()))
                {
                    this.caption.WriteMedia(time, application);
                }
            }

            this.frames--;
            this.duration++;

            // Commit gets the smallest media offset over all tracks, so it never moves past the
            // least advanced track.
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
                // The open run has not been queued yet, so it is added before the final flush.
                if (timecode.Frames > 0)
                {
                    this.discontinousTimecodes.Add(new KeyValuePair<TimeCode, int>(timecode.Start.Clone(), timecode.Frames));
                }
                foreach (KeyValuePair<TimeCode, int> discontinuity in this.discontinousTimecodes)
                {
                    this.timecode.IndexFrames(ref this.offset, discontinuity.Value);
                    this.timecode.WriteMedia(discontinuity.Key);
                }
                this.discontinousTimecodes.Clear();

                this.timecode.EndMedia();
                this.video.EndMedia();
                this.audio.EndMedia();
                if (this.caption != null)
                {
                    this.caption.EndMedia();
                }

                // Index ending follows the same track order as EndMedia above, and each call
                // advances the shared offset.
                this.timecode.EndIndex(ref this.offset);
                this.video.EndIndex(ref this.offset);
                this.audio.EndIndex(ref this.offset);
                if (this.caption != null)
                {
                    this.caption.EndIndex(ref this.offset);
                }

                this.video.UpdateDuration();
                this.audio.UpdateDuration();
                if (this.caption != null)
                {
                    this.caption.UpdateDuration();
                }

                // The timecode track's duration is taken from the video track's sample count.
                this.timecode.UpdateDuration(this.video.Sample);

                this.AddMetadata();
                // The media data is closed at the current offset before the movie is written after
                // it.
                this.CloseMediaData(this.offset, true);
                this.WriteMovie(ref offset);                
            }
            finally
            {
                // The stream is closed even if finishing the file throws.
                this.Close();
            }
        }
    }
}
