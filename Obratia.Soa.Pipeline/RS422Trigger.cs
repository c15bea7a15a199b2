/*
 * Starts and stops a single clip from Sony device messages carried in incoming RTP frames. Service
 * decodes each frame through the engine client: a transport command with identifier 0x02 or 0x65
 * starts a clip named by RequestNameDelegate, and identifier 0x00 ends it. Only one clip is
 * tracked at a time; starting again first stops the current clip, and StopService just forgets it.
 */
namespace Obratia.Soa.Pipeline
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using Media;
    using Net;

    /// <summary>
    /// Defines the behavior of a RS422 trigger
    /// </summary>
    public class RS422Trigger : Trigger
    {
        /// <summary>
        /// The single clip this trigger started, or null when none is tracked.
        /// </summary>
        private Clip clip;

        /// <summary>
        /// Constructs an instance of a sony rs422 trigger.
        /// </summary>
        /// <param name="engine">The trigger engine</param>
        public RS422Trigger(TriggerEngine engine)
            : base(engine)
        {
        }

        /// <summary>
        /// Enables the trigger
        /// </summary>
        public override void StartService()
        {
            Trace.WriteLineIf(Namespace.TraceVerbose, "started", "RS422Trigger.Start");
        }

        /// <summary>
        /// Disables the trigger
        /// </summary>
        public override void StopService()
        {
            Trace.WriteLineIf(Namespace.TraceVerbose, "stopped", "RS422Trigger.Stop");
            // The clip is only forgotten here; it is neither ended nor removed from the engine.
            clip = null;
        }

        /// <summary>
        /// Any tracked clip is stopped before a new one replaces it, so at most one clip is
        /// tracked.
        /// </summary>
        void Start(string name, int duration)
        {
            if (clip != null)
                {
                Stop();
                }

            // Without a name from the delegate, a random file name is used.
            if (string.IsNullOrEmpty(name))
                {
                name = Path.GetRandomFileName();
                }

            // The clip starts one step after the current engine time and runs for the given
            // duration.
            TimeCode start = engine.Time + 1;
            clip = new Clip(engine, start, duration) { Name = name };
            engine.Add(clip);
        }

        void Stop()
        {
            if (clip == null)
            {
                return;
            }
            // Only a clip that is opening or opened is ended and removed. A clip in any other
            // state, such as one still waiting, stays in the engine and is merely dropped from
            // this trigger.
            if ((clip.State == ClipState.Opened) || (clip.State == ClipState.Opening))
            {
                lock (engine)
                {
                    clip.EndWriting();
                    engine.Remove(clip);
                }
            }
            clip = null;
        }

        /// <summary>
        /// Finite state machine driving trigger function
        /// </summary>
        /// <param name="frame">RTP U Bit message</param>
        public override void Service(RtpFrame frame)
        {
            DeviceMessage message = engine.Client.ExtractSonyDevice(frame);
            if (message != null)
            {
                if (message.Type == DeviceMessage.MessageType.TransportCommand)
                {
                    if ((message.Identifier == 0x02)
                        || (message.Identifier == 0x65))
                    {
                        string s = null;
                        if (RequestNameDelegate != null)
                            {
                            RequestNameDelegate(out s);
                            }
                        // Duration is the engine time's Modulus multiplied by 14400 (60 * 60 * 4).
                        Start(s, (this.engine.Time.Modulus * 60 * 60 * 4));
                    }
                    if (message.Identifier == 0x00)
                    {
                        Stop();
                    }
                }
            }
        }

        /// <summary>
        /// Gets the active clip
        /// </summary>
        public Clip Clip
        {
            get { return clip; }
        }
    }
}
