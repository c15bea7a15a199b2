/*
 * Defines ProRes RTP payloads, frames and the profile that creates them. Each packet's
 * ProResPayload reads a 32-bit big-endian header whose top three bits flag frame, picture and
 * slice headers and whose low 24 bits give a fragment offset. A frame is assembled only when its
 * first packet flags a frame header. Assemble then writes an 8-byte prefix, made of the frame
 * Length and a four-byte id, followed by every payload in order. The profile's style decides
 * whether Length tracks the data or stays at FrameSize.
 */
namespace Obratia.Soa.Pipeline
{

	using System;
	using System.IO;

	using Obratia.Soa.IO;
	using Obratia.Soa.Net;

	
	[CLSCompliantAttribute(false)]
	public class ProResPayload : RtpPayload
	{
		int header;

	
		public ProResPayload()
		{
		}


		public bool IsFrameHeaderPresent
		{
			// 1 << 31 is the sign bit of int, and the nonzero test still detects it.
			get { return (header & (1 << 31)) != 0; }
		}


		public bool IsPictureHeaderPresent
		{
			get { return (header & (1 << 30)) != 0; }
		}


		public bool IsSliceHeaderPresent
		{
			get { return (header & (1 << 29)) != 0; }
		}


		public int FragmentOffset
		{
			// Takes the low 24 bits. For example, a header of 0x80000400 gives offset 1024 with
			// the frame-header flag set.
			get { return header & 0x00FFFFFF; }
		}


		public override void Read(RtpPacket packet, MemoryStream stream)
		{
			var reader = new Obratia.Soa.IO.BinaryReader(stream, ByteOrder.BigEndian);
			header = reader.ReadInt32(); 
			// The header word is read first, so that base.Read starts after it.
			base.Read(packet, stream);
		}
	}


	[CLSCompliantAttribute(false)]
	public class ProResVideoFrame : RtpVideoFrame
	{
		public enum Style 
		{
			Variable,
			Fixed
		}

		public const int SQ720x486 = 196608;
		public const int SQ720x576 = 229376;
		public const int SQ960x720 = 294912;
		public const int SQ1280x720 = 344064;
		public const int SQ1440x1080 = 589824;
		public const int SQ1920x1080 = 688128;

		public const int HQ720x486 = 294912;
		public const int HQ720x576 = 344064;
		public const int HQ960x720 = 442368;
		public const int HQ1280x720 = 516096;
		public const int HQ1440x1080 = 884736;
		public const int HQ1920x1080 = 1032192;

		public const int LT720x486 = 135168;
		public const int LT720x576 = 159744;
		public const int LT960x720 = 204800;
		public const int LT1280x720= 237568;
		public const int LT1440x1080 = 409600;
		public const int LT1920x1080 = 479232;

		public const int PROXY720x486 = 57344;
		public const int PROXY720x576 = 69632;
		public const int PROXY960x720 = 90112;
		public const int PROXY1280x720 = 106496;
		public const int PROXY1440x1080 = 180224;
		public const int PROXY1920x1080 = 212992;


		ProResVideoProfile profile;


		public ProResVideoFrame(ProResVideoProfile profile) : base(profile)
		{
			this.profile = profile;
		}


		public static int GetFrameSize(int size, Style style)
		{
			return GetFrameSize(size, size, style);
		}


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

	
		protected override byte[] AllocateBuffer()
		{
			// Both styles return FrameSize here, so every buffer is FrameSize bytes.
			var size = GetFrameSize(profile.FrameSize, profile.Style);
			return new byte[size];
		}


		protected override void Assemble(int length)
		{
			if(Packets.Count == 0)
			{
				return;
			}

			ProResPayload payload = Packets[0].Payload as ProResPayload;
			if(payload == null)
			{
				return;
			}

			// Only accept frames starting with frame header
			if(!payload.IsFrameHeaderPresent) 
			{
				return;
			}

			// account for size and frame id
			length += 8;	

			// The 8 prefix bytes must fit as well. For example, 100000 payload bytes become
			// 100008, which is rejected if FrameSize is smaller.
			if(length > profile.FrameSize)
			{
				return;
			}

			switch(profile.Style)
			{
				case Style.Variable:
				{
					this.Length =  length;
					break;
				}
				case Style.Fixed:
				{
					// Fixed frames report FrameSize, and that value, not the data size, is written
					// into the size field.
					this.Length = profile.FrameSize;
					break;
				}
				default:
				{
					throw new NotSupportedException();
				}
			}

			var stream = new MemoryStream(Buffer);

			// frame size
			var writer = new Obratia.Soa.IO.BinaryWriter(stream, ByteOrder.BigEndian);
			// Runs after Length is chosen above, so the prefix's first four bytes carry that
			// Length, big-endian.
			writer.Write(Length);
			// frame id
			writer.WriteFour(0x69637066);

			foreach(RtpPacket packet in Packets)
			{
				stream.Write(packet.Payload.Buffer, packet.Payload.Offset, packet.Payload.Length);
			}
		}
	}


	[CLSCompliantAttribute(false)]
	public class ProResVideoProfile : VideoProfile
	{
		ProResVideoFrame.Style style;


		/// <summary>
		/// This is the only constructor, so every ProRes profile states its style explicitly.
		/// </summary>
		public ProResVideoProfile(int size, long scale, long duration, ProResVideoFrame.Style style) : base(size, scale, duration)
		{
			this.style = style;
		}


		public ProResVideoFrame.Style Style
		{
			get { return style; }
		}


		public override bool HasVariableLengthFrames 
		{
			get { return style == ProResVideoFrame.Style.Variable; }
		}


		protected override RtpPacket NewPacket()
		{
			// Packets parse a ProResPayload header, so the cast and the frame-header test in
			// Assemble work.
			return new RtpPacket(new ProResPayload());
		}


		protected override RtpFrame NewFrame()
		{
			return new ProResVideoFrame(this);
		}
	}
}
