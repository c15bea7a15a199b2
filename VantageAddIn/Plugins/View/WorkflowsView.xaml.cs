/*
 * Code-behind for a workflow list view that binds every control in code, by property path only, to
 * whatever object becomes its DataContext. The list shows name, status and labels columns and
 * keeps the selection in SelectedWorkflow. A warning area is shown only while ShowWarningMessage
 * is true, and the activate button only while IsSelectedWorkflowIdle is true.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using ApplicationControls = Obratia.Soa.Application.Controls;

namespace Obratia.Soa.Application.Pipeline.Plugins.View
{
    /// <summary>
    /// Interaction logic for WorkflowsView.xaml
    /// </summary>
    public partial class WorkflowsView : UserControl
    {
        /// <summary>
        /// This is used to flip between ascending and descending sorting when the sort column changes.
        /// </summary>
        private ApplicationControls.GridViewColumnSortHelper columnSorter;

        public WorkflowsView()
        {
            // This must run first, because it creates the named controls that the bindings below
            // use.
            InitializeComponent();
            Workflows.SetBinding(ListView.ItemsSourceProperty, "Workflows");
            Workflows.SetBinding(ListView.SelectedItemProperty, "SelectedWorkflow");
            Refresh.SetBinding(Button.CommandProperty, new Binding("RefreshWorkflowsCommand"));
            WorkflowNameHeader.DisplayMemberBinding = new Binding("Name");
            WorkflowStatusHeader.DisplayMemberBinding = new Binding("Status");
            LabelsHeader.DisplayMemberBinding = new Binding("Labels");
            // BooleanToVisibilityConverter turns true into Visible and false into Collapsed, so a
            // hidden warning area takes up no layout space.
            var warningAreaVisibility = new Binding("ShowWarningMessage") { Converter = new BooleanToVisibilityConverter() };
            WarningArea.SetBinding(Grid.VisibilityProperty, warningAreaVisibility);
            WarningMessage.SetBinding(TextBlock.TextProperty, new Binding("WarningMessage"));
            // The sort helper is created for the list once its bindings are set, and it is held in
            // columnSorter for the lifetime of the view.
            columnSorter = ApplicationControls.GridViewColumnSortHelper.Create(null, Workflows);
            Activate.SetBinding(Button.CommandProperty, new Binding("Activate"));
            var activateVisibility = new Binding("IsSelectedWorkflowIdle") { Converter = new BooleanToVisibilityConverter() };
            Activate.SetBinding(Button.VisibilityProperty, activateVisibility);
        }
    }
}
