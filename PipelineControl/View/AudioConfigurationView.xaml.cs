/*
 * Shows audio settings as five item lists for categories, channels, sample rates, quality settings
 * and layout. Each list takes its items from a same-named DataContext property, and one
 * EnableAudioConfiguration flag enables or disables all five together. Item templates come from
 * BaseView.GetDataTemplate, which pairs a view type with a view model type. Once the view has
 * loaded, the presenter named ContentSite inside Layout's control template is given a
 * HintedItemView template instead of the LayoutItemView used for its list items.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Obratia.Soa.Application.Pipeline.Properties;
using Obratia.Soa.Application.Pipeline.ViewModel;
using static Obratia.Soa.Pipeline.QuickTimePresentation;

namespace Obratia.Soa.Application.Pipeline.View
{
    /// <summary>
    /// Interaction logic for AudioConfigurationView.xaml
    /// </summary>
    public partial class AudioConfigurationView : UserControl
    {
        public AudioConfigurationView()
        {
            this.InitializeComponent();

            // This one Binding object is set on all five lists; each SetBinding call makes its own
            // expression, so every list follows the same flag.
            var isEnabled = new Binding("EnableAudioConfiguration");

            this.Categories.ItemTemplate = BaseView.GetDataTemplate(typeof(HintedItemView), typeof(HintedItemViewModel<AudioCategory>));
            this.Categories.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("Categories"));
            this.Categories.SetBinding(UIElement.IsEnabledProperty, isEnabled);

            // Channels and SampleRates share the HintedItemViewModel<int> pairing, so both lists
            // render their numbers the same way.
            this.Channels.ItemTemplate = BaseView.GetDataTemplate(typeof(HintedItemView), typeof(HintedItemViewModel<int>));
            this.Channels.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("Channels"));
            this.Channels.SetBinding(UIElement.IsEnabledProperty, isEnabled);

            this.SampleRates.ItemTemplate = BaseView.GetDataTemplate(typeof(HintedItemView), typeof(HintedItemViewModel<int>));
            this.SampleRates.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("SampleRates"));
            this.SampleRates.SetBinding(UIElement.IsEnabledProperty, isEnabled);

            this.QualitySettings.ItemTemplate = BaseView.GetDataTemplate(typeof(HintedItemView), typeof(HintedItemViewModel<string>));
            this.QualitySettings.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("QualitySettings"));
            this.QualitySettings.SetBinding(UIElement.IsEnabledProperty, isEnabled);

            this.Layout.ItemTemplate = BaseView.GetDataTemplate(typeof(LayoutItemView), typeof(LayoutItemViewModel));
            this.Layout.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("Layout"));
            this.Layout.SetBinding(UIElement.IsEnabledProperty, isEnabled);
            this.Loaded += AudioConfigurationView_Loaded;
        }

        /// <summary>
        /// This runs on Loaded because Layout's template has been applied by then, so its named
        /// parts can be found.
        /// </summary>
        void AudioConfigurationView_Loaded(object sender, RoutedEventArgs e)
        {
            var presenter = Layout.Template.FindName("ContentSite", Layout) as ContentPresenter;
            // If the template has no ContentSite presenter, the as-cast yields null and the
            // default content template stays in place.
            if (presenter != null)
            {
                presenter.ContentTemplate = BaseView.GetDataTemplate(typeof(HintedItemView), typeof(LayoutItemViewModel));
            }
        }
    }
}
