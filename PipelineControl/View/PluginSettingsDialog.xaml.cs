using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

using Obratia.Soa.Application.Pipeline.Contracts;
using Obratia.Soa.Application.Pipeline.Vocabulary;
using Obratia.Soa.Application.Pipeline.ViewModel;

using Obratia.Soa.Vocabulary;

namespace Obratia.Soa.Application.Pipeline.View
{
    /// <summary>
    /// Interaction logic for PluginSettingsDialog.xaml
    /// </summary>
    public partial class PluginSettingsDialog : Window
    {
        #region Fields
        private IPipelineControlPlugin plugin;

        /// <summary>
        /// Readonly working copy that the editor binds to; the plugin keeps its own settings until
        /// OK.
        /// </summary>
        private readonly Publish copiedSettings;

        UIElement titleBarPart;      // Title bar
        Button closeButtonPart;      // Window close button
        #endregion Fields

        #region Constructors
        public PluginSettingsDialog(IPipelineControlPlugin plugin)
		{
			InitializeComponent();
            this.plugin = plugin;
            // Dereferences plugin at once, so a null plugin throws here.
            Title = this.plugin.Name;

            // Create a copy of the settings so that we can make changes to the copy
            copiedSettings = (Publish)this.plugin.Settings.Clone();

			// Create the view for the plugin. Bind to copied settings.
            PluginControl.Content = this.plugin.GetSettingsEditor( copiedSettings );

            // Handlers are wired in code because the XAML buttons only carry names.
            Cancel.Click += new RoutedEventHandler( OnCancelClick );
            OK.Click += new RoutedEventHandler(OnOKClick);
        }

        #endregion Constructors
        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // UIElement with name "PART_TitleBar" uses MouseLeftButtonDown event to move window
            titleBarPart = GetTemplateChild("PART_TitleBar") as UIElement;
            // The cast yields null when the applied template has no PART_TitleBar, and this line
            // then throws; any style for this window must supply both parts.
            titleBarPart.MouseLeftButtonDown += OnTitleBarLeftMouseButtonDown;

            // UIElement with name "PART_CloseButton" closes window
            closeButtonPart = GetTemplateChild("PART_CloseButton") as Button;
            // Same rule as above: the template must contain a Button named PART_CloseButton.
            closeButtonPart.Click += OnCloseButtonClick;

            base.OnApplyTemplate();
        }

        protected override void OnClosing(CancelEventArgs e) {
            base.OnClosing(e);
        }

        private void OnWindowLoaded( object sender, RoutedEventArgs e ) {
            // No editor means nothing to edit. Close is deferred to the dispatcher because closing
            // from inside Loaded, before the window has finished showing, can fail.
            if ( PluginControl.Content == null ) {
                Dispatcher dispatcher = System.Windows.Application.Current.Dispatcher;

                dispatcher.BeginInvoke( ( ThreadStart )delegate
                    {
                        Close();
                    } );
            }

            // Runs even when a close has been queued; the deferred size update is harmless then.
            UpdateMinimumSizes();
        }

        private void OnCloseButtonClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void OnTitleBarLeftMouseButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        /// <summary>
        /// Hands over the edited copy as the new settings object; a second OK on a later dialog
        /// clones again, so the dialog never edits plugin.Settings directly.
        /// </summary>
        private void OnOKClick( object sender, RoutedEventArgs e )
        {
            // Copy the new settings back to the plugin.
            plugin.Settings = copiedSettings;

            Close();
        }

        private void OnCancelClick( object sender, RoutedEventArgs e )
        {
            // Dropping the dialog discards copiedSettings, so Cancel and the title-bar close both
            // leave the plugin unchanged.
            Close();
        }

        void UpdateMinimumSizes()
		{
			// ContextIdle waits until layout and rendering are done, so RenderSize holds the
			// measured size. Width is then fixed, while height can still grow. Example: first
			// render at 400x300 gives width 400 fixed and height at least 300.
			System.Windows.Application.Current.Dispatcher.BeginInvoke( ( ThreadStart )delegate
			{
                MinWidth = MaxWidth = RenderSize.Width;
				MinHeight = RenderSize.Height;
			}, DispatcherPriority.ContextIdle );
		}
    }
}
