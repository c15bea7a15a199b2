/*
 * Binds a ContainerOptionsViewModel in DataContext, by property name, to the default storage path
 * box and its tooltip, the web service port, and the web service check box, which also enables the
 * port box. Browse picks a folder and writes it back to the view model.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Microsoft.Win32;
using Obratia.Soa.Application.Pipeline.Controls;
using Obratia.Soa.Application.Pipeline.Properties;
using Obratia.Soa.Application.Pipeline.ViewModel;

namespace Obratia.Soa.Application.Pipeline.View
{
    /// <summary>
    /// Interaction logic for ContainerOptionsView.xaml
    /// </summary>
    public partial class ContainerOptionsView
    {
        public ContainerOptionsView()
        {
            InitializeComponent();
            DefaultStoragePath.SetBinding(TextBox.TextProperty, new Binding("DefaultContainerStoragePath"));
            DefaultStoragePath.SetBinding(ToolTipProperty, new Binding("DefaultContainerStoragePath"));

            WebServicePort.SetBinding(TextBox.TextProperty, new Binding("WebServicePort"));
            WebServicePort.SetBinding(IsEnabledProperty, new Binding("WebServiceEnabled"));
            WebServiceEnabled.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, new Binding("WebServiceEnabled"));

            Browse.Click += OnBrowseClick;
        }

        private void OnBrowseClick(object sender, RoutedEventArgs e)
        {
            var vm = DataContext as ContainerOptionsViewModel;

            // OpenFileDialog serves as a folder picker here. A placeholder file name and a filter
            // that matches no files let the user confirm a folder, and turning CheckFileExists off
            // lets the placeholder pass.
            var browseDialog = new OpenFileDialog();
            browseDialog.InitialDirectory = vm.DefaultContainerStoragePath;
            browseDialog.FileName = "[Get Folder…]";
            browseDialog.Filter = "Folders|no.files";
            browseDialog.CheckFileExists = false;

            var ok = browseDialog.ShowDialog();
            if (ok.HasValue && ok.GetValueOrDefault())
            {
                // GetDirectoryName drops the placeholder, e.g. C:\Media\[Get Folder…] gives
                // C:\Media.
                vm.DefaultContainerStoragePath = Path.GetDirectoryName(browseDialog.FileName);
            }
        }
    }
}
