using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Obratia.Soa.Pipeline;
using Obratia.Soa.Application.Pipeline.ViewModel;

using C = Obratia.Soa.Application.Pipeline.Properties.Resources;

namespace Obratia.Soa.Application.Pipeline.View
{
    /// <summary>
    /// The Log document (LogDocumentViewModel): the working clip being logged or edited (general
    /// fields and metadata labels), its mark-in thumbnail, the tapes of the logged clips and the
    /// clip list, which the selected tape filters.
    /// </summary>
    public partial class LogDocumentView
    {
        /// <summary>
        /// The first tab is the document itself (its general fields), the others are the working
        /// clip's labels.
        /// </summary>
        private class WorkingClipSelector : DataTemplateSelector
        {
            public override DataTemplate SelectTemplate(object item, DependencyObject container)
            {
                return item is LogDocumentViewModel
                    ? GetDataTemplate(typeof(LogDocumentGeneralView), typeof(LogDocumentViewModel))
                    : GetDataTemplate(typeof(MetadataLabelView), typeof(Obratia.Soa.Vocabulary.Label));
            }
        }

        public LogDocumentView()
        {
            InitializeComponent();

            Activated.SetBinding(ToggleButton.IsCheckedProperty, new Binding("Activated"));
            ClearAllClips.SetBinding(ButtonBase.CommandProperty, new Binding("ClearAllClipsCommand"));
            CloseDocument.SetBinding(ButtonBase.CommandProperty, new Binding("CloseCommand"));
            CloseDocument.ToolTip = C.CloseTabToolTip;

            Tapes.ItemTemplate = GetHierarchicalDataTemplate(typeof(TapeView), typeof(TapeViewModel), new Binding("Children"), 1);
            Tapes.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("Tapes"));
            Tapes.SelectedItemChanged += OnTapesSelectedItemChanged;

            MarkInImage.SetBinding(Image.SourceProperty, new Binding("MarkInImageSource"));
            MarkInImage.SetBinding(HeightProperty, new Binding("MarkInImageSourceHeight"));
            MarkInImage.SetBinding(WidthProperty, new Binding("MarkInImageSourceWidth"));
            RefreshImage.SetBinding(ButtonBase.CommandProperty, new Binding("RefreshImageCommand"));
            RefreshImage.ToolTip = C.RefreshPreviewThumbnailToolTip;
            ClearImage.SetBinding(ButtonBase.CommandProperty, new Binding("ClearImageCommand"));
            ClearImage.ToolTip = C.ClearPreviewThumbnailToolTip;

            WorkingClipAndLabels.DisplayMemberPath = "Name";
            WorkingClipAndLabels.ContentTemplateSelector = new WorkingClipSelector();
            WorkingClipAndLabels.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("WorkingClipAndLabels"));

            // Log adds a new clip; OK and Cancel end the edit of a logged clip.
            Log.SetBinding(ButtonBase.CommandProperty, new Binding("LogCommand"));
            Log.SetBinding(VisibilityProperty, new Binding("EditMode") { Converter = new BoolToInvisibilityConverter() });
            EditOK.SetBinding(ButtonBase.CommandProperty, new Binding("EditOKCommand"));
            EditOK.SetBinding(VisibilityProperty, new Binding("EditMode") { Converter = new BooleanToVisibilityConverter() });
            EditCancel.SetBinding(ButtonBase.CommandProperty, new Binding("EditCancelCommand"));
            EditCancel.SetBinding(VisibilityProperty, new Binding("EditMode") { Converter = new BooleanToVisibilityConverter() });

            LogClips.ContentTemplate = GetDataTemplate(typeof(ClipsView), typeof(LogClipsViewModel));
            LogClips.SetBinding(ContentProperty, new Binding("ClipsViewModel"));
        }

        private void OnTapesSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            var viewModel = DataContext as LogDocumentViewModel;
            var tape = e.NewValue as TapeViewModel;
            if (viewModel != null && tape != null)
            {
                viewModel.TapeSelected(tape);
            }
        }

        /// <summary>
        /// Answers the document's and the log engine's questions: edit a logged clip, stop
        /// capturing, clear unwritten clips, the tape to insert, manual deck control, and the deck's
        /// alerts and failures.
        /// </summary>
        protected override bool OnDisplayDialog(object sender, object info)
        {
            base.OnDisplayDialog(sender, info);

            Window owner = System.Windows.Application.Current.MainWindow;

            if (info is EditClipArgs)
            {
                // The working clip becomes a copy of the clip to edit until OK or Cancel.
                (DataContext as LogDocumentViewModel).WorkingClip = (info as EditClipArgs).ClipToEdit.Clip;
            }
            else if (info is RequestDeactivationArg)
            {
                MessageBoxResult result = Controls.MessageBox.Show(owner, C.ClipCapturingMessage, C.ClipCapturingCaption, MessageBoxButton.YesNo, MessageBoxImage.Error);
                Activated.IsChecked = null;
                (info as RequestDeactivationArg).ForceDeactivation = result == MessageBoxResult.Yes;
            }
            else if (info is ClearUnwrittenClipsArgs)
            {
                MessageBoxResult result = Controls.MessageBox.Show(owner, C.ClearUnwrittenClipsMessage, C.ClearUnwrittenClipsCaption, MessageBoxButton.YesNo, MessageBoxImage.Warning);
                (info as ClearUnwrittenClipsArgs).ClearClips = result == MessageBoxResult.Yes;
            }
            else if (info is DeviceTapeNameEventArgs)
            {
                // The engine asks again until the tape is accepted or rejected (skipped).
                var args = info as DeviceTapeNameEventArgs;
                MessageBoxResult result = Controls.MessageBox.Show(owner, string.Format(C.InsertTapeMessageFormat, args.Name), C.InsertTapeCaption, MessageBoxButton.OKCancel, MessageBoxImage.Question);
                args.Accepted = result == MessageBoxResult.OK;
                args.Rejected = !args.Accepted;
            }
            else if (info is DeviceManualAlertEventArgs)
            {
                MessageBoxResult result = Controls.MessageBox.Show(owner, C.DeviceManualMessage, C.DeviceManualCaption, MessageBoxButton.YesNo, MessageBoxImage.Question);
                (info as DeviceManualAlertEventArgs).Manual = result == MessageBoxResult.Yes;
            }
            else if (info is DeviceAlertEventArgs || info is DeviceFailureEventArgs)
            {
                // Device<Alert>Message/Caption, and Device<Failure>Message/Caption (a local failure
                // is DeviceLocalFailure, apart from the local alert).
                var failure = info as DeviceFailureEventArgs;
                string name = "Device" + (failure == null ? (info as DeviceAlertEventArgs).Alert.ToString()
                                                          : failure.Failure == DeviceFailure.Local ? "LocalFailure" : failure.Failure.ToString());
                Controls.MessageBox.Show(owner, C.ResourceManager.GetString(name + "Message", C.Culture), C.ResourceManager.GetString(name + "Caption", C.Culture), MessageBoxButton.OK, MessageBoxImage.Error);
            }

            return true;
        }
    }
}
