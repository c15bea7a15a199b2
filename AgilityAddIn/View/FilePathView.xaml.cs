/*
 * Shows a folder path from the view model and lets the user pick a new folder through a file
 * dialog. The text box binds one-way to FilePath, so a new path reaches the view model only
 * through the Browse handler, which writes the folder the user chose into a FilePathViewModel
 * DataContext.
 */
using Obratia.Soa.Application.Pipeline.Plugins.ViewModel;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.IO;

namespace Obratia.Soa.Application.Pipeline.Plugins.View
{
    /// <summary>
    /// Interaction logic for FilePathView.xaml
    /// </summary>
    public partial class FilePathView
    {
        public FilePathView()
        {
            InitializeComponent();
            var pathBinding = new Binding("FilePath") { Mode = BindingMode.OneWay };
            Path.SetBinding(TextBox.TextProperty, pathBinding);

            Browse.Click += OnBrowseClick;
        }

        #region Destructor
        ~FilePathView()
        {
            Browse.Click -= OnBrowseClick;
        }
        #endregion

        #region Browse for folder
        private void OnBrowseClick(object sender, RoutedEventArgs e)
        {
            // The filter matches no real files, and because CheckFileExists is off the user can
            // accept the placeholder name; only the folder part of the returned name is kept.
            var openFileDialog = new OpenFileDialog
            {
                FileName = "[Get Folder…]",
                Filter = @"Folders|no.files", //Fun with the OpenFileDialog API
                CheckPathExists = true,
                CheckFileExists = false
            };

            if (openFileDialog.ShowDialog() != true)
            {
                return;
            }

            // Removing the placeholder file name leaves the folder that was open when the dialog
            // was accepted.
            var path = System.IO.Path.GetDirectoryName(openFileDialog.FileName);

            // If the DataContext is not a FilePathViewModel, the chosen path is dropped.
            if (DataContext is FilePathViewModel viewModel)
            {
                viewModel.FilePath = path;
            }
        }
        #endregion
    }
}
