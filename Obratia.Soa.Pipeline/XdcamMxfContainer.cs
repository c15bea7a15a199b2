/*
 * Sets out what the XDCAM MXF container accepts: its audio and video formats, the RTP profiles
 * that carry them, and how a clip is written. GetWriter picks a DV or D10 generic container writer
 * by video format, sets its picture coding, edit rate, aspect ratio and audio, and wraps it in an
 * XdcamMxfWriter. Nothing is spooled, so the writer delay is zero.
 */
using Obratia.Soa.Media;
using Obratia.Soa.Media.Mxf;
using Obratia.Soa.Net;
using Obratia.Soa.Vocabulary;

namespace Obratia.Soa.Pipeline
{
	[Obratia.Soa.Vocabulary.CollectionIdentifier("1B672FAB-27C6-418a-BAEC-9F438C6A15CF")]
	public class XdcamMxfContainer : Container
	{
		public const string FriendlyName = "XDCAM MXF";
		
		public XdcamMxfContainer() : base() { }
		
		public override string Name 
		{
			get { return FriendlyName; }
		}
		
		public override string Extension 
		{
			get { return "mxf"; }
		}
		
		/// <summary>
		/// Only the channel count matters: 4 or 8 channels are accepted for any format and rate.
		/// </summary>
		public override bool SupportsAudio(AudioFormat format, int channels, int rate)
		{
			switch (channels)
			{
				case 4: case 8: return true;
			}
			
			return false;
		}

		public override bool SupportsVideo(VideoFormat format, 
			HorizontalResolution horizontal, VerticalResolution vertical, double rate)
		{
			//  XDCAM HD is not yet supported...
			
			switch (format)
			{
				case VideoFormat.Dvc:
				case VideoFormat.Dvcp:
				case VideoFormat.Dvpn:
				case VideoFormat.Dvpp:
				case VideoFormat.Mx3n:
				case VideoFormat.Mx3p:
				case VideoFormat.Mx4n:
				case VideoFormat.Mx4p:
				case VideoFormat.Mx5n:
				case VideoFormat.Mx5p:
					return true;
			}
			
			return false;
		}
		
		public override long WriterDelay
		{
			get { return 0; }
		}
		
		/// <summary>
		/// A frame size of zero gives no video profile. DV formats get a DV profile, the Mx formats
		/// an IMX profile with variable frame style, and any other format null.
		/// </summary>
		public override RtpProfile GetVideoProfile(Presentation presentation) 
		{
			int size = presentation.FrameSize;
			
			if (size == 0) 
				return null;
				
			switch (presentation.VideoFormat)
			{
				case VideoFormat.Dvc:
				case VideoFormat.Dvcp: 
				case VideoFormat.Dvpn:
				case VideoFormat.Dvpp:
				
					return new DvcVideoProfile(size, 
						presentation.TimeScale, presentation.FrameDuration);
						
				case VideoFormat.Mx3n: 
				case VideoFormat.Mx3p:
				case VideoFormat.Mx4n: 
				case VideoFormat.Mx4p:
				case VideoFormat.Mx5n: 
				case VideoFormat.Mx5p:
					
					return new ImxVideoProfile(size, 
						presentation.TimeScale, presentation.FrameDuration, 
						ImxVideoFrame.Style.Variable);
			}
			
			return null;
		}
		
		public override RtpProfile GetAudioProfile(Presentation presentation)
		{
			switch (presentation.VideoFormat)
			{
				case VideoFormat.Mx3n:
				case VideoFormat.Mx3p: 
				case VideoFormat.Mx4n:
				case VideoFormat.Mx4p:
				case VideoFormat.Mx5n:
				case VideoFormat.Mx5p:
				
					// The Mx formats allow at most 8 audio channels; all other cases are left to
					// the base container.
					if (presentation.Channels > 8) return null;
					break;
			}
			
			return base.GetAudioProfile(presentation);
		}
		
		/// <summary>
		/// Returns null for any format outside the ten handled here, the same ten SupportsVideo
		/// accepts. Each DV format uses DVWriter and each Mx format D10Writer, and they differ only
		/// in the picture coding label.
		/// </summary>
		public override Writer GetWriter(Clip clip, TimeCode start, int duration) 
		{
			GenericContainerWriter writer = null;
			Presentation presentation = clip.Engine.Presentation;
				
			switch (presentation.VideoFormat)
			{
				case VideoFormat.Dvc: 	
				
					writer = new DVWriter(512);
					
					writer.PictureCoding = 
						UL.IEC_DV_25_525_PICTURE_CODING;
						
					break;
					
				case VideoFormat.Dvcp: 	
				
					writer = new DVWriter(512);
					
					writer.PictureCoding = 
						UL.IEC_DV_25_625_PICTURE_CODING;
						
					break;
					
				case VideoFormat.Dvpn: 
				
					writer = new DVWriter(512);
					
					writer.PictureCoding = 
						UL.DV_BASED_25_525_PICTURE_CODING;
						
					break;
					
				case VideoFormat.Dvpp: 
				
					writer = new DVWriter(512);
					
					writer.PictureCoding = 
						UL.DV_BASED_25_625_PICTURE_CODING;
						
					break;
				
				case VideoFormat.Mx3n: 	
				
					writer = new D10Writer(512);
					
					writer.PictureCoding = 
						UL.D10_30_525_PICTURE_CODING;
						
					break;
					
				case VideoFormat.Mx4n: 	
				
					writer = new D10Writer(512);
					
					writer.PictureCoding = 
						UL.D10_40_525_PICTURE_CODING;
						
					break;
					
				case VideoFormat.Mx5n: 	
				
					writer = new D10Writer(512);
					
					writer.PictureCoding = 
						UL.D10_50_525_PICTURE_CODING;
						
					break;
					
				case VideoFormat.Mx3p: 	
				
					writer = new D10Writer(512);
					
					writer.PictureCoding = 
						UL.D10_30_625_PICTURE_CODING;
						
					break;
					
				case VideoFormat.Mx4p: 	
				
					writer = new D10Writer(512);
					
					writer.PictureCoding = 
						UL.D10_40_625_PICTURE_CODING;
						
					break;
					
				case VideoFormat.Mx5p: 	
				
					writer = new D10Writer(512);
					
					writer.PictureCoding = 
						UL.D10_50_625_PICTURE_CODING;
						
					break;
					
				default: return null;
			}
				
			// Edit rate is TimeScale over FrameDuration; for example, 30000 and 1001 give
			// 30000/1001.
			writer.EditRate = new Rational(
				(int) presentation.TimeScale, (int) presentation.FrameDuration);
			
			// Horizontal resolution C720 is written as 4:3 and every other resolution as 16:9.
			if (presentation.HorizontalResolution == HorizontalResolution.C720)
				writer.SetAspectRatio(4, 3); 
			
			else 
				writer.SetAspectRatio(16, 9);
					
			writer.AudioFormat = presentation.AudioFormat;
			writer.Channels = presentation.Channels;
					
			return new XdcamMxfWriter(this, writer, 
				clip, start, duration);
		}
		
		public override Reader GetReader(Clip clip)
		{
			throw null;
		}
		
		/// <summary>
		/// Adds the friendly name as the description of the serialized container.
		/// </summary>
		public override Obratia.Soa.Vocabulary.Container GetContainer() 
		{ 
			Obratia.Soa.Vocabulary.Container container = base.GetContainer();
			container.Description = FriendlyName;
			return container;
		}
	}
}
