namespace Obratia.Soa.Application.Pipeline.View
{
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Data;
    using Properties;
    using ViewModel;
    using Controls;

    /// <summary>
    /// Interaction logic for VideoWallWindow.xaml
    /// </summary>
    public partial class VideoWallWindow : Window
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public VideoWallWindow()
        {
            InitializeComponent();
            SetBinding(Window.TitleProperty, new Binding("Title"));
            // Gives the view its owner window for message boxes; this sets the view's own Tag
            // field, which hides the inherited FrameworkElement.Tag.
            VideoWallView.Tag = this;
        }

        /// <summary>
        /// Clean up videowall using language specific syntax
        /// </summary>
        /// <param name="e">event args</param>
        protected override void OnClosing(CancelEventArgs e)
        {
            var viewModel = DataContext as VideoWallViewModel;
            if (viewModel != null)
            {
                // Only a dirty wall asks for confirmation; a clean one closes straight away.
                if (viewModel.IsDirty)
                {
                    MessageBoxResult result = Obratia.Soa.Application.Pipeline.Controls.MessageBox.Show(Tag as Window, Properties.Resources.CloseVideoWallWhileDirtyMessage, Properties.Resources.CloseVideoWallWhileDirtyCaption, MessageBoxButton.YesNo, MessageBoxImage.Warning);
                    if (result == MessageBoxResult.No)
                    {
                        // Cancelling keeps the window open, so the view model is not disposed below.
                        e.Cancel = true;
                    }
                    else
                    {
                        // The dirty flag is cleared so later checks do not prompt again for
                        // changes the user agreed to drop.
                        viewModel.ClearIsDirty();
                    }
                }

                if (!e.Cancel)
                {
                    viewModel.Dispose();
                }
            }
            base.OnClosing(e);
        }
     }
}
