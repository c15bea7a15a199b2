/*
 * Keeps the TriggerDocument's clip list in step with the clips the TriggerEngine adds. Each
 * constructor registers a handler that turns every new engine clip into a ClipBase, fills in
 * missing metadata and tape name, maps the clip identifier to it in ClipDictionary, and queues
 * both the history trimming and the list insert on the UI dispatcher. When the engine goes Idle,
 * waiting clips are marked Closed, a frame-rate change rescales the manual duration, and Dispose
 * unregisters the handler.
 */
namespace Obratia.Soa.Application.Pipeline.Model {
    using System;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Threading;
    using System.Windows.Threading;
    using Obratia.Soa.Application.Pipeline.Properties;
    using Obratia.Soa.Application.Pipeline.Vocabulary;
    using Obratia.Soa.Media;
    using Obratia.Soa.Pipeline;
    using Obratia.Soa.Vocabulary;
    using Application = System.Windows.Application;

    /// <summary>
    /// Provides glue between TriggerDocument vocabulary and the TriggerEngine.
    /// </summary>
    public class TriggerDocumentModel : DocumentModel<TriggerDocument>, IDisposable {
        #region Constructors
        /// <summary>
        /// Initialize a new instance of the TriggerDocumentModel class.
        /// </summary>
        public TriggerDocumentModel(MainModel mainModel)
            : base(null, new TriggerEngine(), mainModel) {

            CaptureEngine.AddClipsCollectionChangedHandler(Clips_CollectionChanged);

            // Each cast yields null unless Container is that type, so only a matching container
            // can set openMode.
            var regularContainer = Container as MovContainer;
            var mxfContainer = Container as MxfGenericContainer;
            var mxfAtomContainer = Container as MxfAtomContainer;
            bool openMode = false;

            if (regularContainer != null)
                openMode = regularContainer.Style == MovWriter.Open;

            if (mxfContainer != null)
                openMode = mxfContainer.Style == MxfGenericContainerWriter.Open;

            if (mxfAtomContainer != null)
                openMode = mxfAtomContainer.Style == MxfAtomWriter.Open;

            // Only a zero duration is replaced, so a value already set is kept; at 25 fps this
            // gives 25 × 3600 × 9 = 810000 frames, nine hours.
            if (openMode && (Document.ManualDuration == 0)) {
                Document.ManualDuration = (uint)(Document.Video.FrameRate * 60.0 * 60.0 * 9.0);
            }
        }

        /// <summary>
        /// Initialize a new instance of the TriggerDocumentModel class from the given TriggerDocument.
        /// </summary>
        /// <param name="document">The TriggerDocument to use to initialize the model.</param>
        /// <param name="mainModel">The main model - holds all the other app models.</param>
        public TriggerDocumentModel(TriggerDocument document, MainModel mainModel)
            : base(document, new TriggerEngine(), mainModel) {
            CaptureEngine.AddClipsCollectionChangedHandler(Clips_CollectionChanged);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Handle engine state change and set ClipState for all capture clips to
        /// 'Closed' (from 'Waiting') when the engine state changes to 'Idle'.
        /// </summary>
        /// <param name="sender">The object that sent the event.</param>
        /// <param name="e">The event arguments.</param>
        protected override void OnEngineStateChanged(object sender, EngineEventArgs e) {
            base.OnEngineStateChanged(sender, e);
            // The clip states are changed through the dispatcher so the document is only touched
            // on the UI thread.
            if(e.State == EngineState.Idle) {
                var d = Application.Current.Dispatcher;
                d.BeginInvoke(new ThreadStart(() => {
                    foreach(var c in Document.Clips) {
                        if(c.State.Value == ClipState.Waiting)
                            c.State = new Field<ClipState>(ClipState.Closed);
                    }
                }));
            }
        }

        protected override void ChangeFrameRate(double oldFrameRate, double frameRate) {
            base.ChangeFrameRate(oldFrameRate, frameRate);
            // Keeps the same wall-clock length: 1800 frames at 30 fps become round(25 × 1800 / 30)
            // = 1500 frames at 25 fps.
            Document.ManualDuration = (uint)Math.Round(frameRate * Document.ManualDuration/oldFrameRate);
        }

        private void Clips_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            // Only additions are mirrored; removals and resets in the engine's collection leave
            // the document unchanged.
            if (e.Action != NotifyCollectionChangedAction.Add) return;
            var documentClips = Document.Clips;
            // Leaves room for one new clip within HistorySize, e.g. size 10 with 12 clips removes
            // 3; a zero or negative count makes the loop do nothing.
            var clipsToRemove = documentClips.Count - (Settings.Default.HistorySize - 1);

            // This removal is queued before the inserts below, and same-priority dispatcher
            // operations run in order, so the oldest clips go first.
            Application.Current.Dispatcher.BeginInvoke(new ThreadStart(() => {
                for(int i = 0; i < clipsToRemove; i++) {
                    documentClips.RemoveAt(0);
                }
            }));
            
            foreach (Clip nc in e.NewItems) {
                
                var c = new ClipBase {
                    Start = new Field<TimeCode>(nc.Start),
                    End = new Field<TimeCode>(nc.End),
                    Title = nc.Name,
                    Labels = Document.DefaultLabels.Select(l => l.Clone() as Label).ToList()
                };

                // A clip with no name takes its file name without extension as its title.
                if (String.IsNullOrEmpty(c.Title) && !String.IsNullOrEmpty(nc.Path))
                    c.Title = System.IO.Path.GetFileNameWithoutExtension(nc.Path);

                // Metadata and tape are only filled in when the engine clip lacks them, so values
                // it already has are kept.
                if (nc.Metadata == null) {
                    nc.Metadata = new Metadata();
                    PopulateMetadataFromClipBase(nc.Metadata, c);
                }

                if (String.IsNullOrEmpty(nc.Tape))
                    nc.Tape = GetTapeNameFromClipBase(c);

                Application.Current.Dispatcher.BeginInvoke(new ThreadStart(() => {
                    documentClips.Add(c);
                }));

                // A repeated identifier is remapped to the newest ClipBase instead of being added
                // twice.
                if (ClipDictionary.ContainsKey(nc.Identifier)) {
                    ClipDictionary[nc.Identifier] = c;
                }else {
                    ClipDictionary.Add(nc.Identifier, c);
                }
            }
        }

        /// <summary>
        /// Perform application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public override void Dispose() {
            // Unregistering first stops the engine from calling this model after it is disposed.
            CaptureEngine.RemoveClipsCollectionChangedHandler(Clips_CollectionChanged);
            base.Dispose();
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
