/*
 * Reads a QuickTime movie and turns it into pipeline video, audio and caption frames. ReadIndex
 * opens a reader stream and parses the movie. Nested helpers then pick their tracks from the
 * parsed movie, and one of them maps frame numbers to timecodes. BeginMedia turns a start timecode
 * into a frame index and positions every stream there. Each ReadMedia call then fills one frame of
 * each kind and advances a shared frame counter and expected timecode, re-seeking when the
 * caller's timecode departs from it. Every sample read seeks the one shared stream first, so a
 * read's position never depends on earlier reads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Obratia.Soa.Media;
using Obratia.Soa.IO;
using Obratia.Soa.Net;
using Obratia.Soa.Media.Mp4;
using Obratia.Soa.Media.Mp4.Apple;
using Mp4 = Obratia.Soa.Media.Mp4;

namespace Obratia.Soa.Pipeline
{
	/// <summary>
	/// ReadIndex must run before Start, Duration, BeginMedia or ReadMedia, because those throw
	/// InvalidOperationException or use fields that only ReadIndex creates.
	/// </summary>
	public class MovReader : Reader
	{
		#region Utility class/interface definitions.
		////////////////////////////////////////////////////////////////////

		protected abstract class Stream
		{
			/// <summary>
			/// Nested streams reach the parsed movie through reader.reader and fetch sample bytes
			/// through reader.Read.
			/// </summary>
			protected MovReader reader;

			/// <summary>
			/// Length in output frames; MovReader.Duration takes the minimum across streams, and
			/// ReadMedia clamps its position with the video value.
			/// </summary>
			public abstract int Duration { get; }

			public Stream(MovReader reader)
			{
				this.reader = reader;
			}

			/// <summary>
			/// Expected order is ReadIndex once, then BeginMedia to set a position from a frame
			/// index, then repeated ReadFrame calls that fill one frame each and advance.
			/// </summary>
			public abstract void ReadIndex();
			public abstract void BeginMedia(int frame);
			public abstract void ReadFrame(RtpFrame frame);
			public virtual void EndMedia() { }
		}

		/// <summary>
		/// Holds at most one video track; its sample index is used directly as the frame index.
		/// </summary>
		protected class VideoStream : Stream, IDisposable
		{
			/// <summary>
			/// Wraps one video track together with its first sample description, which must be an
			/// ImageDescription.
			/// </summary>
			protected class Track : IDisposable
			{
				private VideoStream stream;
				private Mp4.Track track;
				private Mp4.Media media;
				private Mp4.ImageDescription description;

				/// <summary>
				/// Throws when the track has no media or its first description is not an image
				/// description.
				/// </summary>
				public Track(VideoStream stream, Mp4.Track track)
				{
					this.stream = stream;
					this.track = track;

					media = this.track.Media;
					if (media == null)
						throw new NullReferenceException("Invalid media");

					// Only description 0 is consulted, so format and size come from the first
					// sample entry alone.
					description = media.GetSampleDescription(0) as Mp4.ImageDescription;
					if (description == null)
						throw new OutOfMemoryException("Unable to allocate image description");
				}

				/// <summary>
				/// Dispose holds nothing to release here; it only suppresses finalization.
				/// </summary>
				~Track()
				{
					Dispose();
				}

				public void Dispose()
				{
					GC.SuppressFinalize(this);
				}

				/// <summary>
				/// Media time units per second, used to turn sample durations into frame rates.
				/// </summary>
				public uint TimeScale
				{
					get { return media.TimeScale; }
				}

				public uint GetSampleDuration(long sample)
				{
					return media.GetSampleDuration(sample);
				}

				/// <summary>
				/// Classifies the stored width, using the pasp spacing to separate shapes when one
				/// width serves more than one.
				/// </summary>
				public HorizontalResolution HorizontalResolution
				{
                    get
                    {
						Mp4.Apple.PixelAspectRatio pasp = description.Extensions.Find(
							e => e.Type == BoxType.pasp) as Mp4.Apple.PixelAspectRatio;

						// Both spacings default to 1 when there is no pasp box, so the tests below
						// then compare the stored frame shape alone.
						UInt32 vSpacing = (pasp == null) ? 1u : pasp.HorizontalSpacing;
						UInt32 hSpacing = (pasp == null) ? 1u : pasp.VerticalSpacing;

                        switch(description.Width)
                        {
                            case 320:
                                // Tests for a 16:9 shape. Example without pasp: 320x180 gives
                                // 1*320*9 = 2880 and 1*180*16 = 2880, which are equal, so A427;
                                // 320x240 gives 2880 against 3840, so S320.
                                if (vSpacing * description.Width * 9 != hSpacing * description.Height * 16)
                                    return HorizontalResolution.S320;
                                else
                                    return HorizontalResolution.A427;

                            case 384:
                                return HorizontalResolution.S384;

                            case 720:
                                // Example without pasp: 720x405 gives 720*9 = 6480 and 405*16 =
                                // 6480, so A720; 720x486 gives 6480 against 7776, so C720.
                                if (vSpacing * description.Width * 9 == hSpacing * description.Height * 16)
                                    return HorizontalResolution.A720;
                                else
                                    return HorizontalResolution.C720;

                            case 960:
                                return HorizontalResolution.A960;

                            case 1280:
                                // Any pasp spacing other than 1, or a height of 1080, yields
                                // A1280; a plain 1280x720 yields S1280.
                                if (vSpacing != 1 || description.Height == 1080) 
                                    return HorizontalResolution.A1280;
                                else
                                    return HorizontalResolution.S1280;

                            case 1440:
                                return HorizontalResolution.A1440;
                            case 1920:
                                return HorizontalResolution.S1920;

                            default:
                                return HorizontalResolution.Unknown;
                        }
                    }
				}

				/// <summary>
				/// Classifies by stored height; only 1080 consults the fiel box.
				/// </summary>
				public VerticalResolution VerticalResolution
				{
                    get
                    {
						Mp4.Apple.FieldInfo fiel = description.Extensions.Find(
							e => e.Type == BoxType.fiel) as Mp4.Apple.FieldInfo;

                        switch (description.Height)
                        {
                            case 240:
                                return VerticalResolution.p240;
                            case 288:
                                return VerticalResolution.p288;
                            case 480:
                                return VerticalResolution.i480;
                            case 486:
                                return VerticalResolution.i486;
                            case 576:
                                return VerticalResolution.i576;
                            case 1080:
                                // 1080 counts as progressive only when a fiel box exists and
                                // reports a non-interlaced layout; without a fiel box it defaults
                                // to i1080.
                                if (fiel != null && fiel.Fields != Mp4.Apple.FieldInfo.QTFrameFields.Interlaced)
                                    return VerticalResolution.p1080;
                                else
                                    return VerticalResolution.i1080;
                            case 720:
                                return VerticalResolution.p720;
							default:
                                return VerticalResolution.Unknown;
                        }
                    }
				}

				/// <summary>
				/// Counted in samples, not media time units.
				/// </summary>
				public long Duration
				{
					get { return media.SampleCount; }
				}

				public FourCharacterCode Format
				{
					get { return description.DataFormat; }
				}

				/// <summary>
				/// A sample index past the end leaves the frame untouched.
				/// </summary>
				public void ReadSample(long sample, RtpFrame frame)
				{
					if (sample >= media.SampleCount)
						return;

					long offset = media.GetSampleOffset(sample);
					long size = media.GetSampleSize(sample);
					// A negative size is treated as an empty sample.
					if (size < 0)
						size = 0;
					// Length is capped at the buffer's capacity, so oversized samples are
					// truncated to fit.
					frame.Length = (int) Math.Min(size, (long) frame.Buffer.Length);
					// The outer reader seeks the shared stream to the sample's file offset before
					// reading.
					stream.reader.Read(offset, frame.Buffer);
				}
			}

			/// <summary>
			/// Stays null when there is no video track or when the first video track's format
			/// differs from the presentation's QuickTimeFourCC.
			/// </summary>
			private VideoStream.Track track;
			/// <summary>
			/// Index of the next sample to read, set by BeginMedia and advanced by ReadFrame.
			/// </summary>
			private long sample;

			public VideoStream(MovReader reader) : base(reader)
			{}
			
			~VideoStream()
			{
				Dispose();
			}

			public void Dispose()
			{
				if (track != null) {
					track.Dispose();
					track = null;
				}

				GC.SuppressFinalize(this);
			}

			/// <summary>
			/// Converts the movie duration into frames, capped at the track's sample count.
			/// </summary>
			public override int Duration
			{
				get
				{
					if (track == null)
						return 0;

					// Example: a movie duration of 6000 at timescale 600 (10 s), with track
					// timescale 2997 and sample duration 100, gives 6000*2997/(600*100) = 299.7,
					// which rounds up to 300 frames.
					int duration = (int) Math.Ceiling((double) reader.reader.Movie.Duration * track.TimeScale / (reader.reader.Movie.TimeScale * (double) track.GetSampleDuration(0)));
					if (duration < track.Duration)
						return duration;
					else
						return (int) track.Duration;
				}
			}

			/// <summary>
			/// Only the first video track is examined. The loop breaks on it whether or not it is
			/// kept, so later video tracks are never tried.
			/// </summary>
			public override void ReadIndex()
			{
				int count = reader.reader.Movie.TrackCount;
				for (int i = 0; i < count; ++i)
				{
					Mp4.Track track = reader.reader.Movie.GetTrack(i);
					if (track.Media.MediaType == Mp4.Media.VideoMediaType)
						if (track.Media != null)
						{
							this.track = new VideoStream.Track(this, track);

							// Only the first indexing on an engine with an unknown format sets the
							// presentation's format, resolution and frame rate; later indexing
							// leaves them as they are.
							if (reader.Clip.Engine.Presentation.VideoFormat == VideoFormat.Unknown) {
								reader.Clip.Engine.Presentation.VideoFormat = (VideoFormat) this.track.Format.Value;
								reader.Clip.Engine.Presentation.HorizontalResolution = this.track.HorizontalResolution;
								reader.Clip.Engine.Presentation.VerticalResolution = this.track.VerticalResolution;
								// The first division is on uints, which truncates to whole
								// thousandths. Example: 30000*1000/1001 = 29970, and 29970/1000.0
								// = 29.97.
								reader.Clip.Engine.Presentation.FrameRate = this.track.TimeScale * 1000 / this.track.GetSampleDuration(0) / 1000.0;
							}

							// The format check comes after the presentation is filled in, so a
							// rejected track has still set the presentation values.
							if (this.track.Format == reader.Clip.Engine.Presentation.QuickTimeFourCC)
								break;
							else
							{
								this.track.Dispose();
								this.track = null;
								break;
							}
						}
				}
			}

			/// <summary>
			/// Frames and video samples correspond one to one.
			/// </summary>
			public override void BeginMedia(int frame)
			{
				sample = frame;
			}

			/// <summary>
			/// Throws for a non-video frame. With no track the frame is left as is and the position
			/// does not advance.
			/// </summary>
			public override void ReadFrame(RtpFrame frame)
			{
				if (frame.MediaType != SdpMediaType.Video)
					throw new ArgumentException("Expecting video frame.");

				if (track == null)
					return;

				track.ReadSample(sample, frame);
				++sample;
			}
		}

		/// <summary>
		/// Gathers up to 16 sound tracks and interleaves all their channels into one PCM frame,
		/// converting frame positions to sample positions through presentation timing.
		/// </summary>
		protected class AudioStream : Stream, IDisposable
		{
			/// <summary>
			/// Wraps one sound track and resolves its sample layout and byte order.
			/// </summary>
			protected class Track : IDisposable
			{
				private AudioStream stream;
				private Mp4.Track track;
				private Mp4.Media media;
				private Mp4.SoundDescription description;
				private AudioFormat format;

				/// <summary>
				/// Format starts as the description's four-character code and may be switched to a
				/// little-endian variant by the wave extension.
				/// </summary>
				public Track(AudioStream stream, Mp4.Track track)
				{
					this.stream = stream;
					this.track = track;

					media = this.track.Media;
					if (media == null)
						throw new NullReferenceException("Invalid media");

					description = media.GetSampleDescription(0) as Mp4.SoundDescription;

					Mp4.Apple.SoundDescriptionV1 description1 = description as Mp4.Apple.SoundDescriptionV1;

					format = (AudioFormat) description.DataFormat.Value;
					if (description1 != null)
					{
						// Inconsistent V1 byte counts are rewritten from the presentation's bit
						// depth. Example: 24 bits with 2 channels gives BytesPerSample 3,
						// BytesPerPacket 3 and BytesPerFrame 6. The change is made on the
						// description object itself.
						if (description1.BytesPerFrame != description1.BytesPerPacket * description1.Channels)
						{
							int bytesPerSample = stream.reader.Clip.Engine.Presentation.BitsPerSample / 8;
							description1.BytesPerSample = (uint) bytesPerSample;
							description1.BytesPerPacket = (uint) bytesPerSample;
							description1.BytesPerFrame = (uint) (bytesPerSample * description1.Channels);
						}

						Mp4.Apple.AudioDecompressionParams ddesc = description.Extensions.Find(
							e => e.Type == BoxType.wave) as Mp4.Apple.AudioDecompressionParams;

						// Any exception while inspecting the endian flags is swallowed and the
						// format stays unchanged.
						try
						{
							if (ddesc != null)
								if (ddesc.HasEndian && ddesc.LittleEndian)
								{
									// Change big endian format to little endian.
									if (format == AudioFormat.Twos)
										format = AudioFormat.Sowt;
									else if (format == AudioFormat.Audio24)
										format = AudioFormat.Audio24LittleEndian;
								}
						}
						catch(Exception)
						{}
					}

					if (description == null)
						throw new OutOfMemoryException("Unable to allocate sound description");
				}

				~Track()
				{
					Dispose();
				}

				public void Dispose()
				{
					GC.SuppressFinalize(this);
				}

				public uint TimeScale
				{
					get { return media.TimeScale; }
				}

				public long Duration
				{
					get { return media.SampleCount; }
				}

				public AudioFormat Format
				{
					get { return format; }
				}

				/// <summary>
				/// Returns 0 when there is no description, which also makes the track add nothing
				/// to AudioStream.Channels.
				/// </summary>
				public short Channels
				{
					get
					{
						if (description == null)
							return 0;
						else
							return (short) description.Channels;
					}
				}

                /// <summary>
                /// Bytes per single-channel sample; for example, a 16-bit description without a
                /// single-sample V1 packet gives 16/8 = 2.
                /// </summary>
                private int SampleSize
                {
                    get
                    {
                        int size;
                        Mp4.Apple.SoundDescriptionV1 description1 = description as Mp4.Apple.SoundDescriptionV1;
                        
                        // From the QuickTime File Format Specification:
                        // "For uncompressed audio, three constants are provided -
                        // k24BitLittleEndianFormat, k24BitBigEndianFormat and
                        // k32BitFloatBigEndianFormat (see SoundDescription.h for details).
                        // These should be used as the formatFlags for 24-bit or 32-bit
                        // uncompressed audio."

                        if (description1 != null && description1.SamplesPerPacket == 1)
                        {
                            size = (int)description1.BytesPerPacket;
                        }
                        else
                        {
                            size = (int)description.BitsPerSample / 8;
                        }

                        return size;
                    }
                }

                /// <summary>
                /// Reads nSamples multichannel samples starting at sample, issuing one read per
                /// contiguous run in the file. Returns null when the start is past the end.
                /// </summary>
                public byte[] ReadSamples(long sample, int nSamples)
                {
                    int init, count;
                    int dataSize;
                    int bufferOffset;
                    byte[] data;
                    long offset;
                    long nextSample;
                    long mediaSamples = media.SampleCount;

                    if (sample >= mediaSamples) {
                        return null;
                    }

                    // Trims the request at the end of the media. Example: with 1000 samples, a
                    // start of 990 and a request for 20, only 10 are read.
                    if (sample + nSamples >= mediaSamples)
                    {
                        nSamples = (int) (mediaSamples - sample);
                    }

                    count = nSamples;
                    // The buffer is sized once for the trimmed count. Example: 10 samples * 2
                    // bytes * 2 channels = 40 bytes.
                    dataSize = count * SampleSize * Channels;
                    data = new byte[dataSize];

                    bufferOffset = 0;
                    init = (int) sample;
                    nextSample = 0;
                    while (nSamples > 0)
                    {
                        // The run length is the distance to the next discontiguous sample, capped
                        // at what remains.
                        nextSample = media.GetNextDiscontiguousSample(init);
                        count = (int) (nextSample - init);
                        if (count > nSamples) count = nSamples;
                        // A zero-length run ends the loop and leaves the rest of the buffer
                        // zeroed.
                        if (count == 0) break;

                        offset = media.GetSampleOffset(init);
                        dataSize = count * SampleSize * Channels;

                        stream.reader.Read(offset, data, bufferOffset, dataSize);

                        bufferOffset += dataSize;
                        nSamples -= count;
                        init += count;
                    }

                    return data;
                }
			}

			/// <summary>
			/// Sixteen slots, filled with sound tracks from index 0 in file order; empty slots stay
			/// null.
			/// </summary>
			private AudioStream.Track[] tracks;
			/// <summary>
			/// Index of the next audio sample, shared by all tracks.
			/// </summary>
			private long sample;
            /// <summary>
            /// framesPerChunk frames of video span samplesPerChunk audio samples; this ratio
            /// converts between frame and sample positions.
            /// </summary>
            private long samplesPerChunk, framesPerChunk;

            public AudioStream(MovReader reader) : base(reader)
			{
				tracks = new AudioStream.Track[16];
				for (int i = 0; i < 16; ++i)
					tracks[i] = null;
			}
			
			~AudioStream()
			{
				Dispose();
			}

			public void Dispose()
			{
				for (int i = 0; i < 16; ++i)
					if (tracks[i] != null) {
						tracks[i].Dispose();
						tracks[i] = null;
					}

				GC.SuppressFinalize(this);
			}

			/// <summary>
			/// Takes the shortest track length in samples and converts it to frames, rounding up.
			/// </summary>
			public override int Duration
			{
				get
				{
					if (Channels == 0)
						return 0;

					long duration = long.MaxValue;
					// Scans slots from 0 up to the channel total and stops at the first empty
					// slot.
					for (int i = 0; i < Channels; ++i) {
						if (tracks[i] == null)
							break;

						duration = Math.Min(duration, tracks[i].Duration);
					}

					// Example: 480480 samples * 30 / 48048 = 300 frames.
					return (int) Math.Ceiling((duration * framesPerChunk) / (double) samplesPerChunk);
				}
			}
			
			/// <summary>
			/// Collects every sound track, then derives the chunk ratio from the presentation.
			/// </summary>
			public override void ReadIndex()
			{
				int count = reader.reader.Movie.TrackCount;
				int j = 0;
				for (int i = 0; i < count; ++i)
				{
					Mp4.Track track = reader.reader.Movie.GetTrack(i);
					Mp4.Media media = track.Media;
					if (media.MediaType == Mp4.Media.SoundMediaType)
						if (track.Media != null)
							tracks[j++] = new AudioStream.Track(this, track);
				}

                Presentation p = reader.Clip.Engine.Presentation;
                framesPerChunk = p.Modulus;
                // Integer arithmetic, with the multiplication done before the division. Example:
                // modulus 30, frame duration 1001, sample rate 48000 and timescale 30000 give
                // 30*1001*48000/30000 = 48048 samples per 30 frames.
                samplesPerChunk = framesPerChunk * p.FrameDuration * p.SampleRate / p.TimeScale;
			}

			/// <summary>
			/// Example: frame 300 gives 300*48048/30 = 480480. When framesPerChunk is zero the
			/// previous position is kept.
			/// </summary>
			public override void BeginMedia(int frame)
			{
                if(framesPerChunk != 0)
                    sample = frame * samplesPerChunk / framesPerChunk;
			}

			/// <summary>
			/// Throws for a non-audio frame, then hands the frame to the PCM overload through an
			/// as-cast.
			/// </summary>
			public override void ReadFrame(RtpFrame frame)
			{
				if (frame.MediaType != SdpMediaType.Audio)
					throw new ArgumentException("Expecting audio frame.");

				if (tracks == null)
					return;

                ReadFrame(frame as PcmAudioFrame);
			}

			/// <summary>
			/// Total channels across every track; empty slots count as zero.
			/// </summary>
			public Int32 Channels
			{
				get { return tracks.Sum(t => t == null ? 0 : t.Channels); }
			}

            /// <summary>
            /// Length comes from the frame's own sample count, sample size and channel count before
            /// any track is read.
            /// </summary>
            public void ReadFrame(PcmAudioFrame frame)
            {
                frame.Length = frame.Samples * frame.SampleSize * frame.Channels;

                // Output channel number. Each track's channels take the next consecutive numbers;
                // for example, a stereo track followed by a mono track fills channels 0 and 1,
                // then 2.
                int c = 0;
                for (int i = 0; i < tracks.Length; i++)
                {
                    if (tracks[i] != null)
                    {
                        byte[] data = tracks[i].ReadSamples(sample, frame.Samples);
                        // A track past its end returns null, so its channels are not written and c
                        // does not advance for them.
                        if (data != null)
                        {
                            for(int j = 0; j < tracks[i].Channels; j++)
                                frame.PutChannel(c++, j, tracks[i].Channels, data, tracks[i].Format);
                        }
                    }
                }
                // The position advances by the frame's sample count even when some tracks have
                // ended.
                sample += frame.Samples;
            }
        }

        /// <summary>
        /// Turns each sample of one closed-caption track into a VANC atom and writes it into a
        /// PipelineAtomFrame, adding the frame's timecode as well.
        /// </summary>
        protected class CaptionStream : Stream, IDisposable
		{
			protected class Track : IDisposable
			{
				private CaptionStream stream;
				private Mp4.Track track;
				private Mp4.Media media;
				private Mp4.SampleDescription description;

                /// <summary>
                /// Counts caption packets built from byte pairs; only its low 16 bits are written
                /// into each packet's header and footer.
                /// </summary>
                private int sequence;

				public Track(CaptionStream stream, Mp4.Track track)
				{
					this.stream = stream;
					this.track = track;

					media = this.track.Media;
					if (media == null)
						throw new NullReferenceException("Invalid media");

					description = media.GetSampleDescription(0);
					if (description == null)
						throw new OutOfMemoryException("Unable to allocate sample description");
				}

				~Track()
				{
					Dispose();
				}

				public void Dispose()
				{
					GC.SuppressFinalize(this);
				}

				public uint TimeScale
				{
					get { return media.TimeScale; }
				}
			
				public uint GetSampleDuration(long sample)
				{
					return media.GetSampleDuration(sample);
				}

				public long Duration
				{
					get { return media.SampleCount; }
				}

				public FourCharacterCode Format
				{
					get { return description.DataFormat; }
				}

				/// <summary>
				/// Adds nothing for a null timecode. Otherwise each time field is split into units
				/// and tens digits, and each digit is shifted into the high nibble of an
				/// even-indexed byte.
				/// </summary>
				private void AddTimecodeToVancAtom(VancAtom vancAtom, TimeCode timeCode)
				{
					if (timeCode != null)
					{
						byte[] line9TC = new byte[]
						{
							0x00,
							0xff, 0xff,
							0x60, 0x60,
							0x10,
							0x00, // frame units
							0x00,
							0x00, // frame tens and drop frame flag
							0x00,
							0x00, // second units
							0x00,
							0x00, // second tens and field flag
							0x00,
							0x00, // minute units
							0x00,
							0x00, // minute tens
							0x00,
							0x00, // hour units
							0x00,
							0x00, // hour tens
							0x00,
							0x00
						};

                        int frameCount = timeCode.Frames;
						// At a modulus of 40 or more the frame count is halved, and an odd frame
						// sets 0x80 in byte 12. Example: frame 45 at modulus 50 gives frameCount
						// 22, so byte 6 = 0x28 and byte 8 = 0x20.
						if (timeCode.Modulus >= 40)
							frameCount /= 2;

						line9TC[6] = (byte) ((frameCount % 10) << 4);
						line9TC[6] |= 0x08;

						line9TC[8] = (byte) ((frameCount / 10) << 4);
						if (timeCode.DropFrame)
							line9TC[8] |= 0x40;

						// Example: 37 seconds gives byte 10 = 0x70 and byte 12 = 0x30.
						line9TC[10] = (byte) ((timeCode.Seconds % 10) << 4);
						line9TC[12] = (byte) ((timeCode.Seconds / 10) << 4);
						if ((timeCode.Modulus >= 40) && ((timeCode.Frames & 1) == 1))
							line9TC[12] |= 0x80;

						line9TC[14] = (byte) ((timeCode.Minutes % 10) << 4);
						line9TC[16] = (byte) ((timeCode.Minutes / 10) << 4);

						line9TC[18] = (byte) ((timeCode.Hours % 10) << 4);
						line9TC[20] = (byte) ((timeCode.Hours / 10) << 4);
							
						if ((stream.reader.Clip.Engine.Presentation.VerticalResolution == VerticalResolution.p1080) ||
                            (stream.reader.Clip.Engine.Presentation.VerticalResolution == VerticalResolution.p720))
							vancAtom.Add(line9TC, VancAtom.SpaceType.Both, 9);
						else
						{
							// Add to both fields
							vancAtom.Add(line9TC, VancAtom.SpaceType.Both, 9);
							vancAtom.Add(line9TC, VancAtom.SpaceType.Both, 571);
						}
					}
				}

				/// <summary>
				/// Samples past the end leave the frame untouched. Otherwise the payload is read,
				/// turned into one atom, and serialized into the frame buffer.
				/// </summary>
				public void ReadSample(long sample, PipelineAtomFrame frame)
				{
					if (sample >= media.SampleCount)
						return;

					// Read the sample payload.
					long offset = media.GetSampleOffset(sample);
					// The sample size is narrowed to int and used directly as the buffer length.
					int length = (int) media.GetSampleSize(sample);
					byte[] bytes = new byte[length];
					stream.reader.Read(offset, bytes);

					// Construct the pipeline atom.
					Parser parser = new Parser();
					VancAtom atom = new VancAtom(ByteOrder.LittleEndian);

					if (Format.Value == 0x63373038u) // 'c708'
					{
						// Put it in an atom.
						int size = Math.Min(Math.Max(length - 8, 0), (int) byte.MaxValue);
						byte[] cdat = new byte[size + 7];

						cdat[0] = 0; cdat[1] = 0xff; cdat[2] = 0xff; cdat[3] = (byte) 'a';
						cdat[4] = (byte) 0x01; cdat[5] = (byte) size;
						

						System.Array.Copy(bytes, 8, cdat, 6, size);
						atom.Add(cdat, VancAtom.SpaceType.Odd, 9);
					}
					else
					{
                        // Both pairs default to 0x80 0x80 and keep that value for sample lengths
                        // not listed below.
                        byte[] service = { 0x80, 0x80 }, captions = { 0x80, 0x80 };

                        ++sequence;
						// Lengths 2, 6 and 10 supply only the first pair, taken from the last two
						// bytes. Lengths 4, 8 and 12 supply both pairs, taken from the last four
						// bytes.
						if (bytes.Length == 2)
						{
							service[0] = bytes[0];
							service[1] = bytes[1];
                        }
                        else if (bytes.Length == 4)
                        {
							service[0] = bytes[0];
							service[1] = bytes[1];

                            captions[0] = bytes[2];
							captions[1] = bytes[3];
                        }
                        else if (bytes.Length == 6)
                        {
                            service[0] = bytes[4];
                            service[1] = bytes[5];
                        }
                        else if (bytes.Length == 8)
                        {
                            service[0] = bytes[4];
                            service[1] = bytes[5];

                            captions[0] = bytes[6];
                            captions[1] = bytes[7];
                        }
                        else if (bytes.Length == 10)
                        {
                            service[0] = bytes[8];
                            service[1] = bytes[9];
                        }
                        else if (bytes.Length == 12)
                        {
                            service[0] = bytes[8];
                            service[1] = bytes[9];

                            captions[0] = bytes[10];
                            captions[1] = bytes[11];
                        }

                        byte cdp_frame_rate_code = 0;
                        int byte_pair_count = 20;
                        // True when the actual rate is below the nominal modulus; for example,
                        // 29.97 < 30 selects code 4 rather than 5.
                        bool higher = stream.reader.Clip.Engine.Presentation.FrameRate < stream.reader.Clip.Engine.Presentation.Modulus;

                        // The modulus selects the rate code and the number of three-byte entries.
                        // Any other modulus keeps code 0 and 20 entries.
                        switch (stream.reader.Clip.Engine.Presentation.Modulus)
                        {
                            case 24:
                                cdp_frame_rate_code = higher ? (byte) 1 : (byte) 2;
                                byte_pair_count = 25;
                                break;

                            case 25:
                                cdp_frame_rate_code = 3;
                                byte_pair_count = 20;
                                break;

                            case 30:
                                cdp_frame_rate_code = higher ? (byte) 4 : (byte) 5;
                                byte_pair_count = 20;
                                break;

                            case 50:
                                cdp_frame_rate_code = 6;
                                byte_pair_count = 12;
                                break;

                            case 60:
                                cdp_frame_rate_code = higher ? (byte) 7 : (byte) 8;
                                byte_pair_count = 10;
                                break;
                        }

                        // length2 covers everything from index 6 through the checksum: 9 header
                        // bytes, 3 per entry, 3 footer bytes and the checksum. For 20 entries that
                        // is 73, in an 80-byte array.
                        int length2 = (13 + (byte_pair_count * 3));
                        byte[] cdp1 = new byte[length2 + 7];
 
                        cdp1[0] = 0; cdp1[1] = (byte) 0xff; cdp1[2] = (byte) 0xff; cdp1[3] = (byte) 'a';
				        cdp1[4] = 0x01; cdp1[5] = (byte) length2;

                        int c = 6; // index into cdp array
				        // The third byte repeats length2; the fourth puts the rate code in the
				        // high nibble, so code 4 gives 0x4F.
				        cdp1[c++] = 0x96; cdp1[c++] = 0x69; cdp1[c++] = (byte) (length2); cdp1[c++] = (byte) ((cdp_frame_rate_code << 4) | 0xf); 
				        cdp1[c++] = 0x41; cdp1[c++] = (byte) (this.sequence >> 8); cdp1[c++] = (byte) (this.sequence % 256); 
                        // The entry count goes into the low bits; 20 gives 0xF4 and 25 gives 0xF9.
                        cdp1[c++] = 0x72; cdp1[c++] = (byte) (0xE0 | byte_pair_count);

                        int cc = 0; // cc is cc_data count/byte_pair_count
				        // The first entry carries the service pair. The second carries the
				        // captions pair only when there are at least 20 entries, so moduli 50 and
				        // 60 drop it. All remaining entries are filler.
				        while (cc < byte_pair_count)
				        {
                            if (cc == 0)
					        {
						        cdp1[c++] = (byte) (0xFC);
						        cdp1[c++] = service[0];
						        cdp1[c++] = service[1];
					        }
					        else if (cc == 1 && byte_pair_count >= 20)
					        {
						        cdp1[c++] = (byte) (0xFD);
                                cdp1[c++] = captions[0];
                                cdp1[c++] = captions[1];
					        }
					        else
					        {
						        cdp1[c++] = (byte) (0xFA);
						        cdp1[c++] = 0;
						        cdp1[c++] = 0;
					        }
					
					        cc++;
				        }

                        // The footer repeats the same sequence value as the header.
                        cdp1[c++] = 0x74; 
				        cdp1[c++] = (byte) (this.sequence >> 8); cdp1[c++] = (byte) (this.sequence % 256);

				        // The sum wraps at 256 and skips the six prefix bytes. Negating it makes
				        // the bytes from index 6 through the checksum total zero modulo 256; for
				        // example, a sum of 0x37 gives 0xC9.
				        byte checksum = 0; // cdp_footer_1
				        for (int j = 6; j < c; j++) // j initialized to ignore vanc index bytes
					        checksum += cdp1[j];
				        cdp1[c++] = (byte) (-checksum);

                        atom.Add(cdp1, VancAtom.SpaceType.Odd, 9);
					}

					// The timecode goes into the same atom as the caption data, and the atom is
					// sorted only after every addition.
					AddTimecodeToVancAtom(atom, frame.TimeCode);
					
					atom.Sort();
					parser.Atoms.Add(atom);
					// Serializes the single atom under Atom.Signature. CopyTo throws when the
					// frame buffer is shorter than the result.
					bytes = parser.Write(Atom.Signature); // 'atom'

					frame.Length = bytes.Length;
					bytes.CopyTo(frame.Buffer, 0);
				}
			}

			/// <summary>
			/// The first closed-caption track, or null when the movie has none.
			/// </summary>
			private CaptionStream.Track track;
			private long sample;

			public CaptionStream(MovReader reader) : base(reader)
			{}

			~CaptionStream()
			{
				Dispose();
			}

			public void Dispose()
			{
				if (track != null) {
					track.Dispose();
					track = null;
				}

				GC.SuppressFinalize(this);
			}

			/// <summary>
			/// One caption sample per frame is assumed, so the sample count is the frame count.
			/// </summary>
			public override int Duration
			{
				get
				{
					if (track == null)
						return 0;

					return (int) track.Duration;
				}
			}

			/// <summary>
			/// Keeps the first closed-caption track and stops searching.
			/// </summary>
			public override void ReadIndex()
			{
				int count = reader.reader.Movie.TrackCount;
				for (int i = 0; i < count; ++i)
				{
					Mp4.Track track = reader.reader.Movie.GetTrack(i);
					if (track.Media.MediaType == Mp4.Media.ClosedCaptionMediaType)
						if (track.Media != null)
						{
							this.track = new CaptionStream.Track(this, track);
							break;
						}
				}
			}

			public override void BeginMedia(int frame)
			{
				sample = frame;
			}

			/// <summary>
			/// Throws for a non-application frame; the frame is then passed on as a
			/// PipelineAtomFrame.
			/// </summary>
			public override void ReadFrame(RtpFrame frame)
			{
				if (frame.MediaType != SdpMediaType.Application)
					throw new ArgumentException("Expecting application frame.");

				if (track == null)
					return;

				track.ReadSample(sample, frame as PipelineAtomFrame);
				++sample;
			}
		}

		/// <summary>
		/// Maps between frame numbers and timecodes using the timecode track. Each sample holds a
		/// starting frame count, stored as a big-endian int32, and spans a number of frames.
		/// </summary>
		protected class TimeCodeReader
		{
            private MovReader reader;
			private Mp4.Track track;
			private Mp4.Media media;
            /// <summary>
            /// Maps a timecode sample index to its starting frame count, so each count is read from
            /// the file once.
            /// </summary>
            private Dictionary<long, int> sampleCache;

			public TimeCodeReader(MovReader reader)
            {
                this.reader    = reader;
                sampleCache = new Dictionary<long, int>();
            }

			~TimeCodeReader()
			{
				Dispose();
			}

			public void Dispose()
			{
				GC.SuppressFinalize(this);
			}

			/// <summary>
			/// Keeps the first timecode track. With none, track stays null and the lookups below
			/// fall back.
			/// </summary>
			public void ReadIndex()
			{
				int count = reader.reader.Movie.TrackCount;
				for (int i = 0; i < count; ++i)
				{
					Mp4.Track track = reader.reader.Movie.GetTrack(i);
					if (track.Media.MediaType == Mp4.Media.TimeCodeMediaType)
						if (track.Media != null) {
							this.track = track;
							this.media = this.track.Media;
							break;
						}
				}
			}

            /// <summary>
            /// Walks the samples, adding up their frame spans until frame falls inside one. Returns
            /// null when there is no track or the frame lies beyond every sample.
            /// </summary>
            public TimeCode GetTimeCodeForFrame(int frame)
            {
                TimeCode tc = null;

                if (track == null)
					return null;

				int sampleStart = 0;
				for (long i = 0, count = media.SampleCount; i < count; ++i)
				{
					int sampleIndex = media.GetSampleDescriptionIndex(i);
					Mp4.Apple.TimeCodeDescription tcdesc = media.GetSampleDescription(sampleIndex) as Mp4.Apple.TimeCodeDescription;
				
					int timeScale     = tcdesc.TimeScale;
                    int frameDuration = (int) tcdesc.FrameDuration;
                    int modulus       = (int) tcdesc.Modulus;
                    bool dropFrame    = tcdesc.DropFrame;

                    int totalFrames;
                    if (sampleCache.ContainsKey(i))
                        totalFrames = sampleCache[i];
                    else
                    {
					    long tcsample     = media.GetSampleOffset(i);
                        totalFrames       = reader.ReadInt32(tcsample);
                        sampleCache[i] = totalFrames;
                    }

                    long dur = media.GetSampleDuration(i);
                    // Converts the duration from media units into timecode frames. Example: 10010
                    // units at media timescale 30000, with timecode timescale 30000 and frame
                    // duration 1001, gives 10 frames.
                    dur = dur * timeScale / media.TimeScale;
                    dur /= frameDuration;
                    int count1 = sampleStart + (int)dur;

					if (frame >= sampleStart && frame < count1)
					{
                        tc = new TimeCode(timeScale, frameDuration, modulus, dropFrame);
                        // Example: a sample that starts at count 108000 and covers frames 0 to 299
                        // maps frame 10 to TotalFrames 108010.
                        tc.TotalFrames = totalFrames + (frame - sampleStart);
						break;
					}

					sampleStart += (int) dur;
				}

                return tc;
            }

            /// <summary>
            /// A null time maps to frame 0. With no track the time's TotalFrames is used as the
            /// frame, and the same value is returned when no sample matches.
            /// </summary>
            public int GetFrameForTimeCode(TimeCode time)
            {
                if (time == null)
                    return 0;

                int frame = time.TotalFrames;
                if (track == null)
					return frame;

				int sampleStart = 0;
				for (long i = 0, count = media.SampleCount; i < count; ++i)
				{
					int sampleIndex = media.GetSampleDescriptionIndex(i);
					Mp4.Apple.TimeCodeDescription tcdesc = media.GetSampleDescription(sampleIndex) as Mp4.Apple.TimeCodeDescription;
				
					int timeScale     = tcdesc.TimeScale;
                    int frameDuration = (int) tcdesc.FrameDuration;
                    int modulus = (int) tcdesc.Modulus;
                    bool dropFrame = tcdesc.DropFrame;

                    int totalFrames;
                    if (sampleCache.ContainsKey(i))
                        totalFrames = sampleCache[i];
                    else
                    {
					    long tcsample     = media.GetSampleOffset(i);
                        totalFrames       = reader.ReadInt32(tcsample);
                        sampleCache[i] = totalFrames;
                    }

                    TimeCode start = new TimeCode(timeScale, frameDuration, modulus, dropFrame);
                    start.TotalFrames = totalFrames;

					// The first edit's media time, converted to frames, shifts where this sample's
					// timecode begins.
					if (track.Edit != null) {
                        Mp4.EditList.Record record = track.Edit.EditList[0];
						if (record != null)
							start += (int) (record.Time / tcdesc.FrameDuration);
					}

					long dur = media.GetSampleDuration(i);
                    dur = dur * timeScale / media.TimeScale;
                    dur /= frameDuration;
					TimeCode end = start + (int)dur;

					// The second clause handles a span whose end compares below its start after
					// the addition; there any time at or after the start, or before the end,
					// matches.
					if ((start < end) && (time >= start) && (time < end) ||
						(end < start) && ((time >= start) || (time < end)))
					{
						// The frame is the sample's first frame plus the distance from that
						// sample's start timecode.
						frame = sampleStart + (time - start).TotalFrames; 
						break;
					}

					sampleStart += (int) dur;
				}

				return frame;
			}
		}
		#endregion

        ////////////////////////////////////////////////////////////////////
		
		#region Instance variables
		////////////////////////////////////////////////////////////////////

		private MovContainer container;
		/// <summary>
		/// Parser that holds the movie after ReadIndex; nested streams reach it through
		/// reader.reader.
		/// </summary>
		private Mp4.Reader reader;
		/// <summary>
		/// The single seekable stream that every sample, timecode and box read goes through.
		/// </summary>
		private ReaderStream stream;
		private TimeCodeReader timecode;
		private VideoStream video;
		private AudioStream audio;
		private CaptionStream caption;
		private Metadata metadata;
		/// <summary>
		/// Timecode expected on the next ReadMedia call; a mismatch triggers a re-seek.
		/// </summary>
		private TimeCode time;
		/// <summary>
		/// Index of the next frame to read; advanced once per ReadMedia call.
		/// </summary>
		private int frame;

		#endregion ////////////////////////////////////////////////////////
		
		#region Construction, release
		////////////////////////////////////////////////////////////////////


		public MovReader(MovContainer container, Clip clip) : base(clip)
		{
			this.container = container;
			reader = new Mp4.Reader();
		}

		~MovReader()
		{
			Dispose();
		}

		/// <summary>
		/// Closes the stream and disposes each helper, then drops the clip and stream references;
		/// the helper fields keep their objects.
		/// </summary>
		public override void Dispose()
		{
			if (stream != null) {
				stream.Close();
			}

			if (timecode != null) {
				timecode.Dispose();
			}
		
			if (video != null) {
				video.Dispose();
			}

			if (audio != null) {
				audio.Dispose();
			}

			if (caption != null) {
				caption.Dispose();
			}

			clip = null;
			stream = null;

			GC.SuppressFinalize(this);
		}
		#endregion ////////////////////////////////////////////////////////

		#region Properties
		////////////////////////////////////////////////////////////////////

		public override TimeCode Start
		{
			// Timecode of frame 0; null when there is no timecode track or it has no samples.
			get
			{
				if (timecode == null)
					throw new InvalidOperationException();
				
				return timecode.GetTimeCodeForFrame(0);
			}
		}

		/// <summary>
		/// The shorter of the video and audio lengths, in frames.
		/// </summary>
		public override int Duration
		{
			get
			{
				if (video == null)
					throw new InvalidOperationException();

				if (audio == null)
					throw new InvalidOperationException();

				return Math.Min(video.Duration, audio.Duration);
			}
		}

		public override int AudioChannels
		{
			get
			{
				if (audio == null)
					return 0;

				return audio.Channels;
			}
		}

		public override Metadata Metadata
		{
			get { return metadata; }
		}
		#endregion ////////////////////////////////////////////////////////

		/// <summary>
		/// Reads four bytes at offset as a big-endian int32, swapping them on little-endian hosts.
		/// Example: 00 01 86 A0 gives 100000.
		/// </summary>
		protected int ReadInt32(long offset)
		{
			byte[] bytes = new byte[Marshal.SizeOf(typeof(int))];

			stream.Seek(offset, SeekOrigin.Begin);
			stream.Read(bytes, 0, bytes.Length);

			if (BitConverter.IsLittleEndian)
			{
				// Swap byte ordering
				byte tmp;

				tmp = bytes[0]; bytes[0] = bytes[3]; bytes[3] = tmp;
				tmp = bytes[1]; bytes[1] = bytes[2]; bytes[2] = tmp;
			}

			return BitConverter.ToInt32(bytes, 0);
		}

		protected void Read(long offset, byte[] buffer)
		{
			Read(offset, buffer, 0, buffer.Length);
		}

		/// <summary>
		/// Every read seeks first, because the stream is shared by all helpers.
		/// </summary>
		protected void Read(long offset, byte[] buffer, int index, int count)
		{
			stream.Seek(offset, SeekOrigin.Begin);
			stream.Read(buffer, index, count);
		}

		public override long GetSize()
		{
			return stream.Length;
		}

		public override TimeCode GetTimeCodeForFrame(int frame)
		{
			if (timecode == null)
				throw new InvalidOperationException();

			return timecode.GetTimeCodeForFrame(frame);
		}

		public override int GetFrameForTimeCode(TimeCode time)
		{
			if (timecode == null)
				throw new InvalidOperationException();

			return timecode.GetFrameForTimeCode(time);
		}

		/// <summary>
		/// Always replaces metadata with a new object, which stays empty when the movie has none.
		/// Each field comes from one QuickTime key, with Title taken from displayname.
		/// </summary>
		protected void ReadMetadata()
		{
			this.metadata = new Metadata();
			Mp4.Metadata metadata = reader.Movie.Metadata;

			if (metadata == null)
				return;

			this.metadata.Author      = metadata.GetStringItem("com.apple.quicktime.author");
			this.metadata.Comment     = metadata.GetStringItem("com.apple.quicktime.comment");
			this.metadata.Created     = metadata.GetStringItem("com.apple.quicktime.creationdate");
			this.metadata.Copyright   = metadata.GetStringItem("com.apple.quicktime.copyright");
			this.metadata.Description = metadata.GetStringItem("com.apple.quicktime.description");
			this.metadata.Director    = metadata.GetStringItem("com.apple.quicktime.director");
			this.metadata.Genre       = metadata.GetStringItem("com.apple.quicktime.genre");
			this.metadata.Information = metadata.GetStringItem("com.apple.quicktime.information");
			this.metadata.Keywords    = metadata.GetStringItem("com.apple.quicktime.keywords");
			this.metadata.Producer    = metadata.GetStringItem("com.apple.quicktime.producer");
			this.metadata.Title       = metadata.GetStringItem("com.apple.quicktime.displayname");
		}

		/// <summary>
		/// Scans top-level boxes from the current position and restores that position afterward.
		/// Example: ftyp, mdat, mdat stops at the second mdat and returns true; ftyp, mdat, moov
		/// returns false.
		/// </summary>
		private bool IsSegmented(System.IO.Stream stream)
		{
			// A segmented file has more than one mdat atom ahead of its moov atom.
			long position = stream.Position;
			int moovCount = 0;

            Obratia.Soa.IO.BinaryReader reader = new Obratia.Soa.IO.BinaryReader(stream, ByteOrder.BigEndian);
            while (moovCount < 2)
            {
                long start = stream.Position;

                uint size = reader.ReadUInt32();
                BoxType type = (BoxType)((int)Media.FourCharacterCode.ReadUInt32(reader));
                // A size of 0 ends the scan.
                if (size == 0)
                    break;

                if (type == BoxType.mdat)
                    ++moovCount;

                // Reaching moov stops the scan, so boxes after it are not counted.
                if (type == BoxType.moov)
                    break;

                SkipBox.Skip(start, size, type, reader);
            }

			stream.Seek(position, SeekOrigin.Begin);
			return (moovCount > 1);
		}

		/// <summary>
		/// Creates the helpers, opens the stream, and parses the movie with FastTraverse set only
		/// for segmented files. The helpers are indexed afterward, because they read the parsed
		/// movie.
		/// </summary>
		public override void ReadIndex() 
		{
			timecode = new TimeCodeReader(this);
			video = new VideoStream(this);
			audio = new AudioStream(this);
			caption = new CaptionStream(this);

			// Without a container, the clip's path is opened directly.
			if (container == null)
				stream = new DirectAttachedStorage.DasReaderStream(this, Clip.Path);
			else
				stream = container.GetReaderStream(this);

            stream.FastTraverse = IsSegmented(stream);
			reader.ReadMovie(stream);
            stream.FastTraverse = false;

			timecode.ReadIndex();
			video.ReadIndex();
			audio.ReadIndex();
			caption.ReadIndex();

            ReadMetadata();
		}

		/// <summary>
		/// Any exception from the timecode lookup is swallowed and leaves the start at frame 0.
		/// </summary>
		public override void BeginMedia(TimeCode time)
		{
			this.time = time;
			frame = 0;

			try
			{
				frame = GetFrameForTimeCode(this.time);
			}
			catch (Exception)
			{}
			
			if (video == null)
				throw new InvalidOperationException();

			video.BeginMedia(frame);

			if (audio == null)
				throw new InvalidOperationException();
				
			audio.BeginMedia(frame);

			if (caption != null)
				caption.BeginMedia(frame);

            // Raised only after every stream has been positioned.
            OnReaderOpen();
		}

        /// <summary>
        /// Read some media from a "file" (which may be a raw device).  The media 
        /// starts at the specified time code in the file.
        /// </summary>
		public override void ReadMedia(TimeCode time, RtpVideoFrame video, RtpAudioFrame audio, RtpApplicationFrame application)
		{
			if (this.video == null)
				throw new InvalidOperationException();

			if (this.audio == null)
				throw new InvalidOperationException();
				
			// Re-seeks when the caller's time does not equal the expected one, or when the
			// position has passed the last video frame. Sequential calls whose time follows the
			// previous one by one frame skip this.
			if ((time != this.time) || (frame > this.video.Duration - 1))
			{
				this.time = time;
				frame = GetFrameForTimeCode(this.time);
				// Clamps to the last video frame. Example: with Duration 300, a lookup of 310
				// becomes 299.
				if (frame > this.video.Duration - 1)
					frame = this.video.Duration - 1;

				this.video.BeginMedia(frame);
				this.audio.BeginMedia(frame);

				if (caption != null)
					caption.BeginMedia(frame);
			}
				
			// Video, audio and caption are read in that order, each advancing its own position.
			this.video.ReadFrame(video);
			this.audio.ReadFrame(audio);

			if (caption != null)
                caption.ReadFrame(application);

			// A null expected time stays null; otherwise it advances one frame to match the next
			// sequential call.
			if (this.time != null)
				this.time += 1;

			++frame;
		}

		/// <summary>
		/// Ends each stream, then closes the shared stream. The field keeps its reference, so
		/// Dispose calls Close on it again.
		/// </summary>
		public override void EndMedia() 
		{
			if (video == null)
				throw new InvalidOperationException();

			video.EndMedia();

			if (audio == null)
				throw new InvalidOperationException();
				
			audio.EndMedia();

			if (caption != null)
				caption.EndMedia();

			if (stream != null)
				stream.Close();
		}
	}
}
