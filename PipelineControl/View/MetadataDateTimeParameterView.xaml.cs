/*
 * Shows a date-time metadata parameter's name and edits its value with a DateTimePicker.
 */
using System.Windows.Controls;
using System.Windows.Data;
using Obratia.Soa.Application.Controls;

namespace Obratia.Soa.Application.Pipeline.View
{
    /// <summary>
    /// Interaction logic for MetadataDateTimeParameterView.xaml
    /// </summary>
    public partial class MetadataDateTimeParameterView : UserControl
    {
        public MetadataDateTimeParameterView()
        {
            InitializeComponent();
            ParameterName.SetBinding(TextBlock.TextProperty, new Binding("Name"));
            // No Mode is given, so whether a picked value writes back depends on ValueProperty's
            // default binding mode.
            Value.SetBinding(DateTimePicker.ValueProperty, new Binding("Value"));
        }
    }
}
