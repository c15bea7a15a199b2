/*
 * Defines generic data frames carried over RTP and their profile. Assemble concatenates the packet
 * payloads into the buffer and then sizes the frame with GetFrameSize. For Variable that is the
 * number of bytes actually written; for Fixed it is the profile's FrameSize, and the unused tail
 * is zeroed. The profile exposes the same size rule through its own GetFrameSize, so callers can
 * compute a frame length without a frame.
 */
namespace Obratia.Soa.Pipeline
{
	using System;
	using System.Diagnostics;
	using System.IO;

	using Obratia.Soa.IO;
	using Obratia.Soa.Net;


	[CLSCompliantAttribute(false)]
	public class DataVideoFrame : RtpVideoFrame
	{
		public enum Style
		{
			Variable,
			Fixed
		}


		public const int OneMB = 1048576;


		DataVideoProfile profile;


		/// <summary>
		/// Variable returns the given length and Fixed the given size; any other Style value throws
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


		public DataVideoFrame(DataVideoProfile profile) : base(profile)
		{
			this.profile = profile;
		}
	
	
		protected override void Assemble(int length)
		{
			if(Packets.Count == 0)
			{
				return;
			}

			// Compares the length argument, not the bytes later copied; an oversized frame is
			// traced and left unassembled.
			if(length > profile.FrameSize)
			{
				Trace.WriteLineIf(Namespace.TraceError, 
					String.Format("payload size {0} exceeds frame size {1}!", length, profile.FrameSize), "DataVideoFrame.Assemble");
				return;
			}

			var stream = new MemoryStream(Buffer);
		 
			foreach(RtpPacket packet in Packets)
			{
				stream.Write(packet.Payload.Buffer, packet.Payload.Offset, packet.Payload.Length);
			}


			// Length comes from stream.Position, which is the count of payload bytes actually
			// written, rather than from the length argument.
			Length = GetFrameSize((int)stream.Position, profile.FrameSize, profile.Style);

			if(profile.Style == Style.Fixed)
			{
				// Zeroes from the end of the payloads up to Length. For example, 1000 bytes
				// written with FrameSize 1048576 clears 1047576 bytes.
				System.Array.Clear(Buffer, (int)stream.Position, Length - (int)stream.Position);
			}
		}
	}


	[CLSCompliantAttribute(false)]
	public class DataVideoProfile : VideoProfile
	{
		DataVideoFrame.Style style;


		public DataVideoProfile(int size, long scale, long duration) : base(size, scale, duration)
		{
			this.style = DataVideoFrame.Style.Variable;
		}


		/// <summary>
		/// Chains to the three-argument constructor, which sets Variable, and then replaces that
		/// with the given style.
		/// </summary>
		public DataVideoProfile(int size, long scale, long duration, DataVideoFrame.Style style) : this(size, scale, duration)
		{
			this.style = style;
		}


		public DataVideoFrame.Style Style
		{
			get { return style; }
		}


		public override bool HasVariableLengthFrames 
		{
			get { return style == DataVideoFrame.Style.Variable; }
		}


		public int GetFrameSize(int length)
		{
			return DataVideoFrame.GetFrameSize(length, FrameSize, style);
		}


		protected override RtpFrame NewFrame()
		{
			return new DataVideoFrame(this);
		}
	}
}
