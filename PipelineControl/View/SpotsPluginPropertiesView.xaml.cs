/*
 * Loads the layout, then binds two named text blocks to the Format and Destination properties of
 * the current DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel.Composition;

namespace Obratia.Soa.Application.Pipeline.View
{
    public partial class SpotsPluginPropertiesView:UserControl
    {
        public SpotsPluginPropertiesView()
        {
            InitializeComponent();
            // String-path bindings resolve against the inherited DataContext, so both texts follow
            // whatever object is assigned there.
            Format.SetBinding(TextBlock.TextProperty, "Format");
            Destination.SetBinding(TextBlock.TextProperty, "Destination");
        }
    }
}
