/*
 * Defines the writing side: the abstract Writer contract of WriteIndex, BeginMedia, WriteMedia and
 * EndMedia, with the clip, start and duration it was created for. Event helpers report through the
 * clip, and EssenceWriter appends each frame's video bytes to a stream taken from its
 * EssenceContainer. When a writer uses several streams, EventWriterStream picks the one whose
 * open, progress and close events are passed on.
 */
using System;
using Obratia.Soa.Media;
using Obratia.Soa.Net;


namespace Obratia.Soa.Pipeline
{
    public abstract class Writer : IDisposable
    {
        protected Clip clip;
        protected TimeCode start;
        protected int duration;
        WriterStream eventWriterStream;

        #region IDisposable methods

        public abstract void Dispose();

        #endregion

        public abstract void WriteIndex(TimeCode time);
        public abstract void BeginMedia(TimeCode time);
        public abstract void WriteMedia(TimeCode time, RtpVideoFrame video, RtpAudioFrame audio, RtpApplicationFrame application);
        public abstract void EndMedia();

        public Writer(Clip clip, TimeCode start, int duration)
        {
            this.clip = clip;
            this.start = start;
            this.duration = duration;
        }

        public WriterStream EventWriterStream
        {
            set { eventWriterStream = value; }
            get { return eventWriterStream; }
        }

        public Clip Clip
        {
            get { return clip; }
        }

        public TimeCode Start
        {
            get { return start; }
        }

        public int Duration
        {
            get { return duration; }
        }

        /// <summary>
        /// Uses the clip's estimate for the current duration field, so a subclass that changes
        /// duration, as EssenceWriter does, changes this result too.
        /// </summary>
        public virtual long GetEstimatedSize()
        {
            return clip.GetEstimatedSize(duration);
        }

        public virtual void MarkOut()
        {
        }

        public virtual void MarkIn()
        {
        }

        #region Event handling methods

        protected internal void OnSessionEvent(WriterEventArgs args)
        {
            args.Writer = this;
            clip.OnSessionEvent(args);
        }

        protected internal void OnWriterOpen(WriterStream writerStream)
        {
            // Forwards when no stream is given, when no event stream was chosen, or when the
            // stream is the chosen one; events from any other stream are dropped. Errors are
            // always forwarded.
            if (writerStream == null || eventWriterStream == null || writerStream == eventWriterStream)
            {
                clip.OnSessionEvent(new WriterOpenEventArgs(this));
            }
        }

        protected internal void OnWriterProgress(WriterStream writerStream, long progress)
        {
            if (writerStream == null || eventWriterStream == null || writerStream == eventWriterStream)
            {
                WriterProgressEventArgs args = new WriterProgressEventArgs(this, progress);
                clip.OnSessionEvent(args);
            }
        }

        protected internal void OnWriterError(Exception error)
        {
            clip.OnSessionEvent(new WriterErrorEventArgs(this, error));
        }

        protected internal void OnWriterClose(WriterStream writerStream)
        {
            if (writerStream == null || eventWriterStream == null || writerStream == eventWriterStream)
            {
                clip.OnSessionEvent(new WriterCloseEventArgs(this));
            }
        }

        #endregion
    }

    /// <summary>
    /// Call order matters: WriteIndex must run first, because it gets the stream that WriteMedia
    /// and EndMedia use.
    /// </summary>
    public class EssenceWriter : Writer
    {
        EssenceContainer container;
        WriterStream stream;

        public EssenceWriter(EssenceContainer container, Clip clip, TimeCode start, int duration) : base(clip, start, duration) 
        {
            this.container = container;
        }

        public override void Dispose()
        {
        }

        public override void WriteIndex(TimeCode time)
        {
            stream = container.GetWriterStream(this);
        }

        public override void BeginMedia(TimeCode time)
        {
            // Resets duration so that, once writing ends, it counts the frames actually written
            // rather than the requested length.
            duration = 0;
        }

        public override void WriteMedia(TimeCode time, RtpVideoFrame video, RtpAudioFrame audio, RtpApplicationFrame application)
        {
            // Only the video buffer is written; audio and application data are not stored. Each
            // frame is committed up to the stream's current length before the count goes up.
            stream.Write(video.Buffer, 0, video.Length);
            stream.Commit(stream.Length);
            duration++;
        }

        public override void EndMedia()
        {
            stream.Close();
        }
    }
}
