/*
 * Builds a tabbed properties panel whose tabs come from the bound PropertyViewModels collection,
 * with two selectors choosing each tab's header text and body view by the item's type. Headers are
 * built in code as a single TextBlock, while bodies come from MainWindow.GetDataTemplate, which
 * pairs a view type with a view-model type. Items of any other type get a blank header and no body
 * template.
 */
using System.Windows.Controls;
using Obratia.Soa.Application.Pipeline.ViewModel;
using System.Windows;

namespace Obratia.Soa.Application.Pipeline.View
{
	/// <summary>
	/// Interaction logic for VideoWallItemPropertiesView.xaml
	/// </summary>
	public partial class VideoWallItemPropertiesView : UserControl
	{
		public VideoWallItemPropertiesView()
		{
			InitializeComponent();
			ChannelProperties.SelectedIndex = 0;
			// The path is resolved against this control's DataContext, so that object must expose
			// PropertyViewModels for any tab to appear.
			ChannelProperties.SetBinding(TabControl.ItemsSourceProperty, "PropertyViewModels");
			ChannelProperties.ItemTemplateSelector = new PropertyTabHeaderStringSelector();
			ChannelProperties.ContentTemplateSelector = new PropertyViewSelector();
		}
	}

	public class PropertyTabHeaderStringSelector : DataTemplateSelector
	{
		public PropertyTabHeaderStringSelector()
		{

		}

		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			// A fresh template is built on every call rather than cached.
			var dt = new DataTemplate();
			dt.DataType = item.GetType();
			var text = new FrameworkElementFactory(typeof(TextBlock));
			// Starting from an empty string means an unmatched item still gets a blank TextBlock
			// header instead of none.
			text.SetValue(TextBlock.TextProperty, string.Empty);
			if (item is GeneralPropertiesViewModel)
				text.SetValue(TextBlock.TextProperty, "Pipeline");
			else if (item is PluginPropertiesViewModel)
				text.SetValue(TextBlock.TextProperty, "Publish Plugin");

			dt.VisualTree = text;

			return (dt);
		}
	}

	public class PropertyViewSelector : DataTemplateSelector
	{
		public PropertyViewSelector()
		{

		}

		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			// Stays null for unmatched item types, which leaves that tab's body without a
			// template.
			DataTemplate dt = null;
			if(item is GeneralPropertiesViewModel)
				dt = MainWindow.GetDataTemplate(typeof(PipelinePropertiesView), typeof(GeneralPropertiesViewModel));
			else if(item is PluginPropertiesViewModel)
				dt = MainWindow.GetDataTemplate(typeof(PluginPropertiesView), typeof(PluginPropertiesViewModel));

			return dt;
		}
	}
}
