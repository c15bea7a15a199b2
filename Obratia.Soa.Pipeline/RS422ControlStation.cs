using System;
using System.Diagnostics;
using Obratia.Soa.Net;
using Obratia.Soa.Media;

namespace Obratia.Soa.Pipeline
{
    /// <summary>
    /// Implements a control station for a Controlled Player Engine. This is the standard RS422 control station that 
    /// communicates to Rs422 devices like galaxy switchers.
    /// </summary>
    public class RS422ControlStation : ControlStation
    {
        private TimeCode preRollTimePreset;
        private TimeCode inDataPreset;

        /// <summary>
        /// Initializes a new instance of the RS422ControlStation class.
        /// </summary>
        /// <param name="engine">The ControlledPlayoutEngine to attach to.</param>
        public RS422ControlStation(ControlledPlayoutEngine engine)
            : base(engine)
        {
        }

        /// <summary>
        /// Starts the service for control stations. This is called by the engine when started externally.
        /// </summary>
        public override void StartService()
        {
            Trace.WriteLineIf(Namespace.TraceVerbose, "started", "RS422ControlStation.Start");
        }
 
        /// <summary>
        /// Stops the service for this control station. This is called by the engine when stopped externally.
        /// </summary>
        public override void StopService()
        {
            Trace.WriteLineIf(Namespace.TraceVerbose, "stopped", "RS422ControlStation.Stop");
        }
 
        /// <summary>
        /// Converts the Sony range of values to variable shuttle switcher speed value convention. Calculates from the first
        /// data byte of the Sony command.
        /// </summary>
        /// <param name="deviceMessage">Sony control station message.</param>
        /// <returns>Varaible shuttle speed 1 for normal playout speed.</returns>
        private double TapeSpeed(DeviceMessage deviceMessage)
        {
            double speed = deviceMessage[0];

            if (speed == 0)
            {
                return 0;
            }

            return Math.Pow(10, (speed / 32) - 2);
        }

        /// <summary>
        /// Determines whether the device message buffer holds the header and at least the given number of data bytes.
        /// </summary>
        /// <param name="deviceMessage">Sony control station message.</param>
        /// <param name="count">Number of data bytes required after the header.</param>
        /// <returns>True if the buffer is long enough.</returns>
        private static bool HasData(DeviceMessage deviceMessage, int count)
        {
            byte[] buffer = deviceMessage.Message;
            return buffer != null && buffer.Length >= count + 2;
        }

        /// <summary>
        /// Processes RTP frames sent by the master controller to control the engine.
        /// </summary>
        /// <param name="frame">The RTP frame with a frame.Data property containing a proposed device message encapsulated in a byte[].</param>
        /// <returns>A command to execute or null if the frame is not a pending command byte[].</returns>
        public override ControlStationCommand Service(RtpFrame frame)
        {
            DeviceMessage m = this.Engine.Client.ExtractSonyDevice(frame);

            if (m == null || !HasData(m, 0))
            {
                return base.Service(frame);
            }

            if (m.Type == DeviceMessage.MessageType.TransportCommand)
            {
                switch (m.Identifier)
                {
                    case 0: // STOP
                        this.Shuttle(0);
                        break;

                    case 1: // PE (Play Execute)
                        this.Shuttle(1);
                        break;

                    case 0x10: // FF
                        this.Shuttle(2);
                        break;

                    case 0x11: // JOG F (forwards)
                        if (HasData(m, 1))
                        {
                            this.Jog(this.TapeSpeed(m));
                        }

                        break;

                    case 0x13: // VAR F
                        if (HasData(m, 1))
                        {
                            this.Shuttle(this.TapeSpeed(m));
                        }

                        break;

                    case 0x21: // JOG R (reverse)
                        if (HasData(m, 1))
                        {
                            this.Jog(-this.TapeSpeed(m));
                        }

                        break;

                    case 0x20: // REW
                        this.Shuttle(-2);
                        break;

                    case 0x23: // VAR R
                        if (HasData(m, 1))
                        {
                            this.Shuttle(-this.TapeSpeed(m));
                        }

                        break;

                    case 0x30: // PRE ROLL 
                        if (this.inDataPreset != null && this.preRollTimePreset != null)
                        {
                            TimeCode pre = this.inDataPreset - this.preRollTimePreset;
                            this.Jump(null, pre.ToTimeCodeTime(), true);
                        }
                        break;

                    case 0x31: // SET IN DATA
                        // Translates the a time code sent in hex codes in decimal format to a timecode
                        // E. g byte four code 4 and 2 is 0x42 or 0 will translate to 40 as a time code hours field value.
                        if (HasData(m, 4))
                        {
                            TimeCodeTime t = new TimeCodeTime() 
                            {
                                Frames = TimeCode.DecimalToBinary(m[0]),
                                Seconds = TimeCode.DecimalToBinary(m[1]),
                                Minutes = TimeCode.DecimalToBinary(m[2]),
                                Hours = TimeCode.DecimalToBinary(m[3]),
                            };
                            this.Jump(null, t, false);
                        }

                        break;
                }
            }
            else if (m.Type == DeviceMessage.MessageType.PresetCommand)
            {
                switch (m.Identifier)
                {
                    case 0x14: // Set time preset
                        if (HasData(m, 4))
                        {
                            this.inDataPreset = this.Engine.Time.Clone();
                            TimeCode ind = this.inDataPreset;
                            TimeCodeTime ti = new TimeCodeTime()
                            {
                                Frames = TimeCode.DecimalToBinary(m[0]),
                                Seconds = TimeCode.DecimalToBinary(m[1]),
                                Minutes = TimeCode.DecimalToBinary(m[2]),
                                Hours = TimeCode.DecimalToBinary(m[3]),
                            };
                            ind.FromTime(ti);
                        }

                        break;

                    case 0x31: // Set preroll preset
                        if (HasData(m, 4))
                        {
                            this.preRollTimePreset = this.Engine.Time.Clone();
                            TimeCode t = this.preRollTimePreset;
                            TimeCodeTime te = new TimeCodeTime()
                            {
                                Frames = TimeCode.DecimalToBinary(m[0]),
                                Seconds = TimeCode.DecimalToBinary(m[1]),
                                Minutes = TimeCode.DecimalToBinary(m[2]),
                                Hours = TimeCode.DecimalToBinary(m[3]),
                            };
                            t.FromTime(te);
                        }

                        break;
                }
            }
            
            return base.Service(frame);
        }
    }
}
