/*
 * Container settings view: shared storage and file buffering controls are bound by name to the
 * DataContext, and a nested area shows settings specific to the container type. Whenever
 * DataContext changes, it is copied into SpecificContainer, and ContainerSelector picks the
 * matching template. File buffering enables the temp path box and its Browse button, and is itself
 * enabled only when the container supports buffering. Both Browse buttons pick a folder and test
 * it with CanWriteToDirectory. They then set StoragePath or TempPath, or show an error message.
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
    /// Interaction logic for ContainerSettingsView.xaml
    /// </summary>
    public partial class ContainerSettingsView
    {
        /// <summary>
        /// Maps each known container settings view model type to its view through
        /// BaseView.GetDataTemplate. Types are tested in a fixed order, so the first match wins,
        /// and a type outside the list gets null.
        /// </summary>
        public class ContainerSelector : DataTemplateSelector
        {
            public override DataTemplate SelectTemplate(object item, DependencyObject container)
            {
                if (item is AvidMxfContainerSettingsViewModel)
                    return BaseView.GetDataTemplate(typeof(AvidMXFContainerSettingsView), typeof(AvidMxfContainerSettingsViewModel));
                if (item is MxfGenericContainerSettingsViewModel)
                    return BaseView.GetDataTemplate(typeof(MxfGenericContainerSettingsView), typeof(MxfGenericContainerSettingsViewModel));
                if (item is MxfAtomContainerSettingsViewModel)
                    return BaseView.GetDataTemplate(typeof(MxfAtomContainerSettingsView), typeof(MxfAtomContainerSettingsViewModel));
                if (item is MovContainerSettingsViewModel)
                    return BaseView.GetDataTemplate(typeof(MovContainerSettingsView), typeof(MovContainerSettingsViewModel));
                if (item is TifoContainerSettingsViewModel)
                    return BaseView.GetDataTemplate(typeof(TifoContainerSettingsView), typeof(TifoContainerSettingsViewModel));
                if (item is EssenceContainerSettingsViewModel)
                    return BaseView.GetDataTemplate(typeof(EssenceContainerSettingsView), typeof(EssenceContainerSettingsViewModel));
                if (item is SV3ContainerSettingsViewModel)
                    return BaseView.GetDataTemplate(typeof(SV3ContainerSettingsView), typeof(SV3ContainerSettingsViewModel));

                // no container settings view at this time
                return null;
            }
        }

        public ContainerSettingsView()
        {
            InitializeComponent();

            StorageTextBox.SetBinding(TextBox.TextProperty, new System.Windows.Data.Binding("StoragePath"));
            StorageBrowseButton.Click += StorageBrowseButton_Click;

            FileBuffering.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, new System.Windows.Data.Binding("FileBuffering"));
            FileBuffering.SetBinding(IsEnabledProperty, new System.Windows.Data.Binding("SupportsFileBuffering"));

            FileLocationGroup.SetBinding(HeaderedContentControl.HeaderProperty, new System.Windows.Data.Binding("FileLocationDisplayString"));

            TempPathTextBox.SetBinding(IsEnabledProperty, new System.Windows.Data.Binding("FileBuffering"));
            TempPathBrowseButton.SetBinding(IsEnabledProperty, new System.Windows.Data.Binding("FileBuffering"));

            TempPathTextBox.SetBinding(TextBox.TextProperty, new System.Windows.Data.Binding("TempPath"));
            TempPathBrowseButton.Click += TempPathBrowseButton_Click;

            DataContextChanged += ContainerSettingsView_DataContextChanged;
            FileBuffering.ToolTip = Properties.Resources.UseFileBufferingToolTip;
        }

        /// <summary>
        /// Tests write access by creating a file with a fixed name in the directory, writing a
        /// line, closing it and deleting it. Only UnauthorizedAccessException yields false; any
        /// other exception, such as a missing directory or a bad path, propagates to the caller.
        /// The finally block closes the stream and writer in case the write stopped partway.
        /// </summary>
        public static bool CanWriteToDirectory(string directory)
        {
            bool outCome = true;
            System.IO.FileStream fStream = null;
            System.IO.TextWriter writer = null;
            string filePath = System.IO.Path.Combine(directory, "FCB802F6A52545c8851C5730BEAFB244.txt");
             
            try
            {
                fStream = new System.IO.FileStream(filePath, System.IO.FileMode.Create);
                writer = new System.IO.StreamWriter(fStream);
                writer.WriteLine("Testing write access");
                // The writer must be closed, releasing the file handle, before Delete runs, or the
                // delete would meet a file that is still open.
                writer.Close();
                System.IO.File.Delete(filePath);
            }
            catch (System.UnauthorizedAccessException)
            {
                outCome = false;
            }
            finally
            {
                if (fStream != null) fStream.Close();
                if (writer != null) writer.Close();
            }

            return outCome;
        }
        private void ContainerSettingsView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A new selector is set on each change, and the content is reassigned so that template
            // selection runs against the new view model.
            SpecificContainer.Content = DataContext;
            SpecificContainer.ContentTemplateSelector = new ContainerSelector();
        }

        private void StorageBrowseButton_Click(object sender, RoutedEventArgs e)
        {
            var browseFolder = new OpenFileDialog();
            browseFolder.FileName = "[Get Folder…]";
            browseFolder.Filter = "Folders|no.files";
            // CheckPathExists stops the user from confirming a folder that does not exist, while
            // turning CheckFileExists off lets the placeholder file name through.
            browseFolder.CheckPathExists = true;
            browseFolder.CheckFileExists = false;
            bool? ok = browseFolder.ShowDialog();
            // Only an accepted dialog goes further. The folder comes from GetDirectoryName because
            // the file name is just a placeholder, and the view model is updated only if
            // DataContext is a ContainerSettingsViewModel.
            if (ok.HasValue && ok.GetValueOrDefault())
            {
                var dir = Path.GetDirectoryName(browseFolder.FileName);
                if (CanWriteToDirectory(dir))
                {
                    var vm = DataContext as ContainerSettingsViewModel;
                    if (vm != null) vm.StoragePath = dir;
                }
                else
                {
                    // A folder without write access leaves StoragePath unchanged and reports the
                    // problem over the main window.
                    Controls.MessageBox.Show(System.Windows.Application.Current.MainWindow, Properties.Resources.DirectoryNoWriteAccessMessage, Properties.Resources.DirectoryNoWriteAccessCaption, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Follows the same flow as the storage browse, but the checked folder goes to TempPath.
        /// </summary>
        private void TempPathBrowseButton_Click(object sender, RoutedEventArgs e)
        {
            var browseFolder = new OpenFileDialog();
            browseFolder.FileName = "[Get Folder…]";
            browseFolder.Filter = "Folders|no.files";
            browseFolder.CheckPathExists = true;
            browseFolder.CheckFileExists = false;
            bool? ok = browseFolder.ShowDialog();
            if (ok.HasValue && ok.GetValueOrDefault())
            {
                var dir = Path.GetDirectoryName(browseFolder.FileName);
                if (CanWriteToDirectory(dir))
                {
                    var vm = DataContext as ContainerSettingsViewModel;
                    if (vm != null) vm.TempPath = dir;
                }
                else
                {
                    Controls.MessageBox.Show(System.Windows.Application.Current.MainWindow, Properties.Resources.DirectoryNoWriteAccessMessage, Properties.Resources.DirectoryNoWriteAccessCaption, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }
    }
}
