/*
 * Defines IMX video frames and their profile. Frames are built from MpegPayload packets and are
 * accepted only when the first packet carries a sequence header. Assemble then copies the payloads
 * into a buffer sized by GetFrameSize for the profile's style and alignment. For D10 it wraps them
 * in a 20-byte header and a 20-byte footer, and it zeroes the padding. The profile supplies the
 * style, FrameSize and AlignmentGrid that AllocateBuffer, GetFrameSize and Assemble all share.
 */
namespace Obratia.Soa.Pipeline
{
	using System;
	using System.IO;

	using Obratia.Soa.IO;
	using Obratia.Soa.Net;


	[CLSCompliantAttribute(false)]
	public class ImxVideoFrame : RtpVideoFrame
	{
		public enum Style 
		{
			Variable,
			Fixed,
			Aligned,
			D10
		}


		public const int Q30i60 = 125125;
		public const int Q30i50 = 150000;

		public const int Q40i60 = 166833;
		public const int Q40i50 = 200000;

		public const int Q50i60 = 208541;
		public const int Q50i50 = 250000;


		ImxVideoProfile profile;


		/// <summary>
		/// Gives the largest frame size for a profile by using size as both the length and the
		/// size; AllocateBuffer relies on this.
		/// </summary>
		public static int GetFrameSize(int size, Style style, int alignment)
		{
			return GetFrameSize(size, size, style, alignment);
		}
		
        public static int GetFrameSize(int length, int size, Style style, int alignment)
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
				case Style.Aligned:
				{
					// Rounds up past size to the grid. For example, 250000 with alignment 512 has
					// remainder 144 and gives 250368, while an exact multiple such as 1024 becomes
					// 1536. An alignment of zero throws DivideByZeroException.
					size = (size + alignment) - (size % alignment);
					return size;
				}
				case Style.D10:
				{
					// account for the essence header and footer
					size = size + 20 + 20;
					// For example, 250000 becomes 250040 after adding the header and footer; its
					// remainder of 184 gives 250368.
					size = (size + alignment) - (size % alignment);
					return size;
				}
				default:
				{
					throw new NotSupportedException();
				}
			}
		}


		public ImxVideoFrame(ImxVideoProfile profile) : base(profile)
		{
			this.profile = profile;
		}


		protected override byte[] AllocateBuffer()
		{
			// Sizes the buffer for the largest frame of this style, so that the header, footer and
			// padding fit.
			var size = GetFrameSize(profile.FrameSize, profile.Style, profile.AlignmentGrid);
			return new byte[size];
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

			// Compared against the raw FrameSize, before any growth for header, footer or
			// alignment.
			if(length > profile.FrameSize)
			{
				return;
			}

			// Variable yields the payload length itself; the other styles yield the padded size.
			Length = GetFrameSize(length, profile.FrameSize, profile.Style, profile.AlignmentGrid);

			byte[] header = 
			{ 
				0x06, 0x0e, 0x2b, 0x34, 0x01, 0x02, 0x01, 0x01, 0x0d, 0x01, 0x03, 0x01, 0x05, 0x01, 0x01, 0x00, 
				0x00, 0x00, 0x00, 0x00
			};
			
			byte[] footer = 
			{ 
				0x06, 0x0e, 0x2b, 0x34, 0x01, 0x01, 0x01, 0x01, 0x03, 0x01, 0x02, 0x10, 0x01, 0x00, 0x00, 0x00,
				0x00, 0x00, 0x00, 0x00
			};

			var stream = new MemoryStream(Buffer);

			if(profile.Style == Style.D10)
			{
				// Bytes 16 to 19 of the header become 0x83 followed by the low 24 bits of length,
				// most significant byte first.
				header[16] = 0x83; 
				header[17] = (byte)((length & 0x00FF0000) >> 0x10);
				header[18] = (byte)((length & 0x0000FF00) >> 0x8);
				header[19] = (byte)((length & 0x000000FF));

				stream.Write(header, 0, header.Length);
			}

			foreach(RtpPacket packet in Packets)
			{
				stream.Write(packet.Payload.Buffer, packet.Payload.Offset, packet.Payload.Length);
			}

			if(profile.Style == Style.D10)
			{
				// Reuses length as the padding left after header, payload and footer. For example,
				// Length 250368 with 249000 payload bytes leaves 250368 - 249000 - 40 = 1328.
				length = (Length - length) - header.Length - footer.Length;

				footer[16] = 0x83; 
				footer[17] = (byte)((length & 0x00FF0000) >> 0x10);
				footer[18] = (byte)((length & 0x0000FF00) >> 0x8);
				footer[19] = (byte)((length & 0x000000FF));

				stream.Write(footer, 0, footer.Length);
				// Zeroes the padding after the footer, so the written bytes end exactly at Length.
				System.Array.Clear(Buffer, (int)stream.Position, length);
			}

			if(profile.Style == Style.Fixed || profile.Style == Style.Aligned)
			{
				// Here length still holds the payload total, so the cleared span starts at the
				// stream position and is Length - length bytes long.
				System.Array.Clear(Buffer, (int)stream.Position, Length - length);
			}
		}
	}


	[CLSCompliantAttribute(false)]
	public class ImxVideoProfile : VideoProfile
	{
		ImxVideoFrame.Style style;
		int alignment;


		public ImxVideoProfile(int size, long scale, long duration) : base(size, scale, duration)
		{
			// Profiles built without a style default to D10 framing on a 512-byte grid.
			this.style = ImxVideoFrame.Style.D10;
			this.alignment = 512;
		}


		public ImxVideoProfile(int size, long scale, long duration, ImxVideoFrame.Style style) : this(size, scale, duration)
		{
			this.style = style;
		}


		public ImxVideoProfile(int size, long scale, long duration, ImxVideoFrame.Style style, int alignment) : this(size, scale, duration, style)
		{
			this.alignment = alignment;
		}


		public ImxVideoFrame.Style Style
		{
			get { return style; }
		}


		public override bool HasVariableLengthFrames 
		{
			get { return style == ImxVideoFrame.Style.Variable; }
		}


		public int AlignmentGrid
		{
			get { return alignment; }
			set { alignment = value; }
		}


		protected override RtpPacket NewPacket()
		{
			// Packets carry MpegPayload, so the cast in Assemble succeeds and the header flags get
			// parsed.
			return new RtpPacket(new MpegPayload());
		}


		protected override RtpFrame NewFrame()
		{
			return new ImxVideoFrame(this);
		}
	}
}
