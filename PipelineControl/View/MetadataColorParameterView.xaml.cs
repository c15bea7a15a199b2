/*
 * Shows a color metadata parameter's name and lets a ColorPickerControl select its value.
 */
using System.Windows.Controls;
using System.Windows.Data;
using Obratia.Soa.Application.Controls;

namespace Obratia.Soa.Application.Pipeline.View
{
    /// <summary>
    /// Interaction logic for MetadataColorParameterView.xaml
    /// </summary>
    public partial class MetadataColorParameterView : UserControl
    {
        public MetadataColorParameterView()
        {
            InitializeComponent();
            ParameterName.SetBinding(TextBlock.TextProperty, new Binding("Name"));
            // No Mode is given, so whether a picked color writes back depends on
            // SelectedColorProperty's default binding mode.
            Value.SetBinding(ColorPickerControl.SelectedColorProperty, new Binding("Value"));
        }
    }
}
