/*
 * Code-behind for a folder picker. Its text box shows FilePath one way, and the Browse button
 * writes a chosen folder back through the FilePathViewModel found in DataContext.
 */
namespace Obratia.Soa.Application.Pipeline.Plugins.View
{
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using Microsoft.Win32;
    using Obratia.Soa.Application.Pipeline.Plugins.ViewModel;
    using Obratia.Soa.Vocabulary;

    /// <summary>
    /// Interaction logic for FilePathView.xaml
    /// </summary>
    public partial class FilePathView : UserControl
    {
        public FilePathView()
        {
            InitializeComponent();
            // One-way, so typing in the box never changes the view model; the path changes only
            // through Browse.
            var binding = new Binding("FilePath") { Mode = BindingMode.OneWay };
            this.Path.SetBinding(TextBox.TextProperty, binding);
            this.Browse.Click += this.OnBrowseClick;
        }

        private void OnBrowseClick(object sender, RoutedEventArgs e)
        {
            var parent = Window.GetWindow(this);
            // A placeholder file name, a filter matching no real files and CheckFileExists false
            // let the user open a folder and accept the dialog without picking a file.
            var dialog = new OpenFileDialog()
            {
                FileName = "[Get Folder…]", // Default file name
                Filter = "Folders|no.files", // Filter files by extension
                CheckPathExists = true,
                CheckFileExists = false
            };
            if (dialog.ShowDialog() == true)
            {
                // The folder is the directory part of the returned name; for example "C:\Jobs\[Get
                // Folder…]" becomes "C:\Jobs".
                string path = System.IO.Path.GetDirectoryName(dialog.FileName);
                // If DataContext is not a FilePathViewModel, the chosen folder is discarded.
                FilePathViewModel viewModel = this.DataContext as FilePathViewModel;
                if (viewModel != null)
                {
                    viewModel.FilePath = path;
                }
            }
        }
    }
}
