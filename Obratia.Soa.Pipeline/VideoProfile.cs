/*
 * Base for video profiles. It stores the frame size given at construction as FrameSize, reports
 * Video as the media type, and treats frames as fixed-length unless a subclass overrides
 * HasVariableLengthFrames.
 */
namespace Obratia.Soa.Pipeline
{
	using Obratia.Soa.IO;
	using Obratia.Soa.Net;

	
	public abstract class VideoProfile : Profile
	{
		int size;


		public VideoProfile(int size, long scale, long duration) : base(scale, duration)
		{
			this.size = size;
		}


		public override int FrameSize
		{
			get { return size; }
		}


		public virtual bool HasVariableLengthFrames 
		{
			get { return false; }
		}


		public override SdpMediaType MediaType
		{
			get { return SdpMediaType.Video; }
		}
	}
}
