/*
 * Exposes one TraceSwitch named AvidMxfCopyFileAddIn, set through the application's trace
 * configuration, as four level flags that the add-in tests in its Trace.WriteLineIf calls.
 */
#define TRACE
namespace Obratia.Soa.Application.Pipeline
{
    using System.Diagnostics;
    using Obratia.Soa.Application.Pipeline.Vocabulary;
    using Obratia.Soa.Pipeline;
    using Obratia.Soa.Vocabulary;

	public static class AvidMxfCopyFileAddin
    {
        private static TraceSwitch traceSwitch = new TraceSwitch("AvidMxfCopyFileAddIn", "Assembly level trace switch");

        /// <summary>
        /// Each flag holds when the switch level is at or above its own level, so TraceVerbose
        /// being true implies the other three are true.
        /// </summary>
        public static bool TraceVerbose
        {
            get { return traceSwitch.TraceVerbose; }
        }

        public static bool TraceInfo
        {
            get { return traceSwitch.TraceInfo; }
        }

        public static bool TraceWarning
        {
            get { return traceSwitch.TraceWarning; }
        }

        public static bool TraceError
        {
            get { return traceSwitch.TraceError; }
        }
    }
}
