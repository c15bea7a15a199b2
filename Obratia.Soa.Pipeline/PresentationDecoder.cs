/*
 * Defines an abstract decoder that turns frame bytes into either a System.Drawing Image or a WPF
 * ImageSource, holding the Presentation it was built with. The JPEG decoder routes each frame
 * overload to its byte-array counterpart and hands the bytes to the platform image decoders.
 */
namespace Obratia.Soa.Pipeline
{
	using System;
	using System.Drawing;
	using System.IO;
	using System.Windows.Media;
	using System.Windows.Media.Imaging;

	using Obratia.Soa.Net;
	

	public abstract class VideoDecoder
	{
		protected Presentation presentation;


		public abstract Image DecodeFrame(RtpVideoFrame frame);


		public abstract Image DecodeFrame(Byte[] buffer);


		public abstract ImageSource DecodeFrameAsImageSource(RtpVideoFrame frame);


		public abstract ImageSource DecodeFrameAsImageSource(Byte[] buffer);


		public VideoDecoder(Presentation presentation)
		{
			this.presentation = presentation;
		}
	}


	public class JpegVideoDecoder : VideoDecoder
	{
		public JpegVideoDecoder(Presentation presentation) : base(presentation)
		{
		}


		public override Image DecodeFrame(RtpVideoFrame frame)
		{
			// Decodes the frame's whole Buffer.
			return DecodeFrame(frame.Buffer);
		}


		public override Image DecodeFrame(Byte[] buffer)
		{
			var bitmapStream = new MemoryStream(buffer);
			// GDI+ needs the source stream to stay open for the Bitmap's lifetime, so the stream
			// is not disposed here.
			return new Bitmap(bitmapStream);
		}


		public override ImageSource DecodeFrameAsImageSource(RtpVideoFrame frame)
		{
			return DecodeFrameAsImageSource(frame.Buffer);
		}


		public override ImageSource DecodeFrameAsImageSource(Byte[] buffer)
		{
			var bitmapStream = new MemoryStream(buffer);

			BitmapImage bitmap = new BitmapImage();
			// StreamSource must be set between BeginInit and EndInit for the image to load from
			// the stream.
			bitmap.BeginInit();
			bitmap.StreamSource = bitmapStream;
			bitmap.EndInit();

			return bitmap;
		}
	}
}
