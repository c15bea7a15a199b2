using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Obratia.Soa.Net;
using Obratia.Soa.Media;
using Obratia.Soa.Media.Avid;
using Obratia.Soa.Media.QuickTime;
using QTTimeRecord = Obratia.Soa.Media.QuickTime.TimeRecord;

namespace Obratia.Soa.Pipeline
{
    /// <summary>
    /// Writes media in mdat chunks, each with its index reserved at its head, and writes the movie
    /// metadata only when recording ends.
    /// </summary>
    public class ClosedQuickTimeWriter : QuickTimeWriter
    {
        // The current file position, used since we do not buffer writes to create a packet offset
        private long offset;
        
        // The number of contiguous frames we have written, after which we write the media index
        private int frames;
        
        // Keep track of discontinuity timecodes
        List<KeyValuePair<TimeCode, int>> discontinousTimecodes = new List<KeyValuePair<TimeCode, int>> ();
        
        /// <summary>
        /// Initializes a new instance of the <see cref="ClosedQuickTimeWriter" /> class.
        /// </summary>
        /// <param name="container">The container.</param>
        /// <param name="clip">The clip.</param>
        /// <param name="start">The start.</param>
        /// <param name="duration">The duration.</param>
        public ClosedQuickTimeWriter(QuickTimeContainer container, Clip clip, TimeCode start, int duration)
            :base(container, clip, start, duration)
        {
            // In the closed case, we start writing metadata right away
            offset = 0;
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
            // Shrinks the duration by the frames between the constructed start and the new start.
            duration -= (time - start.TotalFrames).TotalFrames;
            start = time;

            timecode = new TimeCodeStream(this);
            video = new VideoStream(this);
            audio = new AudioStream(this);
            caption = new CaptionStream(this);

            // A four-byte cleared handle serves as the data reference the movie storage is created
            // against.
            IntPtr handle1 = Memory.NewHandleClear(4);
            reference = DataReference.GetDataReferenceForHandle(handle1);
            
            OSErr result = Movies.CreateMovieStorage (reference.Handle, reference.Type, OSType.MoviePlayer, 0, CreateMovieFileFlags.DontCreateResFile, IntPtr.Zero, out movie);
            if (result != OSErr.NoError) 
            {
                throw new QuickTimeException(Properties.Resources.ErrorCreatingMovieStorage, result);
            }

            // Get the stream for writing frames
            // It is created by the container based on the reference returned from the call to create storage
            // NOTE: There is no stream yet if we did not create the storage on a writeable system
            
            stream = container.GetWriterStream (this);

            // Set up indexes so we an compute values for frames, record them, and write them upfront
            // Note we don't know the duration, so we can't calculate the index yet but this gets it started at least
            frames = 0;
            // The indexes begin here but get no frames until media arrives, because the duration
            // is unknown.
            timecode.BeginIndex (start);
            video.BeginIndex (timecode);
            audio.BeginIndex (timecode);
            caption.BeginIndex();

            offset = 0;
            // The ftyp atom is 20 bytes: size, type, major brand, minor version and one compatible
            // brand. Media chunks follow it directly.
            Write (ref offset, 20);
            Write (ref offset, FourCharacterCode.Parse ("ftyp").Value);
            Write (ref offset, FourCharacterCode.Parse ("qt  ").Value);
            Write (ref offset, 0x20040600);
            Write (ref offset, FourCharacterCode.Parse ("qt  ").Value);
        }

        /// <summary>
        /// Begins the media stream.
        /// </summary>
        public override void BeginMedia(TimeCode time)
        {
            if (stream == null)
            {
                return;
            }
            // Resets the run tracking so the first frame in WriteFrame counts as continuing from
            // time.
            timecode.Start = time;
            timecode.Duration = 0;
            timecode.BeginMedia (time);
            video.BeginMedia (time);
            audio.BeginMedia (time);
            caption.BeginMedia (time);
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

            // Keep track of continious and discontinuous timecodes
            if (time == timecode.Start + timecode.Duration)
            {
                timecode.Duration++;
            }
            else
            {
                // The start is cloned so later changes to timecode.Start do not alter the stored
                // run.
                discontinousTimecodes.Add (new KeyValuePair<TimeCode, int>(timecode.Start.Clone (), timecode.Duration));
                timecode.Duration = 1;
                timecode.Start = time.Clone ();
            }

            // When the clip is wide open, write the index of the coming chunk after padding with a free atom to reserve the space
            if (frames == 0)
            {
                // Each chunk indexes 30 runs of the modulus, so frames becomes modulus * 30 and a
                // new chunk opens after that many frames.
                frames = Clip.Engine.Presentation.Modulus;
                long fp = offset;
                // Writes a placeholder mdat header, with a size of 12, that is patched once the
                // index entries have been written.
                Write (ref offset, 12);
                Write (ref offset, FourCharacterCode.Parse ("mdat").Value);

                // Write the timecodes
                foreach (KeyValuePair<TimeCode, int> p in discontinousTimecodes)
                {
                    // Pending timecode runs are flushed into this chunk before the media indexes.
                    timecode.IndexFrames (ref offset, p.Value);
                    timecode.WriteFrame (p.Key);
                }
                discontinousTimecodes.Clear();
                
                for (int i = 0; i < 30; i++)
                {
                    this.video.IndexFrames (ref offset, frames);
                    this.audio.IndexFrames (ref offset, frames);
                    caption.IndexFrames (ref offset, frames);
                }
                frames *= 30;
                
                // Patches the header at fp with the real chunk size, from the header to the end of
                // the index data.
                Write (ref fp, (int) (offset - fp));
            }

            // Write out the media data making sure there is enough space for the data
            long position = Math.Min (this.video.GetMediaOffset (), this.audio.GetMediaOffset ());
            position = Math.Min (position, caption.GetMediaOffset());
            stream.Commit (position);
            this.video.WriteFrame (time, video);
            this.audio.WriteFrame (time, audio);
            caption.WriteFrame (time, video);
            // When the count reaches zero, the next frame opens a new chunk.
            frames--;
        }
        
        /// <summary>
        /// Ends the media stream.
        /// </summary>
        public override void EndMedia ()
        {
            if (stream == null)
            {
                return;
            }
            
            IntPtr handle2 = Memory.NewHandleClear (0);
            try
            {
                // Close out the last set of media in the clip with a atom size so it knows where it ends
                //
                if (timecode.Duration > 0)
                {
                    discontinousTimecodes.Add (new KeyValuePair<TimeCode, int>(timecode.Start.Clone (), timecode.Duration));
                }

                // A final mdat holds the remaining timecode runs, and its size is patched at fp.
                long fp = offset;
                Write (ref offset, 12);
                Write (ref offset, FourCharacterCode.Parse ("mdat").Value);
                
                // Write the timecodes
                foreach (KeyValuePair<TimeCode, int> p in discontinousTimecodes)
                {
                    timecode.IndexFrames (ref offset, p.Value);
                    timecode.WriteFrame (p.Key);
                }
                discontinousTimecodes.Clear();

                Write (ref fp, (int) (offset - fp));

                timecode.EndMedia ();
                video.EndMedia ();
                audio.EndMedia ();
                caption.EndMedia ();

                // Update the index to point to the position where the metadata will be, then write it
                
                timecode.EndIndex (ref offset);
                video.EndIndex (ref offset);
                audio.EndIndex (ref offset);
                caption.EndIndex (ref offset);
                
                // Update the meta data to point to the media index, then write it
                AddMetadata ();
                
                // Aperture dimensions are generated before the aperture mode is set.
                OSType avid = OSType.ProductionAperture;
                OSErr result = Movies.GenerateMovieApertureModeDimensions (movie);
                if (result != OSErr.NoError) 
                {
                    throw new QuickTimeException(Properties.Resources.ErrorSettingMovieProperty, result);
                }

                result = Movies.QTSetMovieProperty (movie, QTPropertyClass.Visual, QTPropertyIdentifier.ApertureMode, 4, ref avid);
                if (result != OSErr.NoError) 
                {
                    throw new QuickTimeException(Properties.Resources.ErrorSettingMovieProperty, result);
                }
                
                result = Movies.PutMovieForDataRefIntoHandle (movie, reference.Handle, reference.Type, handle2);
                if (result != OSErr.NoError) 
                {
                    throw new QuickTimeException(Properties.Resources.ErrorWritingMovieResource, result);
                }
           
                byte[] data = new byte[Memory.GetHandleSize (handle2)];
                IntPtr bytes = Marshal.ReadIntPtr (handle2);
                Marshal.Copy (bytes, data, 0, data.Length);
                // The movie resource is appended after all media.
                Write(ref offset, data);
            }
            finally
            {
                Memory.DisposeHandle (handle2);
                // Close runs whether or not writing the metadata threw, and only after the handle
                // has been released.
                Close ();
            }
        }
        
        // The number of frames per index entry (one GOP so close enough in our case) for closed writes
        protected override int FramesPerIndexEntry (QuickTimeWriter.Stream stream)
        {
            // One index entry covers a modulus of frames, the same unit used to size the chunks.
            return Clip.Engine.Presentation.Modulus;
        }
        
    }
}
