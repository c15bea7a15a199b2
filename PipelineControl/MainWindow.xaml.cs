using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Obratia.Soa.Application.Pipeline.Decorators;
using Obratia.Soa.Application.Pipeline.View;
using Obratia.Soa.Application.Pipeline.ViewModel;

namespace Obratia.Soa.Application.Pipeline
{
    /// <summary>
    /// The program's window (DataContext MainWindowViewModel, set by App.OnStartup): the menu,
    /// the configuration banner, the document tabs and the monitors.
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Each document tab shows the view of its view model's type.
        /// </summary>
        private class DocumentSelector : DataTemplateSelector
        {
            public override DataTemplate SelectTemplate(object item, DependencyObject container)
            {
                if (item is TaskSelectionDocumentViewModel)
                    return GetDataTemplate(typeof(TaskSelectionDocumentView), typeof(TaskSelectionDocumentViewModel));
                if (item is ScheduleDocumentViewModel)
                    return GetDataTemplate(typeof(ScheduleDocumentView), typeof(ScheduleDocumentViewModel));
                if (item is LogDocumentViewModel)
                    return GetDataTemplate(typeof(LogDocumentView), typeof(LogDocumentViewModel));
                if (item is TriggerDocumentViewModel)
                    return GetDataTemplate(typeof(TriggerDocumentView), typeof(TriggerDocumentViewModel));
                if (item is PrintDocumentViewModel)
                    return GetDataTemplate(typeof(PrintDocumentView), typeof(PrintDocumentViewModel));
                if (item is ControlledPlayoutDocumentViewModel)
                    return GetDataTemplate(typeof(ControlledPlayoutDocumentView), typeof(ControlledPlayoutDocumentViewModel));
                if (item is TestSetDocumentViewModel)
                    return GetDataTemplate(typeof(TestSetDocumentView), typeof(TestSetDocumentViewModel));
                return null;
            }
        }

        public MainWindow()
        {
            InitializeComponent();

            SetBinding(TitleProperty, new Binding("WindowTitle"));

            Banner.SetBinding(DataContextProperty, new Binding("ConfigurationBannerViewModel"));
            VideoMonitor.SetBinding(DataContextProperty, new Binding("VideoMonitorViewModel"));
            AudioMonitor.SetBinding(DataContextProperty, new Binding("AudioMonitorViewModel"));
            EngineState.SetBinding(DataContextProperty, new Binding("EngineStateViewModel"));
            Status.SetBinding(DataContextProperty, new Binding("StatusViewModel"));
            DiagnosticMonitor.SetBinding(DataContextProperty, new Binding("DiagnosticMonitorViewModel"));
            TransmissionMonitor.SetBinding(DataContextProperty, new Binding("TransmissionMonitorViewModel"));

            // The tabs follow the current item of the documents' collection view, which is the
            // view model's CurrentDocumentViewModel.
            Documents.ItemTemplate = GetDataTemplate(typeof(DocumentTabHeaderView), typeof(DocumentViewModel));
            Documents.ContentTemplateSelector = new DocumentSelector();
            Documents.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("DocumentViewModels"));
            Documents.SelectionChanged += OnDocumentsSelectionChanged;

            // Tabs are reordered by dragging them.
            DocumentDragDecorator.ItemType = typeof(DocumentViewModel);
            DocumentDragDecorator.MoveItemRequested += OnMoveItemRequested;

            DataContextChanged += (sender, e) => UpdateInputBindings();
        }

        /// <summary>
        /// Builds a DataTemplate showing a view of the given type for a view model of the given
        /// type, as BaseView.GetDataTemplate does.
        /// </summary>
        public static DataTemplate GetDataTemplate(Type viewType, Type viewModelType)
        {
            return BaseView.GetDataTemplate(viewType, viewModelType);
        }

        private void OnMoveItemRequested(object sender, MoveItemEventArgs args)
        {
            var viewModel = DataContext as MainWindowViewModel;
            if (viewModel != null && viewModel.MoveDocumentCommand.CanExecute(args))
            {
                viewModel.MoveDocumentCommand.Execute(args);
            }
        }

        private void OnDocumentsSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only the tab control's own selection; selections in the documents bubble up too.
            if (e.OriginalSource == Documents)
            {
                UpdateInputBindings();
            }
        }

        /// <summary>
        /// The window's keys: the main window view model's, then the current document's.
        /// </summary>
        private void UpdateInputBindings()
        {
            InputBindings.Clear();

            var viewModel = DataContext as MainWindowViewModel;
            if (viewModel != null)
            {
                InputBindings.AddRange(viewModel.InputBindings);

                var document = Documents.SelectedItem as DocumentViewModel;
                if (document != null)
                {
                    InputBindings.AddRange(document.InputBindings);
                }
            }
        }

        /// <summary>
        /// Closing the window asks as the Exit command does: with an active document it stays
        /// open, with unsaved documents only after the user agrees.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            var viewModel = DataContext as MainWindowViewModel;
            if (viewModel != null && (viewModel.HasActiveDocuments || viewModel.HasDirtyDocuments))
            {
                e.Cancel = true;
                // The command closes the window again once answered, which can't happen while
                // this close is in progress.
                Dispatcher.BeginInvoke(new Action(() => viewModel.CloseCommand.Execute(null)));
            }

            base.OnClosing(e);
        }

        protected override void OnClosed(EventArgs e)
        {
            var viewModel = DataContext as MainWindowViewModel;
            if (viewModel != null)
            {
                viewModel.ShutdownEngines();
            }

            base.OnClosed(e);
        }
    }
}
