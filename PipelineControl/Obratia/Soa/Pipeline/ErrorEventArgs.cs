using System;

namespace Obratia.Soa.Pipeline
{
    /// <summary>
    /// Defines the event arguments that are sent when there is an occurance of
    /// an error.
    /// </summary>
    public sealed class ErrorEventArgs : EventArgs
    {
        /// <summary>The media error.</summary>
        private Exception error;

        /// <summary>
        /// Initializes a new instance of the <see cref="ErrorEventArgs"/> class.
        /// </summary>
        /// <param name="error">The error that occurred.</param>
        /// <exception cref="ArgumentNullException">The <paramref name="error"/> is null.</exception>
        public ErrorEventArgs(Exception error)
        {
            // Null is rejected here, so Error never returns null to handlers.
            if (error == null)
            {
                throw new ArgumentNullException("error");
            }

            this.error = error;
        }

        /// <summary>
        /// Gets the media error that has occurred.
        /// </summary>
        /// <value>The media error that has occurred.</value>
        public Exception Error
        {
            // This is never null, because the constructor guarantees it.
            get { return error; }
        }
    }
}
