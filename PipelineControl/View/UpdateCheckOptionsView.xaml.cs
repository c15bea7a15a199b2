/*
 * Binds the update-check options controls by path, with no explicit Source, so every binding
 * resolves against the DataContext the control receives. Dialog requests are shown as a message
 * box only when they carry update-check results.
 */
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Obratia.Soa.Application.Pipeline.Controls;
using Obratia.Soa.Application.Pipeline.ViewModel;

namespace Obratia.Soa.Application.Pipeline.View
{
    /// <summary>
    /// View for update check user control.
    /// </summary>
    public partial class UpdateCheckOptionsView
    {
        public UpdateCheckOptionsView()
        {
            InitializeComponent();

            CheckForUpdateFrequency.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("UpdateCheckIntervals"));
            // DisplayMemberPath shows each interval's FriendlyName, while SelectedItem passes the
            // whole interval object back to SelectedUpdateCheckInterval.
            CheckForUpdateFrequency.DisplayMemberPath = "FriendlyName";
            CheckForUpdateFrequency.SetBinding(Selector.SelectedItemProperty, new Binding("SelectedUpdateCheckInterval"));

            CurrentVersion.SetBinding(TextBlock.TextProperty, new Binding("CurrentVersion"));
            LastCheckDate.SetBinding(TextBlock.TextProperty, new Binding("LastCheckDateString"));
            CheckForUpdate.SetBinding(ButtonBase.CommandProperty, new Binding("CheckForUpdateCommand"));
        }

        /// <summary>
        /// Returns true only after showing the view model's Message under its Caption, owned by the
        /// main window. Any other view model, or null, yields false.
        /// </summary>
        protected override bool OnDisplayDialog(object sender, object viewModel)
        {
            UpdateCheckResultsViewModel vm = viewModel as UpdateCheckResultsViewModel;
            if (vm != null)
            {
                MessageBox.Show(System.Windows.Application.Current.MainWindow, vm.Message, vm.Caption);
                return true;
            }
            return false;
        }
    }
}
