/*
 * Represents one span of timeline frames, from start up to end, that is read from or written to
 * media through a reader or writer obtained from the engine's container. A caller opens the media
 * with BeginReading or BeginWriting, passes frames through ReadMedia or WriteMedia, and closes
 * with EndReading or EndWriting. Only one reader and one writer are held at a time, and each Begin
 * call does nothing while one is already open. Timeline times are mapped to media positions as
 * mediaStart + (time - start). Every lifecycle event passes through OnSessionEvent, which updates
 * the clip's state before forwarding the event to the engine.
 */
using System;
using System.Collections.Generic;

using System.IO;
using System.Xml.Linq;
using System.Diagnostics;
using System.ServiceModel;
using Obratia.Soa;
using Obratia.Soa.Media;
using Obratia.Soa.Net;

namespace Obratia.Soa.Pipeline
{
    public class Clip
    {
        Engine engine;
        Guid identifier;
        string name;
        string path;
        List<string> mediaFilePaths;
        string tape;
        TimeCode start;
        int duration;
        /// <summary>
        /// Counts the frames actually handed to the writer since BeginWriting, so skipped or
        /// discarded frames are not included.
        /// </summary>
        int currentFrame;
        TimeCode end;
        
        Metadata metadata;
        ClipState state;
        
        Reader reader;
        Writer writer;
        /// <summary>
        /// Media position that corresponds to the timeline start. It defaults to start, so timeline
        /// time and media time coincide until MediaStart is set.
        /// </summary>
        TimeCode mediaStart;
        List<TimeCode> markInList;
        List<TimeCode> markOutList;
        /// <summary>
        /// Set by a mark-out and cleared by a mark-in in WriteMedia, and exposed through
        /// ExcludingFrames.
        /// </summary>
        bool excludingFrames;

        protected Clip(Engine engine, TimeCode start)
        {
            this.engine = engine;
            this.identifier = Guid.NewGuid();
            this.start = start;
            this.mediaStart = start;
            this.state = ClipState.Waiting;
            this.currentFrame = 0;
        }

        public Clip(Engine engine, TimeCode start, int duration)
            : this(engine, start)
        {
            this.duration = duration;
            // Example: start at frame 100 with duration 50 gives end at frame 150, which Contains
            // treats as the first frame outside the clip.
            this.end = start + duration;
        }

        public Clip(Engine engine, TimeCode start, TimeCode end)
            : this(engine, start)
        {
            // Setting Start or End later does not recompute duration; it keeps the value set here.
            this.duration = (end - start).TotalFrames;
            this.end = end;
        }

        public Engine Engine
        {
            get { return engine; }
        }

        public Writer Writer
        {
            get { return writer; }
        }

        public Guid Identifier
        {
            get { return identifier; }
            set { identifier = value; }
        }

        public List<string> MediaFilePaths
        {
            get { return mediaFilePaths; }
        }

        public void AddMediaFilePath(string mediaFilePath)
        {
            // The list is created on first add, so MediaFilePaths returns null until a path has
            // been added. The mark lists below work the same way.
            if (mediaFilePaths == null)
                mediaFilePaths = new List<string>();
            mediaFilePaths.Add(mediaFilePath);
        }

        public List<TimeCode> MarkInList
        {
            get { return markInList; }
        }

        public void AddMarkIn(TimeCode markIn)
        {
            if (markInList == null)
                markInList = new List<TimeCode>();
            markInList.Add(markIn);
        }

        public List<TimeCode> MarkOutList
        {
            get { return markOutList; }
        }

        public void AddMarkOut(TimeCode markOut)
        {
            if (markOutList == null)
                markOutList = new List<TimeCode>();
            markOutList.Add(markOut);
        }

        public string Name
        {
            get { return name; }
            set
            {
                // A value that parses as an XML document is accepted without the character check.
                // Any other non-null value is rejected if it contains a character that is invalid
                // in file names. Null is stored as is.
                if (value != null)
                {
                    try
                    {
                        XDocument.Parse(value);
                    }
                    catch
                    {
                        char[] invalidChars = System.IO.Path.GetInvalidFileNameChars();
                        int index = value.IndexOfAny(invalidChars);
                        if (index >= 0)
                            throw new ArgumentException("Value contains invalid file name characters");
                    }
                }
                name = value;
            }
        }

        public string Path
        {
            get { return path; }
            set
            {
                if (value != null)
                {
                    // Unlike Name, there is no XML exemption here; only characters invalid in
                    // paths are rejected.
                    char[] invalidChars = System.IO.Path.GetInvalidPathChars();
                    int index = value.IndexOfAny(invalidChars);
                    if (index >= 0)
                        throw new ArgumentException("Value contains an invalid file path characters");
                }
                path = value;
            }
        }

        public string Tape
        {
            get { return tape; }
            set { tape = value; }
        }

        public TimeCode Start
        {
            get { return start; }
            set { start = value; }
        }

        public TimeCode MediaStart
        {
            get { return mediaStart; }
            set { mediaStart = value; }
        }

        public int Duration
        {
            get { return duration; }
        }

        public TimeCode End
        {
            get { return end; }
            set { end = value; }
        }

        public Metadata Metadata
        {
            get { return metadata; }
            set { metadata = value; }
        }

        public ClipState State
        {
            get { return state; }
        }

        public void Cancel()
        {
            state = ClipState.Cancelled;
            OnSessionEvent(new ClipEventArgs(this, (TimeCode)null));
        }

        public void Reset()
        {
            state = ClipState.Waiting;
            currentFrame = 0;
            OnSessionEvent(new ClipEventArgs(this, (TimeCode)null));
        }

        /// <summary>
        /// Uses a half-open range. When start is not before end, the clip is treated as wrapping
        /// around. Example: start 23:59:00 and end 00:01:00 contain 00:00:30, because that time is
        /// below start but not at or after end. When start equals end, every time is contained.
        /// </summary>
        public bool Contains(TimeCode time)
        {
            if (start < end)
            {
                return time >= start && time < end;
            }
            else
            {
                return !(time < start && time >= end);
            }
        }

        public virtual Int64 GetEstimatedSize()
        {
            return GetEstimatedSize(this.duration);
        }

        /// <summary>
        /// Adds video bytes (FrameSize times duration) to audio bytes (SampleSize times Channels
        /// times the samples spanning those frames). Example: FrameSize 1000 and duration 25 give
        /// 25000. If FramesToSamples(25) is 48000 with SampleSize 2 and 2 channels, audio adds
        /// 192000, for 217000 in total. Returns 0 when the engine has no presentation.
        /// </summary>
        public virtual Int64 GetEstimatedSize(int duration)
        {
            Int64 size = 0;
            if (this.engine.Presentation !=null)
            {
                size += ((Int64)this.engine.Presentation.FrameSize) * (Int64)duration;
                long videoSamples = this.engine.Presentation.FramesToSamples(duration);
                size += ((Int64)this.engine.Presentation.SampleSize) * (Int64)this.engine.Presentation.Channels * videoSamples;
            }
            return size;
        }

        public int CurrentFrame
        {
            get { return this.currentFrame; }
        }

        /// <summary>
        /// Example: with start 100, mediaStart 10 and time 105, reading begins at media position
        /// 15.
        /// </summary>
        public void BeginReading(TimeCode time)
        {
            if (this.reader !=null)
                return;

            this.reader = engine.Container.GetReader(this);
            if (this.reader == null)
                throw new NotSupportedException();

            try
            {
                OnSessionEvent(new ClipOpenEventArgs(this, time));
                this.reader.ReadIndex();
                this.reader.BeginMedia(this.mediaStart + (time - start));
            }
            catch (Exception error)
            {
                if (this.reader != null)
                    this.reader.EndMedia();
                OnSessionEvent(new ClipErrorEventArgs(this, time, error));
            }
        }

        /// <summary>
        /// Converts audio and application with as, so frames of other types reach the overload
        /// below as null.
        /// </summary>
        public virtual void ReadMedia(TimeCode time, RtpVideoFrame video, RtpAudioFrame audio, RtpApplicationFrame application)
        {
            ReadMedia(time, video, audio as PcmAudioFrame, application as PipelineAtomFrame);
        }

        public virtual void ReadMedia(TimeCode time, RtpVideoFrame video, PcmAudioFrame audio, PipelineAtomFrame application)
        {
            if (this.reader ==null)
                return;

            try
            {
                this.reader.ReadMedia(this.mediaStart + (time - start), video, audio, application);
                if (time == this.start)
                {
                    int count = audio.Samples;
                }
                if (time == this.start + (this.duration - 1))
                {
                    int count = audio.Samples;
                }
            }
            catch (Exception error)
            {
                this.reader.EndMedia();
                OnSessionEvent(new ClipErrorEventArgs(this, time, error));
            }
        }

        /// <summary>
        /// The finally block disposes and clears the reader even when closing fails, so
        /// BeginReading can open a new one afterwards.
        /// </summary>
        public virtual void EndReading(TimeCode time)
        {
            if (this.reader == null)
                return;
            Trace.WriteLineIf(Namespace.TraceVerbose, String.Format("{0} {1}", time, path), "Clip.EndReading");
            try
            {
                OnSessionEvent(new ClipCloseEventArgs(this, time));
                this.reader.EndMedia();
            }
            catch (Exception error)
            {
                OnSessionEvent(new ClipErrorEventArgs(this, time, error));
            }
            finally
            {
                this.reader.Dispose();
                this.reader = null;
            }
        }

        public void BeginWriting(TimeCode time)
        {
            if (this.writer != null)
                return;
            Trace.WriteLineIf(Namespace.TraceVerbose, String.Format("{0} {1}", time, path), "Clip.BeginWriting");
            // The writer receives the clip's own start and duration. The time argument is used
            // only for the index and the media start.
            this.writer = engine.Container.GetWriter(this, start, duration);
            this.currentFrame = 0;
            if (this.writer == null)
                throw new NotSupportedException();

            try
            {
                OnSessionEvent(new ClipOpenEventArgs(this, time));
                this.writer.WriteIndex(time);
                this.writer.BeginMedia(time);
            }
            catch (Exception error)
            {
                EndWriting();
                OnSessionEvent(new ClipErrorEventArgs(this, time, error));
            }
        }

        public virtual void WriteMedia(TimeCode time, RtpVideoFrame video, RtpAudioFrame audio, RtpApplicationFrame application)
        {
            if (writer == null)
                return;
            // Marks are handled before the discard check, so a mark-in or mark-out takes effect
            // even on a frame that is then dropped. If a time is in both lists, the mark-out runs
            // last and excludingFrames ends up true.
            if (markInList != null && markInList.Contains(time))
            {
                writer.MarkIn();
                excludingFrames = false;
            }
            if (markOutList != null && markOutList.Contains(time))
            {
                writer.MarkOut();
                excludingFrames = true;
            }
            // A frame is dropped only when the engine would discard all three of its parts.
            if (engine.ShouldDiscardFrame(video) && engine.ShouldDiscardFrame(audio) && engine.ShouldDiscardFrame(application))
                return;
            try
            {
                // Unless discontinuities are ignored, any empty part is an error that closes the
                // writer and fails the clip.
                if (!engine.IgnoreDiscontinuities)
                {
                    if (video.Buffer == null || video.Length == 0)
                        throw new ArgumentException("Incomplete video frame");
                    if (audio.Buffer == null || audio.Length == 0)
                        throw new ArgumentException("Incomplete audio frame");
                    if (application.Buffer == null || application.Length == 0)
                        throw new ArgumentException("Incomplete application frame");
                }

                // Writing can only start on a keyframe. Non-keyframes are skipped while the
                // writer's Duration is still 0. When discontinuities are ignored, incomplete
                // frames are skipped here without an error.
                if (video.IsKeyframe || writer.Duration > 0)
                {
                    if (video.Buffer != null && video.Length > 0 && audio.Buffer != null && audio.Length > 0 && application.Buffer != null && application.Length > 0)
                    {
                        writer.WriteMedia(time, video, audio, application);
                        currentFrame++;
                    }
                }
                else
                {
                    Console.WriteLine("Skipping non-keyframe");
                }
            }
            catch (Exception exception)
            {
                Trace.WriteLineIf(Namespace.TraceVerbose, String.Format("Clip:WriteMedia Error - : {0}", exception), "PrintEngine.PlayoutThread");
                EndWriting();
                OnSessionEvent(new ClipErrorEventArgs(this, time, exception));
            }
        }

        public bool ExcludingFrames
        {
            get { return excludingFrames; }
        }

        /// <summary>
        /// Raises the close event before ending the media. The finally block clears the writer even
        /// if EndMedia throws, so BeginWriting can open a new one afterwards.
        /// </summary>
        public virtual void EndWriting(TimeCode time)
        {
            if (writer == null)
                return;
            Trace.WriteLineIf(Namespace.TraceVerbose, String.Format("{0} {1}", time, path), "Clip.EndWriting");
            try
            {
                OnSessionEvent(new ClipCloseEventArgs(this, time));
                writer.EndMedia();
            }
            catch (Exception error)
            {
                OnSessionEvent(new ClipErrorEventArgs(this, time, error));
            }
            finally
            {
                writer = null;
            }
        }

        /// <summary>
        /// Unlike the timed overload, this raises the close event only after EndMedia succeeds, and
        /// it reports a null time.
        /// </summary>
        public virtual void EndWriting()
        {
            if (writer == null)
                return;
            Trace.WriteLineIf(Namespace.TraceVerbose, String.Format("{0}", path), "Clip.EndWriting");
            try
            {
                writer.EndMedia();
                OnSessionEvent(new ClipCloseEventArgs(this, null));
            }
            catch (Exception error)
            {
                OnSessionEvent(new ClipErrorEventArgs(this, null, error));
            }
            finally
            {
                writer = null;
            }
        }

        /// <summary>
        /// Any of the four error event types sets Failed. A clip-open event then moves the clip to
        /// Opening unless it is already Opened, and this check runs even on a failed clip. The
        /// remaining transitions apply only while the clip is not Failed. A typical write runs
        /// Opening, Opened (writer open), Closing (clip close), then Closed (writer close). Reset
        /// is the only way shown to leave Failed other than a new open event.
        /// </summary>
        protected internal void OnSessionEvent(EngineEventArgs args)
        {
            if (args is ClipErrorEventArgs)
                this.state = ClipState.Failed;
            if (args is WriterErrorEventArgs)
                this.state = ClipState.Failed;
            if (args is ReaderErrorEventArgs)
                this.state = ClipState.Failed;
            if (args is EngineErrorEventArgs)
                this.state = ClipState.Failed;

            if (args is ClipOpenEventArgs)
                if (this.state != ClipState.Opened)
                    this.state = ClipState.Opening;
            if (this.state != ClipState.Failed)
            {
                if (args is ClipCloseEventArgs)
                    if (this.state != ClipState.Closed)
                        this.state = ClipState.Closing;
                if (args is WriterOpenEventArgs)
                    this.state = ClipState.Opened;
                if (args is ReaderOpenEventArgs)
                    this.state = ClipState.Opened;
                if (args is WriterCloseEventArgs)
                    this.state = ClipState.Closed;
                if (args is ReaderCloseEventArgs)
                    this.state = ClipState.Closed;
            }
            // The event is forwarded to the engine after the state change, whatever its type.
            engine.OnSessionEvent(args);
        }
    }
}
