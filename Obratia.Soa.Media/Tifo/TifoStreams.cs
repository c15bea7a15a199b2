/*
 * Defines the Tifo stream model and its little-endian layout: named Parameter blobs, audio and
 * video Track descriptions, Frame records carrying timing, parameters and a payload, and the
 * Writer that lays them out. A file is a four-byte signature, a length-prefixed header holding the
 * version, tracks, file parameters and duration, and then a run of frames, each starting with a
 * size and its track number. The Version stored on each Track decides which optional fields Track
 * and Frame read, write and count, so Read, Write and SizeOf must agree on it.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;

using Obratia.Soa.IO;

using BinaryReader = Obratia.Soa.IO.BinaryReader;
using BinaryWriter = Obratia.Soa.IO.BinaryWriter;

namespace Obratia.Soa.Media.Tifo 
{
    /// <summary>
    /// Serialised as a 4-byte byte count for the name, the UTF-8 name, a 4-byte value length, and
    /// then the first length bytes of buffer.
    /// </summary>
    public class Parameter 
    {
        private string name;
        private byte[] buffer;
        private int length;

        public Parameter()
        {
            name = null;
            buffer = null;
            length = 0;
        }
 
        /// <summary>
        /// Takes the whole array as the value, so a null value throws here rather than at write
        /// time.
        /// </summary>
        public Parameter(string name, byte[] value)
        {
            this.name = name;
            this.buffer = value;
            this.length = value.Length;
        }

        /// <summary>
        /// Allows buffer to be larger than the value; only its first length bytes are counted and
        /// written.
        /// </summary>
        public Parameter(string name, byte[] buffer, int length)
        {
            this.name = name;
            this.buffer = buffer;
            this.length = length;
        }
        
        public string Name { get { return name; } }
        public byte[] Buffer { get { return buffer; } }

        /// <summary>
        /// For example, a name "fps" (3 UTF-8 bytes) with a 2-byte value gives 4 + 3 + 4 + 2 = 13,
        /// the number of bytes Write produces; the null checks mirror those in Write.
        /// </summary>
        public int SizeOf()
        {
            if (name == null)
            {
                throw new System.InvalidOperationException();
            }
            if (buffer == null)
            {
                throw new System.InvalidOperationException();
            }

            int nbytes = 4;
            nbytes += Encoding.UTF8.GetByteCount(name);
            nbytes += 4;
            nbytes += length;

            return nbytes;
        }

        /// <summary>
        /// Reads the name length, the name decoded as UTF-8, then the value length and the value,
        /// in the order Write emits them.
        /// </summary>
        public void Read(BinaryReader reader)
        {
            int length = reader.ReadInt32();
            byte[] bytes = ReadBlock(reader, length);
            this.name = Encoding.UTF8.GetString(bytes);
            this.length = reader.ReadInt32();
            this.buffer = ReadBlock(reader, this.length);
        }

        /// <summary>
        /// Reads length bytes in chunks of at most 64 KiB into a MemoryStream whose initial
        /// capacity is capped the same way, so a large declared length allocates only as data
        /// arrives. An empty read ends the loop early, leaving the array short, and a negative
        /// length throws InvalidDataException.
        /// </summary>
        private static byte[] ReadBlock(BinaryReader reader, int length)
        {
            if (length < 0)
            {
                throw new InvalidDataException();
            }
            MemoryStream block = new MemoryStream(Math.Min(length, 0x10000));
            while (block.Length < length)
            {
                byte[] part = reader.ReadBytes((int)Math.Min(length - block.Length, 0x10000));
                if (part.Length == 0)
                {
                    break;
                }
                block.Write(part, 0, part.Length);
            }
            return block.ToArray();
        }

        public void Write(BinaryWriter writer)
        {
            if (name == null)
            {
                throw new System.InvalidOperationException();
            }
            if (buffer == null)
            {
                throw new System.InvalidOperationException();
            }

            byte[] bytes = Encoding.UTF8.GetBytes(name);
            // Writes the UTF-8 byte count rather than name.Length, so non-ASCII names round-trip:
            // "é" is 1 character but 2 bytes.
            writer.Write(bytes.Length);            
            writer.Write(bytes);
            writer.Write(length);
            writer.Write(buffer, 0, length);
        }
    }

    public class ParameterList : List<Parameter> 
    {
    }

    /// <summary>
    /// On disk a track is its type and format four-character codes, then the subclass fields, then
    /// the fields gated by Version: a parameter count and the parameters from version 2, and offset
    /// and duration as doubles from version 4.
    /// </summary>
    public abstract class Track 
    {
        private uint version;
        private byte number;
        private uint format;
        private double offset;
        private double duration;

        /// <summary>
        /// Counter handed out by GetNextSequence as frames are written; it starts at 0.
        /// </summary>
        private uint sequence;
        private ParameterList parameters = new ParameterList();

        /// <summary>
        /// Starts at version 1; both Reader and Writer.AddTrack overwrite Version before the track
        /// is read or written.
        /// </summary>
        public Track(uint format)
        {
            version = Tifo.Version1;
            this.format = format;
        }
        
        public ParameterList Parameters { get { return parameters; } }

        public uint Version
        {
            get { return version; }
            set { version = value; }
        }

        public byte Number
        {
            get { return number; }
            set { number = value; }
        }

        public uint Format
        {
            get { return format; }
            set { format = value; }
        }

        public double Duration
        {
            get { return duration; }
            set { duration = value; }
        }

        /// <summary>
        /// Post-increment, so the first call returns 0, the next 1, and so on; Frame.Write calls it
        /// once for each frame written on this track.
        /// </summary>
        public uint GetNextSequence()
        {
            return sequence++;
        }

        /// <summary>
        /// The leading 4 + 4 bytes are the type and format codes, which the subclass Write emits.
        /// For example, a version 4 track with no parameters counts 8 + 4 + 16 = 28 bytes here,
        /// before the subclass fields.
        /// </summary>
        public virtual int SizeOf()
        {
            int nbytes = 4;
            nbytes += 4;

            if (version >= Tifo.Version2)
            {
                nbytes += 4;
                foreach (Parameter parameter in parameters)
                {
                    nbytes += parameter.SizeOf();
                }
            }

            if (version >= Tifo.Version4)
            {
                nbytes += 8;
                nbytes += 8;
            }

            return nbytes;
        }

        public abstract TifoMediaType MediaType { get; }
        public abstract double Rate { get; }

        /// <summary>
        /// Type and format are not read here because Reader consumes them first to pick the
        /// subclass; subclasses read their own fields and then call this, matching the order of
        /// Write.
        /// </summary>
        public virtual void Read(BinaryReader reader) 
        {
            if (version >= Tifo.Version2)
            {
                int nparams = reader.ReadInt32();
                for (int i = 0; i < nparams; ++i)
                {
                    Parameter param = new Parameter();
                    param.Read(reader);
                    parameters.Add(param);
                }
            }

            if (version >= Tifo.Version4)
            {
                offset = reader.ReadDouble();
                duration = reader.ReadDouble();
            }
        }

        public virtual void Write(BinaryWriter writer) 
        {
            // Track-level parameters start at version 2, one version earlier than the file-level
            // parameters in the Writer header.
            if (version >= Tifo.Version2)
            {
                writer.Write(parameters.Count);
                foreach (Parameter parameter in parameters)
                {
                    parameter.Write(writer);
                }
            }

            if (version >= Tifo.Version4)
            {
                writer.Write(offset);
                writer.Write(duration);
            }
        }
    }

    public class TrackList : List<Track> {

        public TrackList() : base()
        {
        }

        /// <summary>
        /// A linear search that returns the first track with that number, or null; Writer numbers
        /// tracks by position, so numbers are unique in its list.
        /// </summary>
        public Track Find(byte number)
        {
            foreach (Track track in this)
            {
                if (track.Number == number) 
                {
                    return track;
                }
            }

            return null;
        }
    }

    public class VideoTrack : Track
    {
        public enum FieldOrder : uint
        {
            Unknown = 0x00,
            UpperFieldFirst = 0x01,
            LowerFieldFirst = 0x02,
            Progressive = 0x03,
        }

        int width;
        int height;
        FieldOrder order;
        /// <summary>
        /// Both default to 1.0 for a track built from a format alone, until Read replaces them.
        /// </summary>
        float horizontal = 1.0f;
        float vertical = 1.0f;
        double rate;

        public VideoTrack(uint format) : base (format)
        {
        }

        /// <summary>
        /// horizontal and vertical arrive as ints and are stored as floats, so only whole values
        /// can be given through this constructor.
        /// </summary>
        public VideoTrack(uint format, int width, int height, int horizontal, int vertical, double rate, FieldOrder order) : base (format)
        {
            this.width = width;
            this.height = height;
            this.horizontal = horizontal;
            this.vertical = vertical;
            this.rate = rate;
            this.order = order;
        }

        public override TifoMediaType MediaType { get { return TifoMediaType.Video; } }
        public int Width { get { return width; } }
        public int Height { get { return height; } }
        public override double Rate { get { return rate; } }
        public FieldOrder Order { get { return order; } }

        /// <summary>
        /// Adds width and height (2 × 4), the horizontal and vertical floats (2 × 4), the rate (8)
        /// and the field order (4), which is 28 bytes, so a version 4 video track with no
        /// parameters totals 28 + 28 = 56.
        /// </summary>
        public override int SizeOf()
        {
            int nbytes = base.SizeOf();

            nbytes += 2 * 4;
            nbytes += 2 * 4;
            nbytes += 8;
            nbytes += 4;

            return nbytes;
        }

        /// <summary>
        /// Subclass fields are read first and the base fields last, the same order Write emits
        /// after the two codes.
        /// </summary>
        public override void Read(BinaryReader reader)
        {
            width = reader.ReadInt32();
            height = reader.ReadInt32();
            horizontal = reader.ReadSingle();
            vertical = reader.ReadSingle();
            rate = reader.ReadDouble();
            order = (FieldOrder)reader.ReadUInt32();
            base.Read(reader);
        }

        public override void Write(BinaryWriter writer)
        {
            // The type and format codes are written here rather than in Track.Write, so a reader
            // sees them before it must choose a subclass.
            writer.WriteFour((uint)TifoMediaType.Video);
            writer.WriteFour(this.Format);
            writer.Write(width);
            writer.Write(height);
            writer.Write(horizontal);
            writer.Write(vertical);
            writer.Write(rate);
            writer.Write((uint)order);
            base.Write(writer);
        }
    }

    public class AudioTrack : Track
    {
        int channels;
        int bits;
        int bytes;
        double rate;

        public AudioTrack(uint format) : base(format)
        {
        }

        public AudioTrack(uint format, int channels, int bits, int bytes, double rate) : base(format)
        {
            this.channels = channels;
            this.bits = bits;
            this.bytes = bytes;
            this.rate = rate;
        }

        public override TifoMediaType MediaType { get { return TifoMediaType.Audio; } }
        public int Channels { get { return channels; } }
        public int BitsPerSample { get { return bits; } }
        public int BytesPerSample { get { return bytes; } }
        public override double Rate { get { return rate; } }

        /// <summary>
        /// Three ints (channels, bits, bytes) plus an 8-byte rate make 20 bytes, so a version 1
        /// audio track is 8 + 20 = 28 bytes.
        /// </summary>
        public override int SizeOf()
        {
            int nbytes = base.SizeOf();

            nbytes += 3 * 4;
            nbytes += 8;

            return nbytes;
        }

        public override void Read(BinaryReader reader)
        {
            channels = reader.ReadInt32();
            bits = reader.ReadInt32();
            bytes = reader.ReadInt32();
            rate = reader.ReadDouble();
            base.Read(reader);
        }

        public override void Write(BinaryWriter writer)
        {
            writer.WriteFour((uint)TifoMediaType.Audio);
            writer.WriteFour(this.Format);
            writer.Write(channels);
            writer.Write(bits);
            writer.Write(bytes);
            writer.Write(rate);
            base.Write(writer);
        }
    }

    /// <summary>
    /// After the size, Write emits the track number, the media type and format codes, a sequence
    /// number, the display, decode and duration doubles, parameters from version 2, and the payload
    /// length; subclass fields and the payload follow.
    /// </summary>
    public abstract class Frame
    {
        protected Track track;

        protected double display;
        protected double decode;
        protected double duration;
        protected int length;

        /// <summary>
        /// Stream offset where the payload begins, set by the subclass Read or Skip; it stays 0 for
        /// frames built in memory.
        /// </summary>
        protected long position;
        protected byte[] buffer;

        public Frame(Track track)
        {
            this.track = track;
            this.buffer = null;
        }

        public Frame(Track track, double display, double decode, double duration, byte[] buffer, int length)
        {
            this.track = track;
            this.display = display;
            this.decode = decode;
            this.duration = duration;
            this.buffer = buffer;
            this.length = length;
        }

        protected ParameterList parameters = new ParameterList();
        public ParameterList Parameters { get { return parameters; } }

        public void AddParameter(Parameter parameter)
        {
            if (parameter != null)
            {
                parameters.Add(parameter);
            }
        }

        public abstract TifoMediaType MediaType { get; }

        public Track Track { get { return track; } }
        public double DisplayTime { get { return display; } }
        public double DecodeTime { get { return decode; } }
        public double Duration { get { return duration; } }
        public int Length { get { return length; } }
        public long Position { get { return position; } }
        public byte[] Buffer { get { return buffer; } }

        /// <summary>
        /// Counts the bytes after the 4-byte size field, excluding the payload: 1 (track number) +
        /// 8 (two codes) + 4 (sequence) + 24 (three doubles) + 4 (length) = 41 at version 1, plus 4
        /// and each parameter's size from version 2. Subclasses add their header fields, so a
        /// version 1 VideoFrame reports 49.
        /// </summary>
        public virtual int SizeOf()
        {
            int nbytes = 1;
            nbytes += 8;
            nbytes += 4;
            nbytes += 8 + 8 + 8;

            if (track.Version >= Tifo.Version2)
            {
                nbytes += 4;
                foreach (Parameter parameter in parameters)
                {
                    nbytes += parameter.SizeOf();
                }
            }

            nbytes += 4;
            return nbytes;
        }

        /// <summary>
        /// Reader has already consumed the size, the track number and the media type, so this
        /// starts at the format code, which must match the track's format. The sequence number is
        /// read and discarded, and length comes last, before the subclass fields and the payload.
        /// </summary>
        public virtual void Read(BinaryReader reader)
        {
            uint format = reader.ReadFour();
            if (format != track.Format)
            {
                throw new System.InvalidOperationException();
            }

            uint sequence = reader.ReadUInt32();
            display = reader.ReadDouble();
            decode = reader.ReadDouble();
            duration = reader.ReadDouble();

            if (track.Version >= Tifo.Version2)
            {
                int nparams = reader.ReadInt32();
                for (int i = 0; i < nparams; ++i)
                {
                    Parameter parameter = new Parameter();
                    parameter.Read(reader);
                    parameters.Add(parameter);
                }
            }

            this.length = reader.ReadInt32();
        }

        /// <summary>
        /// Implementations read the header as Read does but seek over the payload, returning the
        /// offset where it starts.
        /// </summary>
        public abstract long Skip(BinaryReader reader);

        public virtual void Write(BinaryWriter writer)
        {
            // SizeOf is virtual, so the size written includes the subclass header fields.
            int size = this.SizeOf();

            writer.Write((UInt32)size);
            writer.Write(track.Number);
            writer.WriteFour((uint)track.MediaType);
            writer.WriteFour(track.Format);
            // Each Write draws a new sequence number from the track, so writing the same frame
            // twice gives two different numbers.
            writer.Write(track.GetNextSequence());
            writer.Write(display);
            writer.Write(decode);
            writer.Write(duration);

            if (track.Version >= Tifo.Version2)
            {
                writer.Write((UInt32) parameters.Count);
                foreach (Parameter parameter in parameters)
                {
                    parameter.Write(writer);
                }
            }

            // Length is the last base field; subclass fields are written next and the payload
            // after them, so Read sees the length before the payload it sizes.
            writer.Write((UInt32)length);
        }
    }

    public class VideoFrame : Frame
    {
        public enum Type : uint
        {
            Unknown = 0x000000,
            Any = 0xffffff,
            I = 0x5F5F5F69,
            P = 0x5F5F5F70,
            B = 0x5F5F5F62,
            PB = 0x5F5F7062,
            EI = 0x5F5F6569,
            EP = 0x5F5F6570,
            D = 0x5F5F5F64,
            S = 0x5F5F5F73,
        }

        Type type;
        TimeCode time;

        public VideoFrame(Track track) : base(track)
        {
            type = Type.Unknown;
        }

        public VideoFrame(Track track, Type type, double display, double decode, double duration, byte[] buffer, int length) : base(track, display, decode, duration, buffer, length)
        {
            this.type = type;
        }

        public override TifoMediaType MediaType { get { return TifoMediaType.Video; } }
        public Type FrameType { get { return type; } }

        public TimeCode TimeCode { 
            get { return time; }
            set { time = value; }
         }

        /// <summary>
        /// Adds the 4-byte frame type and the 4-byte packed timecode to the base header.
        /// </summary>
        public override int SizeOf()
        {
            int nbytes = base.SizeOf();

            nbytes += 4;
            nbytes += 4;

            return nbytes;
        }

        /// <summary>
        /// Parses the base header, the frame type and the packed timecode, leaving the reader at
        /// the payload; Read and Skip both rely on this.
        /// </summary>
        public void ReadHeader(BinaryReader reader)
        {
            base.Read(reader);
            type = (Type) reader.ReadUInt32();

            byte[] bytes = reader.ReadBytes(4);
            TimeCodeTime tcTime = new TimeCodeTime();
            tcTime.Hours = bytes[0];
            tcTime.Minutes = bytes[1];
            tcTime.Seconds = bytes[2];
            // The low 7 bits hold the frame count and the top bit holds the drop-frame flag, just
            // as Write packs them.
            tcTime.Frames = (byte)(bytes[3] & 0x7f);
            // The track rate is passed in hundredths over a denominator of 100, with whole frames
            // per second rounded up: a rate of 12.5 gives 1250/100 and 13 frames per second, and
            // digits beyond the hundredths are truncated.
            long rate = (long)(track.Rate * 100.0);
            int framesPerSecond = (int)Math.Ceiling(track.Rate);
            bool drop = ((bytes[3] & 0x80) != 0);
            time = new TimeCode(rate, 100, framesPerSecond, drop);
            time.FromTime(tcTime);
        }

        public override void Read(BinaryReader reader)
        {
            ReadHeader(reader);

            // Taken after the header, so Position is the payload's offset in the stream.
            position = reader.Position;    
            buffer = ReadBlock(reader, this.length);
        }

        /// <summary>
        /// Same chunked read as Parameter.ReadBlock; the result is shorter than length if the
        /// stream ends first.
        /// </summary>
        private static byte[] ReadBlock(BinaryReader reader, int length)
        {
            if (length < 0)
            {
                throw new InvalidDataException();
            }
            MemoryStream block = new MemoryStream(Math.Min(length, 0x10000));
            while (block.Length < length)
            {
                byte[] part = reader.ReadBytes((int)Math.Min(length - block.Length, 0x10000));
                if (part.Length == 0)
                {
                    break;
                }
                block.Write(part, 0, part.Length);
            }
            return block.ToArray();
        }

        /// <summary>
        /// Leaves Buffer null, seeks past the payload, and returns the payload offset that is also
        /// stored in Position.
        /// </summary>
        public override long Skip(BinaryReader reader)
        {
            ReadHeader(reader);

            position = reader.Position;    
            reader.Seek(this.length, SeekOrigin.Current);
            return position;
        }

        public override void Write(BinaryWriter writer)
        {
            base.Write(writer);
            writer.Write((uint) type);
            writer.Write(time.Hours);
            writer.Write(time.Minutes);
            writer.Write(time.Seconds);
            // Frames and the drop flag share one byte, as ReadHeader expects: 5 frames with drop
            // frame on writes 0x85.
            byte frames = time.Frames;
            if (time.DropFrame) {
                frames |= 0x80;
            }
            writer.Write(frames);
            // Needs a buffer holding at least length bytes; frames read with headerOnly have no
            // buffer.
            writer.Write(buffer, 0, length);
        }
    }

    public class AudioFrame : Frame
    {
        int packets;
        int samples;

        public AudioFrame(Track track) : base(track)
        {
            this.packets = 0;
            this.samples = 0;
        }

        public AudioFrame(Track track, int packets, int samples, double display, double decode, double duration, byte[] buffer, int length) : base(track, display, decode, duration, buffer, length)
        {
            this.packets = packets;
            this.samples = samples;
        }

        public override TifoMediaType MediaType { get { return TifoMediaType.Audio; } }
        public int Packets { get { return packets; } }
        public int Samples { get { return samples; } }

        /// <summary>
        /// Adds the 4-byte packet count and the 4-byte sample count to the base header.
        /// </summary>
        public override int SizeOf()
        {
            int nbytes = base.SizeOf();

            nbytes += 4;
            nbytes += 4;

            return nbytes;
        }

        /// <summary>
        /// Reads the base header, then packets and samples, leaving the reader at the payload.
        /// </summary>
        public void ReadHeader(BinaryReader reader)
        {
            base.Read(reader);
            packets = reader.ReadInt32();
            samples = reader.ReadInt32();
        }

        public override void Read(BinaryReader reader)
        {
            ReadHeader(reader);

            position = reader.Position;    
            buffer = ReadBlock(reader, this.length);
        }

        /// <summary>
        /// Same chunked read as Parameter.ReadBlock.
        /// </summary>
        private static byte[] ReadBlock(BinaryReader reader, int length)
        {
            if (length < 0)
            {
                throw new InvalidDataException();
            }
            MemoryStream block = new MemoryStream(Math.Min(length, 0x10000));
            while (block.Length < length)
            {
                byte[] part = reader.ReadBytes((int)Math.Min(length - block.Length, 0x10000));
                if (part.Length == 0)
                {
                    break;
                }
                block.Write(part, 0, part.Length);
            }
            return block.ToArray();
        }

        public override long Skip(BinaryReader reader)
        {
            ReadHeader(reader);

            position = reader.Position;    
            reader.Seek(this.length, SeekOrigin.Current);
            return position;
        }

        public override void Write(BinaryWriter writer)
        {
            base.Write(writer);
            writer.Write(packets);
            writer.Write(samples);
            writer.Write(buffer, 0, length);
        }
    }

    /// <summary>
    /// Produces the layout that Reader parses. It is used in this order: construct with a version,
    /// AddTrack every track, set Parameters and Duration, call BeginWrite once, then WriteFrame for
    /// each frame and Close.
    /// </summary>
    public class Writer
    {
        uint version;
        BinaryWriter writer;

        double duration;
        TrackList tracks = new TrackList();
        ParameterList parameters = new ParameterList();

        public ParameterList Parameters { get { return parameters; } }

        public double Duration
        {
            get { return duration; }
            set { duration = value; }
        }

        public Writer(uint version, Stream stream)
        {
            if (version < Tifo.Version1 || version > Tifo.Version4)
            {
                throw new System.NotSupportedException();
            }
            this.version = version;
            this.writer = new BinaryWriter(stream, ByteOrder.LittleEndian);
        }

        /// <summary>
        /// Stamps the writer's version, and the next position as the number, onto the caller's
        /// track object; the 255 cap keeps the count within the single header byte, giving numbers
        /// 0 to 254.
        /// </summary>
        public void AddTrack(Track track)
        {
            if (tracks.Count >= 255)
            {
                throw new System.NotSupportedException();
            }

            track.Version = version;
            track.Number = (byte) tracks.Count;
            tracks.Add(track);
        }

        /// <summary>
        /// nbytes must equal what Reader.ReadHeader parses from the block: each track's SizeOf,
        /// plus 4 and the parameters from version 3, plus 8 from version 4. For example, version 4
        /// with one video track without parameters and no file parameters gives 5 + 56 + 4 + 8 =
        /// 73.
        /// </summary>
        public void BeginWrite()
        {
            int nbytes = 5; // 4 bytes for version + 1 byte for track count
            foreach (Track track in tracks)
            {
                nbytes += track.SizeOf();
            }

            if (version >= Tifo.Version3)
            {
                nbytes += 4;
                foreach (Parameter parameter in parameters)
                {
                    nbytes += parameter.SizeOf();
                }
            }

            if (version >= Tifo.Version4)
            {
                nbytes += 8;
            }

            writer.WriteFour(Tifo.Signature);
            // The length counts neither the signature nor this length field.
            writer.Write(nbytes);
            writer.Write(version);
            writer.Write((byte) (tracks.Count));
            foreach (Track track in tracks)
            {
                track.Write(writer);
            }

            if (version >= Tifo.Version3)
            {
                writer.Write(parameters.Count);
                foreach (Parameter parameter in parameters)
                {
                    parameter.Write(writer);
                }
            }

            if (version >= Tifo.Version4)
            {
                writer.Write(duration);
            }
        }

        public void WriteFrame(Frame frame)
        {
            frame.Write(writer);
        }

        public void Close() 
        {
            writer.Close();
        }
    }

    public class Tifo
    {
        public static uint Signature = 0x5449464F;
        public static uint Version1 = 0x01;
        public static uint Version2 = 0x02;
        public static uint Version3 = 0x03;
        public static uint Version4 = 0x04;

        /// <summary>
        /// Re-emits a file as version 4: AddTrack re-stamps each track read with version 4 and
        /// renumbers it by position, the header is written, then frames are copied until ReadFrame
        /// returns null, and the writer is closed.
        /// </summary>
        public static void Test(string input, string output)
        {
            Reader reader = new Reader(new FileStream(input, FileMode.Open)); 
            Writer writer = new Writer(Tifo.Version4, new FileStream(output, FileMode.OpenOrCreate));
            
            reader.BeginRead();
            foreach (Track inTrack in reader.Tracks) 
            {
                writer.AddTrack(inTrack);
            }

            writer.BeginWrite();

            Frame frame = reader.ReadFrame(false);
            while (frame != null) 
            {
                writer.WriteFrame(frame);
                frame = reader.ReadFrame(false);
            }

            writer.Close();
        }
    }
}
