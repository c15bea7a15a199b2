/*
 * Code-behind for one variable row, binding name, type and value text to the Variable in its
 * DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Obratia.Soa.Application.Pipeline.Plugins.Model;
using Obratia.Soa.Vocabulary;

namespace Obratia.Soa.Application.Pipeline.Plugins.View
{
    /// <summary>
    /// Interaction logic for VariableView.xaml
    /// </summary> 
    public partial class VariableView : UserControl
    {
        public VariableView()
        {
            InitializeComponent();
            //Populate the UI with our bindings.
            var nameBinding = new Binding("Name");
            // The same name binding feeds the tooltip, so a truncated name can still be read in
            // full.
            this.VariableName.SetBinding(TextBlock.TextProperty, nameBinding);
            this.VariableName.SetBinding(FrameworkElement.ToolTipProperty, nameBinding);

            var dataTypeBinding = new Binding("ValueDataType");
            this.VariableType.SetBinding(TextBlock.TextProperty, dataTypeBinding);

            // One-way because Variable.Value has only a getter.
            var binding = new Binding("Value") { Mode = BindingMode.OneWay };
            this.VariableValue.SetBinding(TextBox.TextProperty, binding);
        }


    }
}
