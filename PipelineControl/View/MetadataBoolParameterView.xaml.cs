/*
 * Shows one boolean metadata parameter as a name label and a check box, bound to the Name and
 * Value of the inherited DataContext.
 */
using System.Windows.Controls;
using System.Windows.Data;

namespace Obratia.Soa.Application.Pipeline.View
{
    /// <summary>
    /// Interaction logic for MetadataBoolParameterView.xaml
    /// </summary>
    public partial class MetadataBoolParameterView : Grid
    {
        public MetadataBoolParameterView()
        {
            InitializeComponent();

            ParameterName.SetBinding(TextBlock.TextProperty, new Binding("Name"));
            Value.SetBinding(CheckBox.IsCheckedProperty, new Binding("Value"));
        }
    }
}
