using System.Diagnostics;

namespace Obratia.Soa.Application.Pipeline
{
    /// <summary>
    /// Pipeline core.
    /// </summary>
    public static class PipelineCore
    {
        /// <summary>
        /// The trace switch.
        /// </summary>
        private static TraceSwitch traceSwitch = new TraceSwitch("PipelineCore", "Assembly level trace switch");

        /// <summary>
        /// Gets a value indicating whether trace verbose is enabled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if trace verbose is enabled; otherwise, <c>false</c>.
        /// </value>
        public static bool TraceVerbose
        {
            // The level comes from the PipelineCore switch in the system.diagnostics
            // configuration. It is Off, and every flag false, when that switch is not configured.
            // Levels are cumulative: Verbose turns on all four flags, and Error turns on only
            // TraceError.
            get { return PipelineCore.traceSwitch.TraceVerbose; }
        }

        /// <summary>
        /// Gets a value indicating whether trace info is enabled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if trace info is enabled; otherwise, <c>false</c>.
        /// </value>
        public static bool TraceInfo
        {
            get { return PipelineCore.traceSwitch.TraceInfo; }
        }

        /// <summary>
        /// Gets a value indicating whether trace warning is enabled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if trace warning is enabled; otherwise, <c>false</c>.
        /// </value>
        public static bool TraceWarning
        {
            // Checking a flag before building a message avoids formatting work when that level is
            // off.
            get { return PipelineCore.traceSwitch.TraceWarning; }
        }

        /// <summary>
        /// Gets a value indicating whether trace error is enabled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if trace error is enabled; otherwise, <c>false</c>.
        /// </value>
        public static bool TraceError
        {
            get { return PipelineCore.traceSwitch.TraceError; }
        }
    }
}
