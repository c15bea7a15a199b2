/*
 * Exposes one process-wide trace switch as four read-only flags, so callers can check whether a
 * trace level is enabled before building output.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace Obratia.Soa.Application.Pipeline
{
	public static class FlipFactoryAddIn
	{
		#region Private Fields
		/// <summary>
		/// With no configured level under this name, the switch is off and all four flags read
		/// false.
		/// </summary>
		private static TraceSwitch traceSwitch = new TraceSwitch( "FlipFactoryAddIn", "Assembly level trace switch" );
		#endregion

		#region Public Properties
		public static Boolean TraceVerbose
		{
			get { return traceSwitch.TraceVerbose; }
		}

		public static Boolean TraceInfo
		{
			get { return traceSwitch.TraceInfo; }
		}

		public static Boolean TraceWarning
		{
			get { return traceSwitch.TraceWarning; }
		}

		public static Boolean TraceError
		{
			get { return traceSwitch.TraceError; }
		}
		#endregion
	}
}
