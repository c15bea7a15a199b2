/*
 * Records a clip into an MXF file in three phases through a GenericContainerWriter. WriteIndex
 * creates the file and writes a header with zero duration, and WriteMedia appends one content
 * package per frame and counts it. EndMedia writes the footer, then goes back to rewrite the
 * header with the final count and closes the file. Calls made before WriteIndex or after EndMedia
 * find no stream and do nothing.
 */
using System;
using System.IO;

using Obratia.Soa.Media;
using Obratia.Soa.Media.Mxf;
using Obratia.Soa.Net;

namespace Obratia.Soa.Pipeline
{
    public class XdcamMxfWriter : Writer
	{
		XdcamMxfContainer	container;
		GenericContainerWriter	writer;
        FileStream			stream;

		public XdcamMxfWriter(XdcamMxfContainer container, GenericContainerWriter writer, Clip clip, TimeCode start, int duration)
			: base(clip, start, duration)
        {
			this.container	= container;
			this.writer		= writer;
		}

        public override void Dispose()
        {
            Close();
        }

        protected void Close()
        {
            if (stream != null)
                stream.Close();

            stream	= null;
		}

		public override void WriteIndex(TimeCode time)
		{
			start		= time;
			duration	= 0;

			// Any existing file at the clip path is truncated. FileShare.Read lets other readers
			// open the file while it grows.
			stream		= new FileStream(Clip.Path, FileMode.Create, FileAccess.ReadWrite, FileShare.Read, 8192, FileOptions.WriteThrough);
			writer.TimeCode	= start;
			writer.Duration	= 0;
			writer.WriteHeader(stream);

			OnWriterOpen(null);
		}

		public override void BeginMedia(TimeCode time)
		{
			if (stream == null)
				return;
		}

		public override void WriteMedia(TimeCode time, RtpVideoFrame video, RtpAudioFrame audio, RtpApplicationFrame application)
		{
			if (stream == null)
				return;

			writer.WriteContentPackage(stream, video.Buffer, audio.Buffer);

			OnWriterProgress(null, stream.Position);

			duration++;
		}

		public override void EndMedia()
		{
			if (stream == null)
				return;

			writer.WriteFooter(stream);
			writer.Duration	= (uint) duration;

			// The header written at the start is overwritten in place, now carrying the frame
			// count set just above.
			stream.Seek(0, SeekOrigin.Begin);
			writer.WriteHeader(stream);

			Close();
			OnWriterClose(null);
		}
    }
}
