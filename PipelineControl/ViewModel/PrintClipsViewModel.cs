/*
 * Lays a print document's clips out on the tape and keeps the view in step with that layout. The
 * layout is: the document's mark in, then the leader, then each clip's length (its mark in to mark
 * out where set, else its start to end), then padding between clips, then the trailer. From that
 * layout it works out where the document ends and where each clip starts, and it refuses clips
 * that would push the end to midnight. Changes to the document and to the document model are
 * relayed as property changes, plus a RequestRefreshUI event. The commands set the mark in, take
 * it from the tape, or cue the deck to it.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Obratia.Soa.Application.Pipeline.Model;
using Obratia.Soa.Application.Pipeline.Properties;
using Obratia.Soa.Application.Pipeline.Vocabulary;
using Obratia.Soa.Media;
using Obratia.Soa.Vocabulary;
using DeckCommand = Obratia.Soa.Application.Pipeline.Model.DocumentModel.PlaybackEngineAndDeckCommand;

namespace Obratia.Soa.Application.Pipeline.ViewModel
{
    /// <summary>
    /// The clips of a print document laid out on the tape: from the document's mark in, a
    /// leader, the clips with padding between them, then a trailer. The whole must end before
    /// the tape's time code passes midnight.
    /// </summary>
    public class PrintClipsViewModel : PlayoutClipsViewModel<PrintDocumentModel>
    {
        private ICommand markInCommand;
        private ICommand setMarkInFromTapeCommand;
        private ICommand cueDeviceToMarkInCommand;

        public PrintClipsViewModel(PrintDocumentModel documentModel)
            : base(documentModel)
        {
            // Removed again in Dispose.
            documentModel.Document.PropertyChanged += OnDocumentPropertyChanged;
        }

        /// <summary>
        /// Raised when the layout changed in a way bindings do not show.
        /// </summary>
        public event EventHandler RequestRefreshUI;

        #region Layout
        public TimeCode MarkInTimeCode
        {
            get { return Document.DocumentMarkIn.Value; }
            set { Document.DocumentMarkIn = new Field<TimeCode>(value); }
        }

        public TimeCode Leader
        {
            get { return Document.Leader.Value; }
            set { Document.Leader = new Field<TimeCode>(value); }
        }

        public TimeCode Padding
        {
            get { return Document.Padding.Value; }
            set { Document.Padding = new Field<TimeCode>(value); }
        }

        public TimeCode Trailer
        {
            get { return Document.Trailer.Value; }
            set { Document.Trailer = new Field<TimeCode>(value); }
        }

        /// <summary>
        /// Where the document ends on the tape, after the trailer.
        /// </summary>
        public TimeCode MarkOutTimeCode
        {
            // FramesToEnd already includes the leader and trailer, so this is the end of the
            // trailer, not of the last clip.
            get { return MarkInTimeCode + FramesToEnd(Document.Clips); }
        }

        public string DocumentEndText
        {
            get { return ClipViewModel.Format(MarkOutTimeCode); }
        }

        /// <summary>
        /// A crash record starts where the tape is, so the mark in is not used.
        /// </summary>
        public bool IsCrash
        {
            get { return Document.PrintType == PrintDocument.PrintTypes.Crash; }
        }

        public bool Activated
        {
            get { return DocumentModel.Activated; }
        }

        public int ReceivedDelay
        {
            get { return DocumentModel.PlayoutEngine.ReceivedDelay; }
        }

        /// <summary>
        /// The clip starts after the leader, the clips before it and their padding.
        /// </summary>
        internal override TimeCode GetTapeMarkIn(ClipViewModel clipViewModel)
        {
            // Uses the view models' EndTimeCode minus StartTimeCode for each earlier clip. With a
            // leader of 100 frames, padding of 30, and clips of 250 and 400 frames, the third clip
            // starts at mark in plus 100 + 280 + 430 = 810 frames. If the view model is not in the
            // list, the loop sums every clip.
            int frames = Leader.TotalFrames;
            foreach (ClipViewModel other in ClipViewModels)
            {
                if (other == clipViewModel)
                {
                    break;
                }
                frames += (other.EndTimeCode - other.StartTimeCode).TotalFrames + Padding.TotalFrames;
            }
            return MarkInTimeCode + frames;
        }

        /// <summary>
        /// Frames from the mark in to the end of the trailer.
        /// </summary>
        private int FramesToEnd(System.Collections.Generic.IEnumerable<ClipBase> clips)
        {
            // Padding is counted only between clips, count - 1 times, and Math.Max keeps an empty
            // list at leader plus trailer. With a leader of 100, a trailer of 50, padding of 30
            // and clips of 250 and 400 frames: 150 + 650 + 30 = 830.
            int frames = Leader.TotalFrames + Trailer.TotalFrames;
            int count = 0;
            foreach (ClipBase clip in clips)
            {
                frames += ((clip.MarkOut ?? clip.End).Value - (clip.MarkIn ?? clip.Start).Value).TotalFrames;
                count++;
            }
            return frames + Math.Max(0, count - 1) * Padding.TotalFrames;
        }

        public bool DataObjectExceedsTimeLimit(IDataObject data)
        {
            // A file that cannot be read converts to null and gives false, so only a readable clip
            // that does not fit is flagged.
            var clip = ConvertDataObject(data, typeof(ClipBase)) as ClipBase;
            return clip != null && CannotAddReason(clip) != null;
        }

        protected override string CannotAddReason(ClipBase clip)
        {
            // The candidate is appended to the current clips. Reaching Midnight exactly also
            // counts as too long.
            return MarkInTimeCode.TotalFrames + FramesToEnd(Document.Clips.Concat(new[] { clip })) >= MarkInTimeCode.Midnight
                ? Resources.ExceedsPrintDocumentMaxTimeLimit : null;
        }

        private PrintDocument Document
        {
            get { return DocumentModel.Document; }
        }
        #endregion

        #region Mark in commands
        /// <summary>
        /// Executed with the new mark in.
        /// </summary>
        public ICommand MarkInCommand
        {
            // The parameter must be a TimeCode; anything else throws on the cast.
            get { return markInCommand ?? (markInCommand = new RelayCommand(p => MarkInTimeCode = (TimeCode)p)); }
        }

        /// <summary>
        /// Takes the mark in from the tape's current time code.
        /// </summary>
        public ICommand SetMarkInFromTapeCommand
        {
            get
            {
                // Disabled for crash prints, which ignore the mark in, and while the document
                // model has no current tape time code.
                return setMarkInFromTapeCommand ?? (setMarkInFromTapeCommand = new RelayCommand(
                    p => MarkInTimeCode = DocumentModel.CurrentTimeCode.Clone(),
                    p => EnableControls && !IsCrash && DocumentModel.CurrentTimeCode != null));
            }
        }

        public ICommand CueDeviceToMarkInCommand
        {
            get
            {
                return cueDeviceToMarkInCommand ?? (cueDeviceToMarkInCommand = new RelayCommand(
                    p => DocumentModel.SendDeviceCommand(new PlaybackEngineAndDeckCommandArgs(DeckCommand.GoToTimeCode, MarkInTimeCode)),
                    p => DocumentModel.CanSendDeviceCommand(DeckCommand.GoToTimeCode)));
            }
        }
        #endregion

        #region Event handlers
        private void OnDocumentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // The document's name differs from this view model's property, so it is renamed.
                // Leader, Padding and Trailer have the same names here and are forwarded as they
                // are.
                case "DocumentMarkIn":
                    OnPropertyChanged("MarkInTimeCode");
                    OnLayoutChanged();
                    break;
                case "Leader":
                case "Padding":
                case "Trailer":
                    OnPropertyChanged(e.PropertyName);
                    OnLayoutChanged();
                    break;
                // The print type changes only IsCrash, not the layout.
                case "PrintType":
                    OnPropertyChanged("IsCrash");
                    break;
                // A clip's mark in or mark out changes its length, and so the positions of the
                // clips after it and the document end.
                case "Clip.MarkIn":
                case "Clip.MarkOut":
                    OnLayoutChanged();
                    break;
            }
        }

        /// <summary>
        /// Adding, removing or moving a clip shifts every later clip and the end.
        /// </summary>
        protected override void OnClipsChanged()
        {
            base.OnClipsChanged();
            OnLayoutChanged();
        }

        protected override void OnDocumentModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnDocumentModelPropertyChanged(sender, e);
            if (e.PropertyName == "Activated")
            {
                OnPropertyChanged("Activated");
            }
            else if (e.PropertyName == "CurrentTimeCode")
            {
                // ReceivedDelay is read from the engine and has no change event of its own, so it
                // is raised with each new time code.
                OnPropertyChanged("ReceivedDelay");
            }
        }

        private void OnLayoutChanged()
        {
            OnPropertyChanged("MarkOutTimeCode");
            OnPropertyChanged("DocumentEndText");
            foreach (ClipViewModel clipViewModel in ClipViewModels)
            {
                // Every clip is refreshed, since one change can move all of them.
                clipViewModel.OnPropertyChanged("MarkIn");
                clipViewModel.OnPropertyChanged("MarkOut");
            }
            // The handler is copied first, so an unsubscribe between the null test and the call
            // cannot leave a null.
            EventHandler handler = RequestRefreshUI;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
        #endregion

        public override void Dispose()
        {
            // Undoes the constructor's subscription so the document's handler list no longer
            // references this view model.
            Document.PropertyChanged -= OnDocumentPropertyChanged;
            base.Dispose();
        }
    }
}
