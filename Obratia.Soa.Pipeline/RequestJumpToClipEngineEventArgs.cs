namespace Obratia.Soa.Pipeline
{
    /// <summary>
    /// Arguments for the RequestJumpToClipEngine RequestJumpToClip event.
    /// </summary>
    public class RequestJumpToClipEngineEventArgs : EngineEventArgs
    {
        private Direction direction;

        /// <summary>
        /// Initializes a new instance of the RequestJumpToClipEngineEventArgs class.
        /// </summary>
        public RequestJumpToClipEngineEventArgs()
        {
        }

        /// <summary>
        /// Initializes a new instance of the RequestJumpToClipEngineEventArgs class.
        /// </summary>
        /// <param name="state">The new state of the engine.</param>
        /// <param name="operation">The operation that changed state.</param>
        public RequestJumpToClipEngineEventArgs(EngineState state, EngineOperation operation)
            : base(state, operation)
        {
        }

        /// <summary>
        /// Gets or sets the clip now playing on the playlist.
        /// </summary>
        public Clip Clip
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the direction flag.
        /// </summary>
        public Direction Direction
        {
            get
            {
                return this.direction;
            }

            set
            {
                this.direction = value;
            }
        }
    }
}
