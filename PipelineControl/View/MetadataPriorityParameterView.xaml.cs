/*
 * Shows a Parameter's name and edits its value with a numeric up-down control. The control's
 * value, lower limit and upper limit are bound by name to Value, MinValue and MaxValue on whatever
 * object is the DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Obratia.Soa.Application.Pipeline.ViewModel;
using Obratia.Soa.Application.Controls;

namespace Obratia.Soa.Application.Pipeline.View
{
    /// <summary>
    /// Interaction logic for MetadataPriorityParameterView.xaml
    /// </summary>
    public partial class MetadataPriorityParameterView : UserControl
    {        
        public MetadataPriorityParameterView()
        {            
            InitializeComponent();
            ParameterName.SetBinding(TextBlock.TextProperty, new Binding("Name"));
            Value.SetBinding(NumericUpDown.ValueProperty, new Binding("Value"));
            Value.SetBinding(NumericUpDown.MinValueProperty, new Binding("MinValue"));
            Value.SetBinding(NumericUpDown.MaxValueProperty, new Binding("MaxValue"));
        }
    }
}
