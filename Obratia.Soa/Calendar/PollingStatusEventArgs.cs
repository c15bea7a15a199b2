/*
 * Immutable status and message for PollingStatusEvent, raised before each calendar query and again
 * after it succeeds or fails.
 */
using System;

namespace Obratia.Soa.Calendar
{
	public class PollingStatusEventArgs : EventArgs
	{
		private readonly string message;
		private readonly PollingStatus status;

		public PollingStatus Status
		{
			get { return status; }
		}

		public string Message
		{
			get { return message; }
		}

		public PollingStatusEventArgs(PollingStatus status, string message)
		{
			this.status = status;
			this.message = message;
		}
	}
}
