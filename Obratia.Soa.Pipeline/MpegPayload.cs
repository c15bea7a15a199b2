/*
 * Parses the 32-bit big-endian header word that precedes each MPEG RTP payload and exposes its bit
 * fields. When bit 26 is set, a second word follows and is read as well, before the base class
 * reads the rest of the packet.
 */
namespace Obratia.Soa.Pipeline
{
	using System;
	using System.IO;

	using Obratia.Soa.IO;
	using Obratia.Soa.Net;


	[CLSCompliantAttribute(false)]
	public class MpegPayload : RtpPayload
	{
		int mpeg;
		int mpeg2;


		public MpegPayload()
		{
		}


		public bool IsMpeg2HeaderPresent
		{
			get { return (mpeg & (1 << 26)) != 0; }
		}


		public int TemporalReference
		{
			// For example, a header word of 0x00050000 gives 5.
			get { return (mpeg & 0x02FF0000) >> (16); }
		}


		public bool IsSequenceHeaderPresent
		{
			get { return (mpeg & (1 << 13)) != 0; }
		}


		public bool IsBeginningOfSlice
		{
			get { return (mpeg & (1 << 12)) != 0; }
		}


		public bool IsEndOfSlice
		{
			get { return (mpeg & (1 << 11)) != 0; }
		}


		public MpegPictureType PictureType
		{
			// Takes bits 8 to 10 of the header word. For example, 0x00000100 gives I, while values
			// outside 1 to 4 cast to unnamed enum values.
			get { return (MpegPictureType)((mpeg & (7 << 8)) >> 8); }
		}


		public enum MpegPictureType : int
		{
			I = 1,
			P = 2,
			B = 3,
			D = 4
		}


		public override void Read(RtpPacket packet, MemoryStream stream)
		{
			var reader = new Obratia.Soa.IO.BinaryReader(stream, ByteOrder.BigEndian);
			mpeg = reader.ReadInt32(); 

			// The extra word must be consumed before base.Read, so that the stream is positioned
			// past both headers.
			if(IsMpeg2HeaderPresent)
			{
				mpeg2 = reader.ReadInt32();
			}

			base.Read(packet, stream);
		}
	}
}
