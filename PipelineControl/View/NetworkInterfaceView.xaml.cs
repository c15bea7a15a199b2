/*
 * Shows a network interface's name, IP address and speed as text, each bound by path to the
 * DataContext through SetBinding's string overload.
 */
namespace Obratia.Soa.Application.Pipeline.View
{
	/// <summary>
	/// Interaction logic for NetworkInterfaceView.xaml
	/// </summary>
	public partial class NetworkInterfaceView
	{
		public NetworkInterfaceView()
		{
			InitializeComponent();

			NetworkInterfaceName.SetBinding(System.Windows.Controls.TextBlock.TextProperty, "Name");
			NetworkInterfaceIPAddress.SetBinding(System.Windows.Controls.TextBlock.TextProperty, "IPAddress");
			NetworkInterfaceSpeed.SetBinding(System.Windows.Controls.TextBlock.TextProperty, "Speed");
		}
	}
}
