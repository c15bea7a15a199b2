namespace Obratia.Soa.Application.Pipeline
{
    /// <summary>
    /// Trace settings for this application module.
    /// </summary>
    public static class AgilityAddin
    {
        /// <summary>
        /// Specifies verbose tracing.
        /// </summary>
        public static bool TraceVerbose
        {
            get { return traceSwitch.TraceVerbose; }
        }

        /// <summary>
        /// Specifies information tracing.
        /// </summary>
        public static bool TraceInfo
        {
            get { return traceSwitch.TraceInfo; }
        }

        /// <summary>
        /// Specifies warning tracing.
        /// </summary>
        public static bool TraceWarning
        {
            get { return traceSwitch.TraceWarning; }
        }

        /// <summary>
        /// Specifies error tracing.
        /// </summary>
        public static bool TraceError
        {
            get { return traceSwitch.TraceError; }
        }

        /// <summary>
        /// The level comes from the TraceSwitch named "AgilityAddIn" in the application
        /// configuration. Each property below is true when the configured level is that level or a
        /// more verbose one.
        /// </summary>
        static System.Diagnostics.TraceSwitch traceSwitch =
            new System.Diagnostics.TraceSwitch("AgilityAddIn", "Assembly level trace switch");
    }
}
