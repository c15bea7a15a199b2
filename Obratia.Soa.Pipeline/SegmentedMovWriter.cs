/*
 * Writes a QuickTime movie as a series of media data segments, each indexed in advance before its
 * frames arrive. WriteIndex creates the tracks and writes only the file type. At the first frame
 * of each segment, WriteMedia opens a media data box, flushes queued timecode runs and reserves
 * index entries for 30 chunks per track. It then closes the box header and writes frames into the
 * reserved space. EndMedia commits the data, writes the remaining timecode runs into a last media
 * data box, and appends the movie index.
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
    public class SegmentedMovWriter : MovWriter
    {
        /// <summary>
        /// Running file position shared by all methods; indexing calls, media data boxes and the
        /// final movie are all placed at it.
        /// </summary>
        private long offset;
        /// <summary>
        /// Frames left in the current segment; zero means the next frame starts a new segment.
        /// </summary>
        private int frames;
        /// <summary>
        /// Timecode runs ended by a jump, each held as its start and frame count, waiting to be
        /// written at the next segment or in EndMedia.
        /// </summary>
        private List<KeyValuePair<TimeCode, int>> discontinousTimecodes = new List<KeyValuePair<TimeCode, int>>();

        public SegmentedMovWriter(MovContainer container, Clip clip, TimeCode start, int duration, bool insertCaptionTrack, bool enableTimeCodeTrack)
            : base(container, clip, start, duration, insertCaptionTrack, enableTimeCodeTrack)
        {
            offset = 0L;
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
                // Captions use EIA-708 above a pixel width of 720 and EIA-608 otherwise.
                if (this.clip.Engine.Presentation.PixelWidth > 720)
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

            this.frames = 0;

            this.timecode.BeginIndex(this.start);
            this.video.BeginIndex(this.timecode.TrackIdentifier); 
            this.audio.BeginIndex(this.timecode.TrackIdentifier);
            if (this.caption != null)
            {
                this.caption.BeginIndex();
            }
            
            
            this.offset = 0L;
            // Only the file type is written here; media data boxes are opened per segment in
            // WriteMedia.
            this.WriteFileType(ref this.offset);

            this.stream.ReportProgress = true;            
        }

        public override void BeginMedia(TimeCode time)
        {
            if (this.stream == null)
            {
                return;
            }

            // Starts a new timecode run at time with no frames counted.
            this.timecode.Start = time;
            this.timecode.Frames = 0;

            this.timecode.BeginMedia(time);
            this.duration = 0;
            this.video.BeginMedia(time);
            this.audio.BeginMedia(time);
            if (this.caption != null )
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

            // A frame that does not continue the current run closes it. For example, a run at
            // frame 100 with 5 frames expects 105; if 120 arrives, (100, 5) is queued and a new
            // run starts at 120.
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

            if (this.frames == 0)
            {
                this.frames = this.GetFramesInChunk(MovWriter.ChunkSize);

                // Each segment gets its own media data box, opened at the current offset.
                this.OpenMediaData(ref this.offset);

                foreach (KeyValuePair<TimeCode, int> discontinuity in this.discontinousTimecodes)
                {
                    this.timecode.IndexFrames(ref this.offset, discontinuity.Value);
                    this.timecode.WriteMedia(discontinuity.Key);
                }
                this.discontinousTimecodes.Clear();                
                // Reserves 30 chunks per track, interleaved chunk by chunk, all ahead of the
                // frames that fill them.
                for (int i = 0; i < 30; i++)
                {
                    this.video.IndexFrames(ref this.offset, this.frames);
                    this.audio.IndexFrames(ref this.offset, this.frames);
                    if (this.caption != null)
                    {
                        this.caption.IndexFrames(ref this.offset, this.frames);
                    }
                }
                // A segment then lasts 30 chunks, e.g. 25-frame chunks give 750 frames.
                this.frames *= 30;
                // The box is closed with false here, while EndMedia's final box is closed with
                // true.
                this.CloseMediaData(this.offset, false);
            }

            this.video.WriteMedia(time, video);
            this.audio.WriteMedia(time, audio);
            if (this.caption != null)
            {
                // EIA-608 captions come from the video frame, EIA-708 captions from the
                // application frame.
                if (typeof(EIA608CaptionStream).IsAssignableFrom(this.caption.GetType() ) )
                {
                    this.caption.WriteMedia(time, video);
                }
                else if (typeof(EIA708CaptionStream).IsAssignableFrom(this.caption.GetType() ) )
                {
                    this.caption.WriteMedia(time, application);
                }
            }

            this.frames--;            
            this.duration++;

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
                // Everything up to the end of the reserved segments is committed before the
                // trailing data is added.
                this.stream.Commit(this.offset);

                // The open run has not been queued yet, so it is added before the final flush.
                if (timecode.Frames > 0)
                {
                    this.discontinousTimecodes.Add(new KeyValuePair<TimeCode, int>(timecode.Start.Clone(), timecode.Frames));
                }

                // Remaining timecode runs go into one last media data box after the final segment.
                this.OpenMediaData(ref this.offset);
                foreach (KeyValuePair<TimeCode, int> discontinuity in this.discontinousTimecodes)
                {
                    this.timecode.IndexFrames(ref this.offset, discontinuity.Value);
                    this.timecode.WriteMedia(discontinuity.Key);
                }
                this.discontinousTimecodes.Clear();

                this.CloseMediaData(this.offset, true);

                this.timecode.EndMedia();
                this.video.EndMedia();
                this.audio.EndMedia();
                if (this.caption != null)
                {
                    this.caption.EndMedia();
                }

                // Index ending continues from the shared offset, so the movie follows the last
                // media data box.
                this.timecode.EndIndex(ref this.offset);

                this.video.EndIndex(ref this.offset);
                this.audio.EndIndex(ref this.offset);
                if (this.caption != null)
                {
                    this.caption.EndIndex(ref this.offset);
                }

                this.AddMetadata();
                this.video.UpdateDuration();
                this.audio.UpdateDuration();
                if (this.caption != null)
                {
                    this.caption.UpdateDuration();
                }
                // The timecode track's duration is taken from the video track's sample count.
                this.timecode.UpdateDuration(this.video.Sample);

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
