/*
 * Shows the data context's Address value read-only in the Address text block.
 */
using System.Windows.Controls;

namespace Obratia.Soa.Application.Pipeline.View
{
    public partial class TransmitPluginPropertiesView : UserControl
    {
        public TransmitPluginPropertiesView()
        {
            InitializeComponent();
            Address.SetBinding(TextBlock.TextProperty, "Address");
        }
    }
}
