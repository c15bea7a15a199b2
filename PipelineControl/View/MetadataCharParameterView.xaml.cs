/*
 * Edits a character metadata parameter in a MessageTextBox next to its name label.
 */
using System.Windows.Controls;
using System.Windows.Data;
using Obratia.Soa.Application.Controls;

namespace Obratia.Soa.Application.Pipeline.View
{
    /// <summary>
    /// Interaction logic for MetadataCharParameterView.xaml
    /// </summary>
    public partial class MetadataCharParameterView : UserControl
    {
        public MetadataCharParameterView()
        {
            InitializeComponent();
            ParameterName.SetBinding(TextBlock.TextProperty, new Binding("Name"));
            // TwoWay makes edits in the text box flow back to the parameter's Value instead of
            // only displaying it.
            Binding binding = new Binding("Value") { Mode = BindingMode.TwoWay };
            Value.SetBinding(MessageTextBox.TextProperty, binding);
        }
    }
}
