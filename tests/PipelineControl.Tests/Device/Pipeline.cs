using System;
using System.IO;
using System.Net;
using System.Threading;
using Obratia.Soa.Media;
using Obratia.Soa.Pipeline;
using PipelineDevice;

namespace PipelineControl.Tests.Engines
{
    /// <summary>
    /// The device stand-in (stubs/PipelineDevice) on 127.0.0.1, a tape at 01:00:00:00 playing DV 25 at
    /// 625/25 with two channels of 16-bit audio (or the format given), and the presentation that points
    /// the engines at it; Folder is a fresh storage folder for the clips.
    /// </summary>
    internal sealed class Pipeline : IDisposable
    {
        public readonly Device Device;
        public readonly Presentation Presentation;
        public readonly string Folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "pipeline-" + Guid.NewGuid().ToString("N"));

        public Pipeline(Format format = null, VideoFormat video = VideoFormat.DvPal)
        {
            format = format ?? new Format { FrameSize = 144000, Clock = 25, Duration = 1, Modulus = 25, Drop = false };
            Device = new Device(format, format.FromDigits(1, 0, 0, 0));
            Device.Start(IPAddress.Loopback, 0, -1);
            Presentation = new Presentation
            {
                Host = "127.0.0.1:" + Device.RtspPort,
                Pipeline = Device.Name,
                TimeBase = TimeBase.Device,
                VideoFormat = video,
                HorizontalResolution = HorizontalResolution.C720,
                VerticalResolution = VerticalResolution.i576,
                FrameRate = 25,
                AudioFormat = AudioFormat.Twos,
                Channels = format.Channels,
            };
            Directory.CreateDirectory(Folder);
        }

        /// <summary>Waits up to ten seconds for the condition.</summary>
        public static bool Wait(Func<bool> condition)
        {
            for (int i = 0; i < 200 && !condition(); i++)
                Thread.Sleep(50);
            return condition();
        }

        public void Dispose()
        {
            Device.Dispose();
            try
            {
                Directory.Delete(Folder, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
