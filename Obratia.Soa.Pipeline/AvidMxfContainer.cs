/*
 * Describes the Avid AAF+MXF output container to the pipeline. It reports which audio and video
 * formats it can carry, builds the RTP profile for a presentation's video, and returns an
 * AvidMxfWriter bound to itself for recording a clip. Its only per-instance state is the shared
 * storage path: GetContainer exports it as a parameter and SetContainer reads it back, so a
 * configured path survives a round trip through the vocabulary Container.
 */
using Obratia.Soa.Vocabulary;
using Obratia.Soa.Media;
using Obratia.Soa.Media.Mxf;
using Obratia.Soa.Media.Avid;
using Obratia.Soa.Net;

namespace Obratia.Soa.Pipeline
{
    [CollectionIdentifier("BAF4E353-1E18-4a82-A03F-896D70E9EDCB")]
    public class AvidMxfContainer : Container
	{
		public const string FriendlyName = "Avid AAF+MXF";

		public AvidMxfContainer()
        {
        }

		public override string Name
		{
			get
			{
				return FriendlyName;
			}
        }

        public override string Extension 
		{
			get 
			{            
				return null;
			}
        }

        public override bool SupportsAudio(AudioFormat format, int channels, int rate)
        {
			// Up to eight channels are accepted. The sample rate is not checked, so any rate
			// passes for the two listed formats.
			if (channels > 8)
				return false;

			switch (format)
			{
				case AudioFormat.Wav16:
				case AudioFormat.Aes24:
					return true;
			}

			return false;
        }

        public override bool SupportsVideo(VideoFormat format, HorizontalResolution horizontal, VerticalResolution vertical, double rate)
        {
			// Only the format decides the answer; resolution and rate are ignored. The accepted
			// set is the same three families GetVideoProfile builds profiles for.
			switch (format)
			{
				case VideoFormat.DvNtsc:
				case VideoFormat.DvPal:
				case VideoFormat.DvCproNtsc:
				case VideoFormat.DvCproPal:
				case VideoFormat.DvCpro50Ntsc:
				case VideoFormat.DvCpro50Pal:
				case VideoFormat.DvCproHd1080p25:
				case VideoFormat.DvCproHd1080p30:
				case VideoFormat.DvCproHd1080i50:
				case VideoFormat.DvCproHd1080i60:
				case VideoFormat.DvCproHd720p60:
				case VideoFormat.DvCproHd720p50:
					return true;

				case VideoFormat.Dnx10:
				case VideoFormat.Dnx8High:
				case VideoFormat.Dnx8Low:
				case VideoFormat.Dnx8Standard:
					return true;

				case VideoFormat.Mpeg2Imx30Ntsc:
				case VideoFormat.Mpeg2Imx30Pal:
				case VideoFormat.Mpeg2Imx40Ntsc:
				case VideoFormat.Mpeg2Imx40Pal:
				case VideoFormat.Mpeg2Imx50Ntsc:
				case VideoFormat.Mpeg2Imx50Pal:
					return true;
			}

			return false;
        }

		public override long WriterDelay
		{
			get
			{
				return 0;
			}
		}

		string path;

		[PropertyIdentifier("9AA0BFB4-EBF1-4412-AD19-68E2EDA144D7")]
		public virtual string SharedPath
		{
			get
			{
				return path;
			}

			set
			{
				path = value;
			}
		}

		public override RtpProfile GetVideoProfile(Presentation presentation)
		{
			int frame = presentation.FrameSize;

			// A zero frame size yields no profile, even for a supported format, because the format
			// is not looked at until after this check.
			if (frame == 0)
				return null;

			switch (presentation.VideoFormat)
			{
				case VideoFormat.DvNtsc:
				case VideoFormat.DvPal:
				case VideoFormat.DvCproNtsc:
				case VideoFormat.DvCproPal:
				case VideoFormat.DvCpro50Ntsc:
				case VideoFormat.DvCpro50Pal:
				case VideoFormat.DvCproHd1080p25:
				case VideoFormat.DvCproHd1080p30:
				case VideoFormat.DvCproHd1080i50:
				case VideoFormat.DvCproHd1080i60:
				case VideoFormat.DvCproHd720p60:
				case VideoFormat.DvCproHd720p50:
					return new DvcVideoProfile(frame, presentation.TimeScale, presentation.FrameDuration);

				case VideoFormat.Dnx10:
				case VideoFormat.Dnx8High:
				case VideoFormat.Dnx8Low:
				case VideoFormat.Dnx8Standard:
					return new DnxVideoProfile(frame, presentation.TimeScale, presentation.FrameDuration);

				case VideoFormat.Mpeg2Imx30Ntsc:
				case VideoFormat.Mpeg2Imx30Pal:
				case VideoFormat.Mpeg2Imx40Ntsc:
				case VideoFormat.Mpeg2Imx40Pal:
				case VideoFormat.Mpeg2Imx50Ntsc:
				case VideoFormat.Mpeg2Imx50Pal:
					// IMX frames are built in the padded style, while the DV and DNx profiles take
					// no style argument.
					return new ImxVideoProfile(frame, presentation.TimeScale, presentation.FrameDuration, ImxVideoFrame.Style.Padded);
			}

			return null;
        }

        public override Writer GetWriter(Clip clip, TimeCode start, int duration)
        {
			return new AvidMxfWriter(this, clip, start, duration);
        }

		public override Reader GetReader(Clip clip)
		{
			throw null;
		}
		
		public override Obratia.Soa.Vocabulary.Container GetContainer()
		{
			var container = base.GetContainer();

			container.Description = "Avid AAF and OPAtom MXF";

			// The key comes from the PropertyIdentifier attribute on SharedPath, the same lookup
			// SetContainer uses, so the exported parameter is found again when the container is
			// applied.
			var key		= PropertyIdentifierAttribute.FromType(base.GetType(), "SharedPath");
			var parameter		= container.AddParameter(key, typeof (string));
			
			parameter.Name	= "Shared Storage Path";
			parameter.Value	= this.path;

			return container;
		}

		public override void SetContainer(Obratia.Soa.Vocabulary.Container container)
		{
			base.SetContainer(container);

			var key		= PropertyIdentifierAttribute.FromType(base.GetType(), "SharedPath");
			var parameter		= container[key];

			// A missing parameter leaves the current path unchanged. A value that is not a string
			// sets the path to null.
			if (parameter != null)
				this.path = parameter.Value as string;
		}
    }
}
