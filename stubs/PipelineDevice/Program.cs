// Stand-in for the Pipeline capture/playout device, written from the client code: not a rebuilt device.
// This file is its console start (README "Stand-ins"): mono PipelineDevice.exe [options].
using System;
using System.Net;
using System.Threading;

namespace PipelineDevice
{
    public static class Program
    {
        /// <summary>
        /// Options: --address A (127.0.0.1), --rtsp P (554), --http P (80; -1 for none), --name N
        /// (pipeline), --mdns A (answer multicast DNS on the interface of this machine's address A),
        /// --video dv|plain|jpeg, --size BYTES, --picture WxH, --rate CLOCK/DURATION,
        /// --modulus M, --non-drop, --channels C, --sample-size BYTES, --start HH:MM:SS:FF (01:00:00:00).
        /// Runs until the process is stopped.
        /// </summary>
        public static int Main(string[] args)
        {
            Format format = new Format();
            string address = "127.0.0.1", name = "pipeline", start = "01:00:00:00", mdns = null;
            int rtsp = 554, http = 80;
            for (int i = 0; i < args.Length; i++)
            {
                string option = args[i];
                if (option == "--non-drop")
                {
                    format.Drop = false;
                    continue;
                }
                string value = args[++i];
                switch (option)
                {
                    case "--address": address = value; break;
                    case "--rtsp": rtsp = Int32.Parse(value); break;
                    case "--http": http = Int32.Parse(value); break;
                    case "--name": name = value; break;
                    case "--mdns": mdns = value; break;
                    case "--video": format.Video = value; break;
                    case "--size": format.FrameSize = Int32.Parse(value); break;
                    case "--picture": format.Width = Int32.Parse(value.Split('x')[0]); format.Height = Int32.Parse(value.Split('x')[1]); break;
                    case "--rate": format.Clock = Int64.Parse(value.Split('/')[0]); format.Duration = Int64.Parse(value.Split('/')[1]); break;
                    case "--modulus": format.Modulus = Int32.Parse(value); break;
                    case "--channels": format.Channels = Int32.Parse(value); break;
                    case "--sample-size": format.SampleSize = Int32.Parse(value); break;
                    case "--start": start = value; break;
                    default: Console.Error.WriteLine("unknown option " + option); return 2;
                }
            }
            string[] digits = start.Split(':', ';');
            Device device = new Device(format, format.FromDigits(Int32.Parse(digits[0]), Int32.Parse(digits[1]), Int32.Parse(digits[2]), Int32.Parse(digits[3])));
            device.Name = name;
            device.Start(IPAddress.Parse(address), rtsp, http);
            if (mdns != null)
                device.AnswerMulticastDns(IPAddress.Parse(mdns));
            Console.WriteLine("Pipeline stand-in '{0}': RTSP rtsp://{1}:{2}/{0}, HTTP {3}", name, address, device.RtspPort, http < 0 ? "none" : "http://" + address + ":" + device.HttpPort + "/command.cgi?x-txt");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
