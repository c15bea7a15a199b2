namespace Obratia.Soa.Application.Pipeline.Plugins
{
    using System.IO;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using Microsoft.Win32;
    using Obratia.Soa.Application.Pipeline.View;

    /// <summary>
    /// Settings view of the Copy File plugin; its DataContext is a SettingsViewModel.
    /// </summary>
    public partial class FileCopySettingsControl : BaseView
    {
        public FileCopySettingsControl()
        {
            InitializeComponent();
            CopyFilePath.SetBinding(TextBox.TextProperty, new Binding("CopyFilePath") { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            FileExistsActions.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("FileAlreadyExistsActions"));
            FileExistsActions.SetBinding(Selector.SelectedItemProperty, new Binding("SelectedFileAction"));
            AppendDateAndTime.SetBinding(ToggleButton.IsCheckedProperty, new Binding("AppendDateAndTime"));
            Browse.SetBinding(Button.CommandProperty, new Binding("ChooseOutputFolder"));
        }

        /// <summary>
        /// Picks a folder with a file dialog that shows a placeholder name and matches no files.
        /// </summary>
        protected override bool OnDisplayDialog(object sender, object info)
        {
            var dialog = new OpenFileDialog { InitialDirectory = CopyFilePath.Text, FileName = "[Get Folder…]", Filter = "Folders|no.files", CheckFileExists = false };
            if (dialog.ShowDialog() == true)
            {
                CopyFilePath.Text = Path.GetDirectoryName(dialog.FileName);
                return true;
            }
            return false;
        }
    }
}
