/*
 * Binds the settings controls to view model properties by name and turns an open-file dialog into
 * a folder picker. The path boxes, the list of actions to take when a file already exists, and the
 * date toggle all bind to the data context. When a browse command asks for a dialog,
 * OnDisplayDialog fills the matching path box, and that box's two-way binding carries the chosen
 * folder back to the view model.
 */
using System.IO;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Microsoft.Win32;
using Obratia.Soa.Application.Pipeline.View;

namespace Obratia.Soa.Application.Pipeline.Plugins
{
    /// <summary>
    /// Interaction logic for AvidMxfCopyFileAddInConfig.xaml
    /// </summary>
    public partial class AvidMxfCopyFileAddInConfig : BaseView
    {
        /// <summary>
        /// Construct the UI view.
        /// </summary>
        public AvidMxfCopyFileAddInConfig()
        {
            InitializeComponent();
            // The PropertyChanged trigger writes each keystroke back to the source, including text
            // that OnDisplayDialog sets in code, instead of waiting for the box to lose focus.
            MxfCopyFilePath.SetBinding(TextBox.TextProperty, new System.Windows.Data.Binding("MxfCopyFilePath")
                                                      { Mode = System.Windows.Data.BindingMode.TwoWay, UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged });
            AafCopyFilePath.SetBinding(TextBox.TextProperty, new System.Windows.Data.Binding("AafCopyFilePath")
                                                      { Mode = System.Windows.Data.BindingMode.TwoWay, UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged });
            FileExistsActions.SetBinding(ItemsControl.ItemsSourceProperty, new System.Windows.Data.Binding("FileAlreadyExistsActions"));
            FileExistsActions.SetBinding(Selector.SelectedItemProperty, new System.Windows.Data.Binding("SelectedFileAction"));

            // the display member path as defined in OptionViewModel
            FileExistsActions.DisplayMemberPath = "FriendlyName";

            AppendDateAndTime.SetBinding(ToggleButton.IsCheckedProperty, new System.Windows.Data.Binding("AppendDateAndTime"));

            // browse buttons
            BrowseAaf.SetBinding(Button.CommandProperty, new System.Windows.Data.Binding("ChooseAafOutputFolder"));
            BrowseMxf.SetBinding(Button.CommandProperty, new System.Windows.Data.Binding("ChooseMxfOutputFolder"));
        }

        /// <summary>
        /// An info of 1, which ChooseMxfOutputFolder passes, selects the Mxf box, and any other
        /// value, such as 2 or null, selects the Aaf box. The method returns true only when the
        /// user confirms the dialog.
        /// </summary>
        protected override bool OnDisplayDialog(object sender, object info)
        {
            var ofd = new OpenFileDialog();
            if (info is int && (int)info == 1)
            {
                ofd.InitialDirectory = MxfCopyFilePath.Text;
            }
            else
            {
                ofd.InitialDirectory = AafCopyFilePath.Text;
            }
            // A placeholder name, a filter that matches only no.files, and no existence check let
            // the user confirm from any folder without picking a real file.
            ofd.FileName = "[Get Folder…]";
            ofd.Filter = "Folders|no.files";
            ofd.CheckFileExists = false;
            if (ofd.ShowDialog() == true)
            {
                if (info is int && (int)info == 1)
                {
                    // GetDirectoryName strips the placeholder, so C:\Media\[Get Folder…] gives
                    // C:\Media.
                    MxfCopyFilePath.Text = Path.GetDirectoryName(ofd.FileName);
                }
                else
                {
                    AafCopyFilePath.Text = Path.GetDirectoryName(ofd.FileName);
                }
                return true;
            }
            return false;
        }
    }
}
