namespace Obratia.Soa.Pipeline
{
    /// <summary>
    /// Encapsulates the Sony status message. This class provides and interface to the flags returned by this Sony device
    /// message.
    /// </summary>
    public class DeviceStatus
    {
        private DeviceMessage message;
        
        /// <summary>
        /// Creates a new instance of the DeviceStatus class with the given device message. Returns null if the device message 
        /// is not a status message.
        /// </summary>
        /// <param name="message">A device message that represents a status.</param>
        /// <returns>An instance of the DeviceStatus class or null if the message provided is not a status message.</returns>
        public static DeviceStatus Create(DeviceMessage message)
        {
            if (!message.ContainsStatus)
            {
                return null;
            }

            return new DeviceStatus(message);
        }

        /// <summary>
        /// Creates a new instance of the DeviceStatus class with a device message with the ByteCnt set to the given length.
        /// </summary>
        /// <param name="length">The ByteCnt value to create the instance with.</param>
        /// <returns>An instance of the DeviceStatus class.</returns>
        public static DeviceStatus Create(int length)
        {
            DeviceMessage message = new DeviceMessage(DeviceMessage.MessageType.SenseReply, length);
            // The status sense reply's identifier, which Create(DeviceMessage) expects.
            message.Message[1] = 0x20;
            return new DeviceStatus(message);
        }

        /// <summary>
        /// Initializes a new instance of the DeviceStatus class. This class represents the Status message as proposed by Sony.
        /// </summary>
        /// <param name="message">The Status message as formed by the sony standard.</param>
        protected DeviceStatus(DeviceMessage message)
        {
            this.message = message;
        }

        /// <summary>
        /// Gets the device message that forms the status record.
        /// </summary>
        public DeviceMessage Message
        {
            get { return this.message; }
        }

        /// <summary>
        /// Sony status message that indicates the local flag.
        /// </summary>
        public bool Local
        {
            get { return (this.message[0] & (byte)Byte0.Local) != 0; }
            set
            {
                if (value)
                {
                    this.message[0] |= (byte)Byte0.Local;
                }
                else
                {
                    this.message[0] &= (byte)~Byte0.Local;
                }
            }
        }

        /// <summary>
        /// Sony status message that indicates the HardwareError flag.
        /// </summary>
        public bool HardwareError
        {
            get { return (this.message[0] & (byte)Byte0.HardwareError) != 0; }
        }

        /// <summary>
        /// Sony status message that indicates the TapeOut flag.
        /// </summary>
        public bool TapeOut
        {
            get { return (this.message[0] & (byte)Byte0.TapeOut) != 0; }
            set
            {
                if (value)
                {
                    this.message[0] |= (byte)Byte0.TapeOut;
                }
                else
                {
                    this.message[0] &= (byte)~Byte0.TapeOut;
                }
            }
        }

        /// <summary>
        /// Sony status message that indicates the Play flag.
        /// </summary>
        public bool Play
        {
            get { return (this.message[1] & (byte)Byte1.Play) != 0; }
            set
            {
                if (value)
                {
                    this.message[1] |= (byte)Byte1.Play;
                }
                else
                {
                    this.message[1] &= (byte)~Byte1.Play;
                }
            }
        }

        /// <summary>
        /// Sony status message that indicates the FastForward flag.
        /// </summary>
        public bool FastForward
        {
            get { return (this.message[1] & (byte)Byte1.FastForward) != 0; }
        }

        /// <summary>
        /// Sony status message that indicates the Rewind flag.
        /// </summary>
        public bool Rewind
        {
            get { return (this.message[1] & (byte)Byte1.Rewind) != 0; }
        }

        /// <summary>
        /// Sony status message that indicates the Eject flag.
        /// </summary>
        public bool Eject
        {
            get { return (this.message[1] & (byte)Byte1.Eject) != 0; }
        }

        /// <summary>
        /// Sony status message that indicates the Stop flag.
        /// </summary>
        public bool Stop
        {
            get { return (this.message[1] & (byte)Byte1.Stop) != 0; }
            set
            {
                if (value)
                {
                    this.message[1] |= (byte)Byte1.Stop;
                }
                else
                {
                    this.message[1] &= (byte)~Byte1.Stop;
                }
            }
        }

        /// <summary>
        /// Sony status message that indicates the Cued flag.
        /// </summary>
        public bool Cued
        {
            get { return (this.message[2] & (byte)Byte2.CuedUp) != 0; }
            set
            {
                if (value)
                {
                    this.message[2] |= (byte)Byte2.CuedUp;
                }
                else
                {
                    this.message[2] &= (byte)~Byte2.CuedUp;
                }
            }
        }

        /// <summary>
        /// Sony status message that indicates the ServoLock flag.
        /// </summary>
        public bool ServoLock
        {
            get { return (this.message[2] & (byte)Byte2.ServoLock) != 0; }
            set
            {
                if (value)
                {
                    this.message[2] |= (byte)Byte2.ServoLock;
                }
                else
                {
                    this.message[2] &= (byte)~Byte2.ServoLock;
                }
            }
        }

        /// <summary>
        /// Sony status message that indicates the Variable flag.
        /// </summary>
        public bool Variable
        {
            get { return (this.message[2] & (byte)Byte2.Variable) != 0; }
        }

        /// <summary>
        /// Sony status message that indicates the Jog flag.
        /// </summary>
        public bool Jog
        {
            get { return (this.message[2] & (byte)Byte2.Jog) != 0; }
        }

        /// <summary>
        /// Sony status message that indicates the Shuttle flag.
        /// </summary>
        public bool Shuttle
        {
            get { return (this.message[2] & (byte)Byte2.Shuttle) != 0; }
        }

        /// <summary>
        /// Sony status message that indicates the Cueing flag.
        /// </summary>
        public bool Cueing
        {
            get { return (this.message[4] & (byte)Byte4.Cueing) != 0; }
            set
            {
                if (value)
                {
                    this.message[4] |= (byte)Byte4.Cueing;
                }
                else
                {
                    this.message[4] &= (byte)~Byte4.Cueing;
                }
            }
        }

        /// <summary>
        /// Sony status message that indicates the Preroll flag.
        /// </summary>
        public bool Preroll
        {
            get { return (this.message[4] & (byte)Byte4.Preroll) != 0; }
        }

        /// <summary>
        /// Sony status message that indicates the Preview flag.
        /// </summary>
        public bool Preview
        {
            get { return (this.message[4] & (byte)Byte4.Preview) != 0; }
        }

        /// <summary>
        /// Sony status message that indicates the Review flag.
        /// </summary>
        public bool Review
        {
            get { return (this.message[4] & (byte)Byte4.Review) != 0; }
        }

        /// <summary>
        /// Sony status message that indicates the AutoEdit flag.
        /// </summary>
        public bool AutoEdit
        {
            get { return (this.message[4] & (byte)Byte4.AutoEdit) != 0; }
        }

        /// <summary>
        /// Sony status message that indicates the Edit flag.
        /// </summary>
        public bool Edit
        {
            get { return (this.message[4] & (byte)Byte4.Edit) != 0; }
        }

        /// <summary>
        /// Sony status message that indicates the RecordInhibit flag.
        /// </summary>
        public bool RecordInhibit
        {
            get { return (this.message[8] & (byte)Byte8.RecordInhibit) != 0; }
        }

        /// <summary>
        /// Sony status message that indicates the SystemAlarm flag.
        /// </summary>
        public bool SystemAlarm
        {
            get { return (this.message[8] & (byte)Byte8.SystemAlarm) != 0; }
        }

        /// <summary>
        /// Sony status message that indicates the ServoAlarm flag.
        /// </summary>
        public bool ServoAlarm
        {
            get { return (this.message[8] & (byte)Byte8.ServoAlarm) != 0; }
        }

        /// <summary>
        /// Sony status message that indicates the Rs422Disconnected flag.
        /// </summary>
        public bool Rs422Disconnected
        {
            get { return (this.message[10] & (byte)Byte10.RS422) != 0; }
        }

        /// <summary>
        /// Sony status message that indicates the SdiDisconnected flag.
        /// </summary>
        public bool SdiDisconnected
        {
            get { return (this.message[10] & (byte)Byte10.SDI) != 0; }
        }

        /// <summary>
        /// Status flags for byte 0.
        /// </summary>
        [System.Flags]
        public enum Byte0 : byte
        {
            /// <summary>
            /// True if local control disable switch is enabled.
            /// </summary>
            Local = 0x01,

            /// <summary>
            /// If set a hardware error has occured on the control station.
            /// </summary>
            HardwareError = 0x04,

            /// <summary>
            /// True if take switch is activated.
            /// </summary>
            TapeOut = 0x20
        }

        /// <summary>
        /// Status flags for byte 1.
        /// </summary>
        [System.Flags]
        public enum Byte1 : byte
        {
            /// <summary>
            /// True if shuttle speed is positive. Else false.
            /// </summary>
            Play = 0x01,

            /// <summary>
            /// Indicates the record mode is active if supported. If set true.
            /// </summary>
            Record = 0x02,

            /// <summary>
            /// Indicates the shuttle is positive and greater than normal speed. Set to true
            /// if shuttle speed is greater than one.
            /// </summary>
            FastForward = 0x04,

            /// <summary>
            /// Indicates the shuttle is negative. Set to true if the shuttle speed is less 
            /// than zero.
            /// </summary>
            Rewind = 0x08,

            /// <summary>
            /// Indicates eject mode. Not presently supported in the Galaxy.
            /// </summary>
            Eject = 0x10,

            /// <summary>
            /// Indicates stop mode.
            /// </summary>
            Stop = 0x20,

            /// <summary>
            /// Indicates standby mode. Not presently supported in the Galaxy.
            /// </summary>
            Standby = 0x80
        }

        /// <summary>
        /// Status flags for byte 10.
        /// </summary>
        [System.Flags]
        public enum Byte10 : byte
        {
            /// <summary>
            /// Indicates the Bvm is running NTSC.
            /// </summary>
            NTSC = 0x01,
      
            /// <summary>
            /// Indicates the control station is not communicating with the engine via RS422.
            /// </summary>
            RS422 = 0x08,
 
            /// <summary>
            /// Indicates the control station is not operating in the engine via genlock SDI.
            /// </summary>
            SDI = 0x10
       }

        /// <summary>
        /// Status flags for byte 2.
        /// </summary>
        [System.Flags]
        public enum Byte2 : byte
        {
            /// <summary>
            /// True if the CUED UP mode is active.
            /// </summary>
            CuedUp = 0x01,

            /// <summary>
            /// True if still or frame mode is active. Not supported in SOA environment.
            /// </summary>
            Still = 0x02,

            /// <summary>
            /// Indicates play is in reverse mode. Set to true if shuttle is negative. False if shuttle is zero or positive.
            /// </summary>
            Reverse = 0x04,

            /// <summary>
            /// Indicates play is in variable shuttle mode. Set to true if the value of shuttle is not 0, 1, -1, 2, -2.
            /// </summary>
            Variable = 0x08,

            /// <summary>
            /// Indicates play is in jog mode. If jog was requested jog is set to true. Even if the variable jog is
            /// set to exactly 1.00. Makes this flag completely unreliable.
            /// </summary>
            Jog = 0x10,

            /// <summary>
            /// Indicates shuttle mode. If shuttle was requested shuttle is set to true. Even if the variable shuttle is
            /// set to exactly 1.00. Makes this flag completely unreliable.
            /// </summary>
            Shuttle = 0x20,

            /// <summary>
            /// Indicates the time code was interupted during record. This condition is a fatal error in the galaxy, causing 
            /// the system to stop. This condition also makes this mode Undefined in the galaxy hardware.
            /// </summary>
            TSO = 0x40,

            /// <summary>
            /// Indicates the system is in vari-lock mode. Indicates that the system is running at an unstable playout rate.
            /// </summary>
            ServoLock = 0x80
        }

        /// <summary>
        /// Status flags for byte 4.
        /// </summary>
        [System.Flags]
        public enum Byte4 : byte
        {
            /// <summary>
            /// Indicates the CUEING MODE is in effect.
            /// </summary>
            Cueing = 0x01,

            /// <summary>
            /// Indicates the PRE ROLL MODE is in effect.
            /// </summary>
            Preroll = 0x01,
    
            /// <summary>
            /// Indicates the PREVIEW MODE is in effect.
            /// </summary>
            Preview = 0x02,

            /// <summary>
            /// Indicates the AUTO EDIT MODE is in effect.
            /// </summary>
            AutoEdit = 0x04,

            /// <summary>
            /// Indicates the REVIEW MODE is in effect.
            /// </summary>
            Review = 0x08,

            /// <summary>
            /// Indicates the EE (EDIT) MODE is in effect. 
            /// </summary>
            Edit = 0x10,

            /// <summary>
            /// Indicates the Full EE MODE is in effect.
            /// </summary>
            FullEE = 0x40,

            /// <summary>
            /// Indicates the Select EE MODE is in effect.
            /// </summary>
            SelectEE = 0x80
        }

        /// <summary>
        /// Status flags for byte 8.
        /// </summary>
        [System.Flags]
        public enum Byte8 : byte
        {
            /// <summary>
            /// Indicates the DEVICE Protection mode is active.
            /// </summary>
            RecordInhibit = 0x01,
    
            /// <summary>
            /// Indicates a SYSTEM ALARM.
            /// </summary>
            SystemAlarm = 0x02,
                
            /// <summary>
            /// Indicates a DEVICE ALARM.
            /// </summary>
            ServoAlarm = 0x04,
                
            /// <summary>
            /// Indicates the SYSTEM executed the END OF TAPE mode.
            /// </summary>
            EndOfTape = 0x10,
                
            /// <summary>
            /// Indicates the SYSTEM executed the NEAR END OF TAPE mode.
            /// </summary>
            NearEndOfTape = 0x20,
        }
    }
}
