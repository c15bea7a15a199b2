using System;
using System.Globalization;
using System.Windows.Data;
using Obratia.Soa.Application.Pipeline.Vocabulary;

namespace Obratia.Soa.Application.Pipeline.View
{
    /// <summary>
    /// Convert a PlayOutMode to a tri-state bool.  PlayOutMode.Loop means true,
    /// PlayOutMode.StopAfterLoop means null, and PlayOutMode.Normal means false.
    /// This converter is intended for use with the Playout CheckBox where the checked,
    /// indeterminate, unchecked mean PlayOutMode.Loop, PlayOutMode.StopAfterLoop, 
    /// PlayOutMode.Normal respectively.  Normally, a Checkbox does not support
    /// third state (indeterminate).  However, if IsThreeState is set to true and 
    /// IsChecked is bound to a nullable property we can treat it as a third state.
    /// We use this converter to parse the nullable bool.
    /// </summary>
    public class PlayOutModeConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The target must be exactly bool?, which is the type of CheckBox.IsChecked.
            if (targetType != typeof(bool?))
            {
                throw new ArgumentException("Target type must be a bool?");
            }

            // Starts as false, so any value other than the three listed modes shows as unchecked.
            bool? isChecked = false;
            PlayOutMode playOutMode = (PlayOutMode)value;
            switch (playOutMode)
            {
                case PlayOutMode.Loop:
                    {
                        isChecked = true;
                        break;
                    }
                case PlayOutMode.StopAfterLoop:
                    {
                        isChecked = null;
                        break;
                    }
                case PlayOutMode.Normal:
                    {
                        // default is above
                        isChecked = false;
                        break;
                    }
            }


            return isChecked;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (targetType != typeof(PlayOutMode))
            {
                throw new ArgumentException("Target type must be PlayOutMode value");
            }

            PlayOutMode playOutMode = PlayOutMode.Normal;
            // An indeterminate CheckBox sends null, which maps to StopAfterLoop; a non-bool value
            // also becomes null here, so it maps the same way.
            bool? isChecked = value as bool?;
            if (isChecked == null)
            {
                playOutMode = PlayOutMode.StopAfterLoop;
            }
            else if (isChecked == true)
            {
                playOutMode = PlayOutMode.Loop;
            }
            else
            {
                playOutMode = PlayOutMode.Normal;
            }


            return playOutMode;
        }

        #endregion
    }
}
