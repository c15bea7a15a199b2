/*
 * Displays one folder node in the browse tree by binding its text block to the Folder property of
 * the node's data context.
 */
#region using

using System.Windows.Controls;

#endregion

namespace Obratia.Soa.Application.Pipeline.View
{
    public partial class InterplayFolderView : UserControl
    {
        public InterplayFolderView()
        {
            InitializeComponent();
            Folder.SetBinding( TextBlock.TextProperty, "Folder");
        }
    }
}
