/*
 * Describes a container format: its name and extension, a Version setting, which audio and video
 * formats it accepts, which RTP profile each video format maps to, and the writer that produces
 * it. GetContainer and SetContainer mirror each other. The first adds a Version parameter keyed by
 * the GUID on the Version property, and the second reads that parameter back only when it is
 * present. The constructor binds the inherited storage field to a StorageAreaNetwork that is given
 * this instance.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.ServiceModel.Syndication;
using Obratia.Soa.Media;
using Obratia.Soa.Vocabulary;
using Obratia.Soa.Net;
using Obratia.Soa.Media.Tifo;

namespace Obratia.Soa.Pipeline
{
	[CollectionIdentifier("88E917B3-6CA6-48da-B850-21E92EDA2F5C")]
	public class TifoContainer : InterleavedContainer
	{
		/// <summary>
		/// The new modifier hides a base static DisplayName, and Name returns it so that the static
		/// and instance names agree.
		/// </summary>
		public static new string DisplayName
		{
			get { return "TIFO"; }
		}

		public override string Name
		{
			get { return TifoContainer.DisplayName; }
		}

		public override string Extension
		{
			get { return "tifo"; }
		}

		/// <summary>
		/// Defaults to 3 until SetContainer finds a Version parameter or the setter is called.
		/// </summary>
		private uint version = 3;

		[PropertyIdentifier("1AB064DD-427B-4fb5-A66E-B02FC916D433")]
		public uint Version
		{
			get
			{
				return this.version;
			}

			set
			{
				this.version = value;
			}
		}

		public override Obratia.Soa.Vocabulary.Container GetContainer()
		{
			Obratia.Soa.Vocabulary.Container container = base.GetContainer();

			container.Description = "Obratia Intermediate Format";

			// The GUID is looked up by the string "Version", so that string must match the
			// property name carrying the PropertyIdentifier attribute; GetType lets a subclass
			// resolve its own attribute.
			Guid versionId = PropertyIdentifierAttribute.FromType(this.GetType(), "Version");

			Obratia.Soa.Vocabulary.Parameter version = container.AddParameter(versionId, typeof (uint));

			version.Name = "Version";
			version.Value = Version;

			return container;
		}

		public override void SetContainer(Obratia.Soa.Vocabulary.Container container)
		{
			// The base call comes first so inherited settings are restored before Version is read.
			base.SetContainer(container);

			Guid versionId = PropertyIdentifierAttribute.FromType(this.GetType(), "Version");

			Obratia.Soa.Vocabulary.Parameter version = container[versionId];

			// A missing parameter leaves Version unchanged; the unboxing cast throws
			// InvalidCastException if the stored value is not a uint.
			if (version != null)
			{
				Version = (uint)version.Value;
			}
		}

		public TifoContainer()
		{
			// Each container gets its own storage object, which is handed this instance.
			this.storage = new StorageAreaNetwork(this);
		}

		public override bool SupportsAudio(AudioFormat format, int channels, int rate)
		{
			// we can write as many audio tracks as necessary to support any number of channels per track

			switch (format)
			{
				// Only these four integer PCM formats pass; channels and rate are not checked, and
				// every other format returns false.
				case AudioFormat.PCM_Integer_BigEndian:
				case AudioFormat.PCM_Integer_LittleEndian:
				case AudioFormat.PCM_Integer24_BigEndian:
				case AudioFormat.PCM_Integer24_LittleEndian:
					return true;
			}

			return false;
		}

		public override bool SupportsAudioTracks(List<Presentation.AudioTrack> audioTracks)
		{
			// tifo supports multiple audio tracks

			return true;
		}

		public override bool SupportsVideo(VideoFormat format, HorizontalResolution horizontal, VerticalResolution vertical, double rate)
		{
			// Only the format decides support here; resolution and rate are ignored.
			switch (format)
			{
                case VideoFormat._2vuy:
                case VideoFormat.v210:
                case VideoFormat.AVCI:
                case VideoFormat.apcn:
                case VideoFormat.apch:
                case VideoFormat.apcs:
                case VideoFormat.apco:
                case VideoFormat.dn10:
                case VideoFormat.dn8h:
                case VideoFormat.dn8l:
                case VideoFormat.dn8s:
                case VideoFormat.dvc:
                case VideoFormat.dvcp:
                case VideoFormat.dv5n:
                case VideoFormat.dv5p:
                case VideoFormat.dvh2:
                case VideoFormat.dvh3:
                case VideoFormat.dvh5:
                case VideoFormat.dvh6:
                case VideoFormat.dvhp:
                case VideoFormat.dvhq:
                case VideoFormat.dvpn:
                case VideoFormat.dvpp:
                case VideoFormat.mjpa:
                case VideoFormat.mp2v:
                case VideoFormat.mx3n:
                case VideoFormat.mx3p:
                case VideoFormat.mx4n:
                case VideoFormat.mx4p:
                case VideoFormat.mx5n:
                case VideoFormat.mx5p:
				case VideoFormat.xdvb:
					// tifo is agnostic to video format. if it can be in mov, it can be in tifo
					return true;
			}

			return false;
		}

		public override RtpProfile GetVideoProfile(Presentation presentation)
		{
			int frameSize = presentation.FrameSize;
			// A zero frame size returns no profile before the format is looked at.
			if (frameSize == 0)
			{
				return null;
			}

			switch (presentation.VideoFormat)
			{
                case VideoFormat._2vuy:
                case VideoFormat.v210:
                    // Every profile is built from the same frame size, time scale and frame
                    // duration taken from the presentation; only the profile class, and for some
                    // the style, varies by format.
                    return new RawVideoProfile(frameSize, presentation.TimeScale, presentation.FrameDuration);
                case VideoFormat.dvc:
                case VideoFormat.dvcp:
                case VideoFormat.dv5n:
                case VideoFormat.dv5p:
                case VideoFormat.dvh2:
                case VideoFormat.dvh3:
                case VideoFormat.dvh5:
                case VideoFormat.dvh6:
                case VideoFormat.dvhp:
				case VideoFormat.dvhq:
				case VideoFormat.dvpn:
				case VideoFormat.dvpp:
					return new DvcVideoProfile(frameSize, presentation.TimeScale, presentation.FrameDuration);
				case VideoFormat.AVCI:
					return new AvcVideoProfile(frameSize, presentation.TimeScale, presentation.FrameDuration);
                case VideoFormat.apcn:
                case VideoFormat.apch:
                case VideoFormat.apcs:
                case VideoFormat.apco:
                    // All four ProRes variants share one profile with the Fixed style.
                    return new ProResVideoProfile(frameSize, presentation.TimeScale, presentation.FrameDuration, ProResVideoFrame.Style.Fixed);
                case VideoFormat.dn10:
                case VideoFormat.dn8h:
                case VideoFormat.dn8l:
                case VideoFormat.dn8s:
					return new DnxVideoProfile(frameSize, presentation.TimeScale, presentation.FrameDuration);
				case VideoFormat.mjpa:
					return new JpegVideoProfile(frameSize, presentation.TimeScale, presentation.FrameDuration);
                case VideoFormat.mx3n:
                case VideoFormat.mx3p:
				case VideoFormat.mx4n:
				case VideoFormat.mx4p:
				case VideoFormat.mx5n:
				case VideoFormat.mx5p:
					// The six mx formats use the D10 style, while mp2v below uses the Variable
					// style of the same profile class.
					return new ImxVideoProfile(frameSize, presentation.TimeScale, presentation.FrameDuration,
					                           ImxVideoFrame.Style.D10);
				case VideoFormat.mp2v:
					return new ImxVideoProfile(frameSize, presentation.TimeScale, presentation.FrameDuration,
					                           ImxVideoFrame.Style.Variable);
				// These three formats map to the long-GOP MPEG-2 profile with the Variable style.
				case VideoFormat.xdvb:
				case VideoFormat.xd5b:
				case VideoFormat.xd5c:
					return new Mpeg2LongGopVideoProfile(frameSize, presentation.TimeScale, presentation.FrameDuration,
					                           Mpeg2LongGopVideoFrame.Style.Variable);
			}

			// Formats with no case here get no profile.
			return null;
		}

		public override Reader GetReader(Clip clip)
		{
			return null;
		}

		public override Writer GetWriter(Clip clip, TimeCode start, int duration)
		{
			// The writer receives this container along with the clip, start timecode and duration
			// exactly as passed in.
			return new TifoWriter(this, clip, start, duration);
		}
	}
}
