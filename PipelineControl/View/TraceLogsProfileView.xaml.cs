/*
 * Shows trace logs as a list and a detail area. The list shows each TraceLogProfileViewModel by
 * FileName, and the content area follows the list's selection.
 */
using System.Windows.Controls;
using Obratia.Soa.Application.Pipeline.ViewModel;

namespace Obratia.Soa.Application.Pipeline.View
{
    public partial class TraceLogsProfileView : UserControl
    {
        public TraceLogsProfileView()
        {
            InitializeComponent();
            LogFiles.SetBinding(ItemsControl.ItemsSourceProperty, new System.Windows.Data.Binding("TraceLogProfileViewModels"));
            LogFiles.DisplayMemberPath = "FileName";

            // The source is the list itself, not the data context, so no view model property
            // tracks the selection.
            var binding = new System.Windows.Data.Binding("SelectedItem") {Source = LogFiles, Mode = System.Windows.Data.BindingMode.OneWay};
            SelectedLogFile.SetBinding(ContentProperty, binding);
            SelectedLogFile.ContentTemplate = BaseView.GetDataTemplate(typeof(TraceLogProfileView), typeof(TraceLogProfileViewModel));
        }
    }
}
