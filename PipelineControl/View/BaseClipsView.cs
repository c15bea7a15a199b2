/*
 * Base view for clip lists that handles dialog requests and keyboard shortcuts for a
 * ClipsViewModel held in DataContext.
 */
using System.Windows;
using System.Windows.Input;
using Obratia.Soa.Application.Pipeline.ViewModel;
using Obratia.Soa.Application.Pipeline.Controls;

namespace Obratia.Soa.Application.Pipeline.View
{
    public class BaseClipsView : View.BaseView
    {
        /// <summary>
        /// Only EditClipArgs is handled: a modal ScheduleClipInfoDialog, centred on the main
        /// window, edits a view model built from the args, and true tells the caller the request
        /// was handled. Any other info returns false.
        /// </summary>
        protected override bool OnDisplayDialog(object sender, object info)
        {
            if (info is EditClipArgs)
            {
                    var dlog = new ScheduleClipInfoDialog();
                    dlog.DataContext = new ScheduleClipInfoViewModel(info as EditClipArgs);
                    dlog.Owner = System.Windows.Application.Current.MainWindow;
                    dlog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    dlog.ShowDialog();
                    return true;
            }
            return false;
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            // Shortcuts fire only when the view is enabled and the key came from an
            // EventSchedulerItem, so keys typed elsewhere are not taken.
            var haveValidSelection = IsEnabled && (e.OriginalSource is EventSchedulerItem);
            switch (e.Key)
            {
                case Key.Enter:
     
                    if (haveValidSelection)
                    {
                        var viewModel = DataContext as ClipsViewModel;
                        viewModel.EditClipCommand.Execute(null);
                        e.Handled = true;
                    }
                    break;
                case Key.Back:
                case Key.Delete:
                    if (haveValidSelection)
                    {
                        var viewModel = DataContext as ClipsViewModel;
                        viewModel.DeleteClipCommand.Execute(null);
                        e.Handled = true;
                    }
                    break;
            }
        }
    }
}
