using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Obratia.Soa.Application.Pipeline.Model;
using Obratia.Soa.Application.Pipeline.Vocabulary;
using Obratia.Soa.Media;
using Obratia.Soa.Vocabulary;
using Obratia.Soa.Vocabulary.Tokens;

namespace Obratia.Soa.Application.Pipeline.ViewModel
{
    /// <summary>
    /// The clips of a schedule as blocks on a day's time line: new clips are drawn on the time
    /// line (or follow the last clip), zoom and scroll position are kept in the document.
    /// </summary>
    public class ScheduleClipsViewModel : ClipsViewModel<ScheduleDocumentModel>
    {
        private ICommand newClipCommand;

        public ScheduleClipsViewModel(ScheduleDocumentModel documentModel)
            : base(documentModel)
        {
        }

        public double ZoomLevel
        {
            get { return DocumentModel.ZoomLevel; }
            set
            {
                DocumentModel.ZoomLevel = value;
                OnPropertyChanged("ZoomLevel");
            }
        }

        public double VerticalOffsetPercent
        {
            get { return DocumentModel.VerticalOffset; }
            set { DocumentModel.VerticalOffset = value; }
        }

        public bool IsPreviewingFrames
        {
            get { return DocumentModel.IsPreviewing; }
        }

        /// <summary>
        /// Adds a clip over the time range given (NewClipCommandArgs), or without one a clip of
        /// the default length after the last clip, whose information dialog then opens.
        /// </summary>
        public ICommand NewClipCommand
        {
            get { return newClipCommand ?? (newClipCommand = new RelayCommand(p => OnNewClip(p as NewClipCommandArgs), p => CanAddClip(p as NewClipCommandArgs))); }
        }

        private bool CanAddClip(NewClipCommandArgs args)
        {
            return EnableControls && (args == null || !ClipViewModels.Cast<ClipViewModel>().Any(c => c.Intersects(args.Start, args.Duration)));
        }

        private void OnNewClip(NewClipCommandArgs args)
        {
            ClipViewModel last = ClipViewModels.Cast<ClipViewModel>().OrderBy(c => c.End).LastOrDefault();
            TimeSpan start = args != null ? args.Start : last != null ? TimeSpan.FromTicks(last.End.Ticks % TimeSpan.TicksPerDay) : DateTime.Now.TimeOfDay;
            TimeSpan duration = args != null ? args.Duration : MainModel.OptionsModel.DefaultScheduleClipDuration;

            double frameRate = DocumentModel.Presentation.FrameRate;
            bool dropFrame = DocumentModel.IsDropFrameSuggested;
            DocumentModel.GenerateDefaultMetadataLabels();
            var clip = new ScheduleClip
            {
                TokenizedTitle = TokensDocument.Deserialize(typeof(TokensDocument), MainModel.OptionsModel.FileNameTokens) as TokensDocument,
                Start = new Field<TimeCode>(TimeCode.FromTimeSpan(start, frameRate, dropFrame)),
                End = new Field<TimeCode>(TimeCode.FromTimeSpan(start + duration, frameRate, dropFrame)),
                Labels = DocumentModel.DefaultMetadataLabels.Select(l => l.Clone() as Label).ToList()
            };
            DocumentModel.Document.Clips.Add(clip);

            SelectedClipViewModel = ClipViewModels.Cast<ClipViewModel>().First(c => c.Clip == clip);
            if (args == null)
            {
                EditClip(SelectedClipViewModel);
            }
        }

        /// <summary>
        /// Scheduled clips may not overlap nor share a name.
        /// </summary>
        internal override void EditClip(ClipViewModel clipViewModel)
        {
            FireDisplayDialog(new EditClipArgs(clipViewModel, ClipViewModels.Cast<ClipViewModel>()));
        }

        protected override void OnDocumentModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnDocumentModelPropertyChanged(sender, e);
            if (e.PropertyName == "IsPreviewing")
            {
                OnPropertyChanged("IsPreviewingFrames");
            }
        }
    }

    /// <summary>
    /// The time range chosen on the scheduler for a new clip.
    /// </summary>
    public class NewClipCommandArgs
    {
        public NewClipCommandArgs(TimeSpan start, TimeSpan duration)
        {
            Start = start;
            Duration = duration;
        }

        public TimeSpan Start { get; private set; }

        public TimeSpan Duration { get; private set; }
    }
}
