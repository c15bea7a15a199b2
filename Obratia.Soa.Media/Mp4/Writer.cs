 /*
  * Lays out a QuickTime/MP4 file on a seekable stream through a fixed order of calls.
  * WriteFileType puts the file type box at a chosen position, and OpenMediaData writes a wide box
  * and an empty media data header. The caller then writes sample bytes straight to the stream
  * while recording sample references on each track's media. CloseMediaData goes back and rewrites
  * the media data header with the final size, and WriteMovie writes the movie box after the
  * samples. Test runs that sequence for ten seconds of video and stereo audio.
  */
 using System.IO;
 using Obratia.Soa.IO;
 using BinaryWriter = System.IO.BinaryWriter;
 
 namespace Obratia.Soa.Media.Mp4
 {
     public class Writer
     {
         FileType ftyp;
         /// <summary>
         /// Holds the movie time scale and the tracks; WriteMovie writes it as it stands, so track
         /// durations must be set before that call.
         /// </summary>
         Movie moov;
 
         /// <summary>
         /// wide and mdat are set only between OpenMediaData and CloseMediaData.
         /// </summary>
         Box wide;
         MediaData mdat;
 
         public static void Test(Stream stream)
         {
             // The movie time scale of 600 is what AddMedia converts each track's media time into.
             Writer writer = new Writer(FileType.QuickTimeFileType, 0x20040600, 600);
 
             // This one data reference object is added to both the video and the audio media.
             Apple.AliasDataReference reference = new Apple.AliasDataReference(null);
             reference.SelfContained = true;
 
             Track videoTrack = writer.Movie.NewTrack();
             videoTrack.Width = 720;
             videoTrack.Height = 576;
             videoTrack.LoadSettings = new Apple.TrackLoadSettings();
             videoTrack.LoadSettings.DefaultHints = Apple.DefaultHints.HighQuality;
 
             videoTrack.ApertureMode = new Apple.TrackApertureMode();
             // Clean and production widths of 768 against an encoded width of 720 follow the 16/15
             // pixel aspect ratio set below: 720 * 16 / 15 = 768.
             videoTrack.ApertureMode.CleanDimensions.Width = 768;
             videoTrack.ApertureMode.CleanDimensions.Height = 576;
             videoTrack.ApertureMode.ProductionDimensions.Width = 768;
             videoTrack.ApertureMode.ProductionDimensions.Height = 576;
             videoTrack.ApertureMode.EncodedDimensions.Width = 720;
             videoTrack.ApertureMode.EncodedDimensions.Height = 576;
 
             // pixel aspect ratio 16/15, custom 720 x 576
             ImageDescription image = new ImageDescription(BoxType.dvcp);
             image.Width = 720;
             image.Height = 576;
             Apple.PixelAspectRatio pixelAspectRatio = new Apple.PixelAspectRatio();
             pixelAspectRatio.HorizontalSpacing = 16;
             pixelAspectRatio.VerticalSpacing = 15;
             image.Extensions.Add(pixelAspectRatio);
             Apple.CleanAperture cleanAperture = new Apple.CleanAperture();
             cleanAperture.Width = new Apple.Rational(720, 1);
             cleanAperture.Heigth = new Apple.Rational(576, 1);
             image.Extensions.Add(cleanAperture);
 
             // Media scale 25000 with the sample duration of 1000 passed for each frame below
             // gives 25 frames per second.
             Media videoMedia = videoTrack.NewMedia(Media.VideoMediaType, 25000);          // pal
             videoMedia.AddDataReference(reference);
             videoMedia.AddSampleDescription(image);
 
             Track audioTrack = writer.Movie.NewTrack();
             // 1 << 8 is 256, which is 1.0 in 8.8 fixed point.
             audioTrack.Volume = 1 << 8;
 
             Apple.SoundDescriptionV1 audio = new Apple.SoundDescriptionV1(BoxType.sowt);
             audio.Channels = 2;
             audio.BitsPerSample = 16;
             audio.SampleRate = 48000;
             audio.SamplesPerPacket = 1;
             audio.BytesPerFrame = 4;
             audio.BytesPerPacket = 4;
             audio.BytesPerSample = 2;
 
             Media audioMedia = audioTrack.NewMedia(Media.SoundMediaType, 48000);                  // sound
             audioMedia.AddDataReference(reference);
             audioMedia.AddSampleDescription(audio);
 
             // write to stream
             writer.WriteFileType(stream, 0);
             writer.OpenMediaData(stream, stream.Position);
 
             byte[] videoBuffer = new byte[144000];                  // dv pal frame
             // 48000 * 4 / 25 = 7680 bytes, which is 1920 four-byte stereo 16-bit frames, or 40 ms
             // at 48000 Hz.
             byte[] audioBuffer = new byte[48000 * 4 / 25];          // 4 bytes/sample
 
             for (int j = 0; j < 10; ++j)                            // 10 seconds
             {
                 for (int i = 0; i < 25; ++i)                        // 1s/25f = 40ms
                 {
                     // The reference is recorded at the current stream position before the frame's
                     // bytes are written there, so it points at the frame's first byte.
                     videoMedia.AddSampleReferences(1, stream.Position, (uint)videoBuffer.Length, 1000, 0);
                     stream.Write(videoBuffer, 0, videoBuffer.Length);
                 }
 
                 for (int i = 0; i < 25; ++i)                        // 1s/25f = 40ms
                 {
                     // Passes 1920, a size of 4 and a duration of 1 where video passes 1, 144000
                     // and 1000, matching the 1920 four-byte frames in each 7680-byte chunk; 25
                     // chunks make 48000 units, one second.
                     audioMedia.AddSampleReferences(1920, stream.Position, 4, 1, 0);
                     stream.Write(audioBuffer, 0, audioBuffer.Length);
                 }
             }
             // close media data box
             writer.CloseMediaData(stream, stream.Position, true);
 
             // update durations
             videoTrack.AddMedia(0, videoMedia.Duration);
             // The audio spans 250 chunks of 1920 = 480000 media units, and 480000 * 600 / 48000 =
             // 6000 movie units, the same as the video's 250000 * 600 / 25000.
             audioTrack.AddMedia(0, audioMedia.Duration);
             // The movie box goes after the media data, so its size never needs to be known before
             // the samples are written.
             writer.WriteMovie(stream, stream.Position);
         }
 
         /// <summary>
         /// Constructor.
         /// </summary>
         public Writer(FourCharacterCode brand, uint version, uint scale)
         {
             this.ftyp = new FileType(brand, version);
 
             moov = new Movie(scale);
 
             wide = null;
             mdat = null;
         }
 
         /// <summary>
         /// FileType box accessor.
         /// </summary>
         /// <remarks>
         /// Better to set values in constructor.
         /// </remarks>
         public FileType FileType { get { return ftyp; } }
 
         /// <summary>
         /// Movie box accessor.
         /// </summary>
         public Movie Movie { get { return moov; } }
 
         /// <summary>
         /// Writes FileType box to stream.
         /// </summary>
         /// <remarks>
         /// We rely on the correct sizes of FileType and Movie
         /// boxes since we don't seek or stream over them.
         /// </remarks>
         public void WriteFileType(Stream stream, long position)
         {
             BinaryWriter writer = new Obratia.Soa.IO.BinaryWriter(stream, ByteOrder.BigEndian);
             stream.Seek(position, SeekOrigin.Begin);
 
             // write File Type box
             ftyp.Write(writer);
         }
 
         /// <summary>
         /// Writes Movie to stream.
         /// </summary>
         /// <remarks>
         /// We rely on the correct sizes of FileType and Movie
         /// boxes since we don't seek or stream over them.
         /// </remarks>
         public void WriteMovie(Stream stream, long position)
         {
             BinaryWriter writer = new Obratia.Soa.IO.BinaryWriter(stream, ByteOrder.BigEndian);
             stream.Seek(position, SeekOrigin.Begin);
 
             // write Movie box
             moov.Write(writer);
         }
 
         /// <summary>
         /// Writes Wide box to stream.
         /// </summary>
         public void WriteWide(Stream stream, long position)
         {
             BinaryWriter writer = new Obratia.Soa.IO.BinaryWriter(stream, ByteOrder.BigEndian);
             stream.Seek(position, SeekOrigin.Begin);
 
             // Writes only an 8-byte header with size 8 and type wide, a box with no payload.
             writer.Write((uint)8);
             writer.Write(FourCharacterCode.ToByteArray((uint)BoxType.wide));
         }
 
         /// <summary>
         /// Writes Skip box to stream.
         /// </summary>
         public void WriteSkip(Stream stream, long position, long size)
         {
             BinaryWriter writer = new Obratia.Soa.IO.BinaryWriter(stream, ByteOrder.BigEndian);
             stream.Seek(position, SeekOrigin.Begin);
 
             SkipBox skip = new SkipBox(size);
             skip.Write(writer);
         }
 
         /// <summary>
         /// Starts writing samples to MediaData box.
         /// </summary>
         public void OpenMediaData(Stream stream, long position)
         {
             BinaryWriter writer = new Obratia.Soa.IO.BinaryWriter(stream, ByteOrder.BigEndian);
             stream.Seek(position, SeekOrigin.Begin);
 
             // The empty wide box goes directly before the media data header; its 8 bytes leave
             // CloseMediaData room to turn that header into a 64-bit one.
             wide = new Box(BoxType.wide);
             wide.Write(writer);
 
             mdat = new MediaData();
             mdat.Write(writer);
         }
 
         /// <summary>
         /// Finishes writing samples to MediaData box.
         /// </summary>
         public void CloseMediaData(Stream stream, long position, bool doSeek)
         {
             if (mdat == null)
                 return;
 
             BinaryWriter writer = new Obratia.Soa.IO.BinaryWriter(stream, ByteOrder.BigEndian);
             // The size counts from the start of the media data header to the closing position.
             long size = position - mdat.Position;
 
             // For example, a header at 100 closed at 4,294,967,400 gives 4,294,967,300, above
             // uint.MaxValue. This branch then adds 8 for the larger header and writes the header
             // from the wide box's position, over its 8 bytes.
             if (size > uint.MaxValue)
             {
                 // 64-bit box size
                 mdat.SetSize(size + 4 + 4);
                 stream.Seek(wide.Position, SeekOrigin.Begin);
                 mdat.Write(writer);
             }
             else
             {
                 // 32-bit box size
                 mdat.SetSize(size);
                 // Under the limit, the header is rewritten in place and the wide box stays in
                 // front as an empty box.
                 stream.Seek(mdat.Position, SeekOrigin.Begin);
                 mdat.Write(writer);
             }
 
             // With doSeek, the stream returns to the closing position so later writes continue
             // after the samples.
             if (doSeek)
                 stream.Seek(position, SeekOrigin.Begin);
 
             // Clearing both makes a repeated call return at once through the null check above.
             wide = null;
             mdat = null;
         }
     }
 }
