/*
 * Shows the DataContext's Properties object in a content control, with
 * PluginPropertiesViewSelector choosing the template that renders it.
 */
using System.Windows.Controls;

namespace Obratia.Soa.Application.Pipeline.View
{
	/// <summary>
	///   Interaction logic for PluginPropertiesView.xaml
	/// </summary>
	public partial class PluginPropertiesView
	{
		public PluginPropertiesView()
		{
			InitializeComponent();
			PluginContent.SetBinding(ContentControl.ContentProperty, "Properties");
			PluginContent.ContentTemplateSelector = new PluginPropertiesViewSelector();
		}
	}

}
