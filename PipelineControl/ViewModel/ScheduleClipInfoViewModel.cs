/*
 * Edits one clip through a dialog. The constructor copies the clip's times onto today's date,
 * clones its tokenized title and labels, and picks the colour option that matches the clip. The
 * setters change only these copies and raise Error, which the view reads through IDataErrorInfo
 * and which SaveCommand uses as its can-execute test. Save writes the copies back to the clip,
 * raises a change for every property of the clip view model, and asks to close.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Obratia.Soa.Application.Pipeline.Properties;
using Obratia.Soa.Application.Pipeline.Vocabulary;
using Obratia.Soa.Media;
using Obratia.Soa.Vocabulary;
using Obratia.Soa.Vocabulary.Tokens;

namespace Obratia.Soa.Application.Pipeline.ViewModel
{
    /// <summary>
    /// The clip information dialog: times of day, name, colour and labels of a clip, edited on
    /// copies and written to the clip on save. With its sibling clips given, a clip may not
    /// overlap them nor share their name.
    /// </summary>
    public class ScheduleClipInfoViewModel : BaseViewModel, IDataErrorInfo
    {
        /// <summary>
        /// Used as the modulus in Duration so that a negative difference wraps over midnight.
        /// </summary>
        private static readonly TimeSpan Day = TimeSpan.FromDays(1);

        private readonly ClipViewModel clipViewModel;
        private readonly IEnumerable<ClipViewModel> siblingClips;
        private readonly FileNameTokensViewModel fileNameTokensViewModel = new FileNameTokensViewModel();
        private readonly List<Label> labels;
        private readonly List<OptionViewModel<ClipColors>> availableColors;
        private OptionViewModel<ClipColors> selectedColor;
        private DateTime start;
        private DateTime end;
        private bool linkStartAndEnd;
        private ICommand saveCommand;
        private ICommand cancelCommand;

        public ScheduleClipInfoViewModel(EditClipArgs args)
        {
            clipViewModel = args.ClipToEdit;
            // The edited clip is taken out of its siblings so it never counts as overlapping or
            // sharing a name with itself. ToList takes the sequence once, so later changes to the
            // passed collection are not seen here.
            siblingClips = (args.SiblingClips ?? new ClipViewModel[0]).Where(c => c != clipViewModel).ToList();

            ClipBase clip = clipViewModel.Clip;
            // Only the time of day counts. The date part is today's and is dropped again through
            // TimeOfDay in Duration, StartOfDay and Save.
            start = DateTime.Today + clip.Start.Value.ToTimeSpan();
            end = DateTime.Today + clip.End.Value.ToTimeSpan();
            if (clip.TokenizedTitle != null)
            {
                fileNameTokensViewModel.TokensDocument = clip.TokenizedTitle.Clone() as TokensDocument;
            }
            // A change to the title can change the name checks in Error, so the view is told to
            // read Error again.
            fileNameTokensViewModel.PropertyChanged += (s, e) => OnPropertyChanged("Error");
            labels = clip.Labels.Select(l => l.Clone() as Label).ToList();
            availableColors = Enum.GetValues(typeof(ClipColors)).Cast<ClipColors>()
                .Select(c => new OptionViewModel<ClipColors>(c, c.ToString())).ToList();
            // The options cover every named ClipColors value. First throws if the clip's colour is
            // not one of them.
            selectedColor = availableColors.First(o => o.Value == clip.Private.Color);
        }

        public string Title
        {
            get { return ClipViewModel.GetClipTitle(clipViewModel.Clip); }
        }

        /// <summary>
        /// The header of the first page of the dialog.
        /// </summary>
        public string Name
        {
            get { return "General"; }
        }

        /// <summary>
        /// This page, then one page per label.
        /// </summary>
        public IEnumerable<object> MetadataLabels
        {
            get { return new object[] { this }.Concat(labels); }
        }

        public DateTime Start
        {
            get { return start; }
            set
            {
                // With the link on, the end moves by as much as the start, so the duration stays
                // the same: start 10:00 and end 10:30, then a new start of 11:00 gives an end of
                // 11:30.
                if (linkStartAndEnd)
                {
                    end += value - start;
                    OnPropertyChanged("End");
                }
                start = value;
                OnPropertyChanged("Start");
                OnPropertyChanged("Error");
            }
        }

        public DateTime End
        {
            get { return end; }
            set
            {
                end = value;
                OnPropertyChanged("End");
                OnPropertyChanged("Error");
            }
        }

        /// <summary>
        /// Moving the start moves the end with it.
        /// </summary>
        public bool LinkStartAndEnd
        {
            get { return linkStartAndEnd; }
            set
            {
                linkStartAndEnd = value;
                OnPropertyChanged("LinkStartAndEnd");
            }
        }

        public FileNameTokensViewModel FileNameTokensViewModel
        {
            get { return fileNameTokensViewModel; }
        }

        public IEnumerable<OptionViewModel<ClipColors>> AvailableColors
        {
            get { return availableColors; }
        }

        public OptionViewModel<ClipColors> SelectedColor
        {
            get { return selectedColor; }
            set
            {
                selectedColor = value;
                OnPropertyChanged("SelectedColor");
            }
        }

        private TimeSpan StartOfDay
        {
            get { return start.TimeOfDay; }
        }

        /// <summary>
        /// From start to end, over midnight when the end comes first.
        /// </summary>
        private TimeSpan Duration
        {
            // Adding a day before the modulus keeps the result within one day when the end comes
            // earlier in the day. Start 23:00 and end 01:00 give -22h + 24h = 2h, and equal times
            // give zero.
            get { return TimeSpan.FromTicks(((end.TimeOfDay - start.TimeOfDay).Ticks + Day.Ticks) % Day.Ticks); }
        }

        public string Error
        {
            get
            {
                // The checks run in order and the first one that fails gives the message. An empty
                // string means the values are valid.
                string title = fileNameTokensViewModel.TokensDocument.FlattenTokens();
                bool uniqueTokens = fileNameTokensViewModel.TokensDocument.HasUniqueTokens;
                if (string.IsNullOrEmpty(title))
                    return Resources.ClipTitleEmptyError;
                if (Duration == TimeSpan.Zero)
                    return Resources.ClipStartAndEndAreSameError;
                if (Duration < TimeSpan.FromSeconds(1))
                    return Resources.ClipLessThanOneSecondError;
                if (Duration > clipViewModel.MaxDuration)
                    return Resources.ClipPastMaxDurationError;
                // Overlap is tested with the wrapped Duration, so a clip that crosses midnight is
                // checked as one range.
                if (siblingClips.Any(c => c.Intersects(StartOfDay, Duration)))
                    return Resources.ClipsIntersectError;
                // Titles are compared with the siblings' titles only when the tokens document
                // reports HasUniqueTokens as false.
                if (!uniqueTokens && siblingClips.Any(c => ClipViewModel.GetClipTitle(c.Clip) == title))
                    return Resources.ClipWithSameNameAlreadyExists;
                return string.Empty;
            }
        }

        public string this[string columnName]
        {
            // Only the Start and End fields show the error; every other column gets an empty
            // string.
            get { return columnName == "Start" || columnName == "End" ? Error : string.Empty; }
        }

        public ICommand SaveCommand
        {
            // Save can run only while Error is empty, so an invalid clip is never written.
            get { return saveCommand ?? (saveCommand = new RelayCommand(p => Save(), p => string.IsNullOrEmpty(Error))); }
        }

        public ICommand CancelCommand
        {
            get { return cancelCommand ?? (cancelCommand = new RelayCommand(p => FireRequestClose())); }
        }

        private void Save()
        {
            ClipBase clip = clipViewModel.Clip;
            TimeCode timeCode = clip.Start.Value;
            // Both new time codes keep the frame rate and drop-frame flag of the clip's old start
            // time code.
            clip.Start = new Field<TimeCode>(TimeCode.FromTimeSpan(StartOfDay, timeCode.FrameRate, timeCode.DropFrame));
            clip.End = new Field<TimeCode>(TimeCode.FromTimeSpan(end.TimeOfDay, timeCode.FrameRate, timeCode.DropFrame));
            // A clone is stored, so the clip does not share the token document with the dialog.
            clip.TokenizedTitle = fileNameTokensViewModel.TokensDocument.Clone() as TokensDocument;
            clip.Private.Color = selectedColor.Value;
            // The label copies made in the constructor, and edited on the label pages, replace the
            // clip's list.
            clip.Labels = labels;
            // The colour and labels are no clip properties that notify.
            clipViewModel.OnPropertyChanged(string.Empty);
            FireRequestClose();
        }
    }
}
