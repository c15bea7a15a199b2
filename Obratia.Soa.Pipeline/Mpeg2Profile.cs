/*
 * Defines long-GOP MPEG-2 frames and their profile. The profile's NewPacket makes every packet
 * parse an MpegPayload header. Assemble accepts a frame only when its first packet carries a
 * sequence header, records that packet's picture type for PictureType and IsKeyframe, and copies
 * the payloads into the buffer. Frame length follows the Variable or Fixed rule of GetFrameSize,
 * and Fixed frames are zero-padded to FrameSize.
 */
namespace Obratia.Soa.Pipeline
{
	using System;
	using System.Diagnostics;
	using System.IO;

	using Obratia.Soa.IO;
	using Obratia.Soa.Net;


	[CLSCompliantAttribute(false)]
	public class Mpeg2LongGopVideoFrame : RtpVideoFrame
	{
		public enum Style
		{
			Variable,
			Fixed
		}

		public const int Q50 = 0x100000; 

	
		MpegPayload.MpegPictureType pictureType;
		Mpeg2LongGopVideoProfile profile;


		/// <summary>
		/// Variable returns length and Fixed returns size; other values throw
		/// NotSupportedException.
		/// </summary>
		public static int GetFrameSize(int length, int size, Style style)
		{
			switch(style)
			{
				case Style.Variable:
				{
					return length;
				}
				case Style.Fixed:
				{
					return size;
				}
				default:
				{
					throw new NotSupportedException();
				}
			}
		}


		public Mpeg2LongGopVideoFrame(Mpeg2LongGopVideoProfile profile) : base(profile)
		{
			this.profile = profile;
		}


		public MpegPayload.MpegPictureType PictureType 
		{
			get { return pictureType; }
		}


		public override bool IsKeyframe
		{
			get { return pictureType == MpegPayload.MpegPictureType.I; }
		}


		protected override void Assemble(int length)
		{
			if(Packets.Count == 0)
			{
				return;
			}

			MpegPayload payload = Packets[0].Payload as MpegPayload;
			if(payload == null)
			{
				return;
			}

			// Only accept frames starting with sequence header
			if(!payload.IsSequenceHeaderPresent) 
			{
				return;
			}

			// Stored before the size check, so an oversized frame still updates PictureType even
			// though its data is not copied.
			pictureType = payload.PictureType;

			if(length > profile.FrameSize)
			{
				Trace.WriteLineIf(Namespace.TraceError, 
					String.Format("payload size {0} exceeds frame size {1}!", length, profile.FrameSize), "Mpeg2LongGopVideoFrame.Assemble");
				return;
			}

			var stream = new MemoryStream(Buffer);

			foreach(RtpPacket packet in Packets)
			{
				stream.Write(packet.Payload.Buffer, packet.Payload.Offset, packet.Payload.Length);
			}

			// Uses the bytes actually written, taken from stream.Position, not the length
			// argument.
			Length = GetFrameSize((int)stream.Position, profile.FrameSize, profile.Style);

			if(profile.Style == Style.Fixed)
			{
				// Zero-fills from the end of the payloads up to FrameSize, so the fixed-length
				// tail holds zeros.
				System.Array.Clear(Buffer, (int)stream.Position, Length - (int)stream.Position);
			}
		}
	}


	[CLSCompliantAttribute(false)]
	public class Mpeg2LongGopVideoProfile : VideoProfile
	{
		Mpeg2LongGopVideoFrame.Style style;


		public Mpeg2LongGopVideoProfile(int size, long scale, long duration) : base(size, scale, duration)
		{
			this.style = Mpeg2LongGopVideoFrame.Style.Variable;
		}


		public Mpeg2LongGopVideoProfile(int size, long scale, long duration, Mpeg2LongGopVideoFrame.Style style) : this(size, scale, duration)
		{
			this.style = style;
		}


		public Mpeg2LongGopVideoFrame.Style Style
		{
			get { return style; }
		}


		public override bool HasVariableLengthFrames 
		{
			get { return style == Mpeg2LongGopVideoFrame.Style.Variable; }
		}


		public int GetFrameSize(int length)
		{
			// Applies the frame's size rule using this profile's FrameSize and style.
			return Mpeg2LongGopVideoFrame.GetFrameSize(length, FrameSize, style);
		}


		protected override RtpPacket NewPacket()
		{
			return new RtpPacket(new MpegPayload());
		}


		protected override RtpFrame NewFrame()
		{
			return new Mpeg2LongGopVideoFrame(this);
		}
	}
}
