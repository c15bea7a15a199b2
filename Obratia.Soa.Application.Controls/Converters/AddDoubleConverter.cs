/*
 * Adds the number given as the converter parameter to a double source value, for one-way bindings
 * whose target property is a double.
 */
using System;
using System.Windows.Data;

namespace Obratia.Soa.Application.Converters
{
	public class AddDoubleConverter : IValueConverter
	{
		#region IValueConverter Members

		public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
            if (targetType != typeof(double))
            {
                throw new InvalidOperationException("Target type is not type double");
            }

            // The value must be a boxed double, so an int throws on unboxing; for example, value
            // 10.5 with parameter "4" gives 14.5.
            double val = (double)value;
            double setValue = double.Parse(parameter.ToString());
            double result = val + setValue;

            return result;
		}

		public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}

		#endregion
	}
}
