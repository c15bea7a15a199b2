/*
 * Shows the data context's PublishOn and Destination values in two text blocks through path-only
 * bindings on the inherited DataContext.
 */
using System.Windows.Controls;

namespace Obratia.Soa.Application.Pipeline.View
{
	/// <summary>
	/// Interaction logic for SideCarXMLPluginPropertiesView.xaml
	/// </summary>
	public partial class SideCarXmlPluginPropertiesView : UserControl
	{
		public SideCarXmlPluginPropertiesView()
		{
			this.InitializeComponent();

			PublishOn.SetBinding(TextBlock.TextProperty, "PublishOn");
            Destination.SetBinding(TextBlock.TextProperty, "Destination");
		}
	}
}
