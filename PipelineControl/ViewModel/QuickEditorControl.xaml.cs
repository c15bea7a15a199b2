/*
 * Defines event data for a time-code change, carrying the value before and after.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using Obratia.Soa.Media;
using Obratia.Soa.Application.Pipeline.Controls;

namespace Obratia.Soa.Application.Pipeline.ViewModel
{
    public class TimeCodeChangedArgs : EventArgs
    {
        /// <summary>
        /// Stores both values as passed; the setters are private, so they stay fixed afterwards.
        /// </summary>
        public TimeCodeChangedArgs(TimeCode origTimeCode, TimeCode newTimeCode)
        {
            OrigTimeCode = origTimeCode;
            NewTimeCode = newTimeCode;
        }

        public TimeCode OrigTimeCode { get; private set; }
        public TimeCode NewTimeCode { get; private set; }

    }
}
