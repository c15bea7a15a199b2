/*
 * Holds one shared TraceSwitch named "Obratia.Soa" and exposes its four level checks, so code
 * across the library can guard Trace output with a single configured level.
 */
using System.Diagnostics;


namespace Obratia.Soa
{
	public static class Namespace
	{
		/// <summary>
		/// Created once per AppDomain; the level comes from configuration and is Off when none is
		/// set.
		/// </summary>
		private static TraceSwitch trace = new TraceSwitch("Obratia.Soa", "Namespace level trace switch");

		public static TraceSwitch TraceSwitch
		{
			get
			{
				return trace;
			}
		}

		public static bool TraceVerbose
		{
			get
			{
				return trace.TraceVerbose;
			}
		}

		public static bool TraceInfo
		{
			get
			{
				return trace.TraceInfo;
			}
		}

		public static bool TraceWarning
		{
			get
			{
				return trace.TraceWarning;
            }
		}

		public static bool TraceError
		{
			get
			{
				return trace.TraceError;
			}
		}
    }
}
