/*
 * Defines AVC video frames and the profile that creates them. The profile holds a frame size and a
 * Variable or Fixed style, and its NewFrame passes itself to each AvcVideoFrame it builds. When a
 * frame is assembled, it reads the style from that shared profile to choose its Length. It then
 * copies every packet payload, in packet order, into its Buffer starting at offset zero.
 */
namespace Obratia.Soa.Pipeline
{
	using System;
	using System.IO;

	using Obratia.Soa.Net;


	[CLSCompliantAttribute(false)]
	public class AvcVideoFrame : RtpVideoFrame
	{
		public enum Style 
		{
			Variable,
			Fixed
		}


		public const int Q50_1080i60 = 232448; 
		public const int Q50_1080i50 = 280576; 
		public const int Q50_1080p24 = 232448; 
		public const int Q50_1080p25 = 280576; 
		public const int Q50_1080p30 = 232448; 

		public const int Q50_720p60 = 116224; 
		public const int Q50_720p50 = 140288; 
		public const int Q50_720p30 = 116224; 
		public const int Q50_720p25 = 140288; 
		public const int Q50_720p24 = 116224; 

		public const int Q100_1080i60 = 472064; 
		public const int Q100_1080i50 = 568320; 
		public const int Q100_1080p24 = 472064; 
		public const int Q100_1080p25 = 568320; 
		public const int Q100_1080p30 = 472064; 

		public const int Q100_720p60 = 236032; 
		public const int Q100_720p50 = 284160; 
		public const int Q100_720p30 = 236032; 
		public const int Q100_720p25 = 284160; 
		public const int Q100_720p24 = 236032; 


		/// <summary>
		/// Kept as the derived type so that Assemble can read Style, which the base profile does
		/// not expose.
		/// </summary>
		AvcVideoProfile profile;


		public AvcVideoFrame(AvcVideoProfile profile) : base(profile)
		{
			this.profile = profile;
		}


		protected override void Assemble(int length)
		{
			// The check uses the length passed in. An oversized frame returns before Length is set
			// or any byte is copied, so the frame stays unassembled.
			if (length > profile.FrameSize)
			{
				return;
			}

			switch (profile.Style)
			{
				case Style.Variable:
				{
					this.Length = length;
					break;
				}
				case Style.Fixed:
				{
					// Fixed frames report the whole FrameSize whatever the payload total. For
					// example, 200000 payload bytes with FrameSize 232448 give Length 232448.
					this.Length = profile.FrameSize;
					break;
				}
				default:
				{
					throw new NotSupportedException();
				}
			}
            
            var stream = new MemoryStream(Buffer);

			foreach(RtpPacket packet in Packets)
			{
				stream.Write(packet.Payload.Buffer, packet.Payload.Offset, packet.Payload.Length);
			}
		}
	}


	[CLSCompliantAttribute(false)]
	public class AvcVideoProfile : VideoProfile
	{
		AvcVideoFrame.Style style;


		public AvcVideoProfile(int size, long scale, long duration) : base(size, scale, duration)
		{
			// Profiles built without a style produce variable-length frames.
			this.style = AvcVideoFrame.Style.Variable;
		}


		public AvcVideoProfile(int size, long scale, long duration, AvcVideoFrame.Style style) : base(size, scale, duration)
		{
			this.style = style;
		}


		public AvcVideoFrame.Style Style
		{
			get { return style; }
		}


		public override bool HasVariableLengthFrames 
		{
			get { return style == AvcVideoFrame.Style.Variable; }
		}


		protected override RtpFrame NewFrame()
		{
			return new AvcVideoFrame(this);
		}
	}
}
