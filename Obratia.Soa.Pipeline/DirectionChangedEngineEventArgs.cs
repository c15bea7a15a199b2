namespace Obratia.Soa.Pipeline
{
    /// <summary>
    /// Arguments of the direction changed event.
    /// </summary>
    public class DirectionChangedEngineEventArgs : EngineEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the DirectionChangedEngineEventArgs class.
        /// </summary>
        public DirectionChangedEngineEventArgs()
        {
        }

        /// <summary>
        /// Initializes a new instance of the DirectionChangedEngineEventArgs class.
        /// </summary>
        /// <param name="state">The new state of the engine.</param>
        /// <param name="operation">The operation that changed state.</param>
        public DirectionChangedEngineEventArgs(EngineState state, EngineOperation operation)
            : base(state, operation)
        {
        }

        /// <summary>
        /// Gets or sets the clip now playing on the timeline.
        /// </summary>
        public Clip ClipNowPlaying
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the clip to start playing on the timeline.
        /// </summary>
        public Clip Next
        {
            get;
            set;
        }

        /// <summary>
        /// Gets of sets the direction of play.
        /// </summary>
        public Direction Direction
        {
            get;
            set;
        }
    }
}
