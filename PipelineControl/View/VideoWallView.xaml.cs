namespace Obratia.Soa.Application.Pipeline.View
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using Decorators;
    using Model;
    using Properties;
    using ViewModel;
    using Microsoft.Win32;
    using System.Globalization;
    using System.Windows.Data;
    using System;

    /// <summary>
    /// Interaction logic for VideoWallView.xaml
    /// </summary>
    public partial class VideoWallView : DocumentView
    {
        /// <summary>
        /// Handler for the remove from wall requests of the items
        /// </summary>
        private readonly RemoveFromWallEventHandler removeWallItemHandler;

        /// <summary>
        /// Handler for the update document requests of the missing items
        /// </summary>
        private readonly UpdateVideoItemDocumentHandler updateWallItemDocumentHandler;

        /// <summary>
        /// Owner window used for the message boxes
        /// </summary>
        public new Window Tag;

        /// <summary>
        /// Constructor
        /// </summary>
        public VideoWallView()
        {
            InitializeComponent();
            SetBinding(Window.TitleProperty, new Binding("Title"));
            VideoHeight.SetBinding(RangeBase.ValueProperty, new Binding("VideoHeight"));
            VideoList.ItemTemplateSelector = new VideoWallItemViewSelector();
            VideoList.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("VideoWallItemCollectionView"));

            // Setup recent menu
            Open.SetBinding(MenuItem.CommandProperty, new Binding("OpenCommand"));
            Recent.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("RecentDocuments"));
            Recent.ItemContainerGenerator.StatusChanged += OnRecentItemContainerGeneratorStatusChanged;

            // Setup Save button
            SaveButton.Items.MoveCurrentTo(Save);
            Save.SetBinding(MenuItem.CommandProperty, new Binding("SaveCommand"));
            SaveAs.SetBinding(MenuItem.CommandProperty, new Binding("SaveAsCommand"));

            ManualStart.SetBinding(ButtonBase.CommandProperty, new Binding("ManualStartCommand"));
            ManualStop.SetBinding(ButtonBase.CommandProperty, new Binding("ManualStopCommand"));

            // Setup drag and drop decorator
            DragDecorator.ItemType = typeof(VideoWallItemViewModel);
            DragDecorator.MoveItemRequested += OnDragDecoratorMoveItemRequested;

            // Setup auto activation checkbox binding
            AutoActivate.SetBinding(ToggleButton.IsCheckedProperty, new Binding("AutoActivate"));

            // Setup drop decorator
            DropDecorator.ItemType = typeof(DocumentModel);
            DropDecorator.AutomaticDropEnabled = false;
            DropDecorator.CanDropDataDelegate = OnDropDecoratorCanDropData;
            DropDecorator.ConvertDataObjectDelegate = OnDropDecoratorConvertDataObject;
            DropDecorator.DropRequested += OnDropDecoratorDropRequested;

            // Hook to close request from the vieew
            removeWallItemHandler = new RemoveFromWallEventHandler(OnRemoveVideoFromWall);
            AddHandler(VideoWallItemView.RemoveFromWallEvent, removeWallItemHandler);

            // Hook the update document request from the view
            updateWallItemDocumentHandler = new UpdateVideoItemDocumentHandler(OnUpdateVideoItemDocument);
            AddHandler(VideoWallitemMissingView.UpdateVideoItemDocumentEvent, updateWallItemDocumentHandler);

            UsageText.Text = Properties.Resources.VideoWallUsageText;
            var converter = new CountToVisibilityConverter();
            // The usage hint shows only while the wall is empty: the converter maps a count of 0
            // to Visible and any positive count to Hidden, so the hint keeps its layout space.
            var binding = new Binding("VideoWallItemCollectionView.Count") { Mode = BindingMode.OneWay, Converter = converter};
            UsageSection.SetBinding(VisibilityProperty, binding);

            Loaded += OnLoaded;
            Unloaded += VideoWallView_Unloaded;
        }

        /// <summary>
        /// Maps an item count to Visibility for the usage hint; one way only, so ConvertBack
        /// throws.
        /// </summary>
        private class CountToVisibilityConverter :  IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                var visibility = Visibility.Visible;
                // Assumes the bound value is an int; a null or other type here throws instead of
                // falling back.
                var count = (int)value;

                if (count > 0)
                {
                    visibility = Visibility.Hidden;
                }
                return visibility;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Select the template for a video wall item, depending on whether its document is missing
        /// </summary>
        private class VideoWallItemViewSelector : DataTemplateSelector
        {
            /// <summary>
            /// Items whose document model is a NullDocumentModel get the missing-item template,
            /// which offers to replace the document; all others get the normal item template.
            /// </summary>
            public override DataTemplate SelectTemplate(object item, DependencyObject container)
            {
                DataTemplate template = BaseView.GetDataTemplate(typeof(VideoWallItemView), typeof(VideoWallItemViewModel));
                var videoItem = item as VideoWallItemViewModel;
                // The cast with as yields null for any item that is not a VideoWallItemViewModel,
                // and the next member access then throws.
                if (videoItem.DocumentModel is NullDocumentModel)
                {
                    template = BaseView.GetDataTemplate(typeof(VideoWallitemMissingView), typeof(VideoWallItemViewModel));
                }
                return template;
            }
        }

        /// <summary>
        /// Handle loaded event
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event args</param>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Unhooked at once so the view model handlers and input bindings are attached only on
            // the first load, even if the view is loaded again.
            Loaded -= OnLoaded;

            var viewModel = DataContext as VideoWallViewModel;

            if (viewModel != null)
            {
                // Hook to the relevant view models requests
                viewModel.RequestShowOpenFileDialog += OnRequestShowOpenFileDialog;
                viewModel.RequestShowSaveDialog += OnRequestShowSaveDialog;
                viewModel.RequestDiscardUnsavedChanges += OnRequestDiscardUnsavedChanges;
                viewModel.DocumentsMustBeSaved += OnDocumentsMustBeSaved;
                viewModel.OpenVideoWallFailed += OnOpenVideoWallFailed;
                viewModel.AddVideoWallItemFailed += OnAddVideoWallItemFailed;

                // Attach view model shortcut keys at the view instead of application level.
                InputBindings.AddRange(viewModel.InputBindings);

                // Attach view model command bindings to their route commands at the view
                CommandBindings.AddRange(viewModel.CommandBindings);
            }

            // Bound after the view model is hooked up, unlike the other bindings set in the
            // constructor.
            AllActivated.SetBinding(ToggleButton.IsCheckedProperty, new Binding("ActivateAll"));
        }

        /// <summary>
        /// Handle status changed for recent menu container generator
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event args</param>
        private void OnRecentItemContainerGeneratorStatusChanged(object sender, System.EventArgs e)
        {
            ItemContainerGenerator generator = Recent.ItemContainerGenerator;
            // Containers exist only once generation has finished; before that ContainerFromItem
            // returns null.
            if (generator.Status == GeneratorStatus.ContainersGenerated)
            {
                foreach (object recentItem in Recent.Items)
                {
                    var menuItem = generator.ContainerFromItem(recentItem) as MenuItem;
                    // Status changes repeatedly as the recent list changes, so containers that
                    // already carry a command binding are skipped to avoid binding them twice.
                    if (menuItem.GetBindingExpression(MenuItem.CommandProperty) == null)
                    {
                        var binding = new Binding("OpenCommand");
                        // The source is the view's DataContext at this moment; the binding does
                        // not follow later DataContext changes.
                        binding.Source = DataContext;
                        menuItem.SetBinding(MenuItem.CommandProperty, binding);

                        var stringOverride = new Binding();
                        stringOverride.Source = recentItem as string;
                        menuItem.SetBinding(MenuItem.CommandParameterProperty, stringOverride);

                        // This binding replaces the string binding set just above on the same
                        // property, so the raw recent item ends up as the OpenCommand parameter.
                        var parameter = new Binding();
                        parameter.Source = recentItem;
                        menuItem.SetBinding(MenuItem.CommandParameterProperty, parameter);
                    }
                }
            }
        }

        /// <summary>
        /// Handle request discard unsaved videowall changes
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event Args</param>
        private void OnRequestDiscardUnsavedChanges(object sender, YesNoArgs e)
        {
            MessageBoxResult result = Obratia.Soa.Application.Pipeline.Controls.MessageBox.Show(Tag, Properties.Resources.DiscardUnsavedVideoWallChangesMessage, Properties.Resources.DiscardUnsavedVideoWallChangesCaption, MessageBoxButton.YesNo, MessageBoxImage.Question);
            e.Yes = result == MessageBoxResult.Yes;
        }

        /// <summary>
        /// Show the open file dialog
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event args</param>
        private void OnRequestShowOpenFileDialog(object sender, FileDialogArgs e)
        {
            var openFileDialog = new OpenFileDialog()
            {
                CheckFileExists = true,
                CheckPathExists = true,
                Multiselect = false,
                InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal),
                Filter = e.Filter
            };
            var result = openFileDialog.ShowDialog();
            // An empty path tells the view model that the user cancelled.
            e.FilePathToChosen = result == true ? openFileDialog.FileName : string.Empty;
        }

        /// <summary>
        /// Show the save file dialog
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event args</param>
        private void OnRequestShowSaveDialog(object sender, FileDialogArgs e)
        {
            var saveFileDialog = new SaveFileDialog()
            {
                AddExtension = e.AddExtension,
                DefaultExt = e.DefaultExt,
                Filter = e.Filter
            };
            // On cancel FilePathToChosen is left as the caller set it.
            if (saveFileDialog.ShowDialog() == true)
            {
                e.FilePathToChosen = saveFileDialog.FileName;
            }
        }

        /// <summary>
        /// Notify the user that opening the video wall has failed
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event args</param>
        private void OnOpenVideoWallFailed(object sender, Obratia.Soa.Pipeline.ErrorEventArgs e)
        {
            var message = new System.Text.StringBuilder();
            message.AppendLine(Properties.Resources.OpenVideoWallFailedBaseMessage);
            message.AppendLine(e.Error.Message);

            Obratia.Soa.Application.Pipeline.Controls.MessageBox.Show(Tag, message.ToString(), Properties.Resources.OpenVideoWallFailedCaption, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        /// <summary>
        /// Notify the user that adding a video wall item to the video wall has failed
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event args</param>
        private void OnAddVideoWallItemFailed(object sender, Obratia.Soa.Pipeline.ErrorEventArgs e)
        {
            Obratia.Soa.Application.Pipeline.Controls.MessageBox.Show(Tag, e.Error.Message, Properties.Resources.AddVideoWallItemFailedCaption, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        /// <summary>
        /// Notify the user that documents must be saved before the videowall can be saved
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event args</param>
        private void OnDocumentsMustBeSaved(object sender, System.EventArgs e)
        {
            Obratia.Soa.Application.Pipeline.Controls.MessageBox.Show(Tag, Properties.Resources.VideoWallDocumentsMustBeSavedMessage, Properties.Resources.VideoWallDocumentsMustBeSavedCaption, MessageBoxButton.OK, MessageBoxImage.Exclamation);
        }

        /// <summary>
        /// Unhook from the view model request delegates
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event args</param>
        private void VideoWallView_Unloaded(object sender, RoutedEventArgs e)
        {
            // Remove input bindings
            InputBindings.Clear();

            RemoveHandler(VideoWallItemView.RemoveFromWallEvent, removeWallItemHandler);
            RemoveHandler(VideoWallitemMissingView.UpdateVideoItemDocumentEvent, updateWallItemDocumentHandler);

            var viewModel = DataContext as VideoWallViewModel;
            // Unlike OnLoaded, this does not check for a null view model, so an unload without a
            // VideoWallViewModel as DataContext throws here.
            viewModel.RequestShowSaveDialog -= OnRequestShowSaveDialog;
            viewModel.DocumentsMustBeSaved -= OnDocumentsMustBeSaved;
            viewModel.RequestDiscardUnsavedChanges -= OnRequestDiscardUnsavedChanges;
            viewModel.OpenVideoWallFailed -= OnOpenVideoWallFailed;
            viewModel.AddVideoWallItemFailed -= OnAddVideoWallItemFailed;

            // Closed is called on every unload, so the view model is told each time the view
            // leaves the tree.
            viewModel.Closed();
        }

        /// <summary>
        /// Check whether the dragged data can be dropped on the wall
        /// </summary>
        /// <param name="data">dragged data</param>
        /// <returns>true if the data can be dropped</returns>
        private bool OnDropDecoratorCanDropData(IDataObject data)
        {
            var canDrop = false;
            var viewModel = DataContext as VideoWallViewModel;
            if (viewModel != null)
            {
                canDrop = viewModel.CanDropData(data);
            }
            return canDrop;
        }

        /// <summary>
        /// Convert the dropped data to the requested type
        /// </summary>
        /// <param name="dataToConvert">dropped data</param>
        /// <param name="conversionType">requested type</param>
        /// <returns>converted object</returns>
        private object OnDropDecoratorConvertDataObject(IDataObject dataToConvert, System.Type conversionType)
        {
            object convertedObject = null;
            var viewModel = DataContext as VideoWallViewModel;
            if (viewModel != null)
            {
                convertedObject = viewModel.ConvertDataObject(dataToConvert, conversionType);
            }
            return convertedObject;
        }

        /// <summary>
        /// Handle the drop requested event from the drop decorator
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="args">event args</param>
        private void OnDropDecoratorDropRequested(object sender, DropRequestedEventArgs args)
        {
            var viewModel = DataContext as VideoWallViewModel;
            if (viewModel != null)
            {
                viewModel.AddVideoWallItem(args);
            }
        }

        /// <summary>
        /// Handle the move requested event
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="args">event args</param>
        private void OnDragDecoratorMoveItemRequested(object sender, MoveItemEventArgs args)
        {
            var viewModel = DataContext as VideoWallViewModel;
            if (viewModel != null)
            {
                viewModel.MoveVideoWallItem(args);
            }
        }

        /// <summary>
        /// Remove the associated video item from the wall
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="args">event args</param>
        private void OnRemoveVideoFromWall(object sender, RemoveFromWallArgs args)
        {
            // Only removals raised by a VideoWallItemView are handled; other sources let the event
            // continue.
            var videoItemView = args.OriginalSource as VideoWallItemView;
            if (videoItemView != null)
            {
                var videoItem = videoItemView.DataContext as VideoWallItemViewModel;
                var viewModel = DataContext as VideoWallViewModel;
                if (viewModel != null)
                {
                    viewModel.RemoveVideoItemCommand.Execute(videoItem);
                    // Marking the routed event handled stops it from bubbling further once the
                    // item is removed.
                    args.Handled = true;
                }
            }
        }

        /// <summary>
        /// Update the document of the associated video item
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="args">event args</param>
        private void OnUpdateVideoItemDocument(object sender, UpdateVideoItemDocumentArgs args)
        {
            var viewModel = DataContext as VideoWallViewModel;
            if (viewModel != null)
            {
                viewModel.UpdateVideoItemDocument(args.VideoItem, args.FilePath);
                // Handled only when a view model is present, so otherwise the request keeps
                // bubbling.
                args.Handled = true;
            }
        }

        /// <summary>
        /// Handle a dialog request
        /// </summary>
        protected override bool OnDisplayDialog(object sender, object info)
        {
            base.OnDisplayDialog(sender, info);

            // Only deactivation requests are answered here; any other info returns false so the
            // caller can treat the dialog as not shown.
            var requestInfo = info as RequestDeactivationArg;
            if (requestInfo != null)
            {
                var result = Obratia.Soa.Application.Pipeline.Controls.MessageBox.Show(Tag, Properties.Resources.ClipCapturingMessage, Properties.Resources.ClipCapturingCaption, MessageBoxButton.YesNo, MessageBoxImage.Error);
                // The switch is set to its indeterminate state whatever the user answers.
                AllActivated.IsChecked = null;
                // Yes forces deactivation even though clips are still capturing.
                requestInfo.ForceDeactivation = result == MessageBoxResult.Yes;

                return true;
            }
            return false;
        }
    }
}
