/*
 * Shows protocol items as a tree inside a browse popup and hands the confirmed choice to the data
 * context. The tree reads ProtocolItems from the data context, draws each node with
 * ProtocolItemView and expands it through Children. Browse opens the popup, Cancel closes it, and
 * OK passes the selected node on before closing it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Obratia.Soa.Application.Pipeline.View;
using System.Windows.Controls.Primitives;
using Obratia.Soa.Application.Pipeline.Plugins.ViewModel;

namespace Obratia.Soa.Application.Pipeline.Plugins
{
    /// <summary>
    /// Interaction logic for FlipFactoryProtocolView.xaml
    /// </summary>
    public partial class FlipFactoryProtocolView : BaseView
    {
        public FlipFactoryProtocolView()
        {
            InitializeComponent();
            this.ProtocolTreeView.SetBinding(TreeView.ItemsSourceProperty, new Binding("ProtocolItems"));
            this.ProtocolTreeView.ItemTemplate = BaseView.GetHierarchicalDataTemplate(typeof(ProtocolItemView), typeof(ProtocolItemViewModel), new Binding("Children"), 32u);

            this.Browse.Click += new RoutedEventHandler(Browse_Click);
            this.OK.Click += new RoutedEventHandler(OK_Click);
            this.Cancel.Click += new RoutedEventHandler(Cancel_Click);
        }

        void Browse_Click(object sender, RoutedEventArgs e)
        {
            this.BrowsePopup.IsOpen = true;
        }

        void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.BrowsePopup.IsOpen = false;
        }

        void OK_Click(object sender, RoutedEventArgs e)
        {
            // If nothing is selected, or the selection is not a ProtocolItemViewModel, nothing is
            // passed on, but the popup still closes below. When a node is passed, the data context
            // must be a FlipFactoryProtocolViewModel.
            ProtocolItemViewModel item = ProtocolTreeView.SelectedItem as ProtocolItemViewModel;
            if (item != null)
            {
                (DataContext as FlipFactoryProtocolViewModel).OnSelect(item);
            }

            this.BrowsePopup.IsOpen = false;   
            
        }
    }
}
