/*
 * Chooses the icon brush for the StopAfterEachClip flag from application resources: a crosswalk
 * brush by default, and a hand brush when the flag is true.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using Obratia.Soa.Application.Pipeline.Vocabulary;

namespace Obratia.Soa.Application.Pipeline.View
{
    public class StopAfterEachClipFillConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (targetType != typeof(Brush))
            {
                throw new ArgumentException("targetType must be a Brush instance");
            }


            // A null or non-bool value gives a null bool? here, which keeps the default brush.
            bool? isChecked = value as bool?;

            // by default the mode is simple (walking body)
            Brush fillBrush = System.Windows.Application.Current.TryFindResource("WhiteCrossWalkBrush") as Brush;

            // Only true switches the brush; false and null keep the default.
            if (isChecked == true)
            {
                // when checked, the walking body turns into a hand
                fillBrush = System.Windows.Application.Current.TryFindResource("WhiteHandBrush") as Brush;
            }


            return fillBrush;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only one-way conversion is supported.
            throw new NotSupportedException();
        }

        #endregion
    }
}
