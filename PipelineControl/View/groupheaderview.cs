/*
 * Renders a group header whose Info text comes from the data context. When the header sits
 * directly inside an Expander, it keeps that Expander's enabled and expanded state in step with
 * each new data context.
 */
#region using

using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

#endregion

namespace Obratia.Soa.Application.Pipeline.View
{
    public partial class GroupHeaderView : UserControl
    {
        public GroupHeaderView()
        {
            InitializeComponent();
            Info.SetBinding(TextBlock.TextProperty, new Binding("Info"));
            DataContextChanged += GroupHeaderView_DataContextChanged;
        }

        private void GroupHeaderView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only a direct Expander parent is changed. A null context disables it, and IsExpanded
            // is rebound to the Enabled property of the current context object.
            if (Parent is Expander)
            {
                var parent = Parent as Expander;
                parent.IsEnabled = (DataContext != null);
                parent.SetBinding(Expander.IsExpandedProperty, new Binding("Enabled") { Source = DataContext });
            }
        }

        /// <summary>
        /// This property is write-only and sets the header text directly, with no binding.
        /// </summary>
        public string Text
        {
            set { HeaderText.Text = value; }
        }
    }
}
