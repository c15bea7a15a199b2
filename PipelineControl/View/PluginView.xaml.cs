using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace Obratia.Soa.Application.Pipeline.View
{
    /// <summary>
    /// Interaction logic for PluginView.xaml
    /// </summary>
    public partial class PluginView : UserControl
    {
        /// <summary>
        /// Bubbling lets a parent container handle clicks from any tile with one handler.
        /// </summary>
        public static RoutedEvent ClickEvent = EventManager.RegisterRoutedEvent(
        "Click", RoutingStrategy.Bubble, typeof(RoutedEventHandler),
        typeof(PluginView));

        public event RoutedEventHandler Click
        {
            add { AddHandler(ClickEvent, value); }
            remove { RemoveHandler(ClickEvent, value); }
        }

        /// <summary>
        /// Initializes a new instance of the PluginView class.
        /// </summary>
        public PluginView()
        {
            InitializeComponent();

            // Relative path: the text follows whatever DataContext the tile inherits, and stays
            // empty if it has no FriendlyName.
            PluginName.SetBinding( TextBlock.TextProperty, new Binding("FriendlyName") );
        }

        /// <summary>
        /// Invoked before UIElement.MouseLeftButtonUp event occurs. This event is not raised unless is preceding MouseLeftButtonDown is handled.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected override void OnMouseLeftButtonUp( MouseButtonEventArgs e )
        {
            // Raised on every left button release over the tile, even when the press started
            // elsewhere; no press/release pairing is checked.
            FireClickEvent();
            base.OnMouseLeftButtonUp( e );
        }

        /// <summary>
        /// Fires the click event.
        /// </summary>
        private void FireClickEvent()
        {
            RoutedEventArgs newEventArgs = new RoutedEventArgs( PluginView.ClickEvent );
            // Source is set explicitly so handlers higher up see this tile, not an inner
            // TextBlock.
            newEventArgs.Source = this;
            RaiseEvent( newEventArgs );
        }
    }
}
