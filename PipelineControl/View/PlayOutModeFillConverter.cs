/*
 * Picks the icon brush for the current PlayOutMode from application resources, for a binding to a
 * Rectangle fill.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using Obratia.Soa.Application.Pipeline.Vocabulary;

namespace Obratia.Soa.Application.Pipeline.View
{
    /// <summary>
    /// Convert a given value to a brush that represents a visual state for a PlayOutMode.
    /// The target type is expected to be Brush.
    /// </summary>
    public class PlayOutModeFillConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only Brush targets are accepted; any other target type throws instead of returning a
            // value.
            if (targetType != typeof(Brush))
            {
                throw new ArgumentException("Target type must be a Brush");
            }

            Brush fillBrush = null;
            // The unboxing cast throws when value is null.
            PlayOutMode playOutMode = (PlayOutMode)value;
            switch (playOutMode)
            {
                case PlayOutMode.Loop:
                    {
                        // TryFindResource returns null when the key is missing, so a missing brush
                        // leaves the rectangle unfilled instead of raising an error.
                        fillBrush = System.Windows.Application.Current.TryFindResource("WhiteLoopBrush") as Brush;
                        break;
                    }
                case PlayOutMode.StopAfterLoop:
                    {
                        fillBrush = System.Windows.Application.Current.TryFindResource("WhiteLoopOnceBrush") as Brush;
                        break;
                    }
                case PlayOutMode.Normal:
                    {
                        fillBrush = System.Windows.Application.Current.TryFindResource("GreyLoopBrush") as Brush;
                        break;
                    }
            }


            // A mode outside the three cases also leaves fillBrush null.
            return fillBrush;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A brush is never turned back into a mode, so the binding is expected to be one-way.
            throw new NotSupportedException();
        }

        #endregion
    }
}
