using System.Collections.Generic;
using Obratia.Soa.Application.Pipeline.Vocabulary;
using Obratia.Soa.Media;

namespace Obratia.Soa.Pipeline
{
    /// <summary>
    /// Vocabulary clip event arguments, derived from engine event arguments and enhanced by the 
    /// vocabulary clip base passed to the event.
    /// </summary>
    public class VocabularyClipEventArgs : EngineEventArgs
    {
        /// <summary>
        /// The vocabulary clip base.
        /// </summary>
        private ClipBase clipBase;

        /// <summary>
        /// The clip state.
        /// </summary>
        private ClipState state;

        /// <summary>
        /// The clip output name.
        /// </summary>
        private string path;

        /// <summary>
        /// The clip media file path.
        /// </summary>
        private List<string> mediaFilePaths;

        /// <summary>
        /// The TimeCode end (start time code + duration).
        /// </summary>
        private TimeCode end;

        /// <summary>
        /// The engine reference.
        /// </summary>
        private Engine engine;

        /// <summary>
        /// The engine event arguments.
        /// </summary>
        private EngineEventArgs engineEventArgs;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="engineEventArgs">The engine event arguments.</param>
        /// <param name="clipBase">The clip vocaulbary base allows client to identify the clip.</param>
        /// <param name="clip">The clip.</param>
        public VocabularyClipEventArgs(EngineEventArgs engineEventArgs, ClipBase clipBase, Clip clip)
            : base(engineEventArgs.State, engineEventArgs.Operation)
        {
            // The clip values are read once, so the arguments hold what they returned when the
            // event was raised. The clip must not be null.
            this.clipBase = clipBase;
            this.state = clip.State;
            this.path = clip.Path;
            this.mediaFilePaths = clip.MediaFilePaths;
            this.engine = clip.Engine;
            this.engineEventArgs = engineEventArgs;

            // End is set only for WriterEventArgs with a non-null Writer. In every other case End
            // keeps the default value of TimeCode.
            WriterEventArgs writerEventArgs = this.engineEventArgs as WriterEventArgs;
            if (writerEventArgs != null && writerEventArgs.Writer != null)
            {
                // The end is computed by TimeCode's + operator as the clip start plus the writer's
                // duration.
                this.end = clip.Start + writerEventArgs.Writer.Duration;
            }
        }

        /// <summary>
        /// Gets the clip base vocabulary base object.
        /// </summary>
        /// <value>
        /// The vocabulary media clip base object.
        /// </value>
        public ClipBase ClipBase
        {
            get { return clipBase; }
        }

        /// <summary>
        /// Gets the clip state.
        /// </summary>
        /// <value>
        /// The clip state.
        /// </value>
        public ClipState State
        {
            // This hides the inherited engine State. The engine state given to the base is still
            // reachable through a cast to EngineEventArgs or through the EngineEventArgs property.
            get { return state; }
        }

        /// <summary>
        /// Gets the clip output name.
        /// </summary>
        /// <value>
        /// The clip output name.
        /// </value>
        public string Path
        {
            get { return path; }
        }

        /// <summary>
        /// Gets the clip media file path.
        /// </summary>
        /// <value>
        /// The clip media file path.
        /// </value>
        public List<string> MediaFilePaths
        {
            // No copy is made here. This is the list that the clip's MediaFilePaths returned.
            get { return mediaFilePaths; }
        }

        /// <summary>
        /// Gets the engine reference.
        /// </summary>
        /// <value>
        /// The engine.
        /// </value>
        public Engine Engine
        {
            get { return engine; }
        }

        /// <summary>
        /// Gets the TimeCode end.
        /// </summary>
        /// <value>
        /// The time code end.
        /// </value>
        public TimeCode End
        {
            get { return end; }
        }

        /// <summary>
        /// Gets the engine event arguments.
        /// </summary>
        /// <value>
        /// The engine event arguments.
        /// </value>
        public EngineEventArgs EngineEventArgs
        {
            // The original arguments are kept because the base carries only State and Operation.
            // Through them a subtype such as WriterEventArgs can still be reached.
            get { return engineEventArgs; }
        }
    }
}
