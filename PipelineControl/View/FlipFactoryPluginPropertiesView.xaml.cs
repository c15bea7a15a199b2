/*
 * Shows a plugin's address, account name, factory name and file format as text, each bound by path
 * to the same-named property of the DataContext.
 */
using System.Windows.Controls;

namespace Obratia.Soa.Application.Pipeline.View
{
	/// <summary>
	/// Interaction logic for FlipFactoryPluginPropertiesView.xaml
	/// </summary>
	public partial class FlipFactoryPluginPropertiesView : UserControl
	{
		public FlipFactoryPluginPropertiesView ()
		{
			InitializeComponent ();
			Address.SetBinding (TextBlock.TextProperty, "Address");
			AccountName.SetBinding (TextBlock.TextProperty, "AccountName");
			FactoryName.SetBinding (TextBlock.TextProperty, "FactoryName");
			FileFormat.SetBinding (TextBlock.TextProperty, "FileFormat");
		}
	}
}
