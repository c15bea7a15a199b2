/*
 * Shows one protocol tree node as its bound Text and tells the node's view model when the
 * enclosing tree item is expanded. The containing TreeViewItem exists only once this view is in
 * the visual tree, so the Expanded subscription waits for Loaded.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Obratia.Soa.Application.Pipeline.View;
using System.Windows.Media;
using Obratia.Soa.Application.Pipeline.Plugins.ViewModel;

namespace Obratia.Soa.Application.Pipeline.Plugins
{
	/// <summary>
	/// Interaction logic for ProtocolItemView.xaml
	/// </summary>
	public partial class ProtocolItemView : BaseView
	{
		public ProtocolItemView()
		{
			InitializeComponent();
			this.Text.SetBinding(TextBlock.TextProperty, new Binding("Text"));
            this.Loaded += new RoutedEventHandler(ProtocolItemView_Loaded);
		}

        void ProtocolItemView_Loaded(object sender, RoutedEventArgs e)
        {
            // If no TreeViewItem ancestor is found, this node never reports expansion.
            TreeViewItem item = ProtocolItemView.VisualUpwardSearch<TreeViewItem>(this) as TreeViewItem;
            
            if ( item != null)
            {
                item.Expanded += new RoutedEventHandler(treeViewItem_Expanded);
            }

        }

        void treeViewItem_Expanded(object sender, RoutedEventArgs e)
        {
            (this.DataContext as ProtocolItemViewModel).OnExpanded();
        }



        /// <summary>
        /// Walks from source itself up through its parents and returns the first element whose
        /// runtime type is exactly T. Derived types are not matched, and null is returned once the
        /// root is passed.
        /// </summary>
        static DependencyObject VisualUpwardSearch<T>(DependencyObject source)
        {
            while((source != null) && (source.GetType() != typeof(T)))
                source = VisualTreeHelper.GetParent(source);
                  
            return source;
        }
	}
}
