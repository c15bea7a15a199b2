/*
 * One-way WPF value converters that map a bool, a null test or a double compared against a
 * threshold onto a bool, a Visibility, a brush, a double or a fixed object. Each ConvertBack
 * throws NotSupportedException, so these fit only bindings that flow from source to target. Inputs
 * are unboxed with a direct cast, so a bool converter given null or a non-bool, or a double
 * converter given a boxed int, throws instead of converting. Several check targetType first and
 * throw InvalidOperationException when the bound property has another type.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows;
using System.Windows.Controls;

namespace Obratia.Soa.Application.Pipeline.View
{
    public class BoolToOppositeBoolConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, 
                    System.Globalization.CultureInfo culture)
        {
            // Exact type comparison: a target of type bool? or object also fails this check.
            if(targetType != typeof(bool))
                throw new InvalidOperationException("The target must be a boolean");

            if ((bool)value)
            {
                return false;
            }

            return true;
        }

        public object ConvertBack(object value, Type targetType, object parameter, 
                    System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }

    /// <summary>
    /// Returns one of two stored objects with no targetType check, so the caller must supply values
    /// that fit the target.
    /// </summary>
    public class BoolToObjectConverter : IValueConverter
    {

        private object valueForTrue;
        private object valueForFalse;

        /// <summary>
        /// With this constructor valueForFalse stays null, so false converts to null.
        /// </summary>
        public BoolToObjectConverter( object valueForTrue )
        {
            this.valueForTrue = valueForTrue;
        }

        public BoolToObjectConverter( object valueForTrue, object valueForFalse)
        {
            this.valueForTrue = valueForTrue;
            this.valueForFalse = valueForFalse;
        }



        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter,
                    System.Globalization.CultureInfo culture)
        {
            if ((bool)value)
            {
                return valueForTrue;
            }
            return valueForFalse;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion
    }

    public class BoolToInvisibilityConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, 
                    System.Globalization.CultureInfo culture)
        {
            if(targetType != typeof(Visibility))
                throw new InvalidOperationException("The target must be a Visibility");

            // Collapsed, not Hidden, so the element also gives up its layout space.
            if ((bool)value)
            {
                return Visibility.Collapsed;
            }

            return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, 
                    System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }

    public class BoolToBrushConverter : IValueConverter
    {
        private Brush brushForFalse;
        private Brush brushForTrue;

        /// <summary>
        /// Argument order is false first, then true, the reverse of BoolToObjectConverter.
        /// </summary>
        public BoolToBrushConverter( Brush brushForFalse, Brush brushForTrue )
        {
            this.brushForFalse = brushForFalse;
            this.brushForTrue = brushForTrue;
        }


        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, 
                    System.Globalization.CultureInfo culture)
        {
            if (targetType != typeof(Brush))
                throw new InvalidOperationException("The target must be a Brush");

            if ((bool)value)
            {
                return brushForTrue;
            }

            return brushForFalse;
        }

        public object ConvertBack(object value, Type targetType, object parameter, 
                    System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }

    public class NullToBoolConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, 
                    System.Globalization.CultureInfo culture)
        {
            // True whenever a value is present; no targetType check is made.
            return (value != null);
        }

        public object ConvertBack(object value, Type targetType, object parameter, 
                        System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }

    public class NullToVisibilityConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter,
                    System.Globalization.CultureInfo culture)
        {
            return (value == null) ? Visibility.Collapsed : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
                       System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion
    }

    public class DoubleToVisibilityConverter : IValueConverter
    {
        private double threshold;

        public DoubleToVisibilityConverter(double threshold)
        {
            this.threshold = threshold;
        }

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter,
                    System.Globalization.CultureInfo culture)
        {
            if (targetType != typeof(Visibility))
                throw new InvalidOperationException("The target must be a Visibility");

            // Strict comparison: with threshold 0, a value of 0 gives Collapsed and 0.1 gives
            // Visible; NaN fails the test and gives Collapsed.
            if ((double)value > threshold)
            {
                return Visibility.Visible;
            }
            else
            {
                return Visibility.Collapsed;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion
    }

    /// <summary>
    /// Picks one of two doubles: with threshold 10, low 0.5 and high 1, a value of 12 gives 1,
    /// while exactly 10 or NaN gives 0.5.
    /// </summary>
    public class DoubleToDoubleConverter : IValueConverter
    {
        private double threshold;
        private double low;
        private double high;

        public DoubleToDoubleConverter(double threshold, double low, double high)
        {
            this.threshold = threshold;
            this.low = low;
            this.high = high;
        }

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter,
                    System.Globalization.CultureInfo culture)
        {
            if (targetType != typeof(double))
                throw new InvalidOperationException("The target must be a Double");

            if ((double)value > threshold)
            {
                return high;
            }
            else
            {
                return low;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion
    }

    /// <summary>
    /// Inverse of DoubleToVisibilityConverter with the same strict test: values above the threshold
    /// collapse, while values equal to it or NaN stay visible.
    /// </summary>
    public class DoubleToInvisibilityConverter : IValueConverter
    {
        private double threshold;

        public DoubleToInvisibilityConverter(double threshold)
        {
            this.threshold = threshold;
        }

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter,
                    System.Globalization.CultureInfo culture)
        {
            if (targetType != typeof(Visibility))
                throw new InvalidOperationException("The target must be a Visibility");

            if ((double)value > threshold)
            {
                return Visibility.Collapsed;
            }
            else
            {
                return Visibility.Visible;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
