namespace Obratia.Soa.Pipeline
{
    /// <summary>
    /// Arguments for the Clip Is Playing event.
    /// </summary>
    public class ClipIsPlayingEngineEventArgs : EngineEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the ClipIsPlayingEngineEventArgs class.
        /// </summary>
        public ClipIsPlayingEngineEventArgs()
        {
        }
        
        /// <summary>
        /// Initializes a new instance of the ClipIsPlayingEngineEventArgs class.
        /// </summary>
        /// <param name="state">The new state of the engine.</param>
        /// <param name="operation">The operation that changed state.</param>
        public ClipIsPlayingEngineEventArgs(EngineState state, EngineOperation operation)
            : base(state, operation)
        {
        }

        /// <summary>
        /// Gets or sets the clip that just started playing.
        /// </summary>
        public Clip ClipNowPlaying
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the clip that had previously been playing.
        /// </summary>
        public Clip ClipWasPlaying
        {
            get;
            set;
        }
    }
}
