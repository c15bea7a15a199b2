/*
 * Defines DNx video frames and their profile. Only a frame whose reported length equals the
 * profile's FrameSize is handed on to the base assembly, and the profile's NewFrame ties each
 * frame to it.
 */
namespace Obratia.Soa.Pipeline
{
	using System;

	using Obratia.Soa.IO;
	using Obratia.Soa.Net;


	[CLSCompliantAttribute(false)]
	public class DnxVideoFrame : RtpVideoFrame
	{
		public const int HQ1080 = 917504;
		public const int SQ1080 = 606208;
		public const int LQ1080 = 188416;
		public const int HQ720 = 458752;
		public const int SQ720 = 303104;


		DnxVideoProfile profile;


		public DnxVideoFrame(DnxVideoProfile profile) : base(profile)
		{
			this.profile = profile;
		}


		protected override void Assemble(int length)
		{
			// Any length other than exactly FrameSize, shorter or longer, leaves the frame
			// unassembled.
			if(length != profile.FrameSize)
			{
				return;
			}
 
			base.Assemble(length);
		}
	}


	[CLSCompliantAttribute(false)]
	public class DnxVideoProfile : VideoProfile
	{
		public DnxVideoProfile(int size, long scale, long duration) : base(size, scale, duration)
		{
		}


		protected override RtpFrame NewFrame()
		{
			return new DnxVideoFrame(this);
		}
	}
}
