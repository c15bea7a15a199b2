/*
 * Code-behind for the variables list: binds it to the DataContext's Variables and renders each
 * item with a VariableView.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Obratia.Soa.Application.Pipeline.Plugins.Model;
namespace Obratia.Soa.Application.Pipeline.Plugins.View
{
    /// <summary>
    /// Interaction logic for VariablesView.xaml
    /// </summary>
    public partial class VariablesView : UserControl
    {
        public VariablesView()
        {
            InitializeComponent();
            var variablesBinding = new Binding("Variables");
            this.Variables.SetBinding(ListBox.ItemsSourceProperty, variablesBinding);

            // Built in code, this template makes each list item a VariableView whose DataContext
            // is that Variable.
            var variableDataTemplate = new DataTemplate(typeof(Variable));
            variableDataTemplate.VisualTree = new FrameworkElementFactory(typeof(VariableView));
            this.Variables.ItemTemplate = variableDataTemplate;
        }
    }
}
