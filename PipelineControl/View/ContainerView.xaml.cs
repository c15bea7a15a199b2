/*
 * List item view for a container option. It shows the container's friendly name, greys the name
 * out when disabled, and opens ContainerSettingsDialog when its grandparent in the visual tree
 * receives a left mouse button release. The handler is attached on Loaded and removed on Unloaded,
 * both on the element two levels up.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Obratia.Soa.Application.Pipeline.Properties;
using Obratia.Soa.Application.Pipeline.ViewModel;

namespace Obratia.Soa.Application.Pipeline.View
{
    /// <summary>
    /// Interaction logic for ContainerView.xaml
    /// </summary>
    public partial class ContainerView
    {
        public ContainerView()
        {
            InitializeComponent();
            ContainerName.SetBinding(TextBlock.TextProperty, new Binding("FriendlyName"));

            this.IsEnabledChanged += HintedItemView_IsEnabledChanged;

        }

        private void HintedItemView_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Colours change only when the theme brushes can be found; otherwise the text keeps
            // its current foreground.
            if (TryFindResource("WindowBackgroundBrush") != null)
            ContainerName.Foreground = (IsEnabled ? TryFindResource("TextBlockTextBrush") : TryFindResource("DisabledForegroundBrush")) as Brush;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            var parent = VisualTreeHelper.GetParent(VisualTreeHelper.GetParent(this)) as FrameworkElement;
            if (parent != null)
            {
                parent.MouseLeftButtonUp += parent_MouseLeftButtonUp;
            }
        }

        private void parent_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var item = this.DataContext as OptionViewModel<ContainerSettingsViewModel>;
            if (item != null)
            {
                var container = new ContainerSettingsDialog(item.Value);
                // The container type is read before the dialog opens so that a cancel can restore
                // it, since the dialog edits the view model directly.
                var containerType = item.Value.Container.GetContainer();
                container.Owner = System.Windows.Application.Current.MainWindow;
                bool? result = container.ShowDialog();
                // This is true only when the dialog's OK button set DialogResult; Cancel or the
                // close button give no value and take the else branch.
                if ((result.GetValueOrDefault()) && (result.HasValue))
                {
                    var cv = item.Parent as System.Windows.Data.CollectionView;
                    cv.MoveCurrentTo(null);   // to provoke a repaint (this is a hack)
                    cv.MoveCurrentTo(item);
                }
                else
                {
                    // Restores the earlier container type and raises change notification so
                    // bindings refresh. Marking the event handled stops it from bubbling further.
                    item.Value.Container.SetContainer(containerType);
                    item.Value.PropertiesChanged();
                    e.Handled = true;
                }
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            var parent = VisualTreeHelper.GetParent(this) as FrameworkElement;
            if (parent != null)
            {
                var grandParent = VisualTreeHelper.GetParent(parent) as FrameworkElement;

                if (grandParent != null)
                {
                    grandParent.MouseLeftButtonUp -= parent_MouseLeftButtonUp;
                }
            }
        }
    }
}
