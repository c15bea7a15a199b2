/*
 * Shows a container settings view model in a modal window. The OK button's enablement is bound to
 * the view model's CanSaveSettings, and the content is drawn with the template BaseView supplies
 * for ContainerSettingsView. The window template must provide PART_TitleBar and PART_CloseButton:
 * dragging the title bar moves the window, and the close button acts like Cancel. Only OK sets
 * DialogResult to true, so ShowDialog returns true on OK and no value otherwise.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Obratia.Soa.Application.Pipeline.ViewModel;
using Obratia.Soa.Application.Pipeline.View;

namespace Obratia.Soa.Application.Pipeline
{
    /// <summary>
    /// Interaction logic for ContainerSettingsDialog.xaml
    /// </summary>
    public partial class ContainerSettingsDialog : Window
    {
        private UIElement titleBarPart;
        private Button closeButtonPart;

        public ContainerSettingsDialog(ContainerSettingsViewModel containerViewModel)
        {
            InitializeComponent();

            Cancel.Click += OnCancelClick;
            OK.Click += OnOKClick;

            var ok = new Binding("CanSaveSettings");
            // The source is set on the binding itself because this window's own DataContext is not
            // assigned here.
            ok.Source = containerViewModel;
            
            OK.SetBinding(IsEnabledProperty, ok);
            SettingsView.Content = containerViewModel;
            Title = containerViewModel.FriendlyName;
            SettingsView.ContentTemplate = BaseView.GetDataTemplate(typeof(ContainerSettingsView),  typeof(ContainerSettingsViewModel));

        }

        public override void OnApplyTemplate()
        {
            titleBarPart = GetTemplateChild("PART_TitleBar") as UIElement;
            titleBarPart.MouseLeftButtonDown += OnTitleBarLeftMouseButtonDown;

            closeButtonPart = GetTemplateChild("PART_CloseButton") as Button;
            closeButtonPart.Click += OnCancelClick; ;

            base.OnApplyTemplate();
        }

        private void OnTitleBarLeftMouseButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void OnOKClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
