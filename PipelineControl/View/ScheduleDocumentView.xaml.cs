/*
 * Hosts one schedule document. The clip area switches between a timeline view (ScheduleClipsView)
 * and a table view (TabularClipsView) according to the model's IsDisplayingTabular flag, and is
 * re-chosen whenever the DataContext changes. It also binds the activation toggle and close
 * command. Dialog requests coming through OnDisplayDialog are answered with a deactivation
 * confirmation or a unique-filename warning.
 */
using Obratia.Soa.Application.Pipeline.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Obratia.Soa.Application.Pipeline.Controls;

using C = Obratia.Soa.Application.Pipeline.Properties.Resources;

namespace Obratia.Soa.Application.Pipeline.View
{
    /// <summary>
    /// Interaction logic for ScheduleDocumentView.xaml
    /// </summary>
    public partial class ScheduleDocumentView
    {
        public ScheduleDocumentView()
        {
            InitializeComponent();

            CloseDocument.ToolTip = C.CloseTabToolTip;

            DefaultMetadataLabelsView.ContentTemplate = GetDataTemplate(typeof(DefaultMetadataLabelsView), typeof(ScheduleClipsViewModel));
            DefaultMetadataLabelsView.SetBinding(ContentProperty, new Binding("ClipsViewModel"));

            ScheduleView.Click += ScheduleView_Click;
            ListView.Click += ListView_Click;

            Activated.SetBinding(ToggleButton.IsCheckedProperty, new Binding("Activated"));
            CloseDocument.SetBinding(Button.CommandProperty, new Binding("CloseCommand"));

            // The view choice depends on the model's IsDisplayingTabular, so it is made when the
            // DataContext arrives rather than in the constructor.
            DataContextChanged += ScheduleDocumentView_DataContextChanged;
        }

        private void ScheduleDocumentView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ScheduleDocumentViewModel model = DataContext as ScheduleDocumentViewModel;
            if (model != null && model.IsDisplayingTabular)
            {
                // With no ScheduleDocumentViewModel, or when the flag is false, the timeline view
                // is used.
                ScheduleClips.ContentTemplate = GetDataTemplate(typeof(TabularClipsView), typeof(ScheduleClipsViewModel));
            }
            else
            {
                ScheduleClips.ContentTemplate = GetDataTemplate(typeof(ScheduleClipsView), typeof(ScheduleClipsViewModel));
            }

            // Content is bound again after each template change so the new template receives
            // ClipsViewModel.
            ScheduleClips.SetBinding(ContentProperty, new Binding("ClipsViewModel"));
        }

        protected override bool OnDisplayDialog(object sender, object info)
        {
            // The base result is discarded; this override decides the return value itself.
            base.OnDisplayDialog(sender, info);

            // A deactivation request is answered with true. A null info shows the warning but
            // still returns false.
            if (info is RequestDeactivationArg)
            {
                ShowDeactivationMessageBox(info as RequestDeactivationArg);
                return true;
            }

            if (info == null)
            {
                Controls.MessageBox.Show(System.Windows.Application.Current.MainWindow, 
                        C.UniqueFilenameMessage,
                        C.UniqueFilenameCaption,
                        MessageBoxButton.OK, 
                        MessageBoxImage.Warning);
            }

            return false;
        }

        private void ShowDeactivationMessageBox(RequestDeactivationArg arg)
        {
            MessageBoxResult result = Controls.MessageBox.Show(System.Windows.Application.Current.MainWindow, 
                                                      C.ClipCapturingMessage, 
                                                      C.ClipCapturingCaption, 
                                                      MessageBoxButton.YesNo, 
                                                      MessageBoxImage.Error);
            // The toggle is set to its indeterminate state whatever the user answers. The decision
            // reaches the caller only through ForceDeactivation.
            Activated.IsChecked = null;


            // Only Yes forces deactivation; No leaves ForceDeactivation false.
            arg.ForceDeactivation = result == MessageBoxResult.Yes;
        }

        private void ListView_Click(object sender, RoutedEventArgs e)
        {
            ScheduleDocumentViewModel model = DataContext as ScheduleDocumentViewModel;
            if(model != null)
            {
                // Clips are sorted by start time only when switching to the table, so rows appear
                // in time order there.
                model.ClipsViewModel.SortClipsByStartTime();
                model.IsDisplayingTabular = true;
            }
            // The template is switched even when there is no model, so the button still changes
            // the view.
            ScheduleClips.ContentTemplate = GetDataTemplate(typeof(TabularClipsView), typeof(ScheduleClipsViewModel));
            ScheduleClips.SetBinding(ContentProperty, new Binding("ClipsViewModel"));
        }

        private void ScheduleView_Click(object sender, RoutedEventArgs e)
        {
            ScheduleDocumentViewModel model = DataContext as ScheduleDocumentViewModel;
            if (model != null)
            {
                model.IsDisplayingTabular = false;
            }
            // Switching back does not re-sort; the timeline shows the clips in their current
            // order.
            ScheduleClips.ContentTemplate = GetDataTemplate(typeof(ScheduleClipsView), typeof(ScheduleClipsViewModel));
            ScheduleClips.SetBinding(ContentProperty, new Binding("ClipsViewModel"));
        }
    }
}
