/*
 * Shows the configuration banner for a ConfigurationBannerViewModel: pipeline service list, video
 * and audio configuration, containers, time base clock, handle length and publish plugins, all
 * bound in code. The whole banner is disabled while OptionsModel.SecureConfiguration is true, and
 * the pipeline list, handle length and plugins are also disabled while the document model has a
 * preview requested. A plugin's settings dialog runs through OnDisplayDialog, which shows it later
 * on the main window's dispatcher and writes the plugin's settings into the document's Publish
 * value. Handle length is synced by hand in both directions, and the banner is hidden whenever
 * there is no DataContext.
 */
namespace Obratia.Soa.Application.Pipeline.View
{
    using System;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Media;
    using System.Windows.Threading;
    using Obratia.Soa.Application.Pipeline.Contracts;
    using Obratia.Soa.Application.Pipeline.Controls;
    using Obratia.Soa.Application.Pipeline.ViewModel;
    using Obratia.Soa.Pipeline;

    /// <summary>
    /// Interaction logic for ConfigurationBannerView.xaml
    /// </summary>
    public partial class ConfigurationBannerView : BaseView
    {
        /// <summary>
        /// Kept so OnGeneratorStatusChanged can read the plugin list's status and map items to
        /// their containers.
        /// </summary>
        private ItemContainerGenerator generator;

        public ConfigurationBannerView()
        {
            InitializeComponent();

            // One Binding object is applied to three targets below; the inverted PreviewRequested
            // value makes them enabled only while no preview is requested.
            Binding isPreviewing = new Binding("DocumentModel.PreviewRequested")
            {
                Converter = new BoolToOppositeBoolConverter()
            };

            // Do not expose the ability to change configurations while the system is running.
            this.SetBinding(IsEnabledProperty, new Binding("OptionsModel.SecureConfiguration") {Converter = new BoolToOppositeBoolConverter()}); 
            
            // GetDataTemplate pairs a view type with a view model type; here each
            // PipelineServiceViewModel in the list renders as a PipelineServiceView.
            this.PipelineList.ItemTemplate = GetDataTemplate(typeof(PipelineServiceView), typeof(PipelineServiceViewModel));
            this.PipelineList.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("PipelineServiceViewModels"));
            this.PipelineList.SetBinding(IsEnabledProperty, isPreviewing);

            // The video and audio sections get their own view models as DataContext, so their
            // inner bindings resolve against those rather than against this banner's view model.
            this.VideoConfiguration.SetBinding(FrameworkElement.DataContextProperty, new Binding("VideoConfigurationViewModel"));

            this.AudioConfiguration.SetBinding(FrameworkElement.DataContextProperty, new Binding("AudioConfigurationViewModel"));
            
            //
            // Containers
            //
            this.Containers.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("Containers"));
            this.Containers.ItemTemplate = GetDataTemplate(typeof(ContainerView), typeof(OptionViewModel<Container>));
            // The containers list and the clock share the EnableContainers flag, so they are
            // switched on and off together.
            this.Containers.SetBinding(IsEnabledProperty, new Binding("EnableContainers"));

            this.Clock.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("AvailableTimeBases"));
            this.Clock.DisplayMemberPath = "FriendlyName";

            // The clock shows each time base's FriendlyName while SelectedItem carries the whole
            // object to SelectedTimeBase.
            this.Clock.SetBinding(Selector.SelectedItemProperty, new Binding("SelectedTimeBase"));
            this.Clock.SetBinding(IsEnabledProperty, new Binding("EnableContainers"));

            // Handle Length
            this.HandleLength.SetBinding(IsEnabledProperty, isPreviewing);
            // The handle length control and its label both follow HandleVisibility so neither is
            // shown without the other.
            this.HandleLength.SetBinding(VisibilityProperty, new Binding("HandleVisibility"));
            this.HandleLengthText.SetBinding(VisibilityProperty, new Binding("HandleVisibility"));

            this.Plugins.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("AvailablePlugins"));
            this.Plugins.SetBinding(Selector.SelectedItemProperty, new Binding("SelectedPlugin"));
            this.Plugins.ItemTemplate = GetDataTemplate(typeof(PluginView), typeof(OptionViewModel<IPipelineControlPlugin>));                
            this.Plugins.SetBinding(IsEnabledProperty, isPreviewing);
            // Like the handle length pair, the plugin list and its label share PublishVisibility.
            this.Plugins.SetBinding(VisibilityProperty, new Binding("PublishVisibility"));
            this.PublishText.SetBinding(VisibilityProperty, new Binding("PublishVisibility"));

            // Setup the stretch alignment for the items...
            this.generator = this.Plugins.ItemContainerGenerator;
            // StatusChanged fires as the plugin list builds its containers; the handler waits for
            // ContainersGenerated before touching them.
            this.generator.StatusChanged += OnGeneratorStatusChanged;

            // Hook up to the click event for the PluginView.  The item selection
            // is handled there because it's a toggle button and we
            // want to display the settings dialog again.
            this.AddHandler(PluginView.ClickEvent, new RoutedEventHandler(OnPluginViewClicked));

            // Template parts such as ContentSite and DropDown are looked up in the applied
            // template, so that work is deferred to Loaded.
            this.Loaded += new RoutedEventHandler(ConfigurationBannerView_Loaded);
        }     

        protected override bool OnDisplayDialog(object sender, object info)
        {
            // Queued at Background priority on the main window's dispatcher, so the method returns
            // true before the dialog opens; info that is not an IPipelineControlPlugin shows
            // nothing, but the result is still true.
            System.Windows.Application.Current.MainWindow.Dispatcher.BeginInvoke((ThreadStart)delegate
            {
                IPipelineControlPlugin plugin = info as IPipelineControlPlugin;
                if (plugin != null)
                {
                    PluginSettingsDialog dialog = new PluginSettingsDialog(plugin)
                    {
                        Owner = System.Windows.Application.Current.MainWindow
                    };
                    dialog.ShowDialog();
                    ConfigurationBannerViewModel viewModel = DataContext as ConfigurationBannerViewModel;
                    if (viewModel != null)
                    {
                        // Runs after the modal dialog closes, however it was closed, copying the
                        // plugin's Settings into the document's Publish value; skipped when
                        // DataContext is not a ConfigurationBannerViewModel.
                        viewModel.DocumentModel.Document.Publish = plugin.Settings;
                    }
                }
            }, DispatcherPriority.Background);

            
            return true;
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // Only DataContext changes refresh visibility and the handle length; every property
            // change still reaches the base class below.
            if (e.Property.Name == DataContextProperty.Name)
            {
                this.UpdateVisibility();

                ConfigurationBannerViewModel viewModel = this.DataContext as ConfigurationBannerViewModel;
                // The value is copied only when HandleLength.Modulus is above zero; otherwise the
                // control keeps whatever value it had.
                if (viewModel != null && viewModel.HandleLength.Modulus > 0)
                {
                    // Detaching the handler around the assignment stops this set from code being
                    // written straight back to the view model.
                    this.HandleLength.ValueChanged -= OnHandleLengthValueChanged;
                    this.HandleLength.Value = viewModel.HandleLength;
                    this.HandleLength.ValueChanged += OnHandleLengthValueChanged;
                }
            }

            base.OnPropertyChanged(e);
        }

        void ConfigurationBannerView_Loaded(object sender, RoutedEventArgs e)
        {
            // Configure the PipelineList view to wrap the currently selected PipelineServiceView
            // with a TransportButton.

            // Select / Restart button
            ContentPresenter presenter = this.PipelineList.Template.FindName("ContentSite", this.PipelineList) as ContentPresenter;
            if (presenter != null)
            {
                presenter.ContentTemplate = GetDataTemplate(typeof(PipelineServiceSelectionView),
                           typeof(PipelineServiceViewModel));
            }

            // Pipeline header in the combo box drop down.
            Grid dropDown = this.PipelineList.Template.FindName("DropDown", this.PipelineList) as Grid;
            if (dropDown != null)
            {
                // Two rows are added: row 0 holds the new header and row 1 the existing
                // ScrollViewer, while any Border spans both so it sits behind the header as well.
                dropDown.RowDefinitions.Add(new RowDefinition());
                dropDown.RowDefinitions.Add(new RowDefinition());
                ContentControl container = new ContentControl();
                container.ContentTemplate = GetDataTemplate(typeof(PipelineServiceHeaderView), typeof(ConfigurationBannerViewModel));
                // Binding to "." passes the header the whole DataContext, matching the
                // ConfigurationBannerViewModel type its template was chosen for.
                container.SetBinding(ContentControl.ContentProperty, new Binding("."));
                container.Margin = new Thickness(4, 6, 4, 6);
                container.SetValue(Grid.RowProperty, 0);
                dropDown.Children.Add(container);

                // The header container is a ContentControl, so this loop only moves the template's
                // own Border and ScrollViewer children.
                foreach (UIElement child in dropDown.Children)
                {
                    if (child is Border)
                    {
                        child.SetValue(Grid.RowSpanProperty, 2);
                    }
                    if (child is ScrollViewer)
                    {
                        child.SetValue(Grid.RowProperty, 1);
                    }
                }
            }

            // Initial visibility update
            this.UpdateVisibility();
        }

        /// <summary>
        /// Forces the plugin item containers to stretch to the available width
        /// once they have been generated.
        /// </summary>
        private void OnGeneratorStatusChanged(object sender, EventArgs e)
        {
            // Statuses before ContainersGenerated are ignored because the containers are not ready
            // to be fetched yet.
            if (this.generator.Status == GeneratorStatus.ContainersGenerated)
            {
                foreach (object viewModel in this.Plugins.Items)
                {
                    // The cast expects each plugin container to be a ContentControl; stretching
                    // its content lets a PluginView fill the row width.
                    ContentControl container = (ContentControl)this.generator.ContainerFromItem(viewModel);
                    container.HorizontalContentAlignment = HorizontalAlignment.Stretch;
                }
            }
        }

        /// <summary>
        /// The PluginView does not toggle its IsSelected property; this handler
        /// shows the settings dialog again when the already selected plugin is clicked.
        /// </summary>
        private void OnPluginViewClicked(object sender, RoutedEventArgs args)
        {            
            PluginView view = args.OriginalSource as PluginView;
            
            // Only a click on the already selected plugin is handled here; choosing a different
            // one changes SelectedItem, which the SelectedPlugin binding carries to the view
            // model.
            if (this.Plugins.SelectedItem == view.DataContext)
            {
                // Reselecting the same item raises no change, so the selected plug-in's settings
                // dialog is asked for directly ("None" has none).
                ConfigurationBannerViewModel viewModel = this.DataContext as ConfigurationBannerViewModel;
                OptionViewModel<IPipelineControlPlugin> option = view.DataContext as OptionViewModel<IPipelineControlPlugin>;
                // Also requires that the clicked option is the view model's SelectedPlugin; a
                // plugin whose ID is Guid.Empty is skipped.
                if (viewModel != null && option != null && option == viewModel.SelectedPlugin && option.Value.ID != Guid.Empty)
                {
                    viewModel.FireDisplayDialog(option.Value);
                }
            }
        }

        private void OnHandleLengthValueChanged(object sender, TimeCodeChangedArgs e)
        {
            ConfigurationBannerViewModel viewModel = this.DataContext as ConfigurationBannerViewModel;

            if (viewModel != null)
            {
                // Copies the control's value into the view model; OnPropertyChanged detaches this
                // handler while it pushes the value the other way.
                viewModel.HandleLength = this.HandleLength.Value;
            }
        }

        /// <summary>
        /// The ConfigurationBannerViewModel contains application and document level settings.
        /// The banner is only shown while a data context is present.
        /// </summary>
        private void UpdateVisibility()
        {
            // Hidden rather than Collapsed keeps the banner's layout space while it has no
            // DataContext.
            this.Visibility = this.DataContext == null ? Visibility.Hidden : Visibility.Visible;
        }

    }
}
