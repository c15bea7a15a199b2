using System;
using System.Runtime.InteropServices;
using Obratia.Soa.Net;
using Obratia.Soa.Media;
using Obratia.Soa.Media.Avid;
using Obratia.Soa.Media.QuickTime;
using QTTimeRecord = Obratia.Soa.Media.QuickTime.TimeRecord;

namespace Obratia.Soa.Pipeline
{
    /// <summary>
    /// Write frames to an open media file
    /// </summary>
    /// <remarks>
    /// In a multiplexed stream we serve the index from the start, append media, and only update metadata to confirm
    /// the start of the index at fullInterval boundaries.
    /// The method appears to work OK on the Quicktime container we tested, but it may not on some other containers because
    /// the writing of data continuously does not give the parser a chance to manage its cache and may cause a lot of cache misses.
    /// </remarks>
    public class OpenQuickTimeWriter : QuickTimeWriter
    {
        // This is an offset for index data, big enough at high data rates to support frame rates above 10 minutes.
        // If we overshoot the offset, then we try to jump to the offset and overwrite the free space created.
        // If we overrun the free space, we write deeper, but we do not have the option to skip to a larger offset.
        // An exception is thrown if this happens, MediaDataOffset needs to be increased.
        public const long MediaDataOffset = 8388608; // 0x800000
        
        /// <summary>
        /// Initializes a new instance of the <see cref="OpenQuickTimeWriter" /> class.
        /// </summary>
        /// <param name="container">The container.</param>
        /// <param name="clip">The clip.</param>
        /// <param name="start">The start.</param>
        /// <param name="duration">The duration.</param>
        public OpenQuickTimeWriter(QuickTimeContainer container, Clip clip, TimeCode start, int duration)
            :base(container, clip, start, duration)
        {
        }

        /// <summary>
        /// Sets up the index from the specified start.
        /// </summary>
        /// <param name="time">The time</param>
        /// <remarks>
        /// If the start is different than originally created, adjust the duration accordingly.
        /// </remarks>
        public override void WriteIndex (TimeCode time)
        {
            // Shrinks the duration by the frames between the constructed start and the new start,
            // so the index covers the same end point.
            duration -= (time - start.TotalFrames).TotalFrames;
            start = time;

            timecode = new TimeCodeStream(this);
            video = new VideoStream(this);
            audio = new AudioStream(this);
            caption = new CaptionStream(this);

            // A four-byte cleared handle serves as the data reference the movie storage is created
            // against.
            IntPtr handle = Memory.NewHandleClear(4);
            reference = DataReference.GetDataReferenceForHandle(handle);
            
            // Note that the cache may not be flushed frequently, so we would only see the full metadata after closing the file
            OSErr result = Movies.CreateMovieStorage (reference.Handle, reference.Type, OSType.MoviePlayer, 0, CreateMovieFileFlags.DontCreateResFile, IntPtr.Zero, out movie);
            if (result != OSErr.NoError) 
            {
                throw new QuickTimeException(Properties.Resources.ErrorCreatingMovieStorage, result);
            }

            // Get the stream for writing frames
            // It is created by the container based on the reference returned from the call to create storage
            // NOTE: There is no stream yet if we did not create the storage on a writeable system
            
            stream = container.GetWriterStream (this);
            
            // Set up metadata so the container can identify this file, but we have not know enough to calculate indexes for
            // timecode, video, audio, and caption tracks.
            //
            AddMetadata ();

            // Set up indexes so we an compute values for frames, record them, but don't write the data yet
            long index = MediaDataOffset + 16;
            // The timecode index is laid out first, from MediaDataOffset + 16, so timecode sample
            // offsets come before the media offsets of the other tracks.
            timecode.BeginIndex (start);
            timecode.IndexFrames (ref index, duration);
            timecode.EndIndex (ref index);
            video.BeginIndex (timecode);
            audio.BeginIndex (timecode);
            caption.BeginIndex ();

            // Stride through each chunk and record frames, but don't write them
            int chunck = clip.Engine.Presentation.Modulus;
            // Steps by the presentation modulus. The last pass indexes only the remainder, for
            // example 100 frames with a modulus of 30 gives 30, 30, 30 and 10.
            for (int i = 0; i < Duration; i += chunck)
            {
                int f = Duration - i;
                if (f > chunck) f = chunck;
                // Video, audio and caption are indexed in this order inside each chunk, so their
                // media interleaves in the file in the same order.
                video.IndexFrames (ref index, f);
                audio.IndexFrames (ref index, f);
                caption.IndexFrames (ref index, f);
            }
            
            // The indexes end only after every chunk has been recorded, so the metadata built next
            // can describe all the media ahead of time.
            video.EndIndex (ref index);
            audio.EndIndex (ref index);
            caption.EndIndex (ref index);

            // Set some polish on the tracks and movies so playback works
            OSType avid = OSType.ProductionAperture;
            // Aperture dimensions are generated before the aperture mode is set.
            result = Movies.GenerateMovieApertureModeDimensions (movie);
            if (result != OSErr.NoError) 
            {
                throw new QuickTimeException(Properties.Resources.ErrorSettingMovieProperty, result);
            }

            result = Movies.QTSetMovieProperty (movie, QTPropertyClass.Visual, QTPropertyIdentifier.ApertureMode, 4, ref avid);
            if (result != OSErr.NoError) 
            {
                throw new QuickTimeException(Properties.Resources.ErrorSettingMovieProperty, result);
            }

            // Now that we have a new meta-data stream, we need to rewrite it before the data to make sure it boots the movie
            //
            if (stream == null)
            {
                return;
            }
            index = 0;
            // The ftyp atom is 20 bytes: size, type, major brand, minor version and one compatible
            // brand.
            Write (ref index, 20);
            Write (ref index, FourCharacterCode.Parse ("ftyp").Value);
            Write (ref index, FourCharacterCode.Parse ("qt  ").Value);
            Write (ref index, 0x20040600);
            Write (ref index, FourCharacterCode.Parse ("qt  ").Value);

            IntPtr handle2 = Memory.NewHandleClear (0);
            try
            {
                result = Movies.PutMovieForDataRefIntoHandle (movie, reference.Handle, reference.Type, handle2);
                if (result != OSErr.NoError) 
                {
                    throw new QuickTimeException(Properties.Resources.ErrorWritingMovieResource, result);
                }
                
                // Copies the movie resource out of the handle so it is written right after ftyp,
                // before any media.
                byte[] data = new byte[Memory.GetHandleSize (handle2)];
                IntPtr bytes = Marshal.ReadIntPtr (handle2);
                Marshal.Copy (bytes, data, 0, data.Length);
                Write(ref index, data);
            }
            finally
            {
                Memory.DisposeHandle (handle2);
            }
            
            // Create a jump to the start if the chunk we wrote is smaller than the required space
            int free = (int) (MediaDataOffset - index);
            // A skip atom header needs 8 bytes. With less room the media offsets recorded in the
            // index cannot line up.
            if (free < 8)
            {
                throw new ApplicationException("OpenQuickTimeWriter.MediaDataOffset is too small");
            }
            
            // Jump to the MediaDataOffset the next time we commit a media write
            Write (ref index, free);
            Write (ref index, FourCharacterCode.Parse ("skip").Value);
            // Commits the bytes written so far before index moves past the unwritten gap.
            stream.Commit (stream.Position);
            // Moves index to the end of the skip atom, which is MediaDataOffset - 8.
            index = index + free - 8;
            
            // Write a easity-find marker that we will overwrite later
            Write (ref index, 8);
            Write (ref index, FourCharacterCode.Parse ("wide").Value);
            stream.Commit (stream.Position);
            // The mdat size is left as zero here.
            Write (ref index, 0);
            Write (ref index, FourCharacterCode.Parse ("mdat").Value);
        }

        /// <summary>
        /// Begins the media stream.
        /// </summary>
        public override void BeginMedia(TimeCode time)
        {
            // With no writable stream, all media calls do nothing.
            if (stream == null)
            {
                return;
            }
            timecode.BeginMedia (time);
            video.BeginMedia (time);
            audio.BeginMedia (time);
            caption.BeginMedia(time);

            // Make sure the timecode index is flushed, before we even start the track by writing a single frame
            timecode.WriteFrame (time);
        }

        /// <summary>
        /// Writes a frame to the stream
        /// </summary>
        public override void WriteFrame (TimeCode time, RtpVideoFrame video, RtpAudioFrame audio, RtpApplicationFrame application)
        {
            if (stream == null)
            {
                return;
            }
            if (time.Frames == 30)
            {
                // A self-assignment of TotalFrames when Frames is 30, which may make the setter
                // recompute the timecode's fields.
                time.TotalFrames = time.TotalFrames;
            }
            // write each frame, but restrict the max position to the minimum of each as the index requires
            this.video.WriteFrame (time, video);
            this.audio.WriteFrame (time, audio);
            caption.WriteFrame (time, video);
            // Commits only up to the least advanced track, so no track's slot is released before
            // its data is in place.
            long position = Math.Min (this.video.GetMediaOffset (), this.audio.GetMediaOffset ());
            position = Math.Min (position, caption.GetMediaOffset());
            stream.Commit (position);
        }
        
        /// <summary>
        /// Ends the media stream.
        /// </summary>
        public override void EndMedia()
        {
            if (stream == null)
            {
                return;
            }

            try
            {
                // Close runs even if ending a track throws, so the file is not left open.
                timecode.EndMedia ();
                video.EndMedia ();
                audio.EndMedia ();
                caption.EndMedia();
            }
            finally
            {
                Close ();
            }
        }

        /// <summary>
        /// Finds the max frames to wait before sending the next chunk.
        /// </summary>
        protected override int FramesPerIndexEntry (QuickTimeWriter.Stream stream)
        {
            // All streams in an open file should have the same modulus, which is the number of frames we need to read
            // before we have to write an index description of the media.
            return Clip.Engine.Presentation.Modulus;
        }
    }
}
