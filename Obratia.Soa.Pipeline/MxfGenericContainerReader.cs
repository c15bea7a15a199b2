using System;
using System.Collections.Generic;
using System.Linq;
using Obratia.Soa.Media;
using Obratia.Soa.Net;
using Obratia.Soa.Media.Mxf;
using Obratia.Soa.IO;
using System.IO;
using Mxf = Obratia.Soa.Media.Mxf;

namespace Obratia.Soa.Pipeline
{
    /// <summary>
    /// Implements Pipeline Reader class for GenericContainer type MXF files
    /// </summary>
    public class MxfGenericContainerReader : Reader
    {
        MxfGenericContainer container;
        protected OperationalPattern1AReader reader;
        ReaderStream stream;
        TimeCode time;
        TimeCode startingTimeCode;
        int frame;

        VideoStream video;
        AudioStream audio;
        DataStream data;

        /// <summary>
        /// Pipeline Reader class for GenericContainer type MXF files
        /// </summary>
        /// <param name="clip"></param>
        public MxfGenericContainerReader(MxfGenericContainer container, Clip clip) : base(clip)
        {
            this.container = container;
            reader = new OperationalPattern1AReader();
            time = new TimeCode(clip.Engine.Presentation.FrameRate, false);
        }

        /// <summary>
        /// Releases any internal resources used by this object.
        /// </summary>
        ~MxfGenericContainerReader()
        {
            Dispose();
        }

        /// <summary>
        /// Gets the Mxf.Reader used to read this container
        /// </summary>
        public OperationalPattern1AReader Reader
        {
            get { return reader; }
        }

        /// <summary>
        /// Releases all resources used by this object.
        /// </summary>
        public override void Dispose()
        {
            GC.SuppressFinalize(this);
        }


        /// <summary>
        /// Gets the starting time of the asset
        /// </summary>
        public override TimeCode Start
        {
            get
            {
                if (time == null)
                    throw new InvalidOperationException();

                return GetTimeCodeForFrame(0);
            }
        }

        /// <summary>
        /// Gets the duration of the asset in frames
        /// </summary>
        public override int Duration
        {
            get { return (int)reader.GetDuration(); }
        }

        /// <summary>
        /// Gets the number of audio channels in the asset
        /// </summary>
        public override int AudioChannels
        {
            get { return audio.Channels; }
        }

        /// <summary>
        /// Gets xml metadata attached to the asset
        /// </summary>
        public override Metadata Metadata
        {
            get { return null; }
        }

        /// <summary>
        /// Gets the size of the asset in bytes
        /// </summary>
        /// <returns>The size of the asset in bytes</returns>
        public override long GetSize()
        {
            long length = 0;

            return length;
        }

        /// <summary>
        /// Gets the times code for the specified frame
        /// </summary>
        /// <param name="frame">The frame number</param>
        /// <returns>The time code for the specified frame</returns>
        public override TimeCode GetTimeCodeForFrame(int frame)
        {
            if (time == null)
                throw new InvalidOperationException();

            TimeCode timeCode;
            if (startingTimeCode == null)
            {
                timeCode = time.Clone();
                timeCode.TotalFrames = frame;
            }
            else
            {
                timeCode = startingTimeCode.Clone();
                timeCode.TotalFrames += frame;
            }

            return timeCode;
        }

        /// <summary>
        /// Gets the frame number for the specified time
        /// </summary>
        /// <param name="time">The time code</param>
        /// <returns>The frame number corresponding to the specified time code</returns>
        public override int GetFrameForTimeCode(TimeCode time)
        {
            if (this.time == null)
                throw new InvalidOperationException();

            if (startingTimeCode == null)
                return time.TotalFrames;

            return time.TotalFrames - startingTimeCode.TotalFrames;
        }

        /// <summary>
        /// Index the source material
        /// </summary>
        public override void ReadIndex()
        {
            if (container == null)
                stream = new DirectAttachedStorage.DasReaderStream(this, this.Clip.Path);
            else
                stream = container.GetReaderStream(this);

            video = new VideoStream(this);
            {
                audio = new AudioStream(this);
                data = new DataStream(this);
            }

            reader.ReadHeaderPartition(stream);

            if (reader.Header.FooterPartition != 0)
            {
                stream.Seek(reader.Header.FooterPartition, SeekOrigin.Begin);
                reader.ReadFooterPartition(stream);
            }

            try
            {
                startingTimeCode = reader.GetStartingTimeCode();
            }
            catch
            {
                // We might not have a timecode track 
            }

            video.ReadIndex();
            {
                audio.ReadIndex();
                if (data != null)
                    data.ReadIndex();
            }
        }

        /// <summary>
        /// Seek to the specified time in the play list
        /// </summary>
        /// <param name="time"></param>
        public override void BeginMedia(TimeCode time)
        {
            this.time = time;
            try
            {
                frame = GetFrameForTimeCode(this.time);
            }
            catch (Exception)
            {
            }

            if (video == null)
                throw new InvalidOperationException();

            video.BeginMedia(frame);

            if (audio == null)
                throw new InvalidOperationException();

            audio.BeginMedia(frame);

            if (data != null)
                data.BeginMedia(frame);

            OnReaderOpen();
        }

        /// <summary>
        /// Gets the next sample and loads it into the specified frame
        /// </summary>
        /// <param name="time"></param>
        /// <param name="video"></param>
        /// <param name="audio"></param>
        /// <param name="application"></param>
        public override void ReadMedia(TimeCode time, RtpVideoFrame video, RtpAudioFrame audio, RtpApplicationFrame application)
        {
            if (this.video == null)
                throw new InvalidOperationException();

            if (this.audio == null)
                throw new InvalidOperationException();

            if (time != this.time)
            {
                this.time = time;

                frame = GetFrameForTimeCode(this.time);
                this.video.BeginMedia(frame);
                this.audio.BeginMedia(frame);

                if (data != null)
                    data.BeginMedia(frame);
            }

            this.video.ReadFrame(video);

            {
                this.audio.ReadFrame(audio);

                if (data != null)
                    data.ReadFrame(application);
            }

            if (this.time != null)
                this.time += 1;

            frame++;
        }

        /// <summary>
        /// Releases the DAS reader stream
        /// </summary>
        public override void EndMedia()
        {
            stream.Close();
        }

       /// <summary>
        /// Abstract base class for sample base stream reader classes
       /// </summary>
       protected abstract class Stream
       {
           /// <summary>
           /// Reader class for this stream
           /// </summary>
           protected MxfGenericContainerReader reader;

           /// <summary>
           /// Gets the maximum number of contiguous samples found
           /// </summary>
           public abstract int Duration
           {
               get;
           }

            /// <summary>
            /// Indexes the track(s) in the stream
            /// </summary>
            public abstract void ReadIndex();

            /// <summary>
            /// Starts reading the stream at the specified frame
            /// </summary>
            /// <param name="frame"></param>
            public abstract void BeginMedia(int frame);

           /// <summary>
           /// Reads and loads the next frame from the input stream
           /// </summary>
           /// <param name="frame">frame to load</param>
           public abstract void ReadFrame(RtpFrame frame);

           /// <summary>
           /// Creates a new reader stream for the specified reader
           /// </summary>
           /// <param name="reader"></param>
           public Stream(MxfGenericContainerReader reader)
           {
               this.reader = reader;
           }

            /// <summary>
            /// Releases any linked readers
            /// </summary>
            public virtual void EndMedia()
            {
            }
       }

       /// <summary>
       /// Reader stream for video samples
       /// </summary>
       protected class VideoStream : Stream, IDisposable
       {
           /// <summary>
           /// Class for storing video tracks
           /// </summary>
           protected class Track : IDisposable
           {
               private VideoStream stream;
               private Mxf.Track track;
               private Mxf.Sequence sequence;
               private Mxf.GenericPictureEssenceDescriptor descriptor;

               public Track(VideoStream stream, Mxf.Track track, Mxf.Sequence sequence, Mxf.GenericPictureEssenceDescriptor descriptor)
               {
                   this.stream = stream;
                   this.track = track;
                   this.sequence = sequence;
                   this.descriptor = descriptor;
               }

               /// <summary>
               /// Releases any linked readers
               /// </summary>
               ~Track()
               {
                   Dispose();
               }

               /// <summary>
               /// No unmanaged resources to release
               /// </summary>
               public void Dispose()
               {
                   GC.SuppressFinalize(this);
               }

               /// <summary>
               /// Gets the duration in samples of this track
               /// </summary>
               public int Duration
               {
                   get
                   {
                       if (sequence == null)
                           return 0;

                       return (int)sequence.GetDuration();
                   }
               }

               /// <summary>
               /// Reads a sample into the specified frame
               /// </summary>
               /// <param name="sample"></param>
               /// <param name="frame"></param>
               public void ReadSample(long sample, RtpFrame frame)
               {
                   if (sample >= Duration)
                       return;

                   frame.Length = stream.reader.Reader.LoadData(stream.reader.stream, (int)sample, stream.deltaIndex, frame.Buffer);
               }
           }

           Track track;
           long sample;
           int deltaIndex;

           /// <summary>
           /// Stream reader class for video samples
           /// </summary>
           /// <param name="reader"></param>
           public VideoStream(MxfGenericContainerReader reader)
               : base(reader)
           {
           }

          /// <summary>
           /// Releases any linked readers
           /// </summary>
           ~VideoStream()
           {
               Dispose();
           }

           /// <summary>
           /// Releases linked tracks
           /// </summary>
           public void Dispose()
           {
               if (track != null)
                   track = null;

               GC.SuppressFinalize(this);
           }

           /// <summary>
           /// Give the minimum number of samples read from any track
           /// </summary>
           public override int Duration
           {
               get
               {
                   if (track == null)
                       return 0;

                   return track.Duration;
               }
           }

           /// <summary>
           /// Indexes the track(s) in the stream
           /// </summary>
           public override void ReadIndex()
           {
               IEnumerable<Mxf.Track> tracks = reader.Reader.GetSourcePackageTracks();
               IEnumerable<GenericPictureEssenceDescriptor> descriptors = reader.Reader.GetSourcePackageFileDescriptors().OfType<GenericPictureEssenceDescriptor>();

               Mxf.Track selection;
               Mxf.Sequence sequence;

               foreach (GenericPictureEssenceDescriptor descriptor in descriptors)
               {
                   selection = tracks.Where(t => t.GetTrackID() == descriptor.GetLinkedTrackID()).FirstOrDefault();
                   if (selection != null)
                   {
                       sequence = reader.Reader.GetTrackSequence(selection);
                       track = new Track(this, selection, sequence, descriptor);
                   }
               }

               deltaIndex = reader.Reader.GetPictureDeltaEntryIndex(reader.stream);
           }

           /// <summary>
           /// Start reading from the specified track at the first sample
           /// </summary>
           /// <param name="frame"></param>
           public override void BeginMedia(int frame)
           {
               sample = frame;
           }

           /// <summary>
           /// Gets the next sample from the stream
           /// </summary>
           /// <param name="frame"></param>
           public override void ReadFrame(RtpFrame frame)
           {
               if (frame.MediaType != SdpMediaType.Video)
                   throw new ArgumentException("Expecting video frame.");

               if (track == null)
                   return;

               track.ReadSample(sample, frame);
               sample++;
           }
       }

       /// <summary>
       /// Reader stream for audio/visual data
       /// </summary>
       protected class DataStream : Stream, IDisposable
       {
           protected class Track : IDisposable
           {
               private DataStream stream;
               private Mxf.Track track;
               private Mxf.Sequence sequence;
               private Mxf.AncDataDescriptor descriptor;

               public Track(DataStream stream, Mxf.Track track, Mxf.Sequence sequence, Mxf.AncDataDescriptor descriptor)
               {
                   this.stream = stream;
                   this.track = track;
                   this.sequence = sequence;
                   this.descriptor = descriptor;
               }

               /// <summary>
               /// Releases any linked readers
               /// </summary>
               ~Track()
               {
                   Dispose();
               }

               /// <summary>
               /// No unmanaged resources to release
               /// </summary>
               public void Dispose()
               {
                   GC.SuppressFinalize(this);
               }

               /// <summary>
               /// Gets the duration in samples of this track
               /// </summary>
               public int Duration
               {
                   get
                   {
                       if (sequence == null)
                           return 0;

                       return (int)sequence.GetDuration();
                   }
               }

               /// <summary>
               /// Add a time code atom to a VANC atom as needed
               /// </summary>
               /// <param name="vancAtom"></param>
               /// <param name="timeCode"></param>
               private void AddTimecodeToVancAtom(VancAtom vancAtom, TimeCode timeCode)
               {
                   if (timeCode == null)
                       return;

                   byte[] buffer = new byte[23];

                   // First 3 bytes are part of V210, leave them blank
                   buffer[0] = 0x00;
                   buffer[1] = 0xFF;
                   buffer[2] = 0xFF;

                   // DID (0x60) & SDID (0x60)
                   buffer[3] = 0x60;
                   buffer[4] = 0x60;

                   // DataCount - 16 bytes of content, 2 are checksum
                   buffer[5] = 0x10;

                   int frames = timeCode.Frames;
                   if (timeCode.Modulus >= 40)
                       frames = frames >> 1;

                   buffer[6] = (byte)(((frames % 10) << 4));
                   buffer[6] |= 8;
                   buffer[7] = 0;
                   buffer[8] = (byte)(((frames / 10) << 4));
                   if (timeCode.DropFrame)
                       buffer[8] |= 0x40;
                   buffer[9] = 0;
                   buffer[10] = (byte)((timeCode.Seconds % 10) << 4);
                   buffer[11] = 0;
                   buffer[12] = (byte)((timeCode.Seconds / 10) << 4);
                   if (timeCode.Modulus >= 40)
                   {
                       if ((timeCode.Frames & 1) == 1)
                           buffer[12] |= 0x80;
                   }

                   buffer[13] = 0;
                   buffer[14] = (byte)((timeCode.Minutes % 10) << 4);
                   buffer[15] = 0;
                   buffer[16] = (byte)((timeCode.Minutes / 10) << 4);
                   buffer[17] = 0;
                   buffer[18] = (byte)((timeCode.Hours % 10) << 4);
                   buffer[19] = 0;
                   buffer[20] = (byte)((timeCode.Hours / 10) << 4);
                   buffer[21] = 0;

                   if (stream.reader.Clip.Engine.Presentation.VerticalResolution == VerticalResolution.p1080 ||
                        stream.reader.Clip.Engine.Presentation.VerticalResolution == VerticalResolution.p720)
                   {
                       // Single atom in V210 line 9
                       vancAtom.Add(buffer, VancAtom.SpaceType.Hanc_8Bit, 9);
                   }
                   else
                   {
                       vancAtom.Add(buffer, VancAtom.SpaceType.Hanc_8Bit, 9);
                       vancAtom.Add(buffer, VancAtom.SpaceType.Hanc_8Bit, 571);
                   }
               }

               /// <summary>
               /// Reads a sample into the specified frame
               /// </summary>
               /// <param name="sample"></param>
               /// <param name="frame"></param>
               public void ReadSample(long sample, RtpFrame frame)
               {
                   if (sample >= Duration)
                       return;

                   EssenceElement element = stream.reader.Reader.GetEssenceElement(stream.reader.stream, (int)sample, stream.deltaIndex);
                   if (element.Value.Length == 0)
                   {
                       Console.WriteLine("Empty data sample at #" + sample.ToString());
                       return;
                   }

                   Obratia.Soa.IO.BinaryReader br = new Obratia.Soa.IO.BinaryReader(new MemoryStream(element.Value), ByteOrder.LittleEndian);
                   Parser parser = new Parser();

                   ushort segments = br.ReadUInt16();

                   VancAtom vanc = new VancAtom(ByteOrder.BigEndian);

                   for (int i = 0; i < segments; i++)
                   {
                       ushort lineNumber = br.ReadUInt16();
                       byte flags = br.ReadByte();
                       byte space = br.ReadByte();

                       VancAtom.SpaceType type;
                       if ((flags & (byte)0x10) == 0)
                       {
                           if (space == 4)
                               type = VancAtom.SpaceType.Vanc_8Bit;
                           else
                               type = VancAtom.SpaceType.Vanc_10Bit;
                       }
                       else
                       {
                           if (space == 4)
                               type = VancAtom.SpaceType.Hanc_8Bit;
                           else
                               type = VancAtom.SpaceType.Hanc_10Bit;
                       }

                       ushort spaceLength = br.ReadUInt16();
                       int packetLength = br.ReadInt32();
                       uint wordCount = br.ReadUInt32();

                       if (packetLength < 0 || packetLength > element.Value.Length)
                       {
                           Console.WriteLine("Invalid data packet length at #" + sample.ToString());
                           return;
                       }

                       byte[] payload = br.ReadBytes(packetLength);
                       if (payload.Length < spaceLength)
                       {
                           Console.WriteLine("Truncated data packet at #" + sample.ToString());
                           return;
                       }

                       byte[] packet = new byte[spaceLength + 4];
                       packet[0] = 0;
                       packet[1] = 0xff;
                       packet[2] = 0xff;
                       Array.Copy(payload, 0, packet, 3, (int)spaceLength);

                       vanc.Add(packet, type, lineNumber);
                   }

                   // Add timecode atom as needed
                   AddTimecodeToVancAtom(vanc, frame.TimeCode);

                   vanc.Sort();
                   parser.Atoms.Add(vanc);

                   // 'atom'
                   byte[] atoms = parser.Write(Atom.Signature);
                   if (frame.Buffer == null || atoms.Length > frame.Buffer.Length)
                   {
                       Console.WriteLine("Data sample too large at #" + sample.ToString());
                       return;
                   }

                   frame.Length = atoms.Length;

                   atoms.CopyTo(frame.Buffer, 0);
               }
           }

           Track track;
           long sample;
           int deltaIndex;

           public DataStream(MxfGenericContainerReader reader)
               : base(reader)
           {
           }

           /// <summary>
           /// Releases any linked readers
           /// </summary>
           ~DataStream()
           {
               Dispose();
           }

           /// <summary>
           /// Releases all tracks
           /// </summary>
           public void Dispose()
           {
               if (track != null)
                   track = null;

               GC.SuppressFinalize(this);
           }

           /// <summary>
           /// Give the minimum number of samples read from any track
           /// </summary>
           public override int Duration
           {
               get
               {
                   if (track == null)
                       return 0;

                   return track.Duration;
               }
           }

            /// <summary>
            /// Find all associated data streams
            /// </summary>
            public override void ReadIndex()
            {
                IEnumerable<Mxf.Track> tracks = reader.Reader.GetSourcePackageTracks();
                IEnumerable<AncDataDescriptor> descriptors = reader.Reader.GetSourcePackageFileDescriptors().OfType<AncDataDescriptor>();

                Mxf.Track selection;
                Mxf.Sequence sequence;

                foreach (AncDataDescriptor descriptor in descriptors)
                {
                    selection = tracks.Where(t => t.GetTrackID() == descriptor.GetLinkedTrackID()).FirstOrDefault();
                    if (selection != null)
                    {
                        sequence = reader.Reader.GetTrackSequence(selection);
                        track = new Track(this, selection, sequence, descriptor);
                    }
                }

                deltaIndex = reader.Reader.GetDataDeltaEntryIndex(reader.stream);
            }

            /// <summary>
            /// Start reading from the specified track at the first sample
            /// </summary>
            /// <param name="frame"></param>
            public override void BeginMedia(int frame)
            {
                sample = frame;
            }

            /// <summary>
            /// Gets the next sample from the stream
            /// </summary>
            /// <param name="frame"></param>
            public override void ReadFrame(RtpFrame frame)
            {
                if (frame.MediaType != SdpMediaType.Application)
                    throw new ArgumentException("Expecting application frame.");

                if (track == null)
                    return;

                track.ReadSample(sample, frame);
                sample++;
            }
        }


        /// <summary>
        /// Reader stream for audio samples
        /// </summary>
        protected class AudioStream : Stream, IDisposable
        {
            protected class Track : IDisposable
            {
                private AudioStream stream;
                private Mxf.Track track;
                private Mxf.Sequence sequence;
                private Mxf.GenericSoundEssenceDescriptor descriptor;
                private int trackIndex;

                public Track(AudioStream stream, Mxf.Track track, Mxf.Sequence sequence, Mxf.GenericSoundEssenceDescriptor descriptor, int trackIndex)
                {
                    this.stream = stream;
                    this.sequence = sequence;
                    this.track = track;
                    this.descriptor = descriptor;

                    this.trackIndex = trackIndex;
                }

                /// <summary>
                /// Releases any linked readers
                /// </summary>
                ~Track()
                {
                    Dispose();
                }

                /// <summary>
                /// No unmanaged resources to release
                /// </summary>
                public void Dispose()
                {
                    GC.SuppressFinalize(this);
                }

                /// <summary>
                /// Gets the duration in samples of this track
                /// </summary>
                public long Duration
                {
                    get { return sequence.GetDuration(); }
                }

                /// <summary>
                /// Gets the audio format of this track
                /// </summary>
                public AudioFormat Format
                {
                    get
                    {
                        // For now, all files are assumed to be 48kHz Stereo
                        uint quantizationBits = descriptor.GetQuantizationBits();
                        if (quantizationBits == 16)
                            return AudioFormat._16bitLSBStereo_48kHz;
                        else
                            return AudioFormat._24bitPackedLSBStereo_48kHz;
                    }
                }

                /// <summary>
                /// Gets the number of audio channels in this track
                /// </summary>
                public short Channels
                {
                    get
                    {
                        if (sequence == null)
                            return 0;

                        if (sequence.GetDataDefinition() != UL.SOUND_ESSENCE_TRACK)
                            return 0;

                        return (short)descriptor.GetChannelCount();
                    }
                }

                /// <summary>
                /// Gets the audio sample format size in bytes
                /// </summary>
                private int SampleSize
                {
                    get
                    {
                        switch (Format)
                        {
                            case AudioFormat._16bitLSBMono_48kHz:
                            case AudioFormat._16bitLSBMono_48kHz_Other:
                            case AudioFormat._16bitMSBMono_48kHz:
                                return 2;
                            case AudioFormat._24bitPackedLSBMono_48kHz:
                            case AudioFormat._24bitPackedLSBStereo_48kHz:
                                return 3;
                            default:
                                return 2;
                        }
                    }
                }

                /// <summary>
                /// Gets the audio samples at the specified sample position
                /// </summary>
                /// <param name="sample"></param>
                public byte[] ReadSamples(long sample)
                {
                    if (sample >= Duration)
                        return null;

                    EssenceElement element = stream.reader.Reader.GetEssenceElement(stream.reader.stream, (int)sample, stream.deltaIndex + trackIndex);
                    if (element.Key == UL.MXF_GC_8CHANNEL_AES3_SOUND_ELEMENT)
                        return D10AesSoundItem.Read(element, Format, Channels);
                    else
                        return element.Value;
                }
            }

            Track[] tracks;
            long sample;
            int deltaIndex;

            public AudioStream(MxfGenericContainerReader reader)
                : base(reader)
            {
                tracks = new Track[16];
                for (int i = 0; i < 16; i++)
                    tracks[i] = null;
            }

            /// <summary>
            /// Releases any linked readers
            /// </summary>
            ~AudioStream()
            {
                Dispose();
            }

            /// <summary>
            /// Releases linked tracks
            /// </summary>
            public void Dispose()
            {
                for (int i = 0; i < 16; i++)
                {
                    if (tracks[i] != null)
                    {
                        tracks[i].Dispose();
                        tracks[i] = null;
                    }
                }

                GC.SuppressFinalize(this);
            }

            /// <summary>
            /// Give the minimum number of samples read from any track
            /// </summary>
            public override int Duration
            {
                get
                {
                    if (Channels == 0)
                        return 0;

                    long length = long.MaxValue;
                    for (int i = 0; i < Channels; i++)
                    {
                        if (tracks[i] == null)
                            break;

                        length = Math.Min(length, tracks[i].Duration);
                    }

                    return (int)length;
                }
            }

            /// <summary>
            /// Find all associated audio streams
            /// </summary>
            public override void ReadIndex()
            {
                IEnumerable<Mxf.Track> tracks = reader.Reader.GetSourcePackageTracks();
                IEnumerable<GenericSoundEssenceDescriptor> descriptors = reader.Reader.GetSourcePackageFileDescriptors().OfType<GenericSoundEssenceDescriptor>();

                int i = 0;
                Mxf.Track selection;
                Mxf.Sequence sequence;

                foreach (GenericSoundEssenceDescriptor descriptor in descriptors)
                {
                    selection = tracks.Where(t => t.GetTrackID() == descriptor.GetLinkedTrackID()).FirstOrDefault();
                    if (selection != null)
                    {
                        sequence = reader.Reader.GetTrackSequence(selection);
                        this.tracks[i] = new Track(this, selection, sequence, descriptor, i);
                        i++;
                    }
                }

                deltaIndex = reader.Reader.GetSoundDeltaEntryIndex(reader.stream);
            }

            /// <summary>
            /// Start reading from the specified track at the first sample
            /// </summary>
            /// <param name="frame"></param>
            public override void BeginMedia(int frame)
            {
                sample = frame;
            }

            /// <summary>
            /// Gets the next sample from the track
            /// </summary>
            /// <param name="frame"></param>
            public override void ReadFrame(RtpFrame frame)
            {
                if (frame.MediaType != SdpMediaType.Audio)
                    throw new ArgumentException("Expecting audio frame.");

                if (tracks == null)
                    return;

                ReadFrame(frame as PcmAudioFrame);
            }

            /// <summary>
            /// Gets the next sample and loads it into the specified frame
            /// </summary>
            /// <param name="frame"></param>
            public void ReadFrame(PcmAudioFrame frame)
            {
                frame.Length = 0;
                frame.Samples = 0;

                int position = 0;

                for (int i = 0; i < tracks.Length; i++)
                {
                    if (tracks[i] != null)
                    {
                        byte[] samples = tracks[i].ReadSamples(sample);
                        if (frame.Samples == 0 && samples != null)
                        {
                            frame.Samples = samples.Length / (frame.SampleSize * tracks[i].Channels);
                            frame.Length = frame.Samples * frame.SampleSize * frame.Channels;
                        }

                        if (samples != null)
                        {
                            for (int channel = 0; channel < tracks[i].Channels; channel++)
                                frame.PutChannel(position++, channel, tracks[i].Channels, samples, tracks[i].Format);
                        }
                    }
                }

                sample++;
            }

            /// <summary>
            /// Gets the number of audio channels found in this stream
            /// </summary>
            public int Channels
            {
                get { return tracks.Sum(t => (t != null) ? t.Channels : 0); }
            }
        }
    }
}
