/*
 * Parses a little-endian Tifo stream. BeginRead checks the signature, copies the length-prefixed
 * header block into memory, and builds the track list, file parameters and duration from it,
 * leaving the stream at the first frame. ReadFrame is then called repeatedly: each call reads a
 * frame prefix, finds the track by its number, and lets an AudioFrame or VideoFrame parse or skip
 * the rest. The header version decides which optional fields exist, and ReadHeader stamps it onto
 * every track, so frames parse with it too. A null from ReadFrame marks the end of the frames.
 */
using System;
using System.IO;

using Obratia.Soa.IO;

using BinaryReader = Obratia.Soa.IO.BinaryReader;

namespace Obratia.Soa.Media.Tifo
{
    public class Reader
    {
        private uint version;
        private BinaryReader reader;

        private double duration;
        private TrackList tracks = new TrackList();
        private ParameterList parameters = new ParameterList();

        public Reader(Stream stream)
        {
            this.reader = new BinaryReader(stream, ByteOrder.LittleEndian);
        }

        public TrackList Tracks { get { return tracks; } }
        public ParameterList Parameters { get { return parameters; } }
        public double Duration { get { return duration; } }

        public void BeginRead()
        {
            uint signature = reader.ReadFour();
            if (signature != Tifo.Signature)
            {
                throw new System.NotSupportedException();
            }
            // The header is length-prefixed and parsed from an in-memory copy, so parsing it
            // cannot run on into the frame data that follows.
            int length = reader.ReadInt32();
            byte[] buffer = ReadBlock(reader, length);

            this.ReadHeader(new MemoryStream(buffer));
        }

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

        private void ReadHeader(Stream stream)
        {
            BinaryReader reader = new BinaryReader(stream, ByteOrder.LittleEndian);

            version = reader.ReadUInt32();
            if (version < Tifo.Version1 || version > Tifo.Version4)
            {
                throw new NotSupportedException();
            }

            // The track count is a single byte, and each track's number is its position in this
            // loop, which matches how Writer.AddTrack assigns numbers.
            byte ntracks = reader.ReadByte();
            for (byte index = 0; index < ntracks; ++index)
            {
                // Type and format come before the track body because the type selects the
                // subclass; track.Read then reads only what follows them.
                TifoMediaType type = (TifoMediaType)reader.ReadFour();
                uint format = reader.ReadFour();

                Track track;
                switch (type)
                {
                    case TifoMediaType.Audio:
                        track = new AudioTrack(format);
                        break;

                    case TifoMediaType.Video:
                        track = new VideoTrack(format);
                        break;

                    default:
                        throw new System.NotSupportedException();
                }

                // Version must be set before Read because it decides which optional fields
                // Track.Read expects.
                track.Version = version;
                track.Number = index;
                track.Read(reader);
                tracks.Add(track);
            }

            // File-level parameters exist from version 3 and the duration from version 4; a
            // version 1 or 2 header leaves Parameters empty and Duration at 0.
            if (version >= Tifo.Version3)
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
                duration = reader.ReadDouble();
            }
        }

        public Frame ReadFrame(bool headerOnly)
        {
            try
            {
                // An EndOfStreamException on this first field is treated as the normal end of the
                // frames; exceptions later in the frame are not caught.
                int size = reader.ReadInt32();
            }
            catch (EndOfStreamException)
            {
                return null;
            }

            byte number = reader.ReadByte();
            Track track = tracks.Find(number);
            if (track == null)
            {
                throw new InvalidOperationException();
            }

            TifoMediaType type = (TifoMediaType)reader.ReadFour();
            
            Frame frame;
            switch (type)
            {
                case TifoMediaType.Audio:
                    frame = new AudioFrame(track);
                    break;

                case TifoMediaType.Video:
                    frame = new VideoFrame(track);
                    break;

                default:
                    throw new System.NotSupportedException();
            }

            // With headerOnly set, Skip seeks past the payload and Buffer stays null, while
            // Position still records where the payload starts.
            if (headerOnly)
            {
                frame.Skip(this.reader);    
            }
            else
            {
                frame.Read(this.reader);
            }
            return frame;
        }
    }
}
