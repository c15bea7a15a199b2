using System;

namespace Obratia.Soa.Pipeline
{
    /// <summary>
    /// Encapsulates Sony RS422 control station messages. This class provides methods to read and write messages acording 
    /// to the Sony RS422 protocol.
    /// </summary>
    public class DeviceMessage
    {
        private byte[] buffer;

        /// <summary>
        /// Initializes a new instance of the DeviceMessage class with the encapsulated byte[] buffer provided.
        /// </summary>
        /// <param name="buffer">The raw message bytes.</param>
        public DeviceMessage(byte[] buffer)
        {
            this.buffer = buffer;
        }

        /// <summary>
        /// Creates a device message with the provided length for sizing the byte[] contained in the buffer.
        /// </summary>
        /// <param name="type">The message type for the device message being instantiated.</param>
        /// <param name="length">The amount of pad data to include in the messages byte[].</param>
        public DeviceMessage(MessageType type, int length)
        {
            this.buffer = new byte[length + 2];
            this.buffer[0] = (byte)(((byte)type << 4) | (length & 0xf));
        }
         
        /// <summary>
        /// Gets an extract of the mesasge from the buffer.
        /// </summary>
        public byte[] Message
        {
            get { return this.buffer; }
        }

        /// <summary>
        /// Returns a value from the data field of the buffer value while stripping for the Sony extract
        /// buffer[0] and buffer[1] from the indexing. E. g. this[0] is the fist byte after buffer[1], the 
        /// first message specific byte.
        /// </summary>
        /// <param name="index">The index from the Sony message definitions, after byte[1].</param>
        public byte this[int index]
        {
            get
            {
                return this.buffer[index + 2];
            }

            set
            {
                this.buffer[index + 2] = value;
            }
        }

        /// <summary>
        /// Gets the device message type.
        /// </summary>
        public MessageType Type
        {
            get
            {
                return (MessageType)((this.buffer[0] & 0xf0) >> 4);
            }
        }

        /// <summary>
        /// Returns the number of the bytes in the data field of the message.  
        /// </summary>
        public int DataCount
        {
            get
            {
                return this.buffer[0] & 0xf;
            }
        }

        /// <summary>
        /// Gets the message identifier.
        /// </summary>
        public byte Identifier
        {
            get
            {
                return this.buffer[1];
            }
        }
         
        /// <summary>
        /// Determined whether this message is an ACK communica reply message.
        /// </summary>
        public bool ContainsAck
        {
            get
            {
                if (this.Type != MessageType.SystemReply)
                {
                    return false;
                }

                if (this.Identifier != 0x01)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Determined whether this message is an NAK communica reply message.
        /// </summary>
        public bool ContainsNak
        {
            get
            {
                if (this.Type != MessageType.SystemReply)
                {
                    return false;
                }

                if (this.Identifier != 0x12)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Determined if the buffer is a status message.
        /// </summary>
        public bool ContainsStatus
        {
            get
            {
                if (this.Type != MessageType.SenseReply)
                {
                    return false;
                }

                if (this.Identifier != 0x20)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// When a DigitalAudioEditMode is transmitted by a 9000 series controller this flag indicates whether or not embedded channel 1 (audio left) is assembled or inserted.
        /// </summary>
        [Flags]
        public enum EditFlags : byte
        {
            /// <summary>
            /// No assemble or insert in embedded audio.
            /// </summary>
            None,

            /// <summary>
            /// Assemble or insert channel left (channel 1).
            /// </summary>
            DigitalAudio1 = 0x01,

            /// <summary>
            /// Assemble or insert channel right (channel 2).
            /// </summary>
            DigitalAudio2 = 0x02,

            /// <summary>
            /// Assemble or insert channel 3.
            /// </summary>
            DigitalAudio3 = 0x04,

            /// <summary>
            /// Assemble or insert channel 4.
            /// </summary>
            DigitalAudio4 = 0x08,
        }

        /// <summary>
        /// Indicates which tracks are to be assemble or inserted by a 9000 series controller.
        /// </summary>
        [Flags]
        public enum EditMode : byte
        {
            /// <summary>
            /// No assemble or insert track is specified.
            /// </summary>
            None,

            /// <summary>
            /// Insert or assemble analog audio track 1.
            /// </summary>
            Audio1 = 0x01,

            /// <summary>
            /// Insert or assemble analog audio track 2.
            /// </summary>
            Audio2 = 0x02,

            /// <summary>
            /// Insert or assemble time code track.
            /// </summary>
            TimeCode = 0x04,

            /// <summary>
            /// Insert or assemble video track.
            /// </summary>
            Video = 0x10,

            /// <summary>
            /// Insert or assemble video tracks and audio track 1.
            /// </summary>
            Assemble = 0x20,

            /// <summary>
            /// Insert video tracks and channel 1, AIVA, audio.
            /// </summary>
            Insert = 0x40,

            /// <summary>
            /// Insert video tracks and analog audio track 1.
            /// </summary>
            InsertA1 = Insert | Audio1,

            /// <summary>
            /// Insert video tracks and analog audio track 2.
            /// </summary>
            InsertA2 = Insert | Audio2,

            /// <summary>
            /// Insert video tracks and analog audio tracks 1 and 2.
            /// </summary>
            InsertA12 = Insert | Audio1 | Audio2,

            /// <summary>
            /// Insert the video track.
            /// </summary>
            InsertV1 = Insert | Video,

            /// <summary>
            /// Insert the video track and analog audio tracks 1 and 2.
            /// </summary>
            InsertV12 = Insert | Video | Audio1 | Audio2
        }

        /// <summary>
        /// Identifies the classifications of Sony device control messages.
        /// </summary>
        public enum MessageType
        {
            /// <summary>
            /// Standard and Super Set Protocols.
            /// </summary>
            SystemCommand = 0x0,

            /// <summary>
            /// Standard and Super Set Protocols.
            /// </summary>
            SystemReply = 0x1,

            /// <summary>
            /// Standard Protocol.
            /// </summary>
            TransportCommand = 0x2,

            /// <summary>
            /// Super Set Protocol Level I.
            /// </summary>
            PresetCommand = 0x4,
            
            /// <summary>
            /// Standard and Super Set Protocol.
            /// </summary>
            SenseCommand = 0x6,
            
            /// <summary>
            /// Standard and Super Set Protocol.
            /// </summary>
            SenseReply = 0x7
        }
    }
}
