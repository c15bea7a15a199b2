/*
 * Edits a Guid metadata parameter as text in a MessageTextBox beside its name label.
 */
using System.Windows.Controls;
using System.Windows.Data;
using Obratia.Soa.Application.Controls;

namespace Obratia.Soa.Application.Pipeline.View
{
    /// <summary>
    /// Interaction logic for MetadataGuidParameterView.xaml
    /// </summary>
    public partial class MetadataGuidParameterView : UserControl
    {
        public MetadataGuidParameterView()
        {
            InitializeComponent();
            ParameterName.SetBinding(TextBlock.TextProperty, new Binding("Name"));
            // TwoWay sends the edited text back to the parameter's Value instead of only
            // displaying it.
            Binding binding = new Binding("Value") { Mode = BindingMode.TwoWay };
            Value.SetBinding(MessageTextBox.TextProperty, binding);
        }
    }
}
