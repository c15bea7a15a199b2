using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Obratia.Soa.Application.Pipeline.Adorners;
using Obratia.Soa.Application.Pipeline.Decorators;
using Obratia.Soa.Application.Pipeline.Model;
using Obratia.Soa.Application.Pipeline.Properties;
using Obratia.Soa.Application.Pipeline.Vocabulary;
using Obratia.Soa.Media;
using Obratia.Soa.Pipeline;
using Obratia.Soa.Vocabulary;

namespace Obratia.Soa.Application.Pipeline.ViewModel
{
    /// <summary>
    /// The clip list of a print or playout document: media files are added from a file dialog
    /// or dropped on the list (as are clips dragged from another such list), and the clips are
    /// reordered by dragging.
    /// </summary>
    public abstract class PlayoutClipsViewModel<T> : ClipsViewModel<T> where T : DocumentModel
    {
        private ICommand requestAddClipCommand;
        private ICommand addClipCommand;
        private ICommand moveClipCommand;
        private List<InputBinding> inputGestures;

        protected PlayoutClipsViewModel(T documentModel)
            : base(documentModel)
        {
        }

        /// <summary>
        /// Asks the view for media files and adds them at the end of the list.
        /// </summary>
        public ICommand RequestAddClipCommand
        {
            get { return requestAddClipCommand ?? (requestAddClipCommand = new RelayCommand(p => OnRequestAddClip(), p => EnableControls)); }
        }

        /// <summary>
        /// Executed with the DropRequestedEventArgs of a drop on the list.
        /// </summary>
        public ICommand AddClipCommand
        {
            get
            {
                return addClipCommand ?? (addClipCommand = new RelayCommand(p =>
                {
                    var args = (DropRequestedEventArgs)p;
                    InsertClip((ClipBase)args.ItemToDrop, args.Neighbor as ClipViewModel, args.Position);
                }));
            }
        }

        /// <summary>
        /// Executed with the MoveItemEventArgs of a drag within the list.
        /// </summary>
        public ICommand MoveClipCommand
        {
            get { return moveClipCommand ?? (moveClipCommand = new RelayCommand(p => OnMoveClip((MoveItemEventArgs)p))); }
        }

        public ICommand RemoveClipCommand
        {
            get { return DeleteClipCommand; }
        }

        public ICollection InputGestures
        {
            get { return inputGestures ?? (inputGestures = new List<InputBinding> { new KeyBinding(RemoveClipCommand, Key.Delete, ModifierKeys.None) }); }
        }

        /// <summary>
        /// A media file the engines read, or a clip of another print or playout list.
        /// </summary>
        public bool IsDataObjectSupported(IDataObject data)
        {
            var clipViewModel = data.GetData(typeof(ClipViewModel)) as ClipViewModel;
            if (clipViewModel != null)
            {
                return !ClipViewModels.Cast<ClipViewModel>().Contains(clipViewModel);
            }
            using (Reader reader = CreateReader(DroppedFile(data)))
            {
                return reader != null;
            }
        }

        /// <summary>
        /// A document clip for the dropped file or clip; null if the file cannot be read.
        /// </summary>
        public object ConvertDataObject(IDataObject data, System.Type targetType)
        {
            var clipViewModel = data.GetData(typeof(ClipViewModel)) as ClipViewModel;
            if (clipViewModel != null)
            {
                ClipBase clip = clipViewModel.Clip;
                return new ClipBase { Title = clip.Title, Path = clip.Path, Start = clip.Start, End = clip.End, MarkIn = clip.MarkIn, MarkOut = clip.MarkOut, Thumbnail = clip.Thumbnail };
            }
            return ClipFromFile(DroppedFile(data));
        }

        private static string DroppedFile(IDataObject data)
        {
            var files = data.GetData(DataFormats.FileDrop) as string[];
            return files == null ? null : files.FirstOrDefault();
        }

        /// <summary>
        /// The reader the engines use for the file's kind, chosen by its extension, on the
        /// document's engine with the document's presentation (as activation gives it); null for
        /// other files.
        /// </summary>
        private Reader CreateReader(string path)
        {
            PlayoutEngine engine = DocumentModel.PlayoutEngine;
            if (engine.State == EngineState.Idle)
            {
                engine.Presentation = DocumentModel.Presentation;
            }
            return path == null ? null : Reader.CreateReaderFromClip(new Clip(engine, new TimeCode(29.97, true), 0) { Path = path });
        }

        /// <summary>
        /// A document clip from a media file's first time code and length; null if the file
        /// cannot be read.
        /// </summary>
        private ClipBase ClipFromFile(string path)
        {
            try
            {
                using (Reader reader = CreateReader(path))
                {
                    if (reader == null)
                    {
                        return null;
                    }
                    reader.ReadIndex();
                    return new ClipBase
                    {
                        Path = path,
                        LegacyTitle = System.IO.Path.GetFileNameWithoutExtension(path),
                        Start = new Field<TimeCode>(reader.Start),
                        End = new Field<TimeCode>(reader.Start + reader.Duration)
                    };
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Why the clip may not be added, or null.
        /// </summary>
        protected virtual string CannotAddReason(ClipBase clip)
        {
            return null;
        }

        private void OnRequestAddClip()
        {
            var last = DocumentModel.Document.Clips.LastOrDefault(c => !string.IsNullOrEmpty(c.Path));
            var args = new RequestAddClipArgs(last != null ? System.IO.Path.GetDirectoryName(last.Path) : MainModel.OptionsModel.DefaultContainerStoragePath);
            FireDisplayDialog(args);

            foreach (string path in args.ClipPaths ?? new string[0])
            {
                ClipBase clip = ClipFromFile(path);
                string reason = clip == null ? Resources.InvalidPrintClipError : CannotAddReason(clip);
                if (reason != null)
                {
                    FireDisplayDialog(new CannotAddClipArgs(reason));
                }
                else
                {
                    InsertClip(clip, null, SlotPosition.After);
                }
            }
        }

        private void InsertClip(ClipBase clip, ClipViewModel neighbor, SlotPosition position)
        {
            var clips = DocumentModel.Document.Clips;
            int index = neighbor == null ? clips.Count : clips.IndexOf(neighbor.Clip) + (position == SlotPosition.After ? 1 : 0);
            clips.Insert(index, clip);
        }

        private void OnMoveClip(MoveItemEventArgs args)
        {
            var clips = DocumentModel.Document.Clips;
            int oldIndex = clips.IndexOf(((ClipViewModel)args.Item).Clip);
            int newIndex = clips.IndexOf(((ClipViewModel)args.Neighbor).Clip) + (args.Position == SlotPosition.After ? 1 : 0);
            if (newIndex > oldIndex)
            {
                newIndex--;
            }
            clips.Move(oldIndex, newIndex);
        }
    }

    /// <summary>
    /// Asks the view for media files to add, starting in InitialFolder.
    /// </summary>
    public class RequestAddClipArgs
    {
        public RequestAddClipArgs(string initialFolder)
        {
            InitialFolder = initialFolder;
        }

        public string InitialFolder { get; private set; }

        /// <summary>
        /// The chosen files; null when the dialog was cancelled.
        /// </summary>
        public string[] ClipPaths { get; set; }
    }
}
