/*
 * Shows one transmission document by binding the Item text block to the data context's Item
 * property.
 */
using System.Windows.Controls;

namespace Obratia.Soa.Application.Pipeline.View
{
    public partial class TransmissionDocumentView : UserControl
    {
        public TransmissionDocumentView()
        {
            InitializeComponent();
            Item.SetBinding(TextBlock.TextProperty, "Item");
        }
    }
}
