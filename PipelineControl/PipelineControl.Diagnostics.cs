using System.Diagnostics;

namespace Obratia.Soa.Application.Pipeline
{
    /**
    Static class used to provide access to the assembly level trace settings
    */
    public static class PipelineControl
    {
        #region Properties
        /**
        Check to see if this application will write verbose trace statements.
        */
        public static bool TraceVerbose
        {
            // Verbose is the highest level. When it is true, Info, Warning and Error are true as
            // well.
            get { return traceSwitch.TraceVerbose; }
        }

        /**
        Check to see if this application will write information trace statements.
        */
        public static bool TraceInfo
        {
            get { return traceSwitch.TraceInfo; }
        }

        /**
        Check to see if this application will write warning trace statements.
        */
        public static bool TraceWarning
        {
            get { return traceSwitch.TraceWarning; }
        }

        /**
        Check to see if this application will write error trace statements.
        */
        public static bool TraceError
        {
            get { return traceSwitch.TraceError; }
        }
        #endregion

        #region Data members
        /// <summary>
        /// The level comes from the "PipelineControl" switch in the application configuration. If
        /// it is not configured, the level is Off and every property below returns false.
        /// </summary>
        private static TraceSwitch traceSwitch = new TraceSwitch("PipelineControl",
            "Assembly level trace switch");
        #endregion
    }
}
