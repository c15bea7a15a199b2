/*
 * Wraps one document clip for the tile, table, scheduler and print list, reading every value from
 * the clip on demand instead of caching it. Tape-style time codes (mark in and out, scrubber
 * fractions) and time-of-day spans (Start, Duration, End) are two views of the clip's same Start
 * and End fields, so a write through either one lands on the clip. OnClipPropertyChanged turns the
 * clip's change events into this object's property names. Tape positions, shared display settings,
 * enablement and every command come from the owning ClipsViewModel, which must outlive this
 * object.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Obratia.Soa.Application.Pipeline.Controls;
using Obratia.Soa.Application.Pipeline.Model;
using Obratia.Soa.Application.Pipeline.Properties;
using Obratia.Soa.Application.Pipeline.ValueConverters;
using Obratia.Soa.Application.Pipeline.Vocabulary;
using Obratia.Soa.Media;
using Obratia.Soa.Pipeline;
using Obratia.Soa.Vocabulary;

namespace Obratia.Soa.Application.Pipeline.ViewModel
{
    /// <summary>
    /// One clip of a document's clip list: its tile, its row in the table, its block in the
    /// scheduler (IEventItem, times of day) and its film strip on the print list (IMarkInItem,
    /// tape times). The commands act through the clip list that holds it.
    /// </summary>
    public class ClipViewModel : BaseViewModel, IEventItem, IMarkInItem
    {
        /// <summary>
        /// One day. It is the scheduler's upper bound and the shift used to compare times that fall
        /// after midnight.
        /// </summary>
        private static readonly TimeSpan Day = TimeSpan.FromDays(1);
        /// <summary>
        /// Format string for drop-frame time code, where the separator before the frames differs.
        /// </summary>
        private const string DropFrameFormat = "00:00:00;00";

        private readonly ClipBase clip;
        /// <summary>
        /// The owning clip list. It supplies the tape position, the shared tabular height and the
        /// enablement, and it carries out every command.
        /// </summary>
        private readonly ClipsViewModel clipsViewModel;
        private ClipTitleViewModel title;
        private ICommand playCommand;
        private ICommand pauseCommand;
        private ICommand stopCommand;
        private ICommand deleteClipCommand;
        private ICommand editClipCommand;
        private ICommand showClipCommand;
        private ICommand recaptureClipCommand;
        private ICommand printClipCommand;
        private ICommand displayContextMenuCommand;

        public ClipViewModel(ClipBase clip, ClipsViewModel clipsViewModel)
        {
            this.clip = clip;
            this.clipsViewModel = clipsViewModel;
            // Subscribing here keeps the bound properties in step with changes made to the clip
            // from anywhere, not only through this object.
            clip.PropertyChanged += OnClipPropertyChanged;
        }

        /// <summary>
        /// Raised so that the view opens the clip's context menu (a right click on a scheduler
        /// block that wraps around midnight).
        /// </summary>
        public event EventHandler DisplayContextMenu;

        public ClipBase Clip
        {
            get { return clip; }
        }

        public ClipState ClipState
        {
            get { return clip.State.Value; }
        }

        /// <summary>
        /// The clip's title as plain text, with its tokens written out.
        /// </summary>
        public static string GetClipTitle(ClipBase clipBase)
        {
            // A clip without a legacy title gives the empty string rather than null.
            return clipBase.LegacyTitle ?? string.Empty;
        }

        public ClipTitleViewModel Title
        {
            // Built on first read and reused after that.
            get { return title ?? (title = new ClipTitleViewModel(clip)); }
        }

        #region Times
        public string StartTime
        {
            get { return Format(clip.Start.Value); }
        }

        public string EndTime
        {
            get { return Format(clip.End.Value); }
        }

        /// <summary>
        /// The first frame used of the clip: its mark in, else its start.
        /// </summary>
        public TimeCode StartTimeCode
        {
            // When no mark in has been set, the used part begins at the clip's start.
            get { return (clip.MarkIn ?? clip.Start).Value; }
            set
            {
                // The new mark in is checked against the current mark out, so the in point must
                // stay strictly before the out point.
                if (IsWithinClip(value, EndTimeCode))
                {
                    clip.MarkIn = new Field<TimeCode>(value);
                }
                else
                {
                    // The clip keeps its old mark in. The refusal tells the user and resets the
                    // binding.
                    RefuseTimeCode("StartTimeCode");
                }
            }
        }

        /// <summary>
        /// The frame after the last one used: its mark out, else its end.
        /// </summary>
        public TimeCode EndTimeCode
        {
            get { return (clip.MarkOut ?? clip.End).Value; }
            set
            {
                // Checked against the current mark in, so the out point must come after it and no
                // later than the clip's end.
                if (IsWithinClip(StartTimeCode, value))
                {
                    clip.MarkOut = new Field<TimeCode>(value);
                }
                else
                {
                    RefuseTimeCode("EndTimeCode");
                }
            }
        }

        public int TotalFrames
        {
            // Always the full clip length, with marks ignored. The scrubber fractions and the
            // range checks are measured against it.
            get { return (clip.End.Value - clip.Start.Value).TotalFrames; }
        }

        public double ScrubberStartPercent
        {
            // A value from 0 to 1: how far the mark in lies between the clip's start and its end.
            get { return ToPercent(StartTimeCode); }
            // Goes through the StartTimeCode setter, so a drag past the mark out is refused just
            // like a typed value.
            set { StartTimeCode = FromPercent(value); }
        }

        public double ScrubberEndPercent
        {
            get { return ToPercent(EndTimeCode); }
            set { EndTimeCode = FromPercent(value); }
        }

        public string PrintClipDurationText
        {
            // The length between the mark in and the mark out, in the same format as the times.
            get { return Format(EndTimeCode - StartTimeCode); }
        }

        /// <summary>
        /// "hh:mm:ss:ff", with ';' before the frames of drop-frame time code.
        /// </summary>
        internal static string Format(TimeCode timeCode)
        {
            return timeCode.ToString(timeCode.DropFrame ? DropFrameFormat : TimeCode.ShortTimeCodeFormat);
        }

        /// <summary>
        /// Whether in comes before out and both lie in the clip, counted from its start (so a
        /// clip may run over midnight).
        /// </summary>
        private bool IsWithinClip(TimeCode markIn, TimeCode markOut)
        {
            // Both marks are counted in frames from the clip's start. Example at 25 frames per
            // second: start 10:00:00:00 and end 10:00:10:00 give 250 total frames. An in point of
            // 10:00:02:00 is frame 50 and an out point of 10:00:08:00 is frame 200. Since 50 < 200
            // and 200 <= 250, the pair is accepted.
            int inFrames = (markIn - clip.Start.Value).TotalFrames;
            int outFrames = (markOut - clip.Start.Value).TotalFrames;
            // The out point may equal TotalFrames because the mark out names the frame after the
            // last one used, which can be the clip's end.
            return inFrames < outFrames && outFrames <= TotalFrames;
        }

        private void RefuseTimeCode(string propertyName)
        {
            FireDisplayDialog(new KeyValuePair<string, string>(Resources.ErrorCaption, Resources.InvalidPrintClipError));
            // Raising the change makes the view read the property again, so it shows the value the
            // clip kept instead of the refused one.
            OnPropertyChanged(propertyName);
        }

        private double ToPercent(TimeCode timeCode)
        {
            // A zero-length clip gives 0 rather than dividing by zero. Example: a mark 50 frames
            // after the start of a 250-frame clip gives 0.2.
            return TotalFrames == 0 ? 0.0 : (double)(timeCode - clip.Start.Value).TotalFrames / TotalFrames;
        }

        private TimeCode FromPercent(double percent)
        {
            // Rounds to the nearest whole frame. 0.2 of 250 frames is 50 frames after the start,
            // and 0.203 gives 50.75, which rounds to 51.
            return clip.Start.Value + (int)Math.Round(percent * TotalFrames);
        }
        #endregion

        #region IEventItem (time of day in the scheduler)
        public TimeSpan MinTime
        {
            // Together with MaxTime, this bounds the scheduler to the one day that starts at
            // midnight.
            get { return TimeSpan.Zero; }
        }

        public TimeSpan MaxTime
        {
            get { return Day; }
        }

        /// <summary>
        /// As long as the scheduler lets a clip be dragged.
        /// </summary>
        public TimeSpan MaxDuration
        {
            get { return TimeSpan.FromHours(12); }
        }

        /// <summary>
        /// Moving the start keeps the duration.
        /// </summary>
        public TimeSpan Start
        {
            get { return clip.Start.Value.ToTimeSpan(); }
            set
            {
                // The duration is read before the start changes, because Duration is computed from
                // start and end and would shift with the new start.
                TimeSpan duration = Duration;
                TimeCode start = clip.Start.Value;
                // The new start keeps the clip's frame rate and its drop-frame setting.
                clip.Start = new Field<TimeCode>(TimeCode.FromTimeSpan(value, start.FrameRate, start.DropFrame));
                // Writing the old duration back moves the end with the start. Example: a clip from
                // 10:00 to 10:30 moved to 11:00 becomes 11:00 to 11:30. Without this step the end
                // would stay at 10:30 and the clip would shrink.
                Duration = duration;
            }
        }

        /// <summary>
        /// Past midnight (over a day) for a clip that runs over midnight.
        /// </summary>
        public TimeSpan End
        {
            get { return Start + Duration; }
        }

        public TimeSpan Duration
        {
            get { return (clip.End.Value - clip.Start.Value).ToTimeSpan(); }
            set
            {
                TimeCode start = clip.Start.Value;
                // Only the end is written and the start stays put, so setting the duration resizes
                // the block from its end.
                clip.End = new Field<TimeCode>(start + TimeCode.FromTimeSpan(value, start.FrameRate, start.DropFrame));
            }
        }

        /// <summary>
        /// The spans are half-open, so a span that only touches this clip's end does not count.
        /// </summary>
        public bool Intersects(TimeSpan start, TimeSpan duration)
        {
            // The other span is also tried a day earlier and later, for spans over midnight.
            for (int day = -1; day <= 1; day++)
            {
                // Example: this clip runs from 23:30 to 24:30, its End lying past a day. A
                // 10-minute span at 00:10 misses at the shift of 0 days. Shifted a day later to
                // 24:10, it lies inside, so it intersects.
                TimeSpan otherStart = start + TimeSpan.FromDays(day);
                if (otherStart < End && Start < otherStart + duration)
                {
                    return true;
                }
            }
            return false;
        }

        public bool Contains(TimeSpan time)
        {
            // Both ends count as inside. The second test lifts an early-morning time by a day: for
            // a clip from 23:30 to 24:30, 00:15 becomes 24:15 and is contained.
            return (time >= Start && time <= End) || (time + Day >= Start && time + Day <= End);
        }

        public bool WithinStart(TimeSpan time, TimeSpan threshold)
        {
            // Compares the absolute distance to the start against the threshold. The start always
            // lies within the day, so no shifted time is tried.
            return (time - Start).Duration() <= threshold;
        }

        public bool WithinEnd(TimeSpan time, TimeSpan threshold)
        {
            // The end may lie past midnight, so the time is also tried a day later. Against an end
            // of 24:30, a time of 00:29 is one minute away.
            return (time - End).Duration() <= threshold || (time + Day - End).Duration() <= threshold;
        }
        #endregion

        #region IMarkInItem (tape time in the print list)
        public TimeCode MarkIn
        {
            // The clip list decides where this clip lies on the tape. The base list returns the
            // clip's own StartTimeCode.
            get { return clipsViewModel.GetTapeMarkIn(this); }
        }

        public TimeCode MarkOut
        {
            // The tape mark out keeps the same used length as the span from StartTimeCode to
            // EndTimeCode.
            get { return MarkIn + (EndTimeCode - StartTimeCode); }
        }
        #endregion

        #region Display
        public Brush BorderBrush
        {
            // White marks the clip that is playing out.
            get { return clip.IsPlayingOut ? Brushes.White : Brushes.Gray; }
        }

        public Brush StateBrush
        {
            get
            {
                // States not listed here, such as Waiting or Cancelled, fall through to gray.
                switch (ClipState)
                {
                    case ClipState.Opening:
                        return Brushes.Yellow;
                    case ClipState.Opened:
                        return Brushes.Red;
                    case ClipState.Closing:
                        return Brushes.Orange;
                    case ClipState.Closed:
                        return Brushes.Green;
                    case ClipState.Failed:
                        return Brushes.DarkRed;
                    default:
                        return Brushes.Gray;
                }
            }
        }

        public object StateToolTip
        {
            // When the clip has a last error, it is added after the state name.
            get { return string.IsNullOrEmpty(clip.LastError) ? ClipState.ToString() : ClipState + ": " + clip.LastError; }
        }

        public Visibility FailedVisibility
        {
            get { return ClipState == ClipState.Failed ? Visibility.Visible : Visibility.Collapsed; }
        }

        public bool DisplaySwatch
        {
            // A clip whose colour is None shows no swatch.
            get { return clip.Private.Color != ClipColors.None; }
        }

        public Brush SwatchBrush
        {
            // The colour converter is called directly, with no parameter or culture, to turn the
            // clip's colour into a brush.
            get { return (Brush)new ClipColorsToBrushConverter().Convert(clip.Private.Color, typeof(Brush), null, null); }
        }

        public ImageSource ThumbnailImageSource
        {
            get { return DocumentModel.GetImageSource(clip.Thumbnail); }
        }

        /// <summary>
        /// No picture of the mark out frame is kept with a clip.
        /// </summary>
        public ImageSource MarkOutThumbnailImageSource
        {
            get { return null; }
        }

        public double ThumbnailImageSourceHeight
        {
            // Fixed tile height. The width follows from it through the aspect ratio.
            get { return 45.0; }
        }

        public double ThumbnailImageSourceWidth
        {
            // Example: a 1920×1080 presentation gives a width of 45 × 1.777…, about 80.
            get { return ThumbnailImageSourceHeight * AspectRatio; }
        }

        public double TabularThumbnailImageSourceHeight
        {
            // Shared by all clips of the list. The list raises the change on each clip when the
            // height is set.
            get { return clipsViewModel.TabularThumbnailImageSourceHeight; }
        }

        public double TabularThumbnailImageSourceWidth
        {
            get { return TabularThumbnailImageSourceHeight * AspectRatio; }
        }

        private double AspectRatio
        {
            get
            {
                Obratia.Soa.Pipeline.Presentation presentation = clipsViewModel.DocumentModel.Presentation;
                // The cast makes the division floating point, so 1920 / 1080 gives 1.777… rather
                // than 1.
                return (double)presentation.DisplayWidth / presentation.DisplayHeight;
            }
        }

        public bool EnableControls
        {
            get { return clipsViewModel.EnableControls; }
        }
        #endregion

        #region Commands
        public ICommand PlayCommand
        {
            // Each command is created on first read. It asks the clip list whether it may run for
            // this clip.
            get { return playCommand ?? (playCommand = new RelayCommand(p => clipsViewModel.PlayClip(this), p => clipsViewModel.CanPlayClip(this))); }
        }

        public ICommand PauseCommand
        {
            // Pause and stop act on whatever is under review, but they are enabled by whether this
            // clip could be played.
            get { return pauseCommand ?? (pauseCommand = new RelayCommand(p => clipsViewModel.PauseClip(), p => clipsViewModel.CanPlayClip(this))); }
        }

        public ICommand StopCommand
        {
            get { return stopCommand ?? (stopCommand = new RelayCommand(p => clipsViewModel.StopClip(), p => clipsViewModel.CanPlayClip(this))); }
        }

        public ICommand DeleteClipCommand
        {
            get { return deleteClipCommand ?? (deleteClipCommand = new RelayCommand(p => clipsViewModel.DeleteClip(this), p => clipsViewModel.CanChangeClip(this))); }
        }

        public ICommand EditClipCommand
        {
            get { return editClipCommand ?? (editClipCommand = new RelayCommand(p => clipsViewModel.EditClip(this), p => clipsViewModel.CanChangeClip(this))); }
        }

        public ICommand ShowClipCommand
        {
            // Needs a file path, as printing does.
            get { return showClipCommand ?? (showClipCommand = new RelayCommand(p => clipsViewModel.ShowClip(this), p => !string.IsNullOrEmpty(clip.Path))); }
        }

        public ICommand RecaptureClipCommand
        {
            get { return recaptureClipCommand ?? (recaptureClipCommand = new RelayCommand(p => clipsViewModel.RecaptureClip(this), p => clipsViewModel.CanRecaptureClip(this))); }
        }

        /// <summary>
        /// Selects this clip and asks the main window for a print document of it.
        /// </summary>
        public ICommand PrintClipCommand
        {
            get
            {
                return printClipCommand ?? (printClipCommand = new RelayCommand(p =>
                {
                    // The selection is set first so that this clip is the selected one when the
                    // main window's command runs.
                    clipsViewModel.SelectedClipViewModel = this;
                    ICommand print = ((App)System.Windows.Application.Current).MainWindowViewModel.PrintClipCommand;
                    // Nothing runs when the main window's command reports it cannot execute.
                    if (print.CanExecute(null))
                    {
                        print.Execute(null);
                    }
                }, p => !string.IsNullOrEmpty(clip.Path)));
            }
        }

        public ICommand DisplayContextMenuCommand
        {
            get
            {
                return displayContextMenuCommand ?? (displayContextMenuCommand = new RelayCommand(p =>
                {
                    // The handler is copied to a local first, so an unsubscribe between the test
                    // and the call cannot leave a null to call.
                    EventHandler handler = DisplayContextMenu;
                    if (handler != null)
                    {
                        handler(this, EventArgs.Empty);
                    }
                }));
            }
        }
        #endregion

        /// <summary>
        /// The views listen for the names raised here; the empty name refreshes every other
        /// binding. Progress is bound on the clip itself.
        /// </summary>
        private void OnClipPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Each clip property maps to the names on this object that derive from it. Changes to
            // start and end also move the scrubber fractions.
            switch (e.PropertyName)
            {
                case "State":
                    OnPropertyChanged("ClipState");
                    break;
                case "Start":
                case "MarkIn":
                    OnPropertyChanged("StartTimeCode");
                    OnPropertyChanged("ScrubberStartPercent");
                    break;
                case "End":
                case "MarkOut":
                    OnPropertyChanged("EndTimeCode");
                    OnPropertyChanged("ScrubberEndPercent");
                    break;
                // These changes raise no name of their own and go straight to the full refresh
                // below.
                case "LastError":
                case "Thumbnail":
                case "IsPlayingOut":
                    break;
                default:
                    // Any other clip change returns here and raises nothing at all.
                    return;
            }
            // The empty name makes every binding on this object read again, which covers derived
            // values such as brushes, times and tool tips.
            OnPropertyChanged(string.Empty);
        }
    }
}
