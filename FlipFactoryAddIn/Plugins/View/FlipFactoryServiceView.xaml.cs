/*
 * Shows one discovered FlipFactory service by binding three text blocks to the Host, IPAddress and
 * Port of the data context.
 */
using System.Windows;
using System.Windows.Controls;

namespace Obratia.Soa.Application.Pipeline.Plugins.View
{
    /// <summary>
    /// Interaction logic for FlipFactoryServiceView.xaml
    /// </summary>
    public partial class FlipFactoryServiceView : UserControl
    {
        public FlipFactoryServiceView()
        {
            InitializeComponent();
            this.Host.SetBinding(TextBlock.TextProperty, "Host");
            this.IPAddress.SetBinding(TextBlock.TextProperty, "IPAddress");
            this.Port.SetBinding(TextBlock.TextProperty, "Port");
        }
    }
}
