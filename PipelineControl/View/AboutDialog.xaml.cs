using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Obratia.Soa.Application.Pipeline.Properties;

namespace Obratia.Soa.Application.Pipeline.View
{
    /// <summary>
    /// Interaction logic for AboutDialog.xaml
    /// </summary>
    public partial class AboutDialog : Window
    {
        private Button closeButtonPart;
        private UIElement titleBarPart;

        public AboutDialog()
        {
            this.InitializeComponent();

            // A binding with only a path and no source reads from the DataContext, so these three
            // fields stay empty until the owner sets one.
            this.AppName.SetBinding(TextBlock.TextProperty, new Binding("ApplicationName"));
            this.Version.SetBinding(TextBlock.TextProperty, new Binding("Version"));
            this.Copyright.SetBinding(TextBlock.TextProperty, new Binding("Copyright"));
        }
   
        public override void OnApplyTemplate()
        {
            // Template parts exist only once the template is applied, which is why the lookup
            // happens here and not in the constructor.
            titleBarPart = this.GetTemplateChild("PART_TitleBar") as UIElement;
            titleBarPart.MouseLeftButtonDown += new MouseButtonEventHandler(this.OnTitleBarLeftMouseButtonDown);

            closeButtonPart = this.GetTemplateChild("PART_CloseButton") as Button;
            closeButtonPart.Click += new RoutedEventHandler(this.OnCloseButtonClick);

            base.OnApplyTemplate();
        }

        private void OnTitleBarLeftMouseButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left button held down, which holds here because it runs from the
            // title bar's MouseLeftButtonDown.
            this.DragMove();
        }

        private void OnCloseButtonClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
