using System;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows;

namespace Obratia.Soa.Application.Controls
{
    /// <summary>
    /// A system.Windows.Media.Color to system.Windows.Media.SolidColorBrush converter class
    /// </summary>
    public class ColorToBrushConverter : IValueConverter
    {
        /// <summary>
        /// The converter's convert method.  If the value is of type system.Windows.Media.Color a new SolidColorBrush is created and returned..
        /// </summary>
        /// <param name="value">The object to be converted.</param>
        /// <param name="targetType">The target object type.  Unused.</param>
        /// <param name="parameter">A binding parameter.  Unused.</param>
        /// <param name="culture">The culture.  Unused</param>
        /// <returns>A SolidBrush constructed from the value parameter.</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only a boxed Color matches. Null or any other type, including a value that is
            // already a Brush, falls through and yields null.
            if (value is System.Windows.Media.Color)
            {
                System.Windows.Media.Color color = (System.Windows.Media.Color)value;
                // A new brush is created on every conversion, so repeated updates never share one
                // instance.
                return new SolidColorBrush(color);
            }
            return null;
        }

        /// <summary>
        /// Generates an exception, because convert back functionality isn't implemented.
        /// </summary>
        /// <param name="value">The object to be converted.</param>
        /// <param name="targetType">The target object type.  Unused.</param>
        /// <param name="parameter">A binding parameter.  Unused.</param>
        /// <param name="culture">The culture.  Unused</param>
        /// <returns>A SolidBrush constructed from the value parameter.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any binding that writes a value back through this converter ends up here and throws,
            // so use it only in one-way bindings.
            throw new Exception("The method or operation is not implemented.");
        } // ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
    } // class ColorToBrushConverter : IValueConverter
}
