/*
 * Defines the reading side of the pipeline. The abstract Reader sets out index, media, timing and
 * size members, and a static factory picks a concrete reader from the file extension. Helpers
 * report open, progress, error and close events through the clip. EssenceReader reads a headerless
 * file of fixed-size video frames. It takes the frame size, channel count and frame rate from the
 * clip's engine presentation, and seeks by multiplying the frame number by the frame size.
 */
using System;
using System.IO;
using Obratia.Soa.Media;
using Obratia.Soa.Net;

namespace Obratia.Soa.Pipeline
{
    public abstract class Reader : IDisposable
    {
        protected Clip clip;

        #region IDisposable methods

        public abstract void Dispose();

        #endregion

        public abstract TimeCode Start { get; }
        public abstract int Duration { get; }
        public abstract int AudioChannels { get; }
        public abstract Metadata Metadata { get; }
        public abstract long GetSize();

        public abstract TimeCode GetTimeCodeForFrame(int frame);
        public abstract int GetFrameForTimeCode(TimeCode time);

        public abstract void ReadIndex();
        public abstract void BeginMedia(TimeCode time);
        public abstract void ReadMedia(TimeCode time, RtpVideoFrame video, RtpAudioFrame audio, RtpApplicationFrame application);
        public abstract void EndMedia();

        /// <summary>
        /// Chooses by extension only, upper-cased, so "clip.mov" and "CLIP.MOV" both give a
        /// MovReader. A null clip or path, or any other extension, yields null rather than an
        /// exception.
        /// </summary>
        public static Reader CreateReaderFromClip(Clip clip)
        {
            if (clip == null || clip.Path == null)
            {
                return null;
            }
            if (System.IO.Path.GetExtension(clip.Path).ToUpper().Equals(".MOV"))
            {
                return new MovReader(null, clip);
            }
            if (System.IO.Path.GetExtension(clip.Path).ToUpper().Equals(".MXF"))
            {
                return new MxfGenericContainerReader(null, clip);
            }
            if (System.IO.Path.GetExtension(clip.Path).ToUpper().Equals(".TIFO"))
            {
                return new TifoReader(clip);
            }
            if (System.IO.Path.GetExtension(clip.Path).ToUpper().Equals(".ESSENCE"))
            {
                return new EssenceReader(clip);
            }
            return null;
        }

        public Reader(Clip clip)
        {
            this.clip = clip;
        }

        public Clip Clip
        {
            get { return clip; }
        }

        public string Path
        {
            get { return clip.Path; }
        }

        #region Event handling methods

        protected internal void OnSessionEvent(ReaderEventArgs args)
        {
            // Stamps this reader on the arguments before passing them to the clip, so callers can
            // raise their own event types without setting Reader themselves.
            args.Reader = this;
            clip.OnSessionEvent(args);
        }

        protected internal void OnReaderOpen()
        {
            clip.OnSessionEvent(new ReaderOpenEventArgs(this));
        }

        protected internal void OnReaderProgress(long progress)
        {
            ReaderProgressEventArgs args = new ReaderProgressEventArgs(this, progress);
            clip.OnSessionEvent(args);
        }

        protected internal void OnReaderError(Exception error)
        {
            clip.OnSessionEvent(new ReaderErrorEventArgs(this, error));
        }

        protected internal void OnReaderClose()
        {
            clip.OnSessionEvent(new ReaderCloseEventArgs(this));
        }

        #endregion
    }

    /// <summary>
    /// Treats the file as a plain run of frames, each exactly presentation.FrameSize bytes, with no
    /// header or index. Audio is never read from the file.
    /// </summary>
    public class EssenceReader : Reader
    {
        private FileStream fileStream;
        private TimeCode time;
        private int frame;

        public EssenceReader(Clip clip) : base(clip) 
        {
            // FileShare.ReadWrite lets the file open while another handle still has it open for
            // writing. The stream stays open until EndMedia closes it.
            fileStream = new FileStream(Path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            // Starts from a timecode at the engine's frame rate; BeginMedia later replaces it with
            // the caller's time.
            time = new TimeCode(clip.Engine.Presentation.FrameRate, false);
        }

        ~EssenceReader()
        {
            Dispose();
        }

        public override void Dispose()
        {
            GC.SuppressFinalize(this);
        }

        public override TimeCode Start 
        {
            get
            {
                // time is set in the constructor, so this throws only after BeginMedia was called
                // with null.
                if (time == null)
                {
                    throw new InvalidOperationException();
                }
                return time;
            }
        }

        public override int Duration 
        {
            // Integer division counts whole frames only. A 10,500,000-byte file with
            // 1,000,000-byte frames gives 10, dropping the trailing partial frame. A zero frame
            // size throws DivideByZeroException.
            get { return (int)(fileStream.Length / Clip.Engine.Presentation.FrameSize); }
        }

        public override int AudioChannels 
        {
            get { return clip.Engine.Presentation.Channels; }
        }

        public override Metadata Metadata 
        {
            get { return null; }
        }

        public override long GetSize()
        {
            long size = 0;
            return size;
        }

        public override TimeCode GetTimeCodeForFrame(int frame)
        {
            if (time == null)
            {
                throw new InvalidOperationException();
            }
            // Clones the stored time so the result keeps its rate settings, then sets the frame
            // count; the stored time is left unchanged.
            TimeCode output = time.Clone();
            output.TotalFrames = frame;
            return output;
        }

        public override int GetFrameForTimeCode(TimeCode time)
        {
            if (this.time == null)
            {
                throw new InvalidOperationException();
            }
            // The frame number is just the argument's total frame count, so total frame 0 is the
            // file's first frame; the stored time only has to be non-null.
            return time.TotalFrames;
        }

        public override void ReadIndex()
        {
        }

        public override void BeginMedia(TimeCode time)
        {
            // A null time makes the lookup throw, and the exception is swallowed, leaving frame at
            // 0. The open event is raised on every call, including calls made from ReadMedia.
            this.time = time;
            frame = 0;
            try
            {
                frame = GetFrameForTimeCode(this.time);
            }
            catch (Exception)
            {
            }
            OnReaderOpen();
        }

        public override void ReadMedia(TimeCode time, RtpVideoFrame video, RtpAudioFrame audio, RtpApplicationFrame application)
        {
            // A time different from the stored one repositions the reader: it records the time,
            // recomputes the frame, re-runs BeginMedia and seeks to frame × FrameSize. For
            // example, frame 25 with 1,000,000-byte frames seeks to byte 25,000,000. The cast to
            // long keeps the product from overflowing int.
            if (time != this.time)
            {
                this.time = time;
                frame = GetFrameForTimeCode(this.time);
                BeginMedia(time);
                fileStream.Seek((long)frame * Clip.Engine.Presentation.FrameSize, SeekOrigin.Begin);
            }

            Presentation presentation = Clip.Engine.Presentation;
            // The frames keep their own buffers: audio is silence, video is filled from the file.
            audio.Length = presentation.SampleSize * presentation.Channels * audio.Samples;
            // The audio length is bytes per sample times channels times samples, so 2 × 2 × 1920
            // gives 7680 bytes, all zeroed.
            Array.Clear(audio.Buffer, 0, audio.Length);
            video.Length = presentation.FrameSize;
            // Reads one frame from the current stream position, which a seek or the previous read
            // has left at the frame for this time.
            fileStream.Read(video.Buffer, 0, presentation.FrameSize);
            // After each read the stored time and the frame counter advance by one frame, tracking
            // where the stream now sits.
            if (this.time != null)
            {
                this.time += 1;
            }
            frame++;
        }

        public override void EndMedia()
        {
            // Closes the file; nothing in this class reopens it, so no further reads are possible.
            fileStream.Close();
        }
    }
}
