/*
 * Code-behind that binds a parameter's Name to a label and its Value to a text box, then attaches
 * a FilteredTextBoxHelper to that text box.
 */
using System.Windows.Controls;
using System.Windows.Data;
using Obratia.Soa.Application.Controls;
using Obratia.Soa.IO;

namespace Obratia.Soa.Application.Pipeline.View
{
	/// <summary>
	/// Interaction logic for MetadataUriParameterView.xaml
	/// </summary>
	public partial class MetadataUriParameterView
	{
		private readonly FilteredTextBoxHelper textBoxHelper;

		public MetadataUriParameterView()
		{
			InitializeComponent();

			ParameterName.SetBinding(TextBlock.TextProperty, new Binding("Name"));
			Value.SetBinding(TextBox.TextProperty, new Binding("Value"));

			// The helper is built from Path.InvalidPathChars and stays in a field so the Unloaded
			// handler can release it.
			textBoxHelper = FilteredTextBoxHelper.CreateHelper(Value, Path.InvalidPathChars);

			Unloaded += OnUnloaded;
		}

		private void OnUnloaded(object sender, System.Windows.RoutedEventArgs e)
		{
			// This disconnects the helper from the text box.
			textBoxHelper.Disconnect();
		}
	}
}
