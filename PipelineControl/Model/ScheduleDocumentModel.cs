namespace Obratia.Soa.Application.Pipeline.Model {
    using System.ComponentModel.Composition;
    using System.Linq;
    using Obratia.Soa.Application.Pipeline.Vocabulary;
    using Obratia.Soa.Media;
    using Obratia.Soa.Pipeline;
    using Obratia.Soa.Vocabulary;
    using TimeSpan = System.TimeSpan;

    /// <summary>
    /// Provides glue between ScheduleDocument vocabulary and the ScheduleEngine.
    /// </summary>
    public class ScheduleDocumentModel : DocumentModel<ScheduleDocument> {
        #region Constructors
        /// <summary>
        /// Initialize a new instance of the ScheduleDocumentModel class.
        /// </summary>
		/// <param name="mainModel">The main model - holds all the other app models.</param>
        public ScheduleDocumentModel(MainModel mainModel)
            : base(null, new ScheduleEngine(), mainModel) { }

        /// <summary>
        /// Initialize a new instance of the ScheduleDocumentModel class from the given ScheduleDocument.
        /// </summary>
        /// <param name="document">The ScheduleDocument to use to initialize the model.</param>
        /// <param name="mainModel">The main model - holds all the other app models.</param>
        public ScheduleDocumentModel(ScheduleDocument document, MainModel mainModel)
            : base(document, new ScheduleEngine(), mainModel) { }
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the zoom level of the schedule (timeline density).
        /// </summary>
        public double ZoomLevel {
            get { return Document.SchedulePrivate.ZoomLevel; }
            set { Document.SchedulePrivate.ZoomLevel = value; }
        }

        /// <summary>
        /// Gets or sets the vertical offset of the schedule line.
        /// </summary>
        public double VerticalOffset {
            get { return Document.SchedulePrivate.VerticalOffsetPercent; }
            set { Document.SchedulePrivate.VerticalOffsetPercent = value; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Clear the engines's clips collection, and repopulate it with the clips found
        /// in the ScheduleDocument.
        /// </summary>
        public void AddClips() {
            var options = MainModel.OptionsModel;

            // The cast assumes the engine is the ScheduleEngine passed by both constructors; any
            // other engine type would make e null here.
            var e = CaptureEngine as ScheduleEngine;
            e.Clear();

            // Cleared with the engine so that no identifier maps to a clip the engine no longer
            // holds.
            ClipDictionary.Clear();

            foreach (var c in Document.Clips) {
                // Initialize capture state
                c.State = new Field<ClipState>(ClipState.Waiting);
                c.LastError = null;

                // A clip that crosses midnight has an end frame count below its start, so one
                // day's frames are added back; for example, at 25 fps an end of 10 frames past
                // midnight and a start 15 frames before it gives -86385 + 2160000 = 15 frames.
                int duration = c.End.Value.TotalFrames - c.Start.Value.TotalFrames;
                if (duration < 0) duration += c.Start.Value.Midnight;

                // The clip's own start timecode fixes the rate and drop-frame mode used for the
                // handle.
                var handleTimecode = c.Start.Value;

                // Create timecode of handle at the clip's timecode rate.
                var handlePts = new TimeSpan(0, 0, (int)Document.HandleLength);
                // HandleLength is cast to whole seconds, so any fractional part is dropped before
                // conversion to frames.
                var handleDuration = TimeCode.FromTimeSpan(handlePts, handleTimecode.FrameRate, handleTimecode.DropFrame);

                // Create a media specification based on the start, duration, and handles of the clip
                var ms = new Clip(e, handleTimecode - handleDuration, duration + 2 * handleDuration.TotalFrames) ;

                // Tape, name and metadata are set before the clip is registered and added, so the
                // engine gets a fully described clip.
                ms.Tape = GetTapeNameFromClipBase(c);
                ms.Name = c.Title;
                ms.Metadata = new Metadata();
                PopulateMetadataFromClipBase(ms.Metadata, c);
                // Add throws on a duplicate identifier; the Clear above keeps repeated calls from
                // colliding.
                ClipDictionary.Add(ms.Identifier, c);

                // Add the media specification to the engine
                e.Add(ms);
            }
        }
        #endregion
    }
}
