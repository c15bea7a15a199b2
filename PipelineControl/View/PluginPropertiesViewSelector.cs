/*
 * Picks the view that displays a plugin's properties, based on the runtime type of its view model.
 * A null item gets a template built in code that shows a centered placeholder message. Each
 * recognised view model type gets its template from MainWindow.GetDataTemplate for the matching
 * view and view model pair. Any other item leaves the result null.
 */
using System.Windows;
using System.Windows.Controls;

using Obratia.Soa.Application.Pipeline.ViewModel;

namespace Obratia.Soa.Application.Pipeline.View
{
    /// <summary>
    /// Selects the data template for a plugin properties view model.
    /// </summary>
    public class PluginPropertiesViewSelector : DataTemplateSelector
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the PluginPropertiesViewSelector class.
        /// </summary>
        public PluginPropertiesViewSelector()
        {
        }
        #endregion Constructor

        #region Methods

        /// <summary>
        /// When overridden in a derived class, returns a <see cref="T:System.Windows.DataTemplate" /> based on custom logic.
        /// </summary>
        /// <param name="item">The data object for which to select the template.</param>
        /// <param name="container">The data-bound object.</param>
        /// <returns>
        /// Returns a <see cref="T:System.Windows.DataTemplate" /> or null. The default value is null.
        /// </returns>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Starts as null so that an item matching none of the branches below yields null.
            DataTemplate template = null;

            // The placeholder template is rebuilt on every call with a null item rather than
            // cached.
            if(item == null)
            {
                // Create DataTemplate for no plugin view
                FrameworkElementFactory noPluginFactory = new FrameworkElementFactory(typeof(TextBlock));
                // The factory describes the TextBlock that WPF creates each time the template is
                // applied, and these SetValue calls become property values on that element.
                noPluginFactory.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Center);
                noPluginFactory.SetValue(TextBlock.TextProperty, "No plugin configured.");
                noPluginFactory.SetValue(TextBlock.FontWeightProperty, FontWeight.FromOpenTypeWeight(5));
                // The brush is looked up in the application resources each time a template is
                // selected, and TryFindResource returns null rather than throwing when the key is
                // absent.
                noPluginFactory.SetValue(TextBlock.ForegroundProperty, System.Windows.Application.Current.TryFindResource("TextBlockTextBrush"));
                DataTemplate noPluginDataTemplate = new DataTemplate();
                // Assigning VisualTree makes the factory the root of the content the template
                // generates.
                noPluginDataTemplate.VisualTree = noPluginFactory;

                // Nothing below replaces this template, because a null item fails every is test.
                template = noPluginDataTemplate;
            }

            // The tests run in order and the first match wins, so each item maps to at most one
            // view.
            if ( item is AgilityPluginPropertiesViewModel )
                template = MainWindow.GetDataTemplate( typeof( AgilityPluginPropertiesView), typeof(AgilityPluginPropertiesViewModel ) );
            else if ( item is CopyFilePluginPropertiesViewModel )
                template = MainWindow.GetDataTemplate( typeof( CopyFilePluginPropertiesView ), typeof( CopyFilePluginPropertiesViewModel ) );
            else if ( item is FlipFactoryPluginPropertiesViewModel )
                template = MainWindow.GetDataTemplate( typeof( FlipFactoryPluginPropertiesView ), typeof( FlipFactoryPluginPropertiesViewModel ) );
            else if (item is SpotsPluginPropertiesViewModel)
                template = MainWindow.GetDataTemplate(typeof(SpotsPluginPropertiesView), typeof(SpotsPluginPropertiesViewModel));
            else if (item is SideCarXmlPluginPropertiesViewModel)
                template = MainWindow.GetDataTemplate(typeof(SideCarXmlPluginPropertiesView), typeof(SideCarXmlPluginPropertiesViewModel));
            else if (item is TransmitPluginPropertiesViewModel )
                template = MainWindow.GetDataTemplate( typeof( TransmitPluginPropertiesView ), typeof( TransmitPluginPropertiesViewModel ) );
            else if (item is AvidMxfCopyFilePluginPropertiesViewModel )
                template = MainWindow.GetDataTemplate( typeof( AvidMxfCopyFilePluginPropertiesView ), typeof( AvidMxfCopyFilePluginPropertiesViewModel ) );
            else if(item is VantagePluginPropertiesViewModel)
                template = MainWindow.GetDataTemplate(typeof(VantagePluginPropertiesView), typeof(VantagePluginPropertiesViewModel));
            else if ( item is UnknownPluginPropertiesViewModel )
                template = MainWindow.GetDataTemplate( typeof( UnknownPluginPropertiesView ), typeof( UnknownPluginPropertiesViewModel ) );

            // Null when the item was non-null but of no listed type.
            return template;
        }
        #endregion Methods


    }
}
