namespace Obratia.Soa.Pipeline
{
    /// <summary>
    /// Arguments of the PlaylistEmptyEngine playlist empty event.
    /// </summary>
    public class PlaylistEmptyEngineEventArgs : EngineEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the PlaylistEmptyEngineEventArgs class.
        /// </summary>
        public PlaylistEmptyEngineEventArgs()
        {
        }

        /// <summary>
        /// Initializes a new instance of the PlaylistEmptyEngineEventArgs class.
        /// </summary>
        /// <param name="state">The new state of the engine.</param>
        /// <param name="operation">The operation that changed state.</param>
        public PlaylistEmptyEngineEventArgs(EngineState state, EngineOperation operation)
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
    }
}
