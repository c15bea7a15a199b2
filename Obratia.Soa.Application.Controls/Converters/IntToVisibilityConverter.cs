/*
 * Maps an integer to Visibility for one-way bindings, so an element is hidden but keeps its layout
 * space while the value is zero.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Obratia.Soa.Application.Converters
{
    public class IntToVisibilityConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (targetType != typeof(Visibility))
            {
                throw new ArgumentException("targetType must be of type Visibility");
            }

            // The value must be a boxed int; only 0 gives Hidden, while 3 or -1 both give Visible.
            int source = (int)value;
            Visibility result = source == 0 ? Visibility.Hidden : Visibility.Visible;
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
