/*
 * Builds a filterable, sortable clip list in code. The item source, thumbnail size and active
 * filter are bound to the DataContext, and each grid column gets a binding or a factory-built cell
 * template. When the container generator finishes, each row without a menu gets a context menu
 * bound to that row's commands. On that first pass the active filter is applied and the
 * ClipsViewModel is refreshed. The filter and the header sorting both act on the default
 * collection view of the bound source.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Obratia.Soa.Application.Pipeline.ViewModel;
using Obratia.Soa.Pipeline;
using Obratia.Soa.Application.Pipeline.Controls;
using Obratia.Soa.Media;
using System.ComponentModel.Composition;

namespace Obratia.Soa.Application.Pipeline.View
{
    public partial class TabularClipsView:BaseClipsView
    {
        public TabularClipsView()
        {
            InitializeComponent();
            ClipList.SetBinding(ListView.ItemsSourceProperty, new Binding("ClipViewModelCollectionView"));
            // The slider binding is TwoWay, so moving the slider writes the height back to the
            // view model. The thumbnail cells bind to that same property.
            ThumbnailHeight.SetBinding(Slider.ValueProperty, new Binding("TabularThumbnailImageSourceHeight") { Mode = BindingMode.TwoWay });
            ActiveFilter.SetBinding(CheckBox.IsCheckedProperty, new Binding("ActiveFilter"));

            // Each thumbnail cell is an Image sized by the row's bound height and width.
            // Stretch.Fill fills that box without keeping the source aspect ratio.
            FrameworkElementFactory image = new FrameworkElementFactory(typeof(Image));
            image.SetValue(Image.StretchProperty, Stretch.Fill); 
            image.SetBinding(Image.SourceProperty, new Binding("ThumbnailImageSource"));
            image.SetBinding(Image.HeightProperty, new Binding("TabularThumbnailImageSourceHeight"));
            image.SetBinding(Image.WidthProperty, new Binding("TabularThumbnailImageSourceWidth"));
            ThumbnailColumn.CellTemplate = new DataTemplate() { VisualTree = image };

            // The name cell is a ContentControl that shows Title through the template BaseView
            // returns for ClipTitleView and ClipTitleViewModel.
            FrameworkElementFactory name = new FrameworkElementFactory(typeof(ContentControl));
            name.SetBinding(ContentControl.ContentProperty, new Binding("Title"));
            name.SetValue(ContentControl.ContentTemplateProperty, 
                BaseView.GetDataTemplate(typeof(ClipTitleView), typeof(Obratia.Soa.Application.Pipeline.ViewModel.ClipTitleViewModel)));
            NameColumn.CellTemplate = new DataTemplate() { VisualTree = name };
            PathColumn.DisplayMemberBinding = new Binding("Clip.Path");
            StartColumn.DisplayMemberBinding = new Binding("StartTime");
            EndColumn.DisplayMemberBinding = new Binding("EndTime");
            StateColumn.DisplayMemberBinding = new Binding("ClipState");
            ReceivedColumn.DisplayMemberBinding = new Binding("Clip.ReceiverProgress");
            WrittenColumn.DisplayMemberBinding = new Binding("Clip.WriterProgress");
            CreatedColumn.DisplayMemberBinding = new Binding("Clip.CreationDateTime");
            // The play column puts two buttons, each 18 units high, side by side. They are bound
            // to the row's PlayCommand and StopCommand.
            FrameworkElementFactory sp = new FrameworkElementFactory(typeof(StackPanel));
            sp.SetValue(StackPanel.OrientationProperty, System.Windows.Controls.Orientation.Horizontal);

            FrameworkElementFactory bp = new FrameworkElementFactory(typeof(Button));
            bp.SetValue(Button.HeightProperty, 18.0);
            bp.SetBinding(Button.CommandProperty, new Binding("PlayCommand"));
            bp.SetValue(Button.ContentProperty, "Review");
            FrameworkElementFactory bs = new FrameworkElementFactory(typeof(Button));
            bs.SetValue(Button.HeightProperty, 18.0);
            bs.SetBinding(Button.CommandProperty, new Binding("StopCommand"));
            bs.SetValue(Button.ContentProperty, "Stop");

            sp.AppendChild(bp);
            sp.AppendChild(bs);

            PlayColumn.CellTemplate = new DataTemplate() { VisualTree = sp };

            // Selection is bound to SelectedClipViewModel. Together with the SelectionChanged
            // handler, a selection set from the view model also scrolls into view.
            ClipList.SetBinding(System.Windows.Controls.Primitives.Selector.SelectedItemProperty, new Binding("SelectedClipViewModel"));
            ActiveFilter.Click += ActiveFilter_Click;
            ClipList.SelectionChanged += ClipList_SelectionChanged;
            // Rows have no ListViewItem containers until generation completes, so their context
            // menus can only be attached from this status handler.
            ClipList.ItemContainerGenerator.StatusChanged += OnClipListItemStatusChanged;
        }

        /// <summary>
        /// Runs on every generator status change but acts only once containers are generated. Items
        /// generated in later passes get their menus on those passes.
        /// </summary>
        void OnClipListItemStatusChanged(object sender, EventArgs e)
        {
            ItemContainerGenerator g = ClipList.ItemContainerGenerator;
            if (g.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
            {
                foreach (var vm in ClipList.Items)
                {
                    // ContainerFromItem returns null for items that have no generated container,
                    // and such rows are skipped. The ContextMenu null check keeps a row from
                    // getting a second menu on later passes.
                    var lvItem = g.ContainerFromItem(vm) as ListViewItem;
                    if (lvItem != null && lvItem.ContextMenu == null)
                    {
                        MenuItem clearOperationMenu = new MenuItem() { Header = "Clear" };
                        clearOperationMenu.SetBinding(MenuItem.CommandProperty, new Binding("DeleteClipCommand"));
                        MenuItem editOperationMenu = new MenuItem() { Header = "Edit" };
                        editOperationMenu.SetBinding(MenuItem.CommandProperty, new Binding("EditClipCommand"));
                        MenuItem showInExplorerOperationMenu = new MenuItem() { Header = "Show in Explorer" };
                        showInExplorerOperationMenu.SetBinding(MenuItem.CommandProperty, new Binding("ShowClipCommand"));
                        MenuItem reCaptureClipOperationMenu = new MenuItem() { Header = "Recapture" };
                        reCaptureClipOperationMenu.SetBinding(MenuItem.CommandProperty, new Binding("RecaptureClipCommand"));

                        var menu = new ContextMenu();
                        // A ContextMenu opens in its own popup outside the row's visual tree and
                        // does not inherit the row's DataContext. Setting it here lets the four
                        // command bindings resolve against the clip view model.
                        menu.DataContext = lvItem.DataContext;
                        menu.Items.Add(clearOperationMenu);
                        menu.Items.Add(editOperationMenu);
                        menu.Items.Add(showInExplorerOperationMenu);
                        menu.Items.Add(reCaptureClipOperationMenu);

                        lvItem.ContextMenu = menu;
                    }
                }

                // Only on the first completed generation: the filter is applied to match the
                // checkbox's initial state, then the view model is refreshed.
                if (!initialized)
                {
                    ActiveFilter_Click(null, null);
                    initialized = true;
                    var viewModel = DataContext as ClipsViewModel;
                    viewModel.Refresh();
                }
            }
        }

        void ClipList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ClipList.ScrollIntoView(ClipList.SelectedItem);
        }

        /// <summary>
        /// Set after the first generated-containers pass, so the one-time filter and refresh are
        /// not repeated.
        /// </summary>
        private bool initialized = false;
        /// <summary>
        /// Also called directly with null arguments; it reads only the checkbox state, never the
        /// sender or the event args.
        /// </summary>
        void ActiveFilter_Click(object sender, RoutedEventArgs e)
        {
            // When ItemsSource is already an ICollectionView, GetDefaultView returns that view
            // itself. When ItemsSource is unset, the result is null and the method does nothing.
            ICollectionView view = CollectionViewSource.GetDefaultView(ClipList.ItemsSource);

            if (view != null)
            {
                if (ActiveFilter.IsChecked.GetValueOrDefault())
                {
                    // Active means Waiting, Opening or Opened, as the trigger engine counts them;
                    // other states are hidden while the box is checked.
                    view.Filter = (o) => ((o as Obratia.Soa.Application.Pipeline.ViewModel.ClipViewModel).ClipState == 
                        ClipState.Waiting || (o as Obratia.Soa.Application.Pipeline.ViewModel.ClipViewModel).ClipState == 
                        ClipState.Opened || (o as Obratia.Soa.Application.Pipeline.ViewModel.ClipViewModel).ClipState == ClipState.Opening);
                }
                else
                {
                    // A null filter shows every clip again.
                    view.Filter = null;
                }
            }
        }

        /// <summary>
        /// Replaces any existing sort with one key, which may be a nested path such as
        /// "Clip.Title". Refresh then rebuilds the view with its current filter and the new order.
        /// </summary>
        private void Sort(string sortBy, ListSortDirection direction)
        {
            ICollectionView dataView = CollectionViewSource.GetDefaultView(ClipList.ItemsSource);

            dataView.SortDescriptions.Clear();
            SortDescription sd = new SortDescription(sortBy, direction);
            dataView.SortDescriptions.Add(sd);
            dataView.Refresh();
        }

        /// <summary>
        /// Each column header maps to a fixed property and direction. Clicking the same header
        /// again repeats that sort rather than toggling it. The Created column sorts newest first,
        /// while the thumbnail, received, written and play headers do nothing.
        /// </summary>
        void ClipList_Click(object sender, RoutedEventArgs e)
        {
            var viewModel = DataContext as ClipsViewModel;
            // Header clicks bubble up as routed events. Clicks that do not come from a
            // GridViewColumnHeader are ignored, as are all clicks when the DataContext is not a
            // ClipsViewModel.
            if (e.OriginalSource is GridViewColumnHeader && viewModel != null)
            {
                GridViewColumnHeader headerClicked = e.OriginalSource as GridViewColumnHeader;
                if (headerClicked.Column == StartColumn)
                {
                    Sort("StartTime", ListSortDirection.Ascending);
                }

                if (headerClicked.Column == EndColumn)
                {
                    Sort("EndTime", ListSortDirection.Ascending);
                }

                if (headerClicked.Column == NameColumn)
                {
                    Sort("Clip.Title", ListSortDirection.Ascending);
                }
                if (headerClicked.Column == PathColumn)
                {
                    Sort("Clip.Path", ListSortDirection.Ascending);
                }
                if (headerClicked.Column == StateColumn)
                {
                    Sort("ClipState", ListSortDirection.Ascending);

                }
                if (headerClicked.Column == CreatedColumn)
                {
                    Sort("Clip.CreationDateTime", ListSortDirection.Descending);
                }
            }
        }
    }
}
