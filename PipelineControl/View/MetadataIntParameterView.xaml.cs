/*
 * Edits numeric Parameters in a text box limited to the kind of number that the Parameter's type
 * code calls for. Whenever DataContext becomes a Parameter, the view maps its TypeCode to an
 * integer or floating number type for the numeric text box service. It then rebinds the text to
 * Value through NumberToStringConverter, passing the TypeCode as the converter parameter. The
 * converter boxes parsed text as the exact CLR type for that code, so two-way edits keep the
 * stored value's type.
 */
using System;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Obratia.Soa.Vocabulary;
using Obratia.Soa.Application.Controls;
using TypeCode = Obratia.Soa.Vocabulary.TypeCode;

namespace Obratia.Soa.Application.Pipeline.View
{
    /// <summary>
    /// Interaction logic for MetadataIntParameterView.xaml
    /// </summary>
    public partial class MetadataIntParameterView : Grid
    {
        public MetadataIntParameterView()
        {
            InitializeComponent();
            ParameterName.SetBinding(TextBlock.TextProperty, new Binding("Name"));
            // This binding to DefaultValue is set once here. The Text binding to Value is added
            // later, in OnPropertyChanged, once a Parameter arrives.
            Value.SetBinding(MessageTextBox.MessageProperty, new Binding("DefaultValue"));
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // Comparing the property name catches every DataContext change, including later ones,
            // so a reused view is rebound to each new Parameter's type code.
            if (e.Property.Name == "DataContext")
            {
                Parameter parameter = this.DataContext as Parameter;
                if (parameter != null)
                {
                    var typeCodeToNumberTypeConverter = new NumberTypeConverter();
                    // The converter is called directly rather than through a binding, and the null
                    // culture has no effect because Convert ignores it. An Int16 code gives
                    // Integer and a Decimal code gives Float.
                    var numberType = (NumberType)typeCodeToNumberTypeConverter.Convert(parameter.TypeCode,typeof(NumberType), null, null);

                    NumericTextBoxService.SetNumberTypeProperty(Value, numberType);

                    // PropertyChanged writes on every keystroke. Text that does not parse is
                    // not stored, so typing "1a" keeps the value; an empty box stores 0.
                    var binding = new Binding("Value")
                    {
                        Mode = BindingMode.TwoWay,
                        Converter = new NumberToStringConverter(),
                        ConverterParameter = parameter.TypeCode,
                        UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                    };

                    Value.SetBinding(TextBox.TextProperty, binding);
                }
            }

            base.OnPropertyChanged(e);
        }
    }

    /// <summary>
    /// Converts a Obratia.Soa.Vocabulary.TypeCode to a Obratia.Soa.Application.Controls.NumberType
    /// </summary>
    public class NumberTypeConverter: IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Both checks throw ArgumentException, so the converter accepts only NumberType
            // targets and boxed TypeCode values.
            if(targetType != typeof(NumberType))
            {
                throw new ArgumentException("targetType must be a NumberType instance");
            }

            if(!(value is TypeCode))
            {
                throw new ArgumentException("value is not a Obratia.Soa.Vocabulary.TypeCode instance.");
            }

            var returnValue = NumberType.Integer;

            TypeCode typeCode = (TypeCode)value;
            // Only Double and Decimal map to Float. Every other code, including Single, Byte and
            // String, gives Integer, the same as the initial value.
            switch(typeCode)
            {
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                {
                    returnValue = NumberType.Integer;
                }
                break;
                case TypeCode.Double:
                case TypeCode.Decimal:
                {
                    returnValue = NumberType.Float;
                }
                break;
                default:
                {
                    returnValue = NumberType.Integer;
                }
                break;
            }

            return returnValue;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Converts a boxed number of unspecified specific value type to a string and back.
    /// </summary>
    /// <remarks>
    /// Used to bind a number of unspecified specific value type to a text box.
    /// </remarks>
    public class NumberToStringConverter : IValueConverter
    {
        /// <summary>
        /// Returns a number boxed as the exact CLR type for the type code, so the Parameter keeps
        /// its numeric type. Returns null for any other code, for example Single. Text that does
        /// not parse gives DependencyProperty.UnsetValue, so the stored value is kept; an empty
        /// box gives 0.
        /// </summary>
        private static Object StringToBoxedNumber(TypeCode numberType, string numberAsString)
        {
            // Because parsed starts as true, a code with no case below passes the final check and
            // returns this null.
            Object returnValue = null;
            bool parsed = true;
            switch (numberType)
            {
                case TypeCode.Int16:
                    {
                        short converted = 0;
                        // The current culture is used for parsing.
                        parsed = Int16.TryParse(numberAsString, out converted);
                        returnValue = converted;
                    }
                    break;
                case TypeCode.Int32:
                    {
                        Int32 converted = 0;
                        parsed = Int32.TryParse(numberAsString, out converted);
                        returnValue = converted;
                    }
                    break;
                case TypeCode.Int64:
                    {
                        long converted = 0;
                        parsed = Int64.TryParse(numberAsString, out converted);
                        returnValue = converted;
                    }
                    break;
                case TypeCode.UInt16:
                    {
                        ushort converted = 0;
                        parsed = UInt16.TryParse(numberAsString, out converted);
                        returnValue = converted;
                    }
                    break;
                case TypeCode.UInt32:
                    {
                        uint converted = 0;
                        parsed = UInt32.TryParse(numberAsString, out converted);
                        returnValue = converted;
                    }
                    break;
                case TypeCode.UInt64:
                    {
                        ulong converted = 0;
                        parsed = UInt64.TryParse(numberAsString, out converted);
                        returnValue = converted;
                    }
                    break;
                case TypeCode.Double:
                    {
                        double converted = 0;
                        parsed = double.TryParse(numberAsString, out converted);
                        returnValue = converted;
                    }
                    break;
                case TypeCode.Decimal:
                    {
                        decimal converted = 0;
                        parsed = decimal.TryParse(numberAsString, out converted);
                        returnValue = converted;
                    }
                    break;
            }
            // Worked cases: UInt16 with "-5" fails TryParse, so UnsetValue is returned and the
            // binding keeps the old value. Int32 with "  " also fails, but the whitespace check
            // returns the 0 that TryParse left in converted. Int64 with "42" returns a boxed long
            // 42.
            return parsed || string.IsNullOrWhiteSpace(numberAsString) ? returnValue : DependencyProperty.UnsetValue;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if(targetType != typeof (string))
            {
                throw new ArgumentException("targetType must be a string");
            }

            // Uses the value's own ToString, so a Double is shown in the current culture, the same
            // culture TryParse uses on the way back.
            return value.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The ConverterParameter must be a boxed TypeCode, which the view sets from the
            // Parameter; anything else makes the cast throw. A non-string value becomes null, and
            // the whitespace check turns that into the 0 of the code's type.
            return StringToBoxedNumber((TypeCode)parameter, value as string);
        }
    }
}
