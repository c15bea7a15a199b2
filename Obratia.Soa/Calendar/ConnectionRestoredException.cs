using System;

namespace Obratia.Soa.Calendar
{
    /// <summary>
    /// Thrown when a previous connection issue has been resolved
    /// </summary>
    public class ConnectionRestoredException : Exception
    {
        /// <summary>
        /// Raised through the error event rather than thrown, to signal recovery after a failed
        /// poll.
        /// </summary>
        public ConnectionRestoredException(string message) : base(message)
        {
            
        }
    }
}
