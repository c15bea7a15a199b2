/*
 * Describes a QuickTime container: which video formats it accepts, which RTP profile and frame
 * size each format gets, how its settings are saved and restored, and which writer and reader it
 * creates. Four settings are kept in fields and exposed as properties. The Style GUID matters
 * most: it gates XDCAM HD support, picks the ProRes frame style, and chooses the writer class in
 * GetWriter. GetContainer and SetContainer must use the same property identifiers so a saved
 * container restores the same settings.
 */
using System;
using System.Collections.Generic;
using System.Xml.XPath;

using Obratia.Soa;
using Obratia.Soa.Media;
using Obratia.Soa.Net;
using Obratia.Soa.Vocabulary;

namespace Obratia.Soa.Pipeline
{
	[CollectionIdentifier("F896C648-5187-47a9-A22E-44C02353BAB1")]
	public class MovContainer : InterleavedContainer
	{
		static public string DisplayName { get { return "QuickTime"; } }
		/// <summary>
		/// Starts as the open style. GetWriter maps this value to a writer class, and
		/// GetVideoProfile also reads it for ProRes and XDCAM HD.
		/// </summary>
		Guid style = MovWriter.Open;
		/// <summary>
		/// Defaults to on and is passed to every writer GetWriter builds.
		/// </summary>
		bool insertCaptionTrack = true;
		/// <summary>
		/// Passed to every writer GetWriter builds.
		/// </summary>
		bool enableTimeCodeTrack;
		/// <summary>
		/// Only the open-style writer receives this flag; the other writers ignore it.
		/// </summary>
		bool timecodeCoherence;

		public MovContainer()
		{
			// Each new container gets a storage area network object bound to itself, assigned to
			// the inherited storage field.
			storage = new StorageAreaNetwork(this);
		}

		public override string Name { get { return DisplayName; } }
		public override string Extension { get { return "mov"; } }
		[PropertyIdentifier("F95BF324-6C98-49c5-A79F-ED2E0014FDD4")]
		public virtual Guid Style { get { return style; } set { style = value; } }
		[PropertyIdentifier("1B16C00D-429F-4de5-9E65-5AC83A1FF061")]
		public virtual bool InsertCaptionTrack { get { return insertCaptionTrack; } set { insertCaptionTrack = value; } }
		[PropertyIdentifier("251FCE25-8F34-4e1c-A2F8-1F15081D8B76")]
		public virtual bool EnableTimeCodeTrack { get { return enableTimeCodeTrack; } set { enableTimeCodeTrack = value; } }
		[PropertyIdentifier("A26E162E-3CAA-40f2-92DF-369F60555262")]
		public virtual bool TimecodeCoherence { get { return timecodeCoherence; } set { timecodeCoherence = value; } }

		/// <summary>
		/// The answer depends only on the format and, for XDCAM HD, on Style; resolution and rate
		/// are not read. Formats not listed fall through to false.
		/// </summary>
		public override bool SupportsVideo(VideoFormat format, HorizontalResolution horizontal, VerticalResolution vertical, double rate)
		{
			switch (format)
			{
				case VideoFormat.Jpeg:
				case VideoFormat.ImxD10_30_Ntsc:
				case VideoFormat.ImxD10_30_Pal:
				case VideoFormat.ImxD10_40_Ntsc:
				case VideoFormat.ImxD10_40_Pal:
				case VideoFormat.ImxD10_50_Ntsc:
				case VideoFormat.ImxD10_50_Pal:
				case VideoFormat.ImxD10_50_Aligned:
				case VideoFormat.ImxD10_50_Fixed:
				case VideoFormat.Dnx10:
				case VideoFormat.Dnx8H:
				case VideoFormat.Dnx8L:
				case VideoFormat.Dnx8S:
				case VideoFormat.Avc_Intra:
				case VideoFormat.DvNtsc:
				case VideoFormat.DvPal:
				case VideoFormat.DvcproNtsc:
				case VideoFormat.DvcproPal:
				case VideoFormat.Dvcpro50Ntsc:
				case VideoFormat.Dvcpro50Pal:
				case VideoFormat.DvcproHd1080p25:
				case VideoFormat.DvcproHd1080p30:
				case VideoFormat.DvcproHd1080i50:
				case VideoFormat.DvcproHd1080i60:
				case VideoFormat.DvcproHd720p60:
				case VideoFormat.DvcproHd720p50:
					return true;

				case VideoFormat.Raw:
				case VideoFormat.Raw10:
					return true;

				case VideoFormat.AppleProRes422:
				case VideoFormat.AppleProRes422Hq:
				case VideoFormat.AppleProRes422Lt:
				case VideoFormat.AppleProRes422Proxy:
					return true;

				case VideoFormat.XdcamHd422_1080i60:
				case VideoFormat.XdcamHd422_1080i50:
					// XDCAM HD 422 is accepted only with the closed style, the only style for
					// which GetVideoProfile builds a long-GOP profile.
					return style == MovWriter.Closed;
				}
			return false;
		}

		public override bool SupportsAudioTracks(List<Presentation.AudioTrack> audioTracks)
		{
			return true;
		}

		/// <summary>
		/// Returns null when the presentation reports a zero frame size or when the format has no
		/// case below. Every profile is built from the frame size, time scale and frame duration.
		/// </summary>
		public override RtpProfile GetVideoProfile(Presentation presentation)
		{
			int frameSize = presentation.FrameSize;
			if (frameSize == 0)
				return null;
			switch (presentation.VideoFormat)
			{
				default:
					break;

				case VideoFormat.Raw:
				case VideoFormat.Raw10:
					return new RawVideoProfile(frameSize, presentation.TimeScale, presentation.FrameDuration);

				case VideoFormat.Jpeg:
					return new JpegVideoProfile(frameSize, presentation.TimeScale, presentation.FrameDuration);

				case VideoFormat.DvNtsc:
				case VideoFormat.DvPal:
				case VideoFormat.DvcproNtsc:
				case VideoFormat.DvcproPal:
				case VideoFormat.Dvcpro50Ntsc:
				case VideoFormat.Dvcpro50Pal:
				case VideoFormat.DvcproHd1080p25:
				case VideoFormat.DvcproHd1080p30:
				case VideoFormat.DvcproHd1080i50:
				case VideoFormat.DvcproHd1080i60:
				case VideoFormat.DvcproHd720p60:
				case VideoFormat.DvcproHd720p50:
					return new DvcVideoProfile(frameSize, presentation.TimeScale, presentation.FrameDuration);

				case VideoFormat.ImxD10_50_Ntsc:
				case VideoFormat.ImxD10_50_Pal:
				case VideoFormat.ImxD10_30_Ntsc:
				case VideoFormat.ImxD10_30_Pal:
				case VideoFormat.ImxD10_40_Ntsc:
				case VideoFormat.ImxD10_40_Pal:
					// The D10 IMX formats and the aligned variant also pass 512 to the profile;
					// the fixed variant does not.
					return new ImxVideoProfile(frameSize, presentation.TimeScale, presentation.FrameDuration, ImxVideoFrame.Style.D10, 512);

				case VideoFormat.ImxD10_50_Aligned:
					return new ImxVideoProfile(frameSize, presentation.TimeScale, presentation.FrameDuration, ImxVideoFrame.Style.Aligned, 512);

				case VideoFormat.ImxD10_50_Fixed:
					return new ImxVideoProfile(frameSize, presentation.TimeScale, presentation.FrameDuration, ImxVideoFrame.Style.Fixed);

				case VideoFormat.Avc_Intra:
					return new AvcVideoProfile(frameSize, presentation.TimeScale, presentation.FrameDuration);

				case VideoFormat.AppleProRes422:
				case VideoFormat.AppleProRes422Hq:
				case VideoFormat.AppleProRes422Proxy:
				case VideoFormat.AppleProRes422Lt:
                    // The closed style gets variable-size ProRes frames; every other style gets
                    // fixed-size frames.
                    if (Style == MovWriter.Closed)
                        return new ProResVideoProfile(frameSize, presentation.TimeScale, presentation.FrameDuration, ProResVideoFrame.Style.Variable);
                    else
                        return new ProResVideoProfile(frameSize, presentation.TimeScale, presentation.FrameDuration, ProResVideoFrame.Style.Fixed);

				case VideoFormat.Dnx10:
				case VideoFormat.Dnx8H:
				case VideoFormat.Dnx8L:
				case VideoFormat.Dnx8S:
					return new DnxVideoProfile(frameSize, presentation.TimeScale, presentation.FrameDuration);
				case VideoFormat.XdcamHd422_1080i60:
				case VideoFormat.XdcamHd422_1080i50:
					// Any style other than closed yields null here, matching SupportsVideo
					// rejecting these formats for those styles.
					if (style == MovWriter.Closed)
						return new Mpeg2LongGopVideoProfile(frameSize, presentation.TimeScale, presentation.FrameDuration, Mpeg2LongGopVideoFrame.Style.Variable);
					else
						return null;
			}
			return null;
		}

		public override int GetFrameSize(Presentation presentation)
		{
			// Starts from the base frame size. The six D10 formats and the aligned format have it
			// recomputed with the D10 style and 512. The fixed IMX format and all other formats
			// keep the base value.
			int frameSize = base.GetFrameSize(presentation);
			switch (presentation.VideoFormat)
			{
				case VideoFormat.ImxD10_50_Ntsc:
				case VideoFormat.ImxD10_50_Pal:
				case VideoFormat.ImxD10_30_Ntsc:
				case VideoFormat.ImxD10_30_Pal:
				case VideoFormat.ImxD10_40_Ntsc:
				case VideoFormat.ImxD10_40_Pal:
				case VideoFormat.ImxD10_50_Aligned:
					frameSize = ImxVideoFrame.GetFrameSize(0, frameSize, ImxVideoFrame.Style.D10, 512);
					break;
			}
			return frameSize;
		}

		public override Obratia.Soa.Vocabulary.Container GetContainer()
		{
			// Adds the four settings after the base class's parameters. Each key is the GUID read
			// from that property's PropertyIdentifier attribute on the runtime type, so it must
			// match the lookup in SetContainer.
			Obratia.Soa.Vocabulary.Container container = base.GetContainer();
			Guid identifier = PropertyIdentifierAttribute.FromType(GetType(), "Style");
			Parameter parameter = container.AddParameter(identifier, typeof(Guid));
			parameter.Name = "Style";
			parameter.Value = Style;
			identifier = PropertyIdentifierAttribute.FromType(GetType(), "InsertCaptionTrack");
			parameter = container.AddParameter(identifier, typeof(bool));
			parameter.Name = "InsertCaptionTrack";
			parameter.Value = insertCaptionTrack;
			identifier = PropertyIdentifierAttribute.FromType(GetType(), "EnableTimeCodeTrack");
			parameter = container.AddParameter(identifier, typeof(bool));
			parameter.Name = "EnableTimeCodeTrack";
			parameter.Value = enableTimeCodeTrack;
			identifier = PropertyIdentifierAttribute.FromType(GetType(), "TimecodeCoherence");
			parameter = container.AddParameter(identifier, typeof(bool));
			parameter.Name = "TimecodeCoherence";
			parameter.Value = timecodeCoherence;
			return container;
		}

		public override void SetContainer(Obratia.Soa.Vocabulary.Container container)
		{
			// Restores the base settings first. Each of the four parameters is optional, and a
			// missing one leaves the current value in place. If a parameter's value is not a boxed
			// Guid or bool, unboxing it throws. Style is set through its virtual property; the
			// three flags are written straight to their fields.
			base.SetContainer(container);
			Guid identifier = PropertyIdentifierAttribute.FromType(GetType(), "Style");
			Parameter parameter = container[identifier];
			if (parameter != null)
				Style = (Guid)parameter.Value;
			identifier = PropertyIdentifierAttribute.FromType(GetType(), "InsertCaptionTrack");
			parameter = container[identifier];
			if (parameter != null)
				insertCaptionTrack = (bool)parameter.Value;
			identifier = PropertyIdentifierAttribute.FromType(GetType(), "EnableTimeCodeTrack");
			parameter = container[identifier];
			if (parameter != null)
				enableTimeCodeTrack = (bool)parameter.Value;
			identifier = PropertyIdentifierAttribute.FromType(GetType(), "TimecodeCoherence");
			parameter = container[identifier];
			if (parameter != null)
				timecodeCoherence = (bool)parameter.Value;
		}

		public override Writer GetWriter(Clip clip, TimeCode start, int duration)
		{
			// Chooses the writer from Style. Only the open writer gets timecodeCoherence, and it
			// is marked to rewrite the movie when the storage model is DAS or SAN. The closed
			// style throws under NAS storage. A style matching none of the four returns null.
			if (style == MovWriter.Open)
				return new OpenMovWriter(this, clip, start, duration, insertCaptionTrack, timecodeCoherence, enableTimeCodeTrack) {WillRewriteMovie = StorageModel == Obratia.Soa.Pipeline.StorageModel.DAS || StorageModel == Obratia.Soa.Pipeline.StorageModel.SAN};
			else if (style == MovWriter.Segmented)
				return new SegmentedMovWriter(this, clip, start, duration, insertCaptionTrack, enableTimeCodeTrack);
			else if (style == MovWriter.Closed)
			{
				if (StorageModel == Obratia.Soa.Pipeline.StorageModel.NAS)
					throw new NotSupportedException("Cannot create closed file with NAS storage model");
				return new ClosedMovWriter(this, clip, start, duration, insertCaptionTrack, enableTimeCodeTrack);
			}
			else if (style == MovWriter.Reference)
				return new ReferenceMovWriter(this, clip, start, duration, insertCaptionTrack, enableTimeCodeTrack);
			return null;
		}

		public override Reader GetReader(Clip clip)
		{
			// A MovReader is returned whatever the Style setting is.
			return new MovReader(this, clip);
		}
	}
}
