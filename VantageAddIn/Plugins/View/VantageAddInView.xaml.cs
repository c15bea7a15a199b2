/*
 * Wires the add-in view's controls to its view model in code rather than markup. Text fields,
 * commands, the busy overlay, the message line and the two child views are bound by property name
 * against the DataContext they inherit. The workflows view's enabled state is bound later, on the
 * first Loaded event, directly against the DataContext object. Three converters adapt values: a
 * uint port to text and back, the busy flag to a brush, and the busy flag negated.
 */
namespace Obratia.Soa.Application.Pipeline.Plugins.View
{
    using Vocabulary = Obratia.Soa.Vocabulary;

    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Media;
    using System.Windows.Shapes;

    /// <summary>
    /// Interaction logic for VantageAddInView.xaml
    /// </summary>
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "TestView is a UI element, does all kinds of separate things.")]
    public partial class VantageAddInView : UserControl
    {
        public VantageAddInView()
        {
            InitializeComponent();

            // One Binding instance serves both Host and Port IsEnabled, so both fields follow the
            // same EnableConnectionControls value.
            var isDisconnected = new Binding("EnableConnectionControls");


            // The PropertyChanged trigger pushes every keystroke to the source instead of waiting
            // for the field to lose focus.
            this.Host.SetBinding(TextBox.TextProperty, new Binding("Host") { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            this.Host.SetBinding(IsEnabledProperty, isDisconnected);

            // Port text goes through NumberToStringConverter, so the bound Port property must be a
            // uint; ConvertBack decides what blank or unparsable text turns into.
            this.Port
                .SetBinding(TextBox.TextProperty,
                    new Binding("Port")
                        {
                            Mode = BindingMode.TwoWay,
                            UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                            Converter = new NumberToStringConverter()
                        });

            this.Port.SetBinding(IsEnabledProperty, isDisconnected);


            this.Connect.SetBinding(Button.CommandProperty, new Binding("ConnectToDomain"));
            this.Disconnect.SetBinding(Button.CommandProperty, new Binding("DisconnectFromDomain"));

            this.WorkflowsView.SetBinding(DataContextProperty, new Binding("WorkflowsViewModel"));

            // The wait rectangle is visible while IsBusy is true and collapsed while it is false.
            var waitVisibility = new Binding("IsBusy")
                {
                   Converter = new BooleanToVisibilityConverter()
                };

            this.Wait.SetBinding(Rectangle.VisibilityProperty, waitVisibility);

            this.FilePathView.SetBinding(DataContextProperty, new Binding("FilePathViewModel"));

            this.Message.SetBinding(TextBlock.TextProperty, new Binding("Message"));
            // The same IsBusy value also colours the message text: white while busy, red
            // otherwise.
            var brush = new Binding("IsBusy")
                {
                    Converter = new BooleanToBrushConverter()
                };
            this.Message.SetBinding(TextBlock.ForegroundProperty, brush);
            this.Message.SetBinding(ToolTipProperty, new Binding("Message"));

            //// For deferred binding we need to wait for the contol to be fully loaded so the DataContext is set.
            //// DataContext is not set via push binding (at creation) but via pull binding; 
            //// the plug-in fw sets the "singleton" viewmodel instance as the DataContext of the plug in view 
            //// where all the controls underneath inherit the dataContext.
            //// This disables the WorkflowView control if the LinkViewModel is busy.
            Loaded += OnLoaded;
            
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing first means the binding below is created only on the first Loaded
            // event, even if the control is unloaded and loaded again.
            Loaded -= OnLoaded;
            
            // Source is the DataContext object captured at this moment, not a path, so a later
            // DataContext change does not rebind; IsBusy true disables WorkflowsView.
            var isBusy = new Binding("IsBusy") { Source = DataContext, Converter = new BooleanNegationConverter() };
            WorkflowsView.SetBinding(IsEnabledProperty, isBusy);
        }




        private class NumberToStringConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // The cast needs a boxed uint; any other source value type throws here.
                return ((uint)value).ToString();
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // A value that is not a string is handled like empty text.
                var v = value as string;
                if (string.IsNullOrEmpty(v))
                {
                    v = "0";
                }

                // Empty text yields 0. Text that fails uint parsing, such as "abc", "-1" or
                // "4294967296", yields 8676. "42" yields 42.
                const uint deflt = 8676;
                uint parsed;
                var ok = uint.TryParse(v, out parsed);
                return ok ? parsed : deflt;
            }
        }


        /// <summary>
        /// One-way only: true maps to white and false to red. ConvertBack throws, so this must not
        /// sit on a two-way binding.
        /// </summary>
        public class BooleanToBrushConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                var b = (bool)value;
                return b ? Brushes.White : Brushes.Red;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Inverts a bool for one-way bindings; a value that is not a bool throws on the cast, and
        /// ConvertBack throws.
        /// </summary>
        public class BooleanNegationConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                var b = (bool)value;
                return !b;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotImplementedException();
            }
        }

     
    }
}
