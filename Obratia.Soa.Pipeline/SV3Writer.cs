/*
 * Writes a clip as four files. The vid file holds video and audio frames in arrival order, the vcc
 * control file holds a header and timecode discontinuities, the vfi file indexes video frame
 * offsets, and the vpi file indexes audio packets. Calls must come in order: WriteIndex opens the
 * streams and writers, BeginMedia writes a first header, WriteMedia runs once per frame, and
 * EndMedia rewrites the header with final counts and closes the writers. The nested track classes
 * count frames and hand data back to the Write overloads, which log an index entry before each
 * frame reaches the vid file.
 */
using System;

using Obratia.Soa.Media;
using Obratia.Soa.Media.SV3;
using Obratia.Soa.Net;

namespace Obratia.Soa.Pipeline
{
    /// <summary>
    /// <para>Writer for SV3 container.</para>
    /// <para>Must provide overrides for setting up streams and writing file headers.</para>
    /// </summary>
    public class SV3Writer
       : Writer
    {
        /// <summary>
        /// Per-track counter: duration is the number of frames written since BeginMedia. None of
        /// the subclasses here use the EndMedia argument.
        /// </summary>
        protected abstract class Stream
        {
            protected SV3Writer writer;
            protected long duration;

            public Stream(SV3Writer writer)
            {
                this.writer = writer;
                this.duration = 0;
            }

            public SV3Writer Writer
            {
                get
                {
                    return writer;
                }
            }

            public long Duration
            {
                get
                {
                    return duration;
                }
            }

            public abstract void WriteIndex(TimeCode time);
            public abstract void BeginMedia(TimeCode time);
            public abstract void EndMedia(long duration);
        }

        protected class VideoCacheControlStream
            : Stream, IDisposable
        {
            public VideoCacheControlStream(SV3Writer writer)
                : base(writer)
            {
            }

            public void Dispose()
            {
            }

            public override void WriteIndex(TimeCode time)
            {
            }

            public override void BeginMedia(TimeCode time)
            {
                duration = 0;
            }

            public void WriteMedia(TimeCode time, RtpFrame video, RtpApplicationFrame application)
            {
            }

            public override void EndMedia(long duration)
            {
            }
        }

        protected class VideoStream
            : Stream, IDisposable
        {
            public VideoStream(SV3Writer writer)
                : base(writer)
            {
            }

            public void Dispose()
            {
            }

            public override void WriteIndex(TimeCode time)
            {
            }

            public override void BeginMedia(TimeCode time)
            {
                duration = 0;
            }

            public void WriteMedia(TimeCode time, RtpFrame video,
                RtpApplicationFrame application)
            {
                // One increment per call; EndMedia copies this into the header as the frame count.
                duration++;

                var videoFrame = new VideoFrame(video.Buffer, video.Length);
                writer.Write(videoFrame);
            }

            public override void EndMedia(long duration)
            {
            }
        }

        protected class AudioStream
            : Stream, IDisposable
        {
            /// <summary>
            /// Running total of PCM samples since BeginMedia. The writer reads it to work out where
            /// each packet starts.
            /// </summary>
            private long samples;

            public AudioStream(SV3Writer writer)
                : base(writer)
            {
            }

            public void Dispose()
            {
            }

            public override void WriteIndex(TimeCode time)
            {
            }

            public override void BeginMedia(TimeCode time)
            {
                duration = 0;
                samples = 0;
            }

            public void WriteMedia(TimeCode time, RtpFrame frame)
            {
                if (frame.MediaType != SdpMediaType.Audio)
                {
                    throw new ArgumentException("Expecting audio frame.");
                }

                WriteFrame(time, frame as PcmAudioFrame);
            }

            /// <summary>
            /// The totals are updated before writer.Write is called, so Write sees Samples already
            /// including this frame.
            /// </summary>
            public void WriteFrame(TimeCode time, PcmAudioFrame frame)
            {
                duration++;
                samples += frame.Samples;

                var audioFrame = new AudioFrame(frame.Buffer, frame.Length);
                writer.Write(audioFrame, frame.Samples);
            }

            public override void EndMedia(long duration)
            {
            }

            public long Samples
            {
                get
                {
                    return samples;
                }
            }
        }

        protected class TimecodeStream
            : Stream, IDisposable
        {
            /// <summary>
            /// Timecode of the last frame seen, seeded by BeginMedia.
            /// </summary>
            private TimeCode time;

            public TimecodeStream(SV3Writer writer)
                : base(writer)
            {
            }

            public void Dispose()
            {
            }

            public override void WriteIndex(TimeCode time)
            {
            }

            public override void BeginMedia(TimeCode time)
            {
                this.duration = 0;
                this.time = time;
            }

            /// <summary>
            /// Records a discontinuity, keyed by frame index, whenever a frame's time is not one
            /// past the previous one. Example: BeginMedia(100) followed by frames 100, 101, 102 and
            /// 105 records entries at index 0 (100 is not 101) and at index 3 (105 is not 103).
            /// </summary>
            public void WriteMedia(TimeCode time)
            {
                if (time != (this.time + 1))
                {
                    var timecodeDiscontinuity = new TimecodeDiscontinuity((uint)duration, time);
                    writer.Write(timecodeDiscontinuity);
                }

                this.time = time;
                duration++;
            }

            public override void EndMedia (long duration)
	        {
	        }
        }

        private SV3Container container;

        /// <summary>
        /// Output streams from the container, all null until WriteIndex runs.
        /// </summary>
        protected WriterStream vidCacheStream;
        protected WriterStream vidCacheControlStream;
        protected WriterStream vidCacheFrameIndexStream;
        protected WriterStream vidCachePacketIndexStream;

        protected VideoCacheWriter vidCacheWriter;
        protected VideoCacheControlWriter vidCacheControlWriter;
        protected VideoCacheFrameIndexWriter vidCacheFrameIndexWriter;
        protected VideoCachePacketIndexWriter vidCachePacketIndexWriter;

        private VideoStream video;
        private AudioStream audio;
        private TimecodeStream timecode;

        public SV3Writer(SV3Container container, Clip clip, TimeCode start, int duration)
            : base(clip, start, duration)
        {

            this.container = container;
        }

        public override void Dispose()
        {
            video.Dispose();
            audio.Dispose();
        }

        public SV3Container Container
        {
            get
            {
                return container;
            }
        }

        /// <summary>
        /// opens the output streams and writers and moves the start to the given time
        /// </summary>
        public override void WriteIndex(TimeCode time)
        {
            vidCacheStream = container.GetVidCacheWriterStream(this);

            vidCacheWriter = new VideoCacheWriter(vidCacheStream);

            vidCacheControlStream = container.GetVidCacheControlWriterStream(this);
            EventWriterStream = vidCacheControlStream;
            clip.AddMediaFilePath(vidCacheControlStream.Path);

            vidCacheControlWriter = new VideoCacheControlWriter(vidCacheControlStream);

            vidCacheFrameIndexStream = container.GetVidCacheFrameIndexWriterStream(this);
            clip.AddMediaFilePath(vidCacheFrameIndexStream.Path);

            vidCacheFrameIndexWriter = new VideoCacheFrameIndexWriter(vidCacheFrameIndexStream);

            vidCachePacketIndexStream = container.GetVidCachePacketIndexWriterStream(this);
            clip.AddMediaFilePath(vidCachePacketIndexStream.Path);

            vidCachePacketIndexWriter = new VideoCachePacketIndexWriter(vidCachePacketIndexStream);

            video = new VideoStream(this);
            audio = new AudioStream(this);
            timecode = new TimecodeStream(this);

            // Shrinks the planned duration by the frames between the old start and time. Example:
            // duration 500 with start at frame 100 and time at frame 110 leaves 490.
            duration -= (time - start.TotalFrames).TotalFrames;
            start = time;

            video.WriteIndex(time);
            audio.WriteIndex(time);
            timecode.WriteIndex(time);
        }

        /// <summary>
        /// writes the header and begins writing media (after call to WriteIndex)
        /// </summary>
        public override void BeginMedia(TimeCode time)
        {
            video.BeginMedia(time);
            audio.BeginMedia(time);
            timecode.BeginMedia(time);

            // duration is reset here and then counts frames in WriteMedia, replacing the planned
            // length adjusted in WriteIndex.
            duration = 0;
            Presentation presentation = Clip.Engine.Presentation;

            // This first header carries dimensions and the audio rate. EndMedia fills in the frame
            // and sample counts and writes the header again.
            vidCacheControlWriter.Header.FrameHeight = (ushort)presentation.DisplayHeight;
            vidCacheControlWriter.Header.FrameWidth = (ushort)presentation.DisplayWidth;
            vidCacheControlWriter.Header.AudioRate = (uint)presentation.SampleRate;

            // The rate is scaled by 100 and truncated to pick a code; for example, 25 fps gives
            // 2500 and code 3. A rate that matches no case leaves FrameRateCode at whatever the
            // header already held.
            switch ((int)(presentation.FrameRate * 100.0))
            {
                case 2997:
                    vidCacheControlWriter.Header.FrameRateCode = 4;
                    break;
                case 2398:
                    vidCacheControlWriter.Header.FrameRateCode = 1;
                    break;
                case 2400:
                    vidCacheControlWriter.Header.FrameRateCode = 2;
                    break;
                case 2500:
                    vidCacheControlWriter.Header.FrameRateCode = 3;
                    break;
                case 3000:
                    vidCacheControlWriter.Header.FrameRateCode = 5;
                    break;
            }

            vidCacheControlWriter.WriteHeader();

            vidCacheWriter.BeginWrite();
            vidCacheFrameIndexWriter.BeginWrite();
            vidCachePacketIndexWriter.BeginWrite();
        }

        /// <summary>
        /// All three tracks share the same tick, so each call is one video frame, one audio packet
        /// and one timecode step.
        /// </summary>
        public override void WriteMedia(TimeCode time, RtpVideoFrame video, RtpAudioFrame audio, RtpApplicationFrame application)
        {
            this.video.WriteMedia(time, video, application);
            this.audio.WriteMedia(time, audio);
            this.timecode.WriteMedia(time);

            duration++;

            // Only the vid and vcc streams are committed per frame, each at its current position;
            // the two index streams are not committed here.
            vidCacheStream.Commit(vidCacheStream.Position);
            vidCacheControlStream.Commit(vidCacheControlStream.Position);
        }

        public override void EndMedia()
        {
            video.EndMedia(video.Duration);
            audio.EndMedia(audio.Duration);
            timecode.EndMedia(timecode.Duration);

            // The counts come from the track objects, not from the writer's own duration.
            vidCacheControlWriter.Header.NumFrames = (uint)video.Duration;
            vidCacheControlWriter.Header.NumAudioPackets = (uint)audio.Duration;
            vidCacheControlWriter.Header.NumAudioSamples = (uint)audio.Samples;

            vidCacheControlWriter.WriteHeader();

            vidCacheControlWriter.Close();
            vidCacheWriter.Close();
            vidCacheFrameIndexWriter.Close();
            vidCachePacketIndexWriter.Close();
        }
 
        public void Write(TimecodeDiscontinuity timecodeDiscontinuity)
        {
            vidCacheControlWriter.WriteTimecodeDiscontinuity(timecodeDiscontinuity);
        }

        public void Write(VideoFrame videoFrame)
        {
            // The offset is taken before WriteFrame moves the stream, so it points 4 bytes past
            // the start of this frame in the vid file.
            vidCacheFrameIndexWriter.WriteFrame((ulong)(vidCacheStream.Position + 4));
            vidCacheWriter.WriteFrame(videoFrame);
        }

        public void Write(AudioFrame audioFrame, int samples)
        {
            // The start sample is the running total minus this packet, because AudioStream has
            // already added it. Example: 3200 samples before and a 1600-sample packet give Samples
            // 4800, start 3200 and count 1600. The offset is 8 bytes past the packet's start.
            VpiEntry vpiEntry = new VpiEntry((ulong)(vidCacheStream.Position + 8),
                                  (uint)(audio.Samples - samples),(uint) samples);
            vidCachePacketIndexWriter.Write(vpiEntry);
            vidCacheWriter.WriteFrame(audioFrame);
        }
    }
}
