using System;
using Obratia.Soa.Application.Controls;
using Obratia.Soa.Application.Pipeline.ViewModel;
using Obratia.Soa.Media;

namespace Obratia.Soa.Application.Pipeline.Controls
{
    /// <summary>
    /// The views' timecode field: the controls library's TimeEntryControl showing hours, minutes, seconds and
    /// frames, read and written as Value and reported through ValueChanged.
    /// </summary>
    public class TimeCodeEntry : TimeEntryControl
    {
        public TimeCodeEntry()
        {
            ControlStyle = ControlStyles.HoursMinutesSecondsFrames;
            SelectedTimeChanged += OnSelectedTimeChanged;
        }

        /// <summary>
        /// Raised when Value changes, whether typed in or set from code.
        /// </summary>
        public event EventHandler<TimeCodeChangedArgs> ValueChanged;

        public TimeCode Value
        {
            get { return SelectedTime; }
            set { SelectedTime = value; }
        }

        private void OnSelectedTimeChanged(object sender, TimeSelectedChangedRoutedEventArgs e)
        {
            EventHandler<TimeCodeChangedArgs> handler = ValueChanged;
            if (handler != null)
            {
                handler(this, new TimeCodeChangedArgs(e.OldTime, e.NewTime));
            }
        }
    }
}
