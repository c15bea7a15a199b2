/*
 * Edits a string Parameter's Value in a plain text box next to its name.
 */
using System.Windows;
using System.Windows.Markup;
using System.Windows.Controls;
using System.Windows.Data;

namespace Obratia.Soa.Application.Pipeline.View
{
	/// <summary>
	/// Interaction logic for MetadataStringParameterView.xaml
	/// </summary>
	public partial class MetadataStringParameterView : Grid
	{
		public MetadataStringParameterView()
		{
			InitializeComponent();
			ParameterName.SetBinding(TextBlock.TextProperty, new Binding("Name"));
            // TwoWay with PropertyChanged writes Value on every keystroke rather than when the box
            // loses focus.
            var tempBinding = new Binding("Value") { Mode = BindingMode.TwoWay , UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
            Value.SetBinding(TextBox.TextProperty, tempBinding);
		}
	}
}
