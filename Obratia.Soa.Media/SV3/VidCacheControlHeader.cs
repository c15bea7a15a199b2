/*
 * Defines the fixed binary records of the SV3 video cache: a control header, timecode
 * discontinuity entries, and tagged audio and video frame blocks. Each type serialises itself
 * field by field through the project BinaryWriter it is given, so byte order comes from that
 * writer; the SV3 writer classes create theirs big-endian. The header writes its own signature,
 * while the other static signatures are written once by the separate cache writers at the start of
 * their streams. TimecodeDiscontinuity and Frame can also be read back, but the header is only
 * written.
 */
using System;
using System.IO;

using Obratia.Soa.IO;

using BinaryReader = Obratia.Soa.IO.BinaryReader;
using BinaryWriter = Obratia.Soa.IO.BinaryWriter;

namespace Obratia.Soa.Media.SV3
{
    public class VidCacheControlHeader
    {
        public static byte[] Signature = { 0x53, 0x53, 0x53, 0x56, 0x49, 0x44, 0x43, 0x32 };

        ushort frameWidth;
        ushort frameHeight;
        UInt32 frameRateCode;
        /// <summary>
        /// Defaults to MotionJPEG, so a header whose codec is never set still writes that value.
        /// </summary>
        VideoCodec videoCodec = VideoCodec.MotionJPEG;
        UInt32 numFrames;
        UInt32 audioRate;
        UInt32 numAudioSamples;
        UInt32 numAudioPackets;
        Int32 videoStartOffset;
        Int32 videoEndOffset;
        Int32 numTimecodes;

        public ushort FrameWidth { get { return frameWidth; } set { frameWidth = value; } }
        public ushort FrameHeight { get { return frameHeight; } set { frameHeight = value; } }
        public UInt32 FrameRateCode { get { return frameRateCode; } set { frameRateCode = value; } }
        public UInt32 NumFrames { get { return numFrames; } set { numFrames = value; } }
        public VideoCodec VideoCodec { get { return videoCodec; } set { videoCodec = value; } }
        public UInt32 AudioRate { get { return audioRate; } set { audioRate = value; } }
        public UInt32 NumAudioSamples { get { return numAudioSamples; } set { numAudioSamples = value; } }
        public UInt32 NumAudioPackets { get { return numAudioPackets; } set { numAudioPackets = value; } }
        public Int32 VideoStartOffset { get { return videoStartOffset; } set { videoStartOffset = value; } }
        public Int32 VideoEndOffset { get { return videoEndOffset; } set { videoEndOffset = value; } }
        public Int32 NumTimecodes { get { return numTimecodes; } set { numTimecodes = value; } }

        /// <summary>
        /// Writes the 8 signature bytes and then the fields, in an order that differs from the
        /// declaration order: the codec comes after NumFrames, as a 4-byte unsigned value. The
        /// fields take 2 + 2 + 9 × 4 = 40 bytes, so the header has a fixed size and can be
        /// rewritten in place.
        /// </summary>
        public virtual void Write(BinaryWriter writer)
        {
            writer.Write(Signature);
            writer.Write(frameWidth);
            writer.Write(frameHeight);
            writer.Write(frameRateCode);
            writer.Write(numFrames);
            writer.Write((UInt32) videoCodec);
            writer.Write(audioRate);
            writer.Write(numAudioSamples);
            writer.Write(numAudioPackets);
            writer.Write(videoStartOffset);
            writer.Write(videoEndOffset);
            writer.Write(numTimecodes);
        }
    }

    /// <summary>
    /// Serialises as a 4-byte frame index followed by one byte each for hours, minutes, seconds and
    /// frames, which is 8 bytes per entry.
    /// </summary>
    public class TimecodeDiscontinuity
    {
        UInt32 frameIndex;
        byte hours;
        byte minutes;
        byte seconds;
        byte frames;

        /// <summary>
        /// The four timecode parts are copied into byte fields, so later changes to the TimeCode do
        /// not affect this record.
        /// </summary>
        public TimecodeDiscontinuity(UInt32 frameIndex, TimeCode timecode)
        {
            this.frameIndex = frameIndex;
            this.hours = timecode.Hours;
            this.minutes = timecode.Minutes;
            this.seconds = timecode.Seconds;
            this.frames = timecode.Frames;
        }

        /// <summary>
        /// Reads the same 8-byte layout that Write produces, replacing the values given to the
        /// constructor.
        /// </summary>
        public virtual void Read(BinaryReader reader)
        {
            frameIndex = reader.ReadUInt32();
            hours = reader.ReadByte();
            minutes = reader.ReadByte();
            seconds = reader.ReadByte();
            frames = reader.ReadByte();
        }

        public virtual void Write(BinaryWriter writer)
        {
            writer.Write(frameIndex);
            writer.Write(hours);
            writer.Write(minutes);
            writer.Write(seconds);
            writer.Write(frames);
        }
    }

    /// <summary>
    /// Each block is a 4-byte tag supplied by the subclass, a 4-byte signed length and then length
    /// payload bytes taken from buffer.
    /// </summary>
    public abstract class Frame
    {
        public static byte[] Signature = { 0x53, 0x53, 0x53, 0x56, 0x49, 0x44, 0x45, 0x4F };

        private int length;
        private byte[] buffer;

        public abstract UInt32 Tag { get; }

        public Frame()
        {
            this.buffer = null;
        }

        public Frame(byte[] buffer, int length)
        {
            this.length = length;
            this.buffer = buffer;
        }

        public int Length { get { return length; } }
        public byte[] Buffer { get { return buffer; } }

        /// <summary>
        /// The size is 4 tag bytes, plus 4 length bytes, plus the payload, so a 1000-byte payload
        /// occupies 1008 bytes.
        /// </summary>
        public virtual int SizeOf()
        {
            int size = 4;
            size += 4;
            size += length;
            return size;
        }

        public virtual void Read(BinaryReader reader)
        {
            // The stored tag is consumed and discarded, so the frame keeps the Tag of its
            // subclass.
            UInt32 tag = reader.ReadUInt32();
            length = reader.ReadInt32();
            if (length < 0)
            {
                throw new InvalidDataException();
            }
            // The initial capacity is capped at 64 KiB so that a large declared length does not
            // reserve memory before any bytes arrive; each pass of the loop then reads at most 64
            // KiB.
            MemoryStream block = new MemoryStream(Math.Min(length, 0x10000));
            while (block.Length < length)
            {
                byte[] part = reader.ReadBytes((int)Math.Min(length - block.Length, 0x10000));
                // An empty read means the stream has ended; breaking here stops the loop from
                // spinning, and the buffer is then shorter than length.
                if (part.Length == 0)
                {
                    break;
                }
                block.Write(part, 0, part.Length);
            }
            buffer = block.ToArray();
        }

        public virtual void Write(BinaryWriter writer)
        {
            // Tag comes from the subclass, so VideoFrame and AudioFrame blocks differ only in
            // these first 4 bytes.
            writer.Write(Tag);
            writer.Write(length);
            writer.Write(buffer, 0, length);
        }
    }

    /// <summary>
    /// FrameIndexSignature heads the stream written by VideoCacheFrameIndexWriter, not the frame
    /// stream.
    /// </summary>
    public class VideoFrame : Frame
    {
        public static byte[] FrameIndexSignature = { 0x53, 0x53, 0x53, 0x56, 0x49, 0x44, 0x46, 0x49 };

        private static UInt32 tag = 0x31444956;

        public VideoFrame(byte[] buffer, int length) : base(buffer, length)
        {
        }

        public override UInt32 Tag
        {
            get { return tag; }
        }
    }

    /// <summary>
    /// PacketIndexSignature heads the stream written by VideoCachePacketIndexWriter.
    /// </summary>
    public class AudioFrame : Frame
    {
        public static byte[] PacketIndexSignature = { 0x53, 0x53, 0x53, 0x56, 0x49, 0x44, 0x50, 0x49 };

        private static UInt32 tag = 0x31445541;

        public AudioFrame(byte[] buffer, int length) : base(buffer, length)
        {
        }

        public override UInt32 Tag
        {
            get { return tag; }
        }
    }
}
