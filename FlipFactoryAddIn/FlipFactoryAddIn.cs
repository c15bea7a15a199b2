using System.Diagnostics;

namespace Obratia.Soa.Application.Pipeline
{
    public static class FlipFactoryAddIn        
    {
        /// <summary>
        /// The level comes from the FlipFactoryAddIn switch in the application configuration. With
        /// no entry the level is Off, so every property below returns false.
        /// </summary>
        static TraceSwitch traceSwitch = new TraceSwitch("FlipFactoryAddIn", "Assembly level trace switch");
        
        /// <summary>
        /// Asembly-level verbose switch
        /// </summary>
        public static bool TraceVerbose { get { return traceSwitch.TraceVerbose; } }

        /// <summary>
        /// Asembly-level info switch
        /// </summary>
        public static bool TraceInfo { get { return traceSwitch.TraceInfo; } }

        /// <summary>
        /// Asembly-level warning switch
        /// </summary>
        public static bool TraceWarning { get { return traceSwitch.TraceWarning; } }

        /// <summary>
        /// Asembly-level error switch
        /// </summary>
        public static bool TraceError { get { return traceSwitch.TraceError; } }
    }
}
