using System.Diagnostics;

namespace Obratia.Soa.Pipeline
{
    /// <summary>
    /// Implements a control station for a Controlled Player Engine that does not receive a stimulus. This control station collects 
    /// requests made directly through the API to satisfy the play request and return them to the engine on the next interval.
    /// </summary>
    /// <remarks>
    /// Manual control is not implemented in the constructed engine. To provide manual control create a new instance of engine environment 
    /// and hook up our own engine controls for stop, play, and cue up.
    /// </remarks>
    public class ManualControlStation : ControlStation
    {
        /// <summary>
        /// Initializes a new instance of the ManualControlStation control station class.
        /// </summary>
        /// <param name="engine">The controlled player engine this control station manages control commands for.</param>
        public ManualControlStation(ControlledPlayoutEngine engine) 
            : base(engine)
        {
        }

        /// <summary>
        /// Starts the service for this control station. This is called by the engine when started externally.
        /// </summary>
        public override void StartService()
        {
            Trace.WriteLineIf(Namespace.TraceVerbose, "started", "ManualControlStation.Start");
        }

        /// <summary>
        /// Stops the service for this control station. This is called by the engine when stopped externally.
        /// </summary>
        public override void StopService()
        {
            Trace.WriteLineIf(Namespace.TraceVerbose, "stopped", "ManualControlStation.Stop");
        }
    }
}
