/*
 * Binds four lists (categories, vertical resolutions, frame rates and quality settings) to view
 * model collections of the same names and renders each item with HintedItemView. All four share
 * one IsEnabled binding, so they are enabled and disabled together by EnableVideoConfiguration.
 */
using System.Windows.Controls;
using System.Windows.Data;
using Obratia.Soa.Application.Pipeline.ViewModel;
using static Obratia.Soa.Pipeline.QuickTimePresentation;

namespace Obratia.Soa.Application.Pipeline.View
{
    /// <summary>
    /// Represents enable video configuration view.
    /// </summary>
    public partial class VideoConfigurationView
    {
        public VideoConfigurationView()
        {
            InitializeComponent();
            // One Binding object is reused for all four IsEnabled bindings. Each SetBinding call
            // creates its own binding expression, so the lists share only the common path.
            Binding enableVideoControlsBinding = new Binding("EnableVideoConfiguration");

            // Categories hold VideoCategory items, while the other three lists use string items,
            // so their templates are requested for HintedItemViewModel<string>.
            Categories.ItemTemplate = GetDataTemplate(typeof(HintedItemView), typeof(HintedItemViewModel<VideoCategory>));
            Categories.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("Categories"));
            Categories.SetBinding(IsEnabledProperty, enableVideoControlsBinding);

            VerticalResolutions.ItemTemplate = GetDataTemplate(typeof(HintedItemView), typeof(HintedItemViewModel<string>));
            VerticalResolutions.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("VerticalResolutions"));
            VerticalResolutions.SetBinding(IsEnabledProperty, enableVideoControlsBinding);

            FrameRates.ItemTemplate = GetDataTemplate(typeof(HintedItemView), typeof(HintedItemViewModel<string>));
            FrameRates.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("FrameRates"));
            FrameRates.SetBinding(IsEnabledProperty, enableVideoControlsBinding);

            QualitySettings.ItemTemplate = GetDataTemplate(typeof(HintedItemView), typeof(HintedItemViewModel<string>));
            QualitySettings.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("QualitySettings"));
            QualitySettings.SetBinding(IsEnabledProperty, enableVideoControlsBinding);
        }
    }
}
