using System.Linq;
using Obratia.Soa.Application.Pipeline.Model;
using Obratia.Soa.Application.Pipeline.Properties;
using Obratia.Soa.Application.Pipeline.Vocabulary;
using Obratia.Soa.Pipeline;

namespace Obratia.Soa.Application.Pipeline.ViewModel
{
    /// <summary>
    /// The play list of a controlled playout document. The engine asks which clip follows the
    /// one it reads, in either direction; the list answers in its order, from the last clip
    /// round to the first in loop mode.
    /// </summary>
    public class ControlledPlayoutClipsViewModel : PlayoutClipsViewModel<ControlledPlayoutDocumentModel>
    {
        private Clip lastQueued;

        public ControlledPlayoutClipsViewModel(ControlledPlayoutDocumentModel documentModel)
            : base(documentModel)
        {
            Engine.SessionEvent += OnEngineSessionEvent;
        }

        public PlayOutMode PlayOutMode
        {
            get { return DocumentModel.Document.PlayOutMode; }
            set
            {
                DocumentModel.Document.PlayOutMode = value;
                OnPropertyChanged("PlayOutMode");
                OnPropertyChanged("PlayOutModeToolTip");
            }
        }

        public string PlayOutModeToolTip
        {
            get
            {
                switch (PlayOutMode)
                {
                    case PlayOutMode.Loop:
                        return Resources.LoopPlayOutToolTip;
                    case PlayOutMode.StopAfterLoop:
                        return Resources.LoopOncePlayOutToolTip;
                    default:
                        return Resources.NormalPlayOutToolTip;
                }
            }
        }

        public bool StopAfterEachClip
        {
            get { return DocumentModel.Document.StopAfterEachClip; }
            set
            {
                DocumentModel.Document.StopAfterEachClip = value;
                Engine.StopAfterEachClip = value;
                OnPropertyChanged("StopAfterEachClip");
                OnPropertyChanged("StopAfterEachClipToolTip");
            }
        }

        public string StopAfterEachClipToolTip
        {
            get { return StopAfterEachClip ? Resources.StopAfterEachClipToolTip : Resources.ContinueAfterEachClipToolTip; }
        }

        /// <summary>
        /// Gives the engine, whose clips were just added, the first clip to read and the next.
        /// </summary>
        public void QueueFirstClips()
        {
            Engine.StopAfterEachClip = StopAfterEachClip;
            Clip first = DocumentModel.Document.Clips.Select(EngineClip).FirstOrDefault();
            lastQueued = Next(first, Direction.Foward);
            Engine.SetCurrentAndNextQueueingClips(first, lastQueued);
        }

        /// <summary>
        /// Plays on from the start of the clip (a double click on it).
        /// </summary>
        public void JumpToClip(ClipViewModel clipViewModel)
        {
            Clip clip = EngineClip(clipViewModel.Clip);
            if (clip != null && DocumentModel.Activated)
            {
                lastQueued = Next(clip, Direction.Foward);
                Engine.JumpToClips(clip, lastQueued, Direction.Foward);
            }
        }

        private ControlledPlayoutEngine Engine
        {
            get { return (ControlledPlayoutEngine)DocumentModel.PlayoutEngine; }
        }

        /// <summary>
        /// The engine's clip for a document clip; null before the document was activated.
        /// </summary>
        private Clip EngineClip(ClipBase clipBase)
        {
            var entry = DocumentModel.ClipDictionary.FirstOrDefault(p => p.Value == clipBase);
            return entry.Value == null ? null : Engine[entry.Key];
        }

        /// <summary>
        /// The clip after (or before) the given one in the list, round the list in loop mode.
        /// </summary>
        private Clip Next(Clip clip, Direction direction)
        {
            ClipBase clipBase;
            if (clip == null || !DocumentModel.ClipDictionary.TryGetValue(clip.Identifier, out clipBase))
            {
                return null;
            }
            var clips = DocumentModel.Document.Clips;
            int index = clips.IndexOf(clipBase) + (direction == Direction.Reverse ? -1 : 1);
            if (PlayOutMode == PlayOutMode.Loop)
            {
                index = (index + clips.Count) % clips.Count;
            }
            return index >= 0 && index < clips.Count ? EngineClip(clips[index]) : null;
        }

        private void OnEngineSessionEvent(object sender, EngineEventArgs e)
        {
            if (e is ClipsToQueueEngineEventArgs)
            {
                var args = (ClipsToQueueEngineEventArgs)e;
                args.Next = lastQueued = Next(lastQueued, args.Direction);
            }
            else if (e is DirectionChangedEngineEventArgs)
            {
                var args = (DirectionChangedEngineEventArgs)e;
                args.Next = lastQueued = Next(args.ClipNowPlaying, args.Direction);
            }
            else if (e is RequestJumpToClipEngineEventArgs)
            {
                var args = (RequestJumpToClipEngineEventArgs)e;
                lastQueued = Next(args.Clip, args.Direction);
                Engine.JumpToClips(args.Clip, lastQueued, args.Direction);
            }
            else if (e is PlaylistEmptyEngineEventArgs)
            {
                // Stopped after a clip: play goes on with the next one.
                var args = (PlaylistEmptyEngineEventArgs)e;
                args.Current = Next(Engine.ClipPlaying, Direction.Foward);
                lastQueued = args.Current;
            }
            else if (e is ClipIsPlayingEngineEventArgs)
            {
                var args = (ClipIsPlayingEngineEventArgs)e;
                SetPlayingOut(args.ClipWasPlaying, false);
                SetPlayingOut(args.ClipNowPlaying, true);
            }
        }

        private void SetPlayingOut(Clip clip, bool isPlayingOut)
        {
            ClipBase clipBase;
            if (clip != null && DocumentModel.ClipDictionary.TryGetValue(clip.Identifier, out clipBase))
            {
                clipBase.IsPlayingOut = isPlayingOut;
            }
        }

        public override void Dispose()
        {
            Engine.SessionEvent -= OnEngineSessionEvent;
            base.Dispose();
        }
    }
}
