/*
 * Code-behind for a clip-info dialog window whose title, buttons and label list are bound to a
 * view model supplied as DataContext. The window closes itself when that view model raises
 * RequestClose. It keeps this link current by moving the subscription whenever DataContext
 * changes. The window's template supplies a title bar part, which drags the window, and a
 * close-button part, which closes it. A nested selector picks the view for each item according to
 * its type.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

using Obratia.Soa.Application.Pipeline.ViewModel;

namespace Obratia.Soa.Application.Pipeline.View
{
    /// <summary>
    /// Interaction logic for ScheduleClipInfoDialog.xaml
    /// </summary>
    public partial class ScheduleClipInfoDialog : Window
    {
        #region Construction.

        public ScheduleClipInfoDialog()
        {
            InitializeComponent();

            SetBinding(Window.TitleProperty, new Binding("Title"));

            Cancel.SetBinding(Button.CommandProperty, new Binding("CancelCommand"));
            OK.SetBinding(Button.CommandProperty, new Binding("SaveCommand"));

            // Items display their Name property, while the nested selector chooses the template
            // for the content shown for an item.
            Labels.DisplayMemberPath = "Name";
            Labels.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("MetadataLabels"));
            Labels.ContentTemplateSelector = new ClipInfoItemSelector();
        }

        #endregion

        #region Property Dependencies.

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // Matching by property name reacts to any DataContext change, including one to or from
            // null, which the as-casts below turn into skipped steps.
            if (e.Property.Name == FrameworkElement.DataContextProperty.Name)
            {
                var oldModel = e.OldValue as BaseViewModel;
                if (oldModel != null)
                {
                    // Unsubscribing keeps a replaced view model from closing this window and from
                    // holding a reference to it through the handler.
                    oldModel.RequestClose -= OnViewModelRequestClose;
                }
                var newModel = e.NewValue as BaseViewModel;
                if (newModel != null)
                {
                    newModel.RequestClose += OnViewModelRequestClose;
                }
            }
        }

        /// <summary>
        /// Event handler to allow dialog to close itself.
        /// </summary>
        private void OnViewModelRequestClose(object sender, EventArgs e)
        {
            Close();
        }
        #endregion

        #region Title bar handling.

        public override void OnApplyTemplate()
        {
            // The template has to provide PART_TitleBar as a UIElement and PART_CloseButton as a
            // Button; an absent or differently typed part gives null from the as-cast, and the +=
            // that follows would then throw.
            titleBarPart = GetTemplateChild("PART_TitleBar") as UIElement;
            titleBarPart.MouseLeftButtonDown += OnTitleBarLeftMouseButtonDown;

            closeButtonPart = GetTemplateChild("PART_CloseButton") as Button;
            closeButtonPart.Click += OnCloseButtonClick;

            base.OnApplyTemplate();
        }

        void OnTitleBarLeftMouseButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Called from the left-button-down handler, so the button is pressed when DragMove
            // starts moving the window with the mouse.
            DragMove();
        }

        private void OnCloseButtonClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private Button closeButtonPart;
        private UIElement titleBarPart;

        #endregion


        private class ClipInfoItemSelector : DataTemplateSelector
        {
            public override DataTemplate SelectTemplate(object item, DependencyObject container)
            {
                // Templates are resolved by BaseView from a view and model type pair; an item of
                // any other type gets null, leaving the choice to the default template lookup.
                if (item is ScheduleClipInfoViewModel)
                {
                    return BaseView.GetDataTemplate(typeof(ScheduleClipInfoView), typeof(ScheduleClipInfoViewModel));
                }
                else if (item is Obratia.Soa.Vocabulary.Label)
                {
                    return BaseView.GetDataTemplate(typeof(MetadataLabelView), typeof(Obratia.Soa.Vocabulary.Label));
                }
                return null;
            }
        }
    }
}
