using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Obratia.Soa.Application.Controls
{
    /// <summary>
    /// Sorts a ListView with a GridView by the column whose header is clicked; a second click on
    /// the same header flips the direction. Columns sort by the path of their DisplayMemberBinding.
    /// </summary>
    public class GridViewColumnSortHelper
    {
        private readonly ListView listView;
        private GridViewColumn sortColumn;
        private ListSortDirection direction = ListSortDirection.Ascending;

        private GridViewColumnSortHelper(ListView listView)
        {
            this.listView = listView;
        }

        /// <summary>
        /// Hooks the header clicks of the list view; a non-null sortColumn is sorted by at once.
        /// </summary>
        public static GridViewColumnSortHelper Create(GridViewColumn sortColumn, ListView listView)
        {
            GridViewColumnSortHelper helper = new GridViewColumnSortHelper(listView);
            listView.AddHandler(GridViewColumnHeader.ClickEvent, new RoutedEventHandler(helper.OnHeaderClick));
            if (sortColumn != null)
            {
                helper.SortBy(sortColumn);
            }
            return helper;
        }

        private void OnHeaderClick(object sender, RoutedEventArgs e)
        {
            GridViewColumnHeader header = e.OriginalSource as GridViewColumnHeader;
            if (header != null && header.Column != null)
            {
                SortBy(header.Column);
            }
        }

        private void SortBy(GridViewColumn column)
        {
            Binding binding = column.DisplayMemberBinding as Binding;
            if (binding == null || binding.Path == null)
            {
                return;
            }

            direction = (column == sortColumn && direction == ListSortDirection.Ascending)
                ? ListSortDirection.Descending : ListSortDirection.Ascending;
            sortColumn = column;
            listView.Items.SortDescriptions.Clear();
            listView.Items.SortDescriptions.Add(new SortDescription(binding.Path.Path, direction));
        }
    }
}
