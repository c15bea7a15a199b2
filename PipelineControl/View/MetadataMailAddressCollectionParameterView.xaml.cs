using System;
using System.Globalization;
using System.Net.Mail;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Obratia.Soa.Application.Pipeline.View
{
    /// <summary>
    /// Interaction logic for MetadataMailAddressCollectionParameterView.xaml
    /// </summary>
    public partial class MetadataMailAddressCollectionParameterView : UserControl
    {
        public MetadataMailAddressCollectionParameterView()
        {
            InitializeComponent();
            ParameterName.SetBinding(TextBlock.TextProperty, new Binding("Name"));
            // The default trigger for Text is LostFocus, so the address list is parsed only when
            // the box loses focus.
            var tempBinding = new Binding("Value") { Mode = BindingMode.TwoWay, Converter = new EmailAddressToStringConverter() };
            Value.SetBinding(TextBox.TextProperty, tempBinding);
        }

        [ValueConversion(typeof(MailAddressCollection), typeof(string))]
        private class EmailAddressToStringConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                var mailAddressCollection = value as MailAddressCollection;
                if (mailAddressCollection == null)
                {
                    // Null or a non-collection value shows as an empty box.
                    return string.Empty;
                }
                
                return mailAddressCollection.ToString();
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                try
                {
                    var mailAddressCollection = new MailAddressCollection();
                    // Addresses are split on commas only. A single bad entry fails the whole list.
                    var emailAddresses = (value as string).Split(',');

                    foreach (var addressString in emailAddresses)
                    {
                        mailAddressCollection.Add(new MailAddress(addressString));
                    }

                    return mailAddressCollection;
                }
                catch (Exception)
                {
                    // An empty box clears the addresses; any other parse failure is a conversion
                    // error, so the previous addresses are kept and the box shows the error.
                    return string.IsNullOrWhiteSpace(value as string) ? (object)new MailAddressCollection() : DependencyProperty.UnsetValue;
                }
            }
        }
    }
}
