/*
 * Provides a base WPF user control that builds data templates pairing a view-model type with a
 * view type. It follows whichever BaseViewModel is its DataContext: the dialog-request handler
 * moves from the old view model to the new one, so only the current one reaches OnDisplayDialog.
 * Errors appear in a popup owned by the view, and its dismissal is passed to an overridable hook.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls.Primitives;
using Obratia.Soa.Application.Pipeline.Controls;
using Obratia.Soa.Application.Pipeline.ViewModel;

namespace Obratia.Soa.Application.Pipeline.View
{
    public abstract class BaseView : UserControl
    {
        public static DataTemplate GetDataTemplate(Type viewType, Type viewModelType)
        {
            DataTemplate template = new DataTemplate();
            template.DataType = viewModelType;
            template.VisualTree = new FrameworkElementFactory(viewType);
            return template;
        }

        /// <summary>
        /// Nests one hierarchical template per level below maxLevels. With maxLevels 2 the chain is
        /// three hierarchical templates and then a plain one, so items four levels deep get the
        /// plain template and show no children. Every level reuses the same items binding.
        /// </summary>
        public static DataTemplate GetHierarchicalDataTemplate(Type viewType, Type viewModelType, Binding binding, uint maxLevels)
        {
            HierarchicalDataTemplate template = new HierarchicalDataTemplate();
            template.DataType = viewModelType;
            if (maxLevels > 0)
            {
                template.ItemTemplate = GetHierarchicalDataTemplate(viewType, viewModelType, binding, maxLevels-1);
            }
            else
            {
                template.ItemTemplate = GetDataTemplate(viewType, viewModelType);
            }
            template.ItemsSource = binding;
            template.VisualTree = new FrameworkElementFactory(viewType);
            return template;
        }

        /// <summary>
        /// Default answer to a dialog request is false; derived views override it to show a dialog.
        /// </summary>
        protected virtual bool OnDisplayDialog(object sender, object info)
        {
            return false;
        }

        public BaseView()
        {
            errorPopup.ErrorDismissed += new RoutedEventHandler(OnErrorPopupDismissed);
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.Property.Name == FrameworkElement.DataContextProperty.Name)
            {
                BaseViewModel oldViewModel = e.OldValue as BaseViewModel;
                if (oldViewModel != null)
                {
                    // Removing a freshly built delegate works because delegates compare equal by
                    // target and method.
                    oldViewModel.DisplayDialog -= new DisplayDialogHandler(OnDisplayDialog);
                }

                BaseViewModel newViewModel = e.NewValue as BaseViewModel;
                if (newViewModel != null)
                {
                    newViewModel.DisplayDialog += new DisplayDialogHandler(OnDisplayDialog);
                }
            }
        }

        /// <summary>
        /// Shows the top-level and first inner exception messages on separate lines; an already
        /// open popup only gets its text replaced.
        /// </summary>
        protected void DisplayErrorPopup(Exception e)
        {
            errorPopup.Message = e.Message;
            if (e.InnerException != null)
            {
                errorPopup.Message += "\r\n" + e.InnerException.Message;
            }

            if (!errorPopup.IsOpen)
            {
                errorPopup.PlacementTarget = this;
                errorPopup.Placement = PlacementMode.Center;
                errorPopup.PopupAnimation = PopupAnimation.Slide;
                errorPopup.StaysOpen = true;
                errorPopup.IsOpen = true;
            }
        }

        protected virtual void OnErrorPopupDismissed()
        {
        }

        void OnErrorPopupDismissed(object sender, RoutedEventArgs e)
        {
            OnErrorPopupDismissed();
        }

        /// <summary>
        /// Field initializers run before the constructor body, so the constructor can subscribe to
        /// this popup.
        /// </summary>
        private readonly ErrorPopup errorPopup = new ErrorPopup();
    }
}
