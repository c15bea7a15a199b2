/*
 * Binds two lists to a ProfilesViewModel that the parent view sets as DataContext: the profile
 * spaces, and the profiles in the selected space. Each list shows its items by Name and binds its
 * selection to the matching Selected property. Each refresh button runs that view model's command
 * for its list.
 */
using System.Windows.Data;
using Obratia.Soa.Application.Pipeline.Plugins.ViewModel;
using System.Windows;

namespace Obratia.Soa.Application.Pipeline.Plugins.View
{
    /// <summary>
    /// Interaction logic for ProfilesView.xaml
    /// </summary>
    public partial class ProfilesView
    {
        public ProfilesView()
        {
            InitializeComponent();
            
            ProfileSpaces.SetBinding(System.Windows.Controls.ItemsControl.ItemsSourceProperty, "ProfileSpaces");
            ProfileSpaces.SetBinding(System.Windows.Controls.Primitives.Selector.SelectedItemProperty, "SelectedProfileSpace");
            ProfileSpaces.DisplayMemberPath = "Name";
            RefreshProfileSpaces.SetBinding(System.Windows.Controls.Primitives.ButtonBase.CommandProperty, new Binding("RefreshProfileSpacesCommand"));

            Profiles.SetBinding(System.Windows.Controls.ItemsControl.ItemsSourceProperty, "Profiles");
            Profiles.SetBinding(System.Windows.Controls.Primitives.Selector.SelectedItemProperty, "SelectedProfile");
            Profiles.DisplayMemberPath = "Name";
            Refresh.SetBinding(System.Windows.Controls.Primitives.ButtonBase.CommandProperty, new Binding("RefreshProfilesCommand"));
        }
    }
}
