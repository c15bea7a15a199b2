/*
 * Code-behind for the playout clip list: it binds checkboxes, buttons and the clip ListBox to
 * properties and commands of the DataContext view model, and routes drag, drop and double-click
 * events back to that view model. Drops are not applied automatically; the drop decorator asks
 * this view whether data is supported and how to convert it, and the view then runs the view
 * model's add command. An unsupported drop dims the list and shows an error adorner until the drop
 * finishes. The adorner is created once the control has loaded, so dimming and brightening depend
 * on that event having fired.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Obratia.Soa.Media;
using Obratia.Soa.Application.Pipeline.Decorators;
using Obratia.Soa.Application.Pipeline.Vocabulary;
using Obratia.Soa.Application.Pipeline.ViewModel;
using Obratia.Soa.Application.Pipeline.Controls;
using Obratia.Soa.Application.Pipeline.Properties;
using System.Windows.Media.Animation;
using System.Windows.Media;
using System.Windows.Data;
using System.Windows.Shapes;
using Microsoft.Win32;
using System.Windows.Documents;

namespace Obratia.Soa.Application.Pipeline.View
{
    public partial class ControlledPlayoutClipsView : BaseClipsView
    {
        #region Member Data: Private

        /// <summary>
        /// Overlay drawn over DragDecorator with the invalid-clip message; it stays null until
        /// OnLoaded runs.
        /// </summary>
        private ErrorMessageAdorner invalidClipAdorner;

        #endregion

        #region Construction

        public ControlledPlayoutClipsView()
        {
            InitializeComponent();

            // The handler detaches itself on its first run, so the adorner and the drop-enable
            // binding are created once even if the control loads again.
            Loaded += new RoutedEventHandler(OnLoaded);

            // PlayOutMode feeds two targets: a rectangle fill chosen by PlayOutModeFillConverter,
            // and a three-state checkbox where Loop is true, StopAfterLoop is null and Normal is
            // false.
            Binding playoutModeFillBinding = new Binding("PlayOutMode");
            playoutModeFillBinding.Converter = new PlayOutModeFillConverter();
            PlayOutModeFill.SetBinding(Rectangle.FillProperty, playoutModeFillBinding);

            Binding playOutModeBinding = new Binding("PlayOutMode");
            // IsChecked binds two-way by default, so toggling the checkbox writes a PlayOutMode
            // back to the view model through the converter's ConvertBack.
            playOutModeBinding.Converter = new PlayOutModeConverter();
            PlayOutMode.SetBinding(CheckBox.IsCheckedProperty, playOutModeBinding);
            PlayOutMode.SetBinding(CheckBox.ToolTipProperty, new Binding("PlayOutModeToolTip"));

            StopAfterEachClip.SetBinding(CheckBox.IsCheckedProperty, new Binding("StopAfterEachClip"));
            StopAfterEachClip.SetBinding(CheckBox.ToolTipProperty, new Binding("StopAfterEachClipToolTip"));

            // The icon beside the checkbox switches brush when StopAfterEachClip is true.
            Binding stopAfterEachClipFillBinding = new Binding("StopAfterEachClip");
            stopAfterEachClipFillBinding.Converter = new StopAfterEachClipFillConverter();
            StopAfterEachClipFill.SetBinding(Rectangle.FillProperty, stopAfterEachClipFillBinding);

            // configure the various decorators and hook in to handlers
            DragDecorator.ItemType = typeof(ClipViewModel);
            // The decorator does not reorder the list itself; each requested move goes to the view
            // model's MoveClipCommand in OnMoveItemRequested.
            DragDecorator.MoveItemRequested += new MoveItemRequestedEventHandler(OnMoveItemRequested);

            DropDecorator.ItemType = typeof(ClipBase);
            // With automatic drop off, the decorator does not insert dropped data;
            // OnDropDecoratorDropRequested hands the request to the view model's AddClipCommand
            // instead.
            DropDecorator.AutomaticDropEnabled = false;
            // Both delegates defer to the view model; with no matching view model, nothing can be
            // dropped and conversion yields null.
            DropDecorator.CanDropDataDelegate = new CanDropDataHandler(OnCanAcceptDropData);
            DropDecorator.ConvertDataObjectDelegate = new ConvertDataObjectHandler(OnConvertDropData);

            DropDecorator.DropRequested += new DropRequestedEventHandler(OnDropDecoratorDropRequested);
            DropDecorator.DropObjectNotSupported += new RoutedEventHandler(OnDropDecoratorDropObjectNotSupported);
            DropDecorator.DropFinished += new RoutedEventHandler(OnDropDecoratorDropFinished);

            DataTemplate clipTemplate = BaseView.GetDataTemplate(typeof(ControlledPlayoutClipView), typeof(ClipViewModel));
            ControlledPlayoutClipsList.ItemTemplate = clipTemplate;

            // bind to the ViewModels data
            ControlledPlayoutClipsList.SetBinding(ListBox.ItemsSourceProperty, new Binding("ClipViewModelCollectionView"));
            // SelectedItem binds two-way by default, so setting SelectedClipViewModel in code, as
            // OnRequestDisableDragging does, also moves the ListBox selection.
            ControlledPlayoutClipsList.SetBinding(ListBox.SelectedItemProperty, new Binding("SelectedClipViewModel"));
            // Containers are recreated as items change, so double-click handlers are attached each
            // time generation completes rather than once here.
            ControlledPlayoutClipsList.ItemContainerGenerator.StatusChanged += new EventHandler(OnItemContainerGeneratorStatusChanged);

            AddClipCommand.ToolTip = Properties.Resources.AddClipToDocumentToolTip;
            AddClipCommand.SetBinding(Button.CommandProperty, new Binding("RequestAddClipCommand"));

            RemoveClipCommand.ToolTip = Properties.Resources.RemoveClipFromDocumentToolTip;
            RemoveClipCommand.SetBinding(Button.CommandProperty, new Binding("RemoveClipCommand"));

            Play.SetBinding(Button.CommandProperty, new Binding("PlayClipCommand"));
            Pause.SetBinding(Button.CommandProperty, new Binding("PauseClipCommand"));
            Stop.SetBinding(Button.CommandProperty, new Binding("StopClipCommand"));

            // Clip items raise these routed events; AddHandler lets this view catch them as they
            // pass through it, so a clip item can switch list dragging off and on.
            AddHandler(PrintClipView.PreviewRequestDisableDraggingEvent, new RoutedEventHandler(OnRequestDisableDragging));
            AddHandler(PrintClipView.PreviewRequestEnableDraggingEvent, new RoutedEventHandler(OnRequestEnableDragging));
        }

        #endregion

        #region Properties
        #region Overrides

        /// <summary>
        /// When the data context changes to a view model, add the view model's
        /// input gestures to our input bindings.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // Gestures of the previous view model are removed before those of the new one are
            // appended, so only the current model's gestures stay bound.
            if (e.Property.Name == DataContextProperty.Name)
            {
                // The old model comes from the event args because DataContext already holds the
                // new one here.
                ControlledPlayoutClipsViewModel oldViewModel = e.OldValue as ControlledPlayoutClipsViewModel;
                if (oldViewModel != null)
                {
                    foreach (System.Windows.Input.InputBinding binding in oldViewModel.InputGestures)
                    {
                        InputBindings.Remove(binding);
                    }
                }

                ControlledPlayoutClipsViewModel viewModel = DataContext as ControlledPlayoutClipsViewModel;
                if (viewModel != null)
                {
                    InputBindings.AddRange(viewModel.InputGestures);
                }
            }
        }

        protected override bool OnDisplayDialog(object sender, object info)
        {
            // Two dialog requests are handled here, a file pick for new clips and a notice that a
            // clip could not be added; any other info goes straight to the base class.
            RequestAddClipArgs args = info as RequestAddClipArgs;
            if (args != null)
            {
                // Several .mov or .mxf files can be chosen at once, starting in the folder the
                // view model supplies; paths that do not exist are refused by the dialog.
                OpenFileDialog dlg = new OpenFileDialog()
                {
                    CheckFileExists = true,
                    CheckPathExists = true,
                    Multiselect = true,
                    InitialDirectory = args.InitialFolder,
                    Filter = "Media Files|*.mov;*.mxf"
                };

                // ShowDialog returns a nullable bool and only true counts as confirmation, so on
                // cancel ClipPaths keeps whatever the view model set before.
                if (dlg.ShowDialog() == true)
                {
                    args.ClipPaths = dlg.FileNames;
                }
            }
            else if (info is CannotAddClipArgs)
            {
                Controls.MessageBox.Show(System.Windows.Application.Current.MainWindow, Properties.Resources.InvalidPrintClipError, Properties.Resources.CouldNotAddClipCaption, MessageBoxButton.OK, MessageBoxImage.Error);
            }

            // The base result is returned in every case, even after this view has shown its own
            // dialog.
            return base.OnDisplayDialog(sender, info);
        }

        #endregion

        #endregion

        #region Event Handlers

        void OnLoaded(object sender, RoutedEventArgs e)
        {
            // only need to do this once
            Loaded -= new RoutedEventHandler(OnLoaded);

            // The adorner finds DragDecorator's adorner layer when it is constructed, and that
            // lookup walks the visual tree, which is only attached once the control has loaded.
            invalidClipAdorner = new ErrorMessageAdorner(DragDecorator);
            invalidClipAdorner.ErrorMessage = Properties.Resources.InvalidPrintClipError;

            // bind the enable on the drop decorator to the viewModel
            DropDecorator.SetBinding(ItemsControlDropDecorator.DropEnabledProperty, new Binding("EnableControls"));
        }

        void OnRequestDisableDragging(object sender, RoutedEventArgs e)
        {
            ControlledPlayoutClipsViewModel viewModel = this.DataContext as ControlledPlayoutClipsViewModel;

            // Both dragging toggles do nothing while EnableControls is false.
            if (viewModel != null && viewModel.EnableControls == true)
            {
                UpdateDragEnabled(false);

                // The clip that asked for dragging to stop also becomes the selected clip, if it
                // is a PrintClipView whose DataContext is a ClipViewModel.
                PrintClipView clipView = e.OriginalSource as PrintClipView;
                if (clipView != null)
                {
                    ClipViewModel clipViewModel = clipView.DataContext as ClipViewModel;
                    if (clipViewModel != null)
                    {
                        viewModel.SelectedClipViewModel = clipViewModel;
                    }
                }
            }
        }
        void OnRequestEnableDragging(object sender, RoutedEventArgs e)
        {
            ControlledPlayoutClipsViewModel viewModel = this.DataContext as ControlledPlayoutClipsViewModel;

            if (viewModel != null && viewModel.EnableControls == true)
            {
                UpdateDragEnabled(true);
            }
        }

        void OnClipViewDoubleClick(object sender, RoutedEventArgs e)
        {
            // The clip to jump to is read from the list selection, not from the sender, which is
            // the item container.
            ClipViewModel clipViewModel = ControlledPlayoutClipsList.SelectedItem as ClipViewModel;
            ControlledPlayoutClipsViewModel viewModel = this.DataContext as ControlledPlayoutClipsViewModel;

            if (viewModel != null && clipViewModel != null)
            {
                viewModel.JumpToClip(clipViewModel);
            }
        }

        void OnDropDecoratorDropObjectNotSupported(object sender, RoutedEventArgs e)
        {
            // The list stays dimmed with the error shown until DropFinished calls
            // BrightenControlledPlayoutClips.
            DimControlledPlayoutClips();
        }

        void OnDropDecoratorDropRequested(object sender, DropRequestedEventArgs args)
        {
            ControlledPlayoutClipsViewModel viewModel = this.DataContext as ControlledPlayoutClipsViewModel;
            if (viewModel != null)
            {
                // The full drop arguments go to AddClipCommand, so the view model decides what is
                // added and where.
                viewModel.AddClipCommand.Execute(args);
            }
        }
        void OnDropDecoratorDropFinished(object sender, RoutedEventArgs e)
        {
            BrightenControlledPlayoutClips();
        }
        bool OnCanAcceptDropData(IDataObject data)
        {
            // Starts false so that, without a matching view model, every drop is refused.
            bool canDrop = false;
            ControlledPlayoutClipsViewModel viewModel = this.DataContext as ControlledPlayoutClipsViewModel;
            if (viewModel != null)
            {
                canDrop = viewModel.IsDataObjectSupported(data);
            }

            return canDrop;
        }
        object OnConvertDropData(IDataObject data, Type targetType)
        {
            Object convertedData = null;
            ControlledPlayoutClipsViewModel viewModel = this.DataContext as ControlledPlayoutClipsViewModel;
            if (viewModel != null)
            {
                convertedData = viewModel.ConvertDataObject(data, targetType);
            }

            return convertedData;
        }
        void OnItemContainerGeneratorStatusChanged(object sender, EventArgs e)
        {
            // when we finish generating new items, hook up a double click handler
            ItemContainerGenerator gen = ControlledPlayoutClipsList.ItemContainerGenerator;
            // Handlers are attached only after generation has finished, because before that the
            // containers may not exist.
            if (gen.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
            {
                foreach (Object item in ControlledPlayoutClipsList.Items)
                {
                    // An item with no realized container gives null here, and the type test below
                    // skips it.
                    UIElement container = gen.ContainerFromItem(item) as UIElement;

                    if (container is ContentControl)
                    {
                        ((ContentControl)container).MouseDoubleClick += new System.Windows.Input.MouseButtonEventHandler(OnClipViewDoubleClick);
                    }
                }
            }
        }

        void OnMoveItemRequested(object sender, MoveItemEventArgs args)
        {
            ControlledPlayoutClipsViewModel viewModel = this.DataContext as ControlledPlayoutClipsViewModel;
            if (viewModel != null)
            {
                viewModel.MoveClipCommand.Execute(args);
            }
        }
        #endregion

        /// <summary>
        /// hide the clips in the list to indicate they cannot accept an drop operation.
        /// </summary>
        private void DimControlledPlayoutClips()
        {
            // Opacity animates from its current value to 0.5 over 250 ms; dimming again while
            // already dimmed shows no visible change.
            DoubleAnimation animation = new DoubleAnimation(0.5, new Duration(TimeSpan.FromMilliseconds(250)));
            ControlledPlayoutClipsList.BeginAnimation(UIElement.OpacityProperty, animation);

            // Requires OnLoaded to have run, because invalidClipAdorner is created there.
            invalidClipAdorner.Show();
        }

        /// <summary>
        /// bring back the clips in the list to indicate they can accept an operation
        /// </summary>
        private void BrightenControlledPlayoutClips()
        {
            // Opacity returns to 1 over the same 250 ms, and the animation then holds it at 1.
            DoubleAnimation animation = new DoubleAnimation(1, new Duration(TimeSpan.FromMilliseconds(250)));
            ControlledPlayoutClipsList.BeginAnimation(UIElement.OpacityProperty, animation);

            // Hiding only takes the adorner out of its layer; the adorner and its message are kept
            // for the next Show.
            invalidClipAdorner.Hide();
        }


        /// <summary>
        /// Helper method to set the dragEnabled on the dragDecorator
        /// </summary>
        private void UpdateDragEnabled(bool enableDrag)
        {
            // Only dragging is switched here; dropping follows EnableControls through the binding
            // set in OnLoaded.
            DragDecorator.DragEnabled = enableDrag;
        }


        #region Nested Private Classes

        /// <summary>
        /// Implement a simple adorner to display an error message that the clip cannot be added to the list.
        /// </summary>
        private class ErrorMessageAdorner : Adorner
        {
            #region Member Data

            /// <summary>
            /// Layer found for the adorned element at construction; Show and Hide add this adorner
            /// to it and remove it again.
            /// </summary>
            AdornerLayer adornerLayer;
            String errorMessage = string.Empty;

            #endregion

            #region Construction

            /// <summary>
            /// Construct an Error adorner for a given element in the visual
            /// </summary>
            /// <param name="adornedElement"></param>
            public ErrorMessageAdorner(UIElement adornedElement)
                : base(adornedElement)
            {
                // when we create, set our layer to my adorner layer, but don't show
                // us yet.
                this.adornerLayer = AdornerLayer.GetAdornerLayer(adornedElement);
                // Not hit-testable, so the message overlay does not catch mouse input meant for
                // the list beneath.
                this.IsHitTestVisible = false;
            }

            #endregion

            #region Public Properties

            public String ErrorMessage
            {
                get { return this.errorMessage; }
                set
                {
                    // A null assignment is ignored, keeping the last message, so OnRender never
                    // gets a null string.
                    if (value != null)
                    {
                        this.errorMessage = value;
                    }
                }
            }

            #endregion

            #region Public Methods

            public void Show()
            {
                // remove, then add us again, then update so we render.
                adornerLayer.Remove(this);
                // Removing first keeps repeated Show calls from adding a second copy to the layer;
                // Update then makes the layer lay out and render it.
                adornerLayer.Add(this);
                adornerLayer.Update();
            }

            public void Hide()
            {
                adornerLayer.Remove(this);
            }

            #endregion

            #region Overrides

            /// <summary>
            /// Override Onrender to perform and drawing operations.
            /// </summary>
            /// <param name="dc"></param>
            protected override void OnRender(DrawingContext dc)
            {
                // setup our text formatting
                Typeface typeface = new Typeface("Arial");
                double fontSize = 32;
                // The text is 32 units high, orange and in Arial, formatted with the culture of
                // the adorner's dispatcher thread.
                FormattedText formattedText = new FormattedText(this.ErrorMessage, this.Dispatcher.Thread.CurrentCulture, FlowDirection.LeftToRight, typeface, fontSize, Brushes.Orange);

                // figure out our area we can render in
                Double height = this.AdornedElement.RenderSize.Height;
                Double width = this.AdornedElement.RenderSize.Width;

                // center the text
                formattedText.TextAlignment = TextAlignment.Center;
                formattedText.Trimming = TextTrimming.None;
                // Width and height limits equal the adorned element's render size, so the centred
                // text wraps to fit over it, and with no trimming any text beyond that height is
                // cut off without an ellipsis.
                formattedText.MaxTextWidth = width;
                formattedText.MaxTextHeight = height;

                // draw
                dc.DrawText(formattedText, new Point(0, 0));
            }

            #endregion

        }
        #endregion
    }
}
