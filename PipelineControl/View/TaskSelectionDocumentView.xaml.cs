/*
 * Wires up the task selection page. Each tile button runs a document-creation command from the
 * data context's MainWindowViewModel, and the tiles' title and description texts share one
 * visibility binding driven by the view's width. The test set tile is shown only while
 * MainWindowViewModel.IsSecretRevealed is true.
 */
using System.Windows;
using System.Windows.Controls;
using Obratia.Soa.Application.Pipeline.ViewModel;
using Primitives = System.Windows.Controls.Primitives;

namespace Obratia.Soa.Application.Pipeline.View
{
    /// <summary>
    /// Interaction logic for TaskSelectionDocumentView.xaml
    /// </summary>
    public partial class TaskSelectionDocumentView
    {
        public TaskSelectionDocumentView()
        {
            InitializeComponent();

            // These string overloads bind against the inherited DataContext, so the commands
            // resolve only once a context exposing MainWindowViewModel is set.
            Schedule.SetBinding(Primitives.ButtonBase.CommandProperty, "MainWindowViewModel.NewScheduleDocumentCommand");
            Log.SetBinding(Primitives.ButtonBase.CommandProperty, "MainWindowViewModel.NewLogDocumentCommand");
            Trigger.SetBinding(Primitives.ButtonBase.CommandProperty, "MainWindowViewModel.NewTriggerDocumentCommand");
            Print.SetBinding(Primitives.ButtonBase.CommandProperty, "MainWindowViewModel.NewPrintDocumentCommand");
            ControlledPlayout.SetBinding(Primitives.ButtonBase.CommandProperty, "MainWindowViewModel.NewControlledPlayoutDocumentCommand");
            TestSet.SetBinding(Primitives.ButtonBase.CommandProperty, "MainWindowViewModel.NewTestSetDocumentCommand");

            // One binding instance serves all twelve text elements. Its source is this view, so
            // each element re-evaluates whenever the view's ActualWidth changes, and the width is
            // converted by a DoubleToVisibilityConverter built with 400.
            var binding = new System.Windows.Data.Binding {
                Source = this,
                Path = new System.Windows.PropertyPath(FrameworkElement.ActualWidthProperty),
                Converter = new DoubleToVisibilityConverter(400),
            };
            ScheduleDescription.SetBinding(UIElement.VisibilityProperty, binding);
            ScheduleTitle.SetBinding(UIElement.VisibilityProperty, binding);
            LogDescription.SetBinding(UIElement.VisibilityProperty, binding);
            LogTitle.SetBinding(UIElement.VisibilityProperty, binding);
            TriggerDescription.SetBinding(UIElement.VisibilityProperty, binding);
            TriggerTitle.SetBinding(UIElement.VisibilityProperty, binding);
            PrintDescription.SetBinding(UIElement.VisibilityProperty, binding);
            PrintTitle.SetBinding(UIElement.VisibilityProperty, binding);
            ControlledPlayoutDescription.SetBinding(UIElement.VisibilityProperty, binding);
            ControlledPlayoutTitle.SetBinding(UIElement.VisibilityProperty, binding);
            TestSetDescription.SetBinding(UIElement.VisibilityProperty, binding);
            TestSetTitle.SetBinding(UIElement.VisibilityProperty, binding);
            // The standard BooleanToVisibilityConverter maps true to Visible and false to
            // Collapsed, so the TestSet button takes no layout space while the flag is false.
            TestSet.SetBinding(
                UIElement.VisibilityProperty,
                new System.Windows.Data.Binding("MainWindowViewModel.IsSecretRevealed")
                {
                    Converter = new System.Windows.Controls.BooleanToVisibilityConverter()
                }
            );

        }
    }
}
