using System;
using Obratia.Soa.Net;
using Obratia.Soa.Media;
using Obratia.Soa.Media.Mxf;
using System.IO;

namespace Obratia.Soa.Pipeline
{
    /// <summary>
    /// A media instance writer for the MXF file format
    /// </summary>
    public class MxfAtomWriter : Writer
    {
        /// <summary>
        /// An MXF file style declaration
        /// </summary>
        public static Guid Open = new Guid("B55216D9-45B8-4e04-8B4F-7247C1F90045");

        /// <summary>
        /// An MXF file style declaration
        /// </summary>
        public static Guid Closed = new Guid("09B0398C-D4F4-4742-A4EC-1E3522B19FDF");

        /// <summary>
        /// Base Stream class
        /// </summary>
        protected abstract class Stream
        {
            /// <summary>
            /// Parent Writer instance
            /// </summary>
            protected MxfAtomWriter writer;

            /// <summary>
            /// Current duration
            /// </summary>
            protected long duration;

            /// <summary>
            /// Create a new instance
            /// </summary>
            /// <param name="writer">Parent Writer instance</param>
            public Stream(MxfAtomWriter writer)
            {
                this.writer = writer;
                this.duration = 0;
            }

            /// <summary>
            /// Get parent Writer instance
            /// </summary>
            public MxfAtomWriter Writer
            {
                get { return writer; }
            }

            /// <summary>
            /// Current duration
            /// </summary>
            public long Duration
            {
                get { return duration; }
            }

            /// <summary>
            /// Write index for a type of media
            /// </summary>
            /// <param name="time">Timecode index</param>
            public abstract void WriteIndex(TimeCode time);

            /// <summary>
            /// Begin media writing for a type of media
            /// </summary>
            /// <param name="time">Timecode index</param>
            public abstract void BeginMedia(TimeCode time);

            /// <summary>
            /// End media writing for a type of media
            /// </summary>
            /// <param name="duration">Alternate track duration</param>
            public abstract void EndMedia(long duration);
        }

        /// <summary>
        /// Video stream class
        /// </summary>
        protected class VideoStream : Stream, IDisposable
        {
            /// <summary>
            /// MXF atom writer class
            /// </summary>
            private PictureAtomWriter picture;

            /// <summary>
            /// File offset for the body partition
            /// </summary>
            private long baseOffset;

            /// <summary>
            /// Get video WriteStream instance
            /// </summary>
            protected WriterStream stream;

            /// <summary>
            /// Create a new instance
            /// </summary>
            /// <param name="writer">Parent Writer instance</param>
            /// <param name="picture">Atom writer instance</param>
            public VideoStream(MxfAtomWriter writer, PictureAtomWriter picture)
                : base(writer)
            {
                this.picture = picture;
            }

            public WriterStream Stream
            {
                get { return stream; }
            }
            #region IDisposable Members

            public void Dispose()
            {
                Close();
            }

            #endregion

            /// <summary>
            /// Helper method to close the current stream
            /// </summary>
            protected void Close()
            {
                if (stream != null)
                    stream.Close();
                stream = null;
            }

            /// <summary>
            /// Get file offset for the body partition
            /// </summary>
            public long BaseOffset
            {
                get { return baseOffset; }
            }

            /// <summary>
            /// Write index for a type of media
            /// </summary>
            /// <param name="time">Timecode index</param>
            public override void WriteIndex(TimeCode time)
            {
                stream = writer.GetVideoWriterStream();
                // The parent writer also keeps the video stream as its event stream.
                writer.EventWriterStream = stream;

                picture.StartingTimeCode = writer.Start;
                picture.Duration = writer.Duration;
                // This converts the expected frame count into the alternate edit rate. For
                // example, 100 frames at 25/1 with an alternate rate of 48000/1 gives 100 * 1 *
                // 48000 / (25 * 1) = 192000. The multiplications happen in long before the integer
                // division, so the result is truncated, not rounded.
                picture.Alternate.Duration =
                    (long)writer.Duration * picture.EditRate.Denominator * picture.Alternate.EditRate.Numerator / (picture.EditRate.Numerator * picture.Alternate.EditRate.Denominator);

                picture.WriteHeaderPartition(stream);
                picture.WriteBodyPartition(stream);
                // The open style reserves room for the essence before any media arrives. It skips
                // the expected essence size, cuts the file there, writes a footer at the end, then
                // rewinds and rewrites header and body. This leaves the position at the start of
                // the essence again while the file already has its final layout.
                if (writer.Container.Style == Open)
                {
                    picture.SkipBodyEssence(stream);
                    stream.SetLength(stream.Position);
                    picture.WriteFooterPartition(stream);
                    stream.Seek(0, SeekOrigin.Begin);
                    picture.WriteHeaderPartition(stream);
                    picture.WriteBodyPartition(stream);
                }
                // After either branch the position sits just past the body partition, which is
                // where essence starts. Callers use this as the track's base offset.
                baseOffset = stream.Position;
            }

            /// <summary>
            /// Begin media writing for a type of media
            /// </summary>
            /// <param name="time">Timecode index</param>
            public override void BeginMedia(TimeCode time)
            {
                // Any count from an earlier media run is discarded, so each run's duration starts
                // from zero.
                duration = 0;
            }

            /// <summary>
            /// Write media for a type of media and time
            /// </summary>
            /// <param name="time">Timecode index</param>
            /// <param name="video">Video frame data</param>
            public void WriteMedia(TimeCode time, RtpFrame video, RtpApplicationFrame application)
            {
                // Frames arriving before WriteIndex, or after EndMedia, are dropped without
                // counting.
                if (stream == null)
                    return;
                picture.WriteEssence(stream, video.Buffer, video.Length);
                // This is one edit unit per video frame. It becomes the picture duration in
                // EndMedia.
                duration++;

                // Committing the current position after each frame marks the data up to here as
                // complete.
                stream.Commit(stream.Position);
            }

            /// <summary>
            /// End media writing for a type of media
            /// </summary>
            /// <param name="duration">Alternate track duration</param>
            public override void EndMedia(long alternateDuration)
            {
                // A stream is only present after WriteIndex, so ending without an index leaves the
                // file untouched.
                if (stream == null)
                    return;
                try
                {
                    picture.WriteFooterPartition(stream);
                    // This trims anything left beyond the footer, such as space reserved by the
                    // open style.
                    stream.SetLength(stream.Position);

                    // Header values are set from the counts actually written, replacing the
                    // expected values used in WriteIndex.
                    picture.Duration = duration;
                    picture.Alternate.Duration = alternateDuration;

                    // Rewriting at offset zero overwrites the header in place. This only works if
                    // the rewritten header and body partitions are the same size as the first
                    // ones.
                    stream.Seek(0, SeekOrigin.Begin);

                    picture.WriteHeaderPartition(stream);
                    picture.WriteBodyPartition(stream);
                }
                finally
                {
                    // The stream is closed even if writing the footer or header fails, and it is
                    // nulled so a later EndMedia or Dispose does nothing.
                    Close();
                }
            }

        }

        /// <summary>
        /// Class for audio stream processing
        /// </summary>
        protected class AudioStream : Stream, IDisposable
        {
            /// <summary>
            /// MXF atom writer array
            /// </summary>
            private SoundAtomWriter[] sound;

            /// <summary>
            /// Log audio WriteStream array instances
            /// </summary>
            private WriterStream[] stream;

            /// <summary>
            /// File offset to body partition per channel
            /// </summary>
            private long[] baseOffsets;

            /// <summary>
            /// Create a new instance
            /// </summary>
            /// <param name="writer">Parent Writer instance</param>
            /// <param name="sound">Atom channel writers</param>
            public AudioStream(MxfAtomWriter writer, SoundAtomWriter[] sound)
                : base(writer)
            {
                this.sound = sound;
                this.stream = new WriterStream[sound.Length];
                this.baseOffsets = new long[sound.Length];
            }

            #region IDisposable Members

            public void Dispose()
            {
                Close();
            }

            #endregion

            /// <summary>
            /// Helper method to close the current streams
            /// </summary>
            protected void Close()
            {
                // Each entry is nulled once closed, so repeated Close or Dispose calls do not
                // close a stream twice.
                for (int i = 0; i < stream.Length; i++)
                {
                    if (stream[i] != null)
                    {
                        stream[i].Close();
                        stream[i] = null;
                    }
                }
            }

            /// <summary>
            /// Array of file offsets to body partition by stream channel
            /// </summary>
            public long[] BaseOffsets
            {
                get { return baseOffsets; }
            }

            /// <summary>
            /// Write index for a type of media
            /// </summary>
            /// <param name="time">Timecode index</param>
            public override void WriteIndex(TimeCode time)
            {
                for (int i = 0; i < sound.Length; i++)
                {
                    stream[i] = writer.GetAudioWriterStream(i);
                    // Each channel file path is registered with the clip as soon as the file is
                    // obtained.
                    writer.clip.AddMediaFilePath(stream[i].Path);

                    sound[i].StartingTimeCode = writer.Start;
                    // This is the reverse of the conversion in the video and data streams: the
                    // writer duration is taken in the alternate rate and converted into this
                    // channel's rate.
                    sound[i].Duration = (long)writer.Duration * sound[i].Alternate.EditRate.Denominator
                        * sound[i].EditRate.Numerator / (sound[i].Alternate.EditRate.Numerator * sound[i].EditRate.Denominator);
                    // For audio, the writer's own duration is the alternate duration.
                    sound[i].Alternate.Duration = writer.Duration;
                    sound[i].WriteHeaderPartition(stream[i]);
                    sound[i].WriteBodyPartition(stream[i]);
                    if (writer.Container.Style == Open)
                    {
                        sound[i].SkipBodyEssence(stream[i]);
                        stream[i].SetLength(stream[i].Position);
                        sound[i].WriteFooterPartition(stream[i]);
                        stream[i].Seek(0, SeekOrigin.Begin);
                        sound[i].WriteHeaderPartition(stream[i]);
                        sound[i].WriteBodyPartition(stream[i]);
                    }
                    baseOffsets[i] = stream[i].Position;
                }
            }

            /// <summary>
            /// Begin media writing for a type of media
            /// </summary>
            /// <param name="time">Timecode index</param>
            public override void BeginMedia(TimeCode time)
            {
                duration = 0;
            }

            /// <summary>
            /// Write media for a type of media and time
            /// </summary>
            /// <param name="time">Timecode index</param>
            /// <param name="frame">Audio frame data</param>
            public void WriteMedia(TimeCode time, RtpFrame frame)
            {
                if (frame.MediaType != SdpMediaType.Audio)
                    throw new ArgumentException("Expecting audio frame.");
                // The `as` cast gives null for a non-PCM audio frame, and that null reaches
                // WriteFrame.
                WriteFrame(time, frame as PcmAudioFrame);
            }

            /// <summary>
            /// Write a PCM audio frame
            /// </summary>
            /// <param name="time">Timecode index</param>
            /// <param name="frame">PCM audio frame</param>
            public void WriteFrame(TimeCode time, PcmAudioFrame frame)
            {
                // The same buffer is written to every channel file, and each file gets its own
                // commit.
                for (int i = 0; i < sound.Length; i++)
                {
                    sound[i].WriteEssence(stream[i], frame.Buffer, frame.Length);
                    stream[i].Commit(stream[i].Position);
                }
                // Audio duration counts samples, not frames, so it runs in the sound edit rate.
                duration += frame.Samples;
            }

            /// <summary>
            /// End media writing for a type of media
            /// </summary>
            /// <param name="duration">Alternate stream duration</param>
            public override void EndMedia(long alternateDuration)
            {
                try
                {
                    for (int i = 0; i < sound.Length; i++)
                    {
                        // Channels whose stream was never opened are skipped, so EndMedia before
                        // WriteIndex only closes what exists.
                        if (stream[i] != null)
                        {
                            sound[i].WriteFooterPartition(stream[i]);
                            stream[i].SetLength(stream[i].Position);
                            sound[i].Duration = duration;
                            sound[i].Alternate.Duration = alternateDuration;
                            stream[i].Seek(0, SeekOrigin.Begin);
                            sound[i].WriteHeaderPartition(stream[i]);
                            sound[i].WriteBodyPartition(stream[i]);
                        }
                    }
                }
                finally
                {
                    Close();
                }
            }
        }

        /// <summary>
        /// Class for ancillary data stream processing
        /// </summary>
        protected class AncillaryDataStream : Stream, IDisposable
        {
            /// <summary>
            /// Ancillary data writer instance
            /// </summary>
            private AncillaryDataAtomWriter data;

            /// <summary>
            /// Ancillary data WriteStream instance
            /// </summary>
            private WriterStream stream;

            /// <summary>
            /// Offset to body partition
            /// </summary>
            private long baseOffset;

            /// <summary>
            /// Create a new instance
            /// </summary>
            /// <param name="writer">Parent Writer instance</param>
            /// <param name="data">Ancillary data atom writer</param>
            public AncillaryDataStream(MxfAtomWriter writer, AncillaryDataAtomWriter data)
                : base(writer)
            {
                this.data = data;
            }

            #region IDisposable Members

            public void Dispose()
            {
                Close();
            }

            #endregion

            /// <summary>
            /// Helper method to close the current stream
            /// </summary>
            protected void Close()
            {
                if (stream != null)
                    stream.Close();
                stream = null;
            }

            /// <summary>
            /// Offset for body partition in the MXF file
            /// </summary>
            public long BaseOffset
            {
                get { return baseOffset; }
            }

            /// <summary>
            /// Write index for a type of media
            /// </summary>
            /// <param name="time">Timecode index</param>
            public override void WriteIndex(TimeCode time)
            {
                stream = writer.GetAncillaryDataWriterStream();
                // The ancillary file path is registered with the clip, as each audio channel path
                // is.
                writer.clip.AddMediaFilePath(stream.Path);

                data.StartingTimeCode = writer.Start;
                data.Duration = writer.Duration;
                data.Alternate.Duration =
                    (long)writer.Duration * data.EditRate.Denominator * data.Alternate.EditRate.Numerator / (data.EditRate.Numerator * data.Alternate.EditRate.Denominator);

                data.WriteHeaderPartition(stream);
                data.WriteBodyPartition(stream);
                if (writer.Container.Style == Open)
                {
                    data.SkipBodyEssence(stream);
                    stream.SetLength(stream.Position);
                    data.WriteFooterPartition(stream);
                    stream.Seek(0, SeekOrigin.Begin);
                    data.WriteHeaderPartition(stream);
                    data.WriteBodyPartition(stream);
                }
                baseOffset = stream.Position;
            }

            /// <summary>
            /// Begin media writing for a type of media
            /// </summary>
            /// <param name="time">Timecode index</param>
            public override void BeginMedia(TimeCode time)
            {
                duration = 0;
            }

            /// <summary>
            /// Write media for a type of media and time
            /// </summary>
            /// <param name="time">Timecode index</param>
            /// <param name="application">Application frame holding the ancillary data</param>
            public void WriteMedia(TimeCode time, RtpFrame video, RtpApplicationFrame application)
            {
                if (stream == null)
                    return;
                byte[] buffer = null;
                int length = 0;
                // Only pipeline atom frames carry a VANC atom. For any other frame, or when the
                // atom is absent, a null buffer with length zero is written, so every video frame
                // still gets one ancillary essence unit.
                if (application is PipelineAtomFrame)
                {
                    Atom a = (application as PipelineAtomFrame).GetAtom(AtomType.Vanc);
                    if (a != null)
                    {
                        buffer = a.Data;
                        length = buffer.Length;
                    }
                }

                data.WriteEssence(stream, buffer, length);
                // This is counted per frame even when no ancillary data was present, which keeps
                // the data track the same length as the video track.
                duration++;

                stream.Commit(stream.Position);
            }

            /// <summary>
            /// End media writing for a type of media
            /// </summary>
            /// <param name="duration">Alternate track duration</param>
            public override void EndMedia(long alternateDuration)
            {
                if (stream == null)
                    return;
                try
                {
                    data.WriteFooterPartition(stream);
                    stream.SetLength(stream.Position);

                    data.Duration = duration;
                    data.Alternate.Duration = alternateDuration;

                    stream.Seek(0, SeekOrigin.Begin);

                    data.WriteHeaderPartition(stream);
                    data.WriteBodyPartition(stream);
                }
                finally
                {
                    Close();
                }
            }
        }

        /// <summary>
        /// MXF container class instance
        /// </summary>
        private MxfAtomContainer container;

        /// <summary>
        /// Video stream instance
        /// </summary>
        private VideoStream video;

        /// <summary>
        /// Audio stream instance
        /// </summary>
        private AudioStream audio;

        /// <summary>
        /// Ancillary data stream instance
        /// </summary>
        private AncillaryDataStream data;

        /// <summary>
        /// Create a new MXF timecode track consumer
        /// </summary>
        /// <param name="container">MXF atom container instance</param>
        /// <param name="picture">Video picture atom writer for the instance</param>
        /// <param name="data">Ancillary data atom writer for the instance</param>
        /// <param name="sound">Audio sound atom writers for each channel of an instance</param>
        /// <param name="clip">Pipeline clip instance</param>
        /// <param name="start">Starting timecode for the consumer</param>
        /// <param name="duration">Expected duration for the consumer</param>
        public MxfAtomWriter(
            MxfAtomContainer container,
            PictureAtomWriter picture,
            AncillaryDataAtomWriter data,
            SoundAtomWriter[] sound,
            Clip clip, 
            TimeCode start, 
            int duration
            ) 
            : base(clip, start, duration)
        {
            this.container = container;
            this.video = new VideoStream(this, picture);
            // Ancillary data is optional, and every later use checks it for null. Video and audio
            // are always created.
            if (data != null)
                this.data = new AncillaryDataStream(this, data);
            // A null sound array fails here, because AudioStream reads its length.
            this.audio = new AudioStream(this, sound);
        }

        /// <summary>
        /// Close all streams discarding all unsaved data
        /// </summary>
        public override void Dispose()
        {
            // Disposing only closes the streams and does not rewrite headers, so the files keep
            // whatever header was written last.
            video.Dispose();
            if (data != null)
                data.Dispose();
            audio.Dispose();
        }

        /// <summary>
        /// Get the MXF container instance
        /// </summary>
        public MxfAtomContainer Container
        {
            get { return container; }
        }

        /// <summary>
        /// Get a video WriteStream instance for the consumer
        /// </summary>
        /// <returns>A WriteStream instance for the consumer</returns>
        protected WriterStream GetVideoWriterStream()
        {
            // Stream creation is left to the container, which receives this writer.
            return container.GetVideoWriterStream(this);
        }

        /// <summary>
        /// Get an ancillary data WriteStream instance for the consumer
        /// </summary>
        /// <returns>A WriteStream instance for the consumer</returns>
        protected WriterStream GetAncillaryDataWriterStream()
        {
            return container.GetAncillaryDataWriterStream(this);
        }

        /// <summary>
        /// Get an audio WriteStream instance for the consumer
        /// </summary>
        /// <param name="channel">Audio channel index</param>
        /// <returns>A WriteStream instance for the audio channel</returns>
        protected WriterStream GetAudioWriterStream(int channel)
        {
            return container.GetAudioWriterStream(this, channel);
        }

        /// <summary>
        /// Get the base file offset (start of body partition) for the video track
        /// </summary>
        public long VideoBaseOffset
        {
            // This is only meaningful after WriteIndex and is zero before it.
            get { return video.BaseOffset; }
        }

        /// <summary>
        /// Get the base file offsets (start of body partitions) for each of the audio channels
        /// </summary>
        public long[] AudioBaseOffsets
        {
            // There is one entry per sound channel, and each entry is zero until WriteIndex sets
            // it.
            get { return audio.BaseOffsets; }
        }

        /// <summary>
        /// Write the timecode for an index header track partition
        /// </summary>
        /// <remarks>
        /// Each of the track substreams is set up here.
        /// </remarks>
        /// <param name="time">timecode</param>
        public override void WriteIndex(TimeCode time)
        {
            // Moving the start forward shortens the expected duration by the frames skipped. For
            // example, at 25 fps with start 10:00:00:00, an expected 250 frames and an index at
            // 10:00:02:00, 50 frames are dropped and 200 remain. A time before the start makes the
            // difference negative and lengthens the duration.
            duration -= (time - start.TotalFrames).TotalFrames;
            // The stream WriteIndex calls below read Start and Duration, so both must be updated
            // first.
            start = time;

            // Every track is set up before media begins, and each track opens its own file here.
            video.WriteIndex(time);
            if (data != null)
                data.WriteIndex(time);
            audio.WriteIndex(time);
        }

        /// <summary>
        /// Begin writing a timecode track's body essence
        /// </summary>
        /// <param name="time">starting timecode</param>
        public override void BeginMedia(TimeCode time)
        {
            video.BeginMedia(time);
            if (data != null)
                data.BeginMedia(time);
            audio.BeginMedia(time);
            // The writer duration is reset after the streams begin and then counts frames passed
            // to WriteMedia.
            duration = 0;
        }

        /// <summary>
        /// Write the next body timecode frame
        /// </summary>
        /// <param name="time">timecode</param>
        public override void WriteMedia(TimeCode time, RtpVideoFrame video, RtpAudioFrame audio, RtpApplicationFrame application)
        {
            // Video and ancillary data receive the same frame pair, so their durations advance
            // together.
            this.video.WriteMedia(time, video, application);
            if (data != null)
                data.WriteMedia(time, video, application);
            this.audio.WriteMedia(time, audio);
            // One count per call, regardless of audio sample counts.
            duration++;
        }

        /// <summary>
        /// Finish writing the timecode track's body and complete the track's substreams
        /// </summary>
        public override void EndMedia()
        {
            // Ancillary data is indexed against the audio sample count as its alternate duration,
            // like video. EndMedia and Close never reset the counters, so both values stay
            // readable after a track has ended.
            if (data != null)
                data.EndMedia(audio.Duration);
            audio.EndMedia(video.Duration);
            // The video header records the audio sample count as its alternate duration, while the
            // audio headers record the video frame count, so each file carries both timelines.
            video.EndMedia(audio.Duration);
        }
    }
}
