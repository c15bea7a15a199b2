using System;
using System.Collections.Generic;
using System.IO;
using ByteOrder = Obratia.Soa.IO.ByteOrder;
using Obratia.Soa.Media;
using Obratia.Soa.Net;
using Obratia.Soa.Pipeline;

namespace PipelineControl.Tests.Pipeline
{
    /// <summary>
    /// Writes clips through a container as a capture engine does (Clip.BeginWriting, WriteMedia,
    /// EndWriting) on frames made here, and reads them back as playout does.
    /// </summary>
    sealed class ClipFiles : IDisposable
    {
        public readonly string Directory = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        public readonly TriggerEngine Engine = new TriggerEngine();
        public readonly List<Exception> Errors = new List<Exception>();

        /// <summary>
        /// Frame count of the first clip's start, from which the audio cadence counts.
        /// </summary>
        public int First;

        public ClipFiles(Container container, Presentation presentation)
        {
            System.IO.Directory.CreateDirectory(Directory);
            container.Path = Directory;
            Engine.Presentation = presentation;
            Engine.Container = container;
            Engine.SessionEvent += (s, e) =>
            {
                if (e is ClipErrorEventArgs) Errors.Add((e as ClipErrorEventArgs).Exception);
                if (e is WriterErrorEventArgs) Errors.Add((e as WriterErrorEventArgs).Exception);
            };
        }

        public static Presentation Presentation(VideoFormat format, HorizontalResolution h, VerticalResolution v, double rate)
        {
            return new Presentation { VideoFormat = format, HorizontalResolution = h, VerticalResolution = v, FrameRate = rate, AudioFormat = AudioFormat.Twos, Channels = 2 };
        }

        /// <summary>
        /// Writes frames whose bytes start with their index (of a clip of the given duration, or of
        /// those frames) and returns the clip.
        /// </summary>
        public Clip Write(string name, TimeCode start, int frames, int duration = 0)
        {
            Clip clip = new Clip(Engine, start, duration > 0 ? duration : frames) { Name = name };
            First = start.TotalFrames;
            clip.Path = Path.Combine(Directory, name + "." + Engine.Container.Extension);
            Presentation p = Engine.Presentation;
            RtpProfile video = Engine.Container.GetVideoProfile(p), audio = Engine.Container.GetAudioProfile(p), application = Engine.Container.GetApplicationProfile(p);
            clip.BeginWriting(start);
            for (int i = 0; i < frames; i++)
            {
                RtpVideoFrame v = (RtpVideoFrame)Frame(video, Engine.Container.GetFrameSize(p), i);
                v.Buffer[1] = 0x07;
                PcmAudioFrame a = (PcmAudioFrame)Frame(audio, Samples(i) * p.Channels * p.SampleSize, i);
                a.Samples = Samples(i);
                Parser parser = new Parser();
                parser.Atoms.Add(new ClosedCaptionAtom(ByteOrder.BigEndian, 0x94, 0x2c, 0x80, 0x80));
                byte[] atoms = parser.Write(Atom.Signature);
                RtpFrame d = Frame(application, atoms.Length, 0);
                atoms.CopyTo(d.Buffer, 0);
                clip.WriteMedia(start + i, v, a, (RtpApplicationFrame)d);
            }
            clip.EndWriting(start + frames);
            return clip;
        }

        /// <summary>
        /// Samples of a frame in the 1000/1001 rates' cadence (1602, 1601, 1602, 1601, 1602 at
        /// 29.97).
        /// </summary>
        int Samples(long frame)
        {
            return (int)(Engine.Presentation.FramesToSamples((int)frame + 1) - Engine.Presentation.FramesToSamples((int)frame));
        }

        /// <summary>
        /// Reads frames from the clip's start and gives the first byte of each video frame and the
        /// first byte of each audio frame.
        /// </summary>
        public int[][] Read(Clip clip, int frames)
        {
            clip.BeginReading(clip.Start);
            int[][] read = Read(null, clip, clip.Start, frames);
            clip.EndReading(clip.Start + frames);
            return read;
        }

        /// <summary>
        /// Reads with a reader that began at the given time.
        /// </summary>
        public int[][] Read(Reader reader, TimeCode start, int frames)
        {
            int[][] read = Read(reader, null, start, frames);
            reader.EndMedia();
            return read;
        }

        int[][] Read(Reader reader, Clip clip, TimeCode start, int frames)
        {
            Presentation p = Engine.Presentation;
            RtpProfile video = Engine.Container.GetVideoProfile(p), audio = Engine.Container.GetAudioProfile(p), application = Engine.Container.GetApplicationProfile(p);
            int[][] read = { new int[frames], new int[frames] };
            for (int i = 0; i < frames; i++)
            {
                RtpVideoFrame v = (RtpVideoFrame)Frame(video, 0, 0xff);
                PcmAudioFrame a = (PcmAudioFrame)Frame(audio, 0, 0xff);
                a.Samples = Samples(start.TotalFrames + i - First);
                RtpApplicationFrame d = (RtpApplicationFrame)Frame(application, 0, 0);
                if (clip != null)
                    clip.ReadMedia(start + i, v, a, d);
                else
                    reader.ReadMedia(start + i, v, a, d);
                read[0][i] = v.Length > 0 ? v.Buffer[0] : -1;
                read[1][i] = a.Length > 0 ? a.Buffer[0] : -1;
            }
            return read;
        }

        static RtpFrame Frame(RtpProfile profile, int length, int value)
        {
            RtpFrame frame = RtpFrame.Acquire(profile);
            frame.Length = length;
            for (int i = 0; i < frame.Buffer.Length; i++)
                frame.Buffer[i] = (byte)value;
            return frame;
        }

        public void Dispose()
        {
            try { System.IO.Directory.Delete(Directory, true); } catch (IOException) { }
        }
    }
}
