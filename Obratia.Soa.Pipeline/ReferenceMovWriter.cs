/*
 * Writes a QuickTime movie that holds only a header and a timecode track, while its video and
 * audio index entries use offsets supplied by a separate reference writer. WriteIndex indexes the
 * timecode data after a fixed 0x40000-byte header area. When that writer is an MxfAtomWriter, it
 * also builds unaligned video and audio indexes starting from its base offsets. WriteIndex then
 * writes the file type and movie and pads with a skip box up to the fixed offset. Frames passed to
 * WriteMedia are not written, and EndMedia only ends the tracks and closes the stream.
 */
using System;
using Obratia.Soa;
using Obratia.Soa.Media;
using Obratia.Soa.Media.Avid;
using Obratia.Soa.Media.Mp4;
using Mp4 = Obratia.Soa.Media.Mp4;
using Obratia.Soa.Net;

namespace Obratia.Soa.Pipeline
{
    public class ReferenceMovWriter : MovWriter
    {
        /// <summary>
        /// Fixed start of media data (262144 bytes); the file type and movie must fit before it
        /// with at least 8 bytes left for a skip box.
        /// </summary>
        const long MediaDataOffset = 0x40000;

        /// <summary>
        /// Source of the base offsets for the video and audio indexes; if it is not an
        /// MxfAtomWriter, no video or audio samples are indexed.
        /// </summary>
        private Writer referenceWriter;
        public ReferenceMovWriter(MovContainer container, Clip clip, TimeCode start, int duration, bool insertCaptionTrack, bool enableTimeCodeTrack)
            : base(container, clip, start, duration, insertCaptionTrack, enableTimeCodeTrack)
        {
        }

        public Writer ReferenceWriter
        {
            get { return this.referenceWriter; }
            set { this.referenceWriter = value; }
        }

        public override void WriteIndex(TimeCode time)
        {
            // Shortens the requested duration by the frames between the old start and time.
            this.duration -= (time - this.start.TotalFrames).TotalFrames;
            this.start = time;
            this.timecode = new TimeCodeStream(this);
            this.video = new VideoStream(this);
            this.audio = new AudioStream(this);

            this.writer = new Mp4.Writer(FileType.QuickTimeFileType, 0x20070200, (uint)this.Clip.Engine.Presentation.TimeScale);
            this.stream = this.container.GetWriterStream(this);

            AddMetadata();

            // Timecode index entries start 16 bytes past the header area, where OpenMediaData
            // begins.
            long offset = ReferenceMovWriter.MediaDataOffset + 16;
            this.timecode.BeginIndex(this.start);
            this.timecode.IndexFrames(ref offset, this.duration);
            this.timecode.EndIndex(ref offset);

            MxfAtomWriter mxfWriter = this.referenceWriter as MxfAtomWriter;
            if (mxfWriter != null)
            {
                // With an alignment size of 1, frames are indexed back to back from the MXF base
                // offsets.
                this.video.AlignmentSize = 1;
                this.audio.AlignmentSize = 1;
                long videoOffset = mxfWriter.VideoBaseOffset;
                // Only the first audio base offset is used, so a single audio track is indexed.
                long audioOffset = mxfWriter.AudioBaseOffsets[0];

                this.video.BeginIndex(this.timecode.TrackIdentifier);
                this.audio.BeginIndex(this.timecode.TrackIdentifier);

                this.video.IndexFrames(ref videoOffset, this.duration);
                this.audio.IndexFrames(ref audioOffset, this.duration);

                this.video.EndIndex(ref videoOffset);
                this.audio.EndIndex(ref audioOffset);
            }
            
            // The stream length covers only the header area and the timecode data.
            this.stream.SetLength(offset);
            offset = 0L;

            this.WriteFileType(ref offset);
            this.WriteMovie(ref offset);

            long skipLength = ReferenceMovWriter.MediaDataOffset - offset;
            if(skipLength < 8L)
            {
                throw new System.ApplicationException("ReferenceMovWriter.MediaDataOffset is too small");
            }

            this.WriteSkip(ref offset, skipLength);
            this.stream.Commit(this.stream.Position);

            this.OpenMediaData(ref offset);
        }

        public override void BeginMedia(TimeCode time)
        {
            if (this.stream == null)
            {
                return;
            }

            this.duration = 0;

            this.timecode.BeginMedia(time);
            this.video.BeginMedia(time);
            this.audio.BeginMedia(time);

            // The start timecode is the only media this class writes into its own stream.
            timecode.WriteMedia(time);
        }

        /// <summary>
        /// Frames are accepted and discarded.
        /// </summary>
        public override void WriteMedia(TimeCode time, RtpVideoFrame video, RtpAudioFrame audio, RtpApplicationFrame application)
        {
        }

        public override void EndMedia()
        {
            if (this.stream == null)
            {
                return;
            }

            try
            {
                this.timecode.EndMedia();
                this.video.EndMedia();
                this.audio.EndMedia();
            }
            finally
            {
                // The stream is closed even if ending a track throws.
                this.Close();
            }
        }
    }

}
