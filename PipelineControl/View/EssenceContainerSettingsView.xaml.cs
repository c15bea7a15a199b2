using System.Windows.Controls;

namespace Obratia.Soa.Application.Pipeline.View
{
	/// <summary>
	/// Interaction logic for EssenceContainerSettingsView.xaml
	/// </summary>
	public partial class EssenceContainerSettingsView : BaseView
	{
		/// <summary>
		/// An empty settings view whose layout comes only from its XAML.
		/// </summary>
		public EssenceContainerSettingsView ()
		{
			InitializeComponent ();
		}
	}
}
