/*
 * Wires the add-in's connection panel to its view model entirely in code rather than in markup.
 * The host and port text boxes bind two-way and push each keystroke to the source, and both are
 * enabled or disabled by the same EnableConnectionControls flag. The Connect and Disconnect
 * buttons take their commands from the view model, and IsBusy drives both the wait indicator's
 * visibility and the message colour. The two child views get their own view models as DataContext
 * from properties of this one.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System;
using System.Globalization;

namespace Obratia.Soa.Application.Pipeline.Plugins.View
{
    /// <summary>
    /// Interaction logic for AgilityAddInView.xaml
    /// </summary>
    public partial class AgilityAddInView
    {
        public AgilityAddInView()
        {
            InitializeComponent();

            // This one binding object is shared by the IsEnabled binding of both text boxes, so
            // the host and port boxes are enabled and disabled together.
            var commonEnabledBinding = new Binding("EnableConnectionControls");
            var hostBinding = new Binding("Host")
            {
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };
            Host.SetBinding(TextBox.TextProperty, hostBinding);
            Host.SetBinding(IsEnabledProperty, commonEnabledBinding);

            // The converter turns the view model's uint Port into text for display and parses
            // typed text back into a uint.
            var portBinding = new Binding("Port")
            {
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Converter = new NumberToStringConverter()
            };
            Port.SetBinding(TextBox.TextProperty, portBinding);
            Port.SetBinding(IsEnabledProperty, commonEnabledBinding);

            Connect.SetBinding(ButtonBase.CommandProperty, new Binding("ConnectToNode"));
            Disconnect.SetBinding(ButtonBase.CommandProperty, new Binding("DisconnectFromNode"));

            /*
             * The following bindings allow the ProfilesView and FilePathView user controls 
             * within this user control to access their (injected) parent view models.
             */
            ProfilesView.SetBinding(DataContextProperty, new Binding("ProfilesViewModel"));
            // IsBusy true shows the wait indicator and false collapses it, using the framework's
            // boolean-to-visibility converter.
            var binding = new Binding("IsBusy")
            {
                Converter = new System.Windows.Controls.BooleanToVisibilityConverter()
            };
            Wait.SetBinding(VisibilityProperty, binding);

            Message.SetBinding(TextBlock.TextProperty, new Binding("Message"));
            var foregroundBinding = new Binding("IsBusy") { Converter = new BooleanToBrushConverter() };

            Message.SetBinding(TextBlock.ForegroundProperty, foregroundBinding);
            Message.SetBinding(ToolTipProperty, new Binding("Message"));

            FilePathView.SetBinding(DataContextProperty, new Binding("FilePathViewModel"));
        }

        /// <summary>
        /// Convert unboxes the bound value as a uint, so the Port property must hold a uint or the
        /// cast throws.
        /// </summary>
        class NumberToStringConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return ((uint)value).ToString();
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // Null or empty text becomes "0" and yields 0, while text that is not a valid uint
                // yields 80: "abc" and "-5" give 80, and "8080" gives 8080.
                var str = value as string;
                if (string.IsNullOrEmpty(str)) str = "0";
                var num = (uint)80; // That's a good guess, right?
                // TryParse always assigns num, so the 80 set on the line before never survives;
                // the fallback comes only from this line.
                if (!uint.TryParse(str, out num)) num = 80;
                return num;
            }
        }

        /// <summary>
        /// Converter to allow binding IsBusy to the text foreground.
        /// </summary>
        public class BooleanToBrushConverter : IValueConverter
        {

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // The value is unboxed as a bool: IsBusy true gives white text and false gives red
                // text.
                var isBusy = (bool)value;
                if (!isBusy) return Brushes.Red;
                return Brushes.White;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // The foreground binding is one-way, so this is never needed, and any call to it
                // throws.
                throw new NotSupportedException();
            }
        }
    }
}
