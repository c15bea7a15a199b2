/*
 * Loads the layout and shows the DataContext's Name property in the text block named Text.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.ComponentModel.Composition;

namespace Obratia.Soa.Application.Pipeline.View
{
    public partial class TapeView : UserControl
    {
        public TapeView()
        {
            InitializeComponent();
            Text.SetBinding(TextBlock.TextProperty, new Binding("Name"));
        }
    }
}
