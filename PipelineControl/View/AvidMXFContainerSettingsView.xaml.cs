/*
 * Binds the AVID MXF container settings controls to the view model supplied as DataContext, and
 * handles what the bindings cannot. The password box is synced by hand: the view model's password
 * is copied in once on load, and each edit is copied back. Unloading calls Reset on the view
 * model. The two browse buttons set InterplayUri from a modal folder dialog, or MediaPath from a
 * writable directory the user picks.
 */
using System.IO;
using System.Windows;
using Obratia.Soa.Application.Pipeline.Controls;
using Obratia.Soa.Application.Pipeline.Properties;
using Obratia.Soa.Application.Pipeline.ViewModel;
using Microsoft.Win32;

namespace Obratia.Soa.Application.Pipeline.View
{
	/// <summary>
	/// The View for the AVID MXF settings dialog in the graph tool.
	/// </summary>
	public partial class AvidMXFContainerSettingsView
	{
		#region Constructors and Finalizers
		/// <summary>
		/// Constructs a new instance of the AVID MXF container settings view.
		/// </summary>
		public AvidMXFContainerSettingsView()
		{
			InitializeComponent();

			// Binding paths are plain strings resolved against DataContext at runtime, so they
			// must match the view model's property names exactly.
			MediaTextBox.SetBinding(System.Windows.Controls.TextBox.TextProperty, "MediaPath");
			MediaBrowseButton.Click += MediaBrowseButton_Click;
			InterplayBrowseButton.Click += InterplayBrowseButton_Click;

			WebServiceHost.SetBinding(System.Windows.Controls.TextBox.TextProperty, "WebServiceHost");
			// While an Interplay test runs, IsNotTestingInterplay disables the connection fields
			// so they cannot change mid-test.
			WebServiceHost.SetBinding(IsEnabledProperty, "IsNotTestingInterplay");

			WebServicePort.SetBinding(System.Windows.Controls.TextBox.TextProperty, "WebServicePort");
			WebServicePort.SetBinding(IsEnabledProperty, "IsNotTestingInterplay");

			InterplayUri.SetBinding(System.Windows.Controls.TextBox.TextProperty, "InterplayUri");
			InterplayUri.SetBinding(IsEnabledProperty, "IsNotTestingInterplay");

			Username.SetBinding(System.Windows.Controls.TextBox.TextProperty, "Username");
			Username.SetBinding(IsEnabledProperty, "IsNotTestingInterplay");

			// PasswordBox.Password is not a dependency property and cannot be bound, so changes
			// are pushed to the view model by this handler.
			Password.PasswordChanged += OnPasswordChanged;
			Password.SetBinding(IsEnabledProperty, "IsNotTestingInterplay");

			Test.SetBinding(System.Windows.Controls.Primitives.ButtonBase.CommandProperty, "TestInterplay");
			TestResponse.SetBinding(System.Windows.Controls.TextBlock.TextProperty, "TestResponse");
			TestResponse.SetBinding(System.Windows.Controls.TextBlock.ToolTipProperty, "TestResponse");
			TestResponse.SetBinding(System.Windows.Controls.TextBlock.ForegroundProperty, "TestResponseBrush");

			Loaded += AvidMXFContainerSettingsView_Loaded;
			Unloaded += AvidMXFContainerSettingsView_Unloaded;
		}

		private void AvidMXFContainerSettingsView_Loaded(object sender, RoutedEventArgs e)
		{
			// Unsubscribing means the password is copied in only on the first load; setting it
			// also raises PasswordChanged, which writes the same value back.
			Loaded -= AvidMXFContainerSettingsView_Loaded;

			var viewModel = (DataContext as AvidMxfContainerSettingsViewModel);
			if (viewModel != null)
				Password.Password = viewModel.Password;
		}

		private void OnPasswordChanged(object sender, RoutedEventArgs e)
		{
			var viewModel = DataContext as AvidMxfContainerSettingsViewModel;
			if (viewModel != null)
				viewModel.Password = Password.Password;
		}

		private void AvidMXFContainerSettingsView_Unloaded(object sender, RoutedEventArgs e)
		{
			var viewModel = (DataContext as AvidMxfContainerSettingsViewModel);
			if (viewModel != null)
				viewModel.Reset();
		}

		private void InterplayBrowseButton_Click(object sender, RoutedEventArgs e)
		{
			var viewModel = (DataContext as AvidMxfContainerSettingsViewModel);

			if (viewModel != null)
			{
				var browseDlg = new InterplayBrowseDialog();
				// The dialog shares this view model, so its folder tree works from the same state.
				browseDlg.DataContext = viewModel;
				browseDlg.Owner = System.Windows.Application.Current.MainWindow;

				if (browseDlg.ShowDialog() == true)
				{
					// If nothing is selected, or the selection is not a folder view model,
					// InterplayUri is left unchanged.
					var uri = browseDlg.InterplayTree.SelectedItem as InterplayFolderViewModel;
					if (uri != null)
						viewModel.InterplayUri = uri.Uri;
				}
			}
		}

		private void MediaBrowseButton_Click(object sender, RoutedEventArgs e)
		{
			// A file dialog stands in for a folder picker: a filter that matches no files plus
			// CheckFileExists false lets the user accept the placeholder name inside the wanted
			// folder.
			var dialog = new OpenFileDialog
			{
				FileName = "[Get Folder…]",
				Filter = "Folders|no.files",
				CheckPathExists = true,
				CheckFileExists = false
			};

			if (dialog.ShowDialog() == true)
			{
				// For example, C:\Media\[Get Folder…] yields C:\Media.
				string fullPath = Path.GetDirectoryName(dialog.FileName);
				// Only writable directories are stored; otherwise an error is shown and MediaPath
				// keeps its old value.
				if (ContainerSettingsView.CanWriteToDirectory(fullPath))
				{
					var viewModel = DataContext as AvidMxfContainerSettingsViewModel;
					if (viewModel != null)
						viewModel.MediaPath = fullPath;
				}
				else
					Controls.MessageBox.Show(System.Windows.Application.Current.MainWindow,
						Properties.Resources.DirectoryNoWriteAccessMessage,
						Properties.Resources.DirectoryNoWriteAccessCaption, MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}
		#endregion
	}
}
