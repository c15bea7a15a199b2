using System.Windows.Controls;
using System.Windows.Data;
using Obratia.Soa.Application.Pipeline.View;
using Obratia.Soa.Application.Pipeline.Plugins.View;
using Obratia.Soa.Application.Pipeline.Plugins.ViewModel;

namespace Obratia.Soa.Application.Pipeline.Plugins
{
    /// <summary>
    /// Settings editor of the FlipFactory add-in; its DataContext is a FlipFactoryAddInViewModel.
    /// </summary>
    public partial class FlipFactoryAddInView : BaseView
    {
        public FlipFactoryAddInView()
        {
            InitializeComponent();
            // The lists are collection views, so the synchronized selection moves their current
            // item, which the view model follows.
            this.Services.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("FlipFactoryServiceViewModels"));
            this.Services.IsSynchronizedWithCurrentItem = true;
            this.Services.ItemTemplate = BaseView.GetDataTemplate(typeof(FlipFactoryServiceView), typeof(FlipFactoryServiceViewModel));
            this.Refresh.SetBinding(Button.CommandProperty, new Binding("RefreshCommand"));
            this.Address.SetBinding(TextBox.TextProperty, new Binding("Address") { Mode = BindingMode.TwoWay });
            this.Accounts.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("Accounts"));
            this.Factories.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("Factories"));
            this.FileLocation.SetBinding(TextBox.TextProperty, new Binding("FileLocation") { Mode = BindingMode.TwoWay });
            this.Protocol.SetBinding(DataContextProperty, new Binding("FlipFactoryProtocolViewModel"));
        }
    }
}
