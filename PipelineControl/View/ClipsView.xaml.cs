/*
 * Lists clips from the data context's ClipViewModelCollectionView. The list's selection is bound
 * to SelectedClipViewModel, and each item is drawn with the LogClipView template for
 * ClipViewModel.
 */
using System.Windows.Controls;
using Obratia.Soa.Application.Pipeline.ViewModel;
using Primitives = System.Windows.Controls.Primitives;

namespace Obratia.Soa.Application.Pipeline.View
{
    public partial class ClipsView : BaseClipsView
    {
        public ClipsView()
        {
            InitializeComponent();
            ClipList.SetBinding(ItemsControl.ItemsSourceProperty, new System.Windows.Data.Binding("ClipViewModelCollectionView"));
            ClipList.SetBinding(Primitives.Selector.SelectedItemProperty, new System.Windows.Data.Binding("SelectedClipViewModel"));
            ClipList.ItemTemplate = GetDataTemplate(typeof(LogClipView), typeof(ClipViewModel));
            ClipList.SelectionChanged += ClipList_SelectionChanged;
        }

        void ClipList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Scrolls the new selection into view, so a selection made by the view model through
            // the SelectedItem binding also becomes visible.
            ClipList.ScrollIntoView(ClipList.SelectedItem);
        }
    }
}
