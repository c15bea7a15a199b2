/*
 * Edits a string parameter chosen from a list. The combo box lists Options, and its text is bound
 * two-way to Value with a PropertyChanged trigger, so typed or picked text reaches the parameter
 * at once.
 */
#region using

using System.Windows.Controls;
using System.Windows.Data;

#endregion

namespace Obratia.Soa.Application.Pipeline.View
{
    public partial class MetadataStringOptionsParameterView
    {
        public MetadataStringOptionsParameterView()
        {
            InitializeComponent();
            ParameterName.SetBinding(TextBlock.TextProperty, new Binding("Name"));
            Value.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("Options"));
            var binding1 = new Binding("Value") { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
            Value.SetBinding(ComboBox.TextProperty, binding1);
        }
    }
}
