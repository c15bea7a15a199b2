/*
 * Shows the view model's Screenshot image. On Refresh it minimizes the host window, asks the view
 * model to refresh the screenshot once the window's state has changed, then restores the window.
 */
using System;
using System.Windows;
using Obratia.Soa.Application.Pipeline.ViewModel;
using System.Windows.Controls;
using System.Windows.Data;

namespace Obratia.Soa.Application.Pipeline.View
{
    /// <summary>
    /// Interaction logic for ScreenshotProfileView.xaml
    /// </summary>
    public partial class ScreenshotProfileView
    {

        public ScreenshotProfileView()
        {
            InitializeComponent();
            Refresh.Click += Refresh_Click;

            Binding bindScreenshot = new Binding { Path = new PropertyPath("Screenshot") };
            Screenshot.SetBinding(Image.SourceProperty, bindScreenshot);
        }

        private void Refresh_Click(object sender, RoutedEventArgs e)
        {
            Window window = Window.GetWindow(this);
            if (window != null)
            {
                EventHandler handler = null;
                // The handler removes itself first, so it runs only for the state change caused by
                // minimizing. Later state changes, including the restore it triggers, do not
                // refresh again.
                handler = (a, b) =>
                {
                    window.StateChanged -= handler;

                    ScreenshotProfileViewModel viewModel = this.DataContext as ScreenshotProfileViewModel;
                    if (viewModel != null)
                    {
                        viewModel.RefreshScreenshotCommand.Execute(null);
                    }

                    // The window is restored to Normal even if it was maximized before Refresh.
                    window.WindowState = WindowState.Normal;
                };

                window.StateChanged += handler;
                window.WindowState = WindowState.Minimized; // make the main window go away
            }
        }
    }
}
