/*
 * Converts a Vocabulary.ClipColors enum value into one of the predefined WPF Brushes for display
 * bindings. Convert checks the input and target types, then maps the colour through a switch, and
 * ConvertBack is not supported.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace Obratia.Soa.Application.Pipeline.ValueConverters
{
    /// <summary>
    /// Value converter that converts a 'ClipColors' type to a 'Brush' type
    /// </summary>
    public class ClipColorsToBrushConverter : IValueConverter
    {
        #region Public Methods

        /// <summary>
        /// Converter for 'ClipColor' -> Brush
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // An `is` test is false for null, so a null source value throws here as well as any
            // value of another type.
            if (!(value is Vocabulary.ClipColors))
                throw new ArgumentException("value");

            // The target type must be exactly Brush, so a binding whose target property is typed
            // as a Brush subclass or as object throws.
            if (targetType != typeof(Brush))
                throw new ArgumentException("targetType");

            // If a ClipColors value has no case below, color stays null and the binding receives
            // null.
            Brush color = null;

            switch ((Vocabulary.ClipColors)value)
            {
                case Vocabulary.ClipColors.Black:
                    color = Brushes.Black;
                    break;
                case Vocabulary.ClipColors.Blue:
                    color = Brushes.Blue;
                    break;
                case Vocabulary.ClipColors.Brown:
                    color = Brushes.Brown;
                    break;
                case Vocabulary.ClipColors.Green:    
                    color = Brushes.Green;
                    break;
                case Vocabulary.ClipColors.Magenta:
                    color = Brushes.Magenta;
                    break;
                case Vocabulary.ClipColors.Orange:
                    color = Brushes.Orange;
                    break;
                case Vocabulary.ClipColors.Purple:
                    color = Brushes.Purple;
                    break;
                case Vocabulary.ClipColors.Red:
                    color = Brushes.Red;
                    break;
            }

            return color;
        }

        /// <summary>
        /// Not implemented
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Because converting back always throws, this converter only suits one-way bindings.
            throw new NotImplementedException();
        }

        #endregion
    }
}
