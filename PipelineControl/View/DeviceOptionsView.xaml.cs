using System.Windows.Controls;
using System.Windows.Data;

namespace Obratia.Soa.Application.Pipeline.View
{
	/// <summary>
	/// Device tab of the options dialog: the deck's preroll and postroll (DeviceOptionsViewModel).
	/// </summary>
	public partial class DeviceOptionsView
	{
		public DeviceOptionsView()
		{
			InitializeComponent();

			Preroll.SetBinding(TextBox.TextProperty, new Binding("Preroll"));
			Postroll.SetBinding(TextBox.TextProperty, new Binding("Postroll"));

			Preroll.ToolTip = Properties.Resources.PrerollDurationToolTip;
			Postroll.ToolTip = Properties.Resources.PostrollDurationToolTip;
		}
	}
}
