/*
 * Edits discovery settings: a Bonjour toggle, a hand-kept list of IP addresses with add and remove
 * commands, and a choice of link-local interface, all bound in code to the DataContext.
 */
using System.Windows.Controls;

namespace Obratia.Soa.Application.Pipeline.View
{
	/// <summary>
	/// Interaction logic for DiscoveryOptionsView.xaml
	/// </summary>
	public partial class DiscoveryOptionsView : BaseView
	{
		public DiscoveryOptionsView ()
		{
			InitializeComponent ();

			UseBonjour.SetBinding (System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, new System.Windows.Data.Binding ("OptionsModel.UseBonjour"));

			AddIPAddress.SetBinding (Button.CommandProperty, new System.Windows.Data.Binding ("AddIPAddressCommand"));
			RemoveIPAddress.SetBinding (Button.CommandProperty, new System.Windows.Data.Binding ("RemoveIPAddressCommand"));
			
			// PropertyChanged pushes each keystroke into WorkingIPAddress, so the add command run
			// on Return sees the text as typed instead of waiting for focus loss.
			IPAddress.SetBinding (TextBox.TextProperty, new System.Windows.Data.Binding ("WorkingIPAddress") { UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged });

			IPAddress.KeyUp += IPAddress_KeyUp;
			
			IPAddressList.SetBinding (ItemsControl.ItemsSourceProperty, new System.Windows.Data.Binding ("IPAddresses"));
			// Selecting an address in the list writes it into WorkingIPAddress, which also puts it
			// in the text box.
			IPAddressList.SetBinding (ListBox.SelectedValueProperty, new System.Windows.Data.Binding ("WorkingIPAddress"));
			
			InterfaceList.SetBinding (ItemsControl.ItemsSourceProperty, new System.Windows.Data.Binding ("Interfaces"));
			InterfaceList.ItemTemplate = GetDataTemplate (typeof(NetworkInterfaceView), typeof(Obratia.Soa.Application.Pipeline.ViewModel.NetworkInterfaceViewModel));
			InterfaceList.SetBinding (ListBox.SelectedValueProperty, new System.Windows.Data.Binding ("LinkLocalInterface"));
		}

		void IPAddress_KeyUp (object sender, System.Windows.Input.KeyEventArgs e)
		{
			// Return runs the bound add command directly, with no parameter.
			if (e.Key == System.Windows.Input.Key.Return) {
				AddIPAddress.Command.Execute (null);
			}
		}
	}
}
