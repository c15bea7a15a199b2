#pragma warning disable 1591
namespace Obratia.Soa.Media
{
    using System.Diagnostics;

    public static class Namespace
    {
        public static TraceSwitch TraceSwitch
        {
            get
            {
                return Namespace.trace;
            }
        }

        public static bool TraceVerbose
        {
            get
            {
                return Namespace.trace.TraceVerbose;
            }
        }

        public static bool TraceInfo
        {
            get
            {
                return Namespace.trace.TraceInfo;
            }
        }

        public static bool TraceWarning
        {
            get
            {
                return Namespace.trace.TraceWarning;
            }
        }

        public static bool TraceError
        {
            get
            {
                return Namespace.trace.TraceError;
            }
        }

        private static TraceSwitch trace = new TraceSwitch("Obratia.Soa.Media", "Namespace level trace switch");
    }
}
