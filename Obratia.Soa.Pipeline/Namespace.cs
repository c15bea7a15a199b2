using System.Diagnostics;

namespace Obratia.Soa.Pipeline
{
	/// <summary>
	/// Pipeline diagnostics namespace.
	/// </summary>
	public static class Namespace
	{
		/// <summary>
		/// trace switch for this namespace.
		/// </summary>
		private static TraceSwitch trace = new TraceSwitch("Obratia.Soa.Pipeline", "Namespace level trace switch");

		/// <summary>
		/// The namespace trace switch.
		/// </summary>
		public static TraceSwitch TraceSwitch
		{
			// Trace level is set through configuration under the switch name given above, and
			// defaults to off.
			get { return trace; }
		}

		/// <summary>
		/// Determines whether the trace verbose.
		/// </summary>
		public static bool TraceVerbose
		{
			// The trace calls in this namespace check this flag, so output appears only at the
			// verbose level.
			get { return trace.TraceVerbose; }
		}

		/// <summary>
		/// Determines whether the trace info.
		/// </summary>
		public static bool TraceInfo
		{
			get { return trace.TraceInfo; }
		}

		/// <summary>
		/// Determines whether the trace warning.
		/// </summary>
		public static bool TraceWarning
		{
			get { return trace.TraceWarning; }
		}

		/// <summary>
		/// Determines whether the trace error.
		/// </summary>
		public static bool TraceError
		{
			get { return trace.TraceError; }
		}
	}
}
