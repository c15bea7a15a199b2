/*
 * Edits the XDCAM storage folder, either typed into a text box bound to StoragePath or chosen
 * through a dialog and written to the view model.
 */
namespace Obratia.Soa.Application.Pipeline.View {
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using Obratia.Soa.Application.Pipeline.ViewModel;
    using Microsoft.Win32;

    public partial class XDCAMContainerSettingsView : BaseView {
        public XDCAMContainerSettingsView() {
            InitializeComponent();
            StorageTextBox.SetBinding(TextBox.TextProperty, "StoragePath");
            StorageBrowseButton.Click += new RoutedEventHandler(StorageBrowseButton_Click);
        }

        private void StorageBrowseButton_Click(object sender, RoutedEventArgs e) {
            // OpenFileDialog acts as a folder picker here: the filter matches no files and
            // CheckFileExists is off, so any existing folder can be accepted with the placeholder
            // name.
            OpenFileDialog folderSelectDialog = new OpenFileDialog {
                FileName = "[Get Folder…]",
                Filter = "Folders|no.files",
                CheckPathExists = true,
                CheckFileExists = false
            };

            if (folderSelectDialog.ShowDialog() == true) {
                var viewModel = DataContext as XDCAMContainerSettingsViewModel;

                if (viewModel != null) {
                    // Only the folder part of the returned name is kept, and the setter's change
                    // notice refreshes the bound text box.
                    viewModel.StoragePath = Path.GetDirectoryName(folderSelectDialog.FileName);
                }
            }
        }
    }
}
