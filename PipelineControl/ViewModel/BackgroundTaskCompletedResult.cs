/*
 * Carries the outcome of a background task, its result object and any exception it raised, both
 * set once in the constructor and read-only afterwards.
 */
using System;

namespace Obratia.Soa.Application.Pipeline.ViewModel
{
    public class BackgroundTaskCompletedResult
    {
        #region PrimaryFunction
        public BackgroundTaskCompletedResult( object result, Exception error )
        {
            Result = result;
            Error = error;
        }
        #endregion PrimaryFunction

        #region InternalMemberAccessor
        public object Result { get; private set; }
        public Exception Error { get; private set; }
        #endregion InternalMemberAccessor
    }
}
