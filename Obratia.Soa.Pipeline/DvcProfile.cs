namespace Obratia.Soa.Pipeline
{
	using System;

	using Obratia.Soa.IO;
	using Obratia.Soa.Net;


	[CLSCompliantAttribute(false)]
	public class DvcVideoFrame : RtpVideoFrame
	{
		/// <summary>
		/// Frame sizes in bytes per format; several different formats share the same value.
		/// </summary>
		public const int Q25i60  = 120000; // 25 Mb/s 525
		public const int Q25i50  = 144000; // 25 Mb/s 625 

		public const int Q50i60  = 240000; // 50 Mb/s 525 
		public const int Q50i50  = 288000; // 50 Mb/s 625

		public const int Q100i60  = 480000; // 100 Mb/s 525 
		// Note: HD Flags Unused.  DVCPRO100 encodes 24p material as 24.4p@25FPS, and 30p material as 30.83p@30FPS
		public const int Q100p24  = 240000; // 100 Mb/s 540p 
		public const int Q100p30  = 240000; // 100 Mb/s 540p
		public const int Q100p60  = 240000; // 100 Mb/s 540p

		public const int Q100i50  = 576000; // 100 Mb/s 625
		public const int Q100p25	 = 288000; // 100 Mb/s 540p
		public const int Q100p50	 = 288000; // 100 Mb/s 540p


		DvcVideoProfile profile;


		public DvcVideoFrame(DvcVideoProfile profile) : base(profile)
		{
			this.profile = profile;
		}


		protected override void Assemble(int length)
		{
			// Only frames of exactly the profile size are assembled; any shorter or longer frame
			// is dropped silently.
			if(length != profile.FrameSize)
			{
				return;
			}
 
			base.Assemble(length);
		}


		public override bool IsKeyframe
		{
			// Keyframe test reads the second byte of the assembled buffer, so it needs a buffer of
			// at least two bytes.
			get { return this.Buffer[1] == 0x7; }
		}
	}


	[CLSCompliantAttribute(false)]
	public class DvcVideoProfile : VideoProfile
	{
		public DvcVideoProfile(int size, long scale, long duration) : base(size, scale, duration)
		{
		}


		protected override RtpFrame NewFrame()
		{
			return new DvcVideoFrame(this);
		}
	}
}
