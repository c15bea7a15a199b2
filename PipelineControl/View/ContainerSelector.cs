/*
 * Picks the view for a container-settings view model by testing the item's runtime type against a
 * fixed list and asking BaseView for the data template that pairs that view type with that
 * view-model type. Tests run top to bottom and the first match wins, so if one listed view-model
 * type derives from another, the derived one must be tested first.
 */
namespace Obratia.Soa.Application.Pipeline.View {
    using System.Windows;
    using System.Windows.Controls;
    using Obratia.Soa.Application.Pipeline.ViewModel;

    public class ContainerSelector : DataTemplateSelector {
        public override DataTemplate SelectTemplate(object item, DependencyObject container) {
            if (item is AvidMxfContainerSettingsViewModel) {
                return BaseView.GetDataTemplate(typeof(AvidMXFContainerSettingsView), typeof(AvidMxfContainerSettingsViewModel));
            }
            if (item is MxfGenericContainerSettingsViewModel) {
                return BaseView.GetDataTemplate(typeof(MxfGenericContainerSettingsView), typeof(MxfGenericContainerSettingsViewModel));
            }
            if (item is MxfAtomContainerSettingsViewModel) {
                return BaseView.GetDataTemplate(typeof(MxfAtomContainerSettingsView), typeof(MxfAtomContainerSettingsViewModel));
            }
            if (item is XDCAMContainerSettingsViewModel) {
                return BaseView.GetDataTemplate(typeof(XDCAMContainerSettingsView), typeof(XDCAMContainerSettingsViewModel));
            }
            if (item is QuickTimeContainerSettingsViewModel) {
                return BaseView.GetDataTemplate(typeof(QuickTimeContainerSettingsView), typeof(QuickTimeContainerSettingsViewModel));
            }
            if (item is TifoContainerSettingsViewModel) {
                return BaseView.GetDataTemplate(typeof(TifoContainerSettingsView), typeof(TifoContainerSettingsViewModel));
            }
            if (item is EssenceContainerSettingsViewModel) {
                return BaseView.GetDataTemplate(typeof(EssenceContainerSettingsView), typeof(EssenceContainerSettingsViewModel));
            }
            // Any item not in the list, null included, gets no template from this selector, so a
            // new container type needs its own branch here as well as its view and view model.
            return null;
        }
    }
}
