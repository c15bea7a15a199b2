namespace Obratia.Soa.Pipeline
{
    /// <summary>
    /// Arguments of the ClipsToQueueEngine state changed event.
    /// </summary>
    public class ClipsToQueueEngineEventArgs : EngineEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the ClipsToQueueEngineEventArgs class.
        /// </summary>
        public ClipsToQueueEngineEventArgs()
        {
        }
        
        /// <summary>
        /// Initializes a new instance of the ClipsToQueueEngineEventArgs class.
        /// </summary>
        /// <param name="state">The new state of the engine.</param>
        /// <param name="operation">The operation that changed state.</param>
        public ClipsToQueueEngineEventArgs(EngineState state, EngineOperation operation)
            : base(state, operation)
        {
        }

        /// <summary>
        /// Gets or sets the clip now playing on the playlist.
        /// </summary>
        public Clip Current
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the clip to start playing on the playlist.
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
