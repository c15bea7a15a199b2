/*
 * Model for log documents. It keeps an editable working clip that serves as the template for the
 * next log entry, and it turns the document's clips into engine Clips for a LogEngine.
 * CreateNewWorkingClip builds the working clip either from defaults (option tokens, the
 * presentation frame rate or 29.97, a placeholder thumbnail and default labels) or as a copy of a
 * template clip. AddClips rebuilds the engine's clip list and ClipDictionary together, so engine
 * clip identifiers map back to document clips. UpdateVideo resets the working clip's timecodes
 * whenever the frame rate changes.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Obratia.Soa.Application.Pipeline.Vocabulary;
using Obratia.Soa.Media;
using Obratia.Soa.Net;
using Obratia.Soa.Pipeline;
using Obratia.Soa.Vocabulary;
using Obratia.Soa.Vocabulary.Tokens;
using System.Windows.Media.Imaging;

namespace Obratia.Soa.Application.Pipeline.Model
{
	public class LogDocumentModel : DocumentModel<LogDocument>
	{
		private ClipBase workingClip;

		/// <summary>
		/// Only the constructor for a new document sets TimeBase to Device; a loaded document keeps
		/// the time base it was stored with.
		/// </summary>
		public LogDocumentModel(MainModel mainModel) :
			base(null, new LogEngine(), mainModel)
		{
			CreateNewWorkingClip (null);
			Document.TimeBase = TimeBase.Device;
		}

		public LogDocumentModel(LogDocument document, MainModel mainModel) :
			base(document, new LogEngine(), mainModel)
		{
			CreateNewWorkingClip(null);
		}

		public void CreateNewWorkingClip(ClipBase templateClip)
		{
			workingClip = new ClipBase();
			OptionsModel options = MainModel.OptionsModel;

			if (templateClip == null)
			{
				workingClip.TokenizedTitle = (TokensDocument.Deserialize(typeof(TokensDocument), options.FileNameTokens)) as TokensDocument;
				workingClip.Tape = "default tape";
				// 29.97 is used when there is no presentation or its rate is not positive.
				double frameRate = 29.97D;

				if (Presentation != null && Presentation.FrameRate > 0.0D)
				{
					frameRate = Presentation.FrameRate;
				}

				// Start and End are new timecodes at the chosen rate and the suggested drop-frame
				// flag. They are not copied from any earlier clip.
				workingClip.Start = new Field<TimeCode>(new TimeCode(frameRate, IsDropFrameSuggested));
				workingClip.End = new Field<TimeCode>(new TimeCode(frameRate, IsDropFrameSuggested));
				workingClip.Thumbnail = GetBitmapBytes(new BitmapImage(new Uri("pack://application:,,,/Resources/NoPreview.png")));
				
				//generate default data
				this.GenerateDefaultMetadataLabels();
				
				// two separate operations - when we edit a labels value, we don't want it bound to the template, so we make a copy.
				workingClip.Labels = DefaultMetadataLabels.Select(l => l.Clone() as Label).ToList();
			}
			else
			{
				// Each member is cloned so edits to the working clip never reach the template. A
				// null TokenizedTitle, Tape, Start, End or Thumbnail on the template throws
				// NullReferenceException.
				workingClip.TokenizedTitle = templateClip.TokenizedTitle.Clone() as TokensDocument;
				workingClip.Tape = templateClip.Tape.Clone() as string;
				workingClip.Start = new Field<TimeCode>(templateClip.Start.Value.Clone());
				workingClip.End = new Field<TimeCode>(templateClip.End.Value.Clone());
				workingClip.Thumbnail = templateClip.Thumbnail.Clone() as byte[];
				
				// two seprate operations - when we edit a labels value, we don't want it bound to the template, so we make a copy.
				workingClip.Labels = templateClip.Labels.Select(l => l.Clone() as Label).ToList();
			}
		}

		public ClipBase WorkingClip
		{
			get { return workingClip; }
		}

		/// <summary>
		/// A null tapeName selects every clip; otherwise only clips whose Tape equals it exactly.
		/// The engine and ClipDictionary are cleared first, so repeated calls replace the clip list
		/// instead of appending duplicates.
		/// </summary>
		public void AddClips(string tapeName)
		{
			LogEngine logEngine = this.CaptureEngine as LogEngine;
			logEngine.Clear();
			ClipDictionary.Clear();

			foreach (ClipBase clipBase in this.Document.Clips.Where(c => tapeName == null || tapeName.Equals(c.Tape)))
			{
				clipBase.State = new Field<ClipState>(ClipState.Waiting);
				clipBase.LastError = null;

				// With a non-null tapeName, a clip with an empty Tape only passes the filter when
				// tapeName is also empty, so this fill-in mainly applies when all clips are added.
				if (string.IsNullOrEmpty(clipBase.Tape))
				{
					clipBase.Tape = this.GetTapeNameFromClipBase(clipBase);
				}

				TimeCode inTime = clipBase.Start.Value;
				TimeCode outTime = clipBase.End.Value;

				// duration is number of frames
				int numFrames = outTime.TotalFrames - inTime.TotalFrames;

				// Log clip duration is difference of frame counts (not rounding up)
				if (numFrames < 0)
				{
					// end rolled over midnight...
					numFrames += clipBase.Start.Value.Midnight;
				}

				// add in handles
				TimeCode handle = TimeCode.FromTimeSpan(new TimeSpan(0, 0, (int)this.Document.HandleLength), inTime.FrameRate, inTime.DropFrame);

				// The engine clip starts one handle before the in point and covers the logged
				// frames plus a handle on each side. For example, a 50-frame handle, an in point
				// at frame 1000 and numFrames 250 give a clip from frame 950 lasting 350 frames.
				// The handle is built from whole seconds of HandleLength.
				Clip clip = new Clip(logEngine, inTime - handle, numFrames + handle.TotalFrames * 2)
				{
					Name = clipBase.Title,
					Tape = clipBase.Tape,
					Metadata = new Metadata()
				};

				PopulateMetadataFromClipBase(clip.Metadata, clipBase);
				
				// Lets engine events, which carry the Clip identifier, be traced back to the
				// document's ClipBase; Add throws if an identifier repeats.
				ClipDictionary.Add(clip.Identifier, clipBase);

				logEngine.Add(clip);
			}
		}

		public override void UpdateVideo(VideoFormat format, VerticalResolution verticalResolution, HorizontalResolution horizontalResolution, double frameRate)
		{
			// The rate is read before base.UpdateVideo so the comparison below is against the rate
			// in effect before this update; with no presentation it starts at 0.
			double currentFrameRate = 0.0d;

			if (Presentation != null)
			{
				currentFrameRate = Presentation.FrameRate;
			}

			base.UpdateVideo(format, verticalResolution, horizontalResolution, frameRate);

			// The working clip's times are reset, not converted, because old timecodes belong to
			// the previous rate. Raising WorkingClip makes bound views refresh.
			if (frameRate != currentFrameRate)
			{
				workingClip.Start = new Field<TimeCode>(new TimeCode(frameRate, IsDropFrameSuggested));
				workingClip.End = new Field<TimeCode>(new TimeCode(frameRate, IsDropFrameSuggested));
				OnPropertyChanged(new PropertyChangedEventArgs("WorkingClip"));
			}
		}
	}
}
