/*
 * Lists the data context's TransmissionDocumentViewModels and renders each with the
 * TransmissionDocumentView template, so each entry's data context is one
 * TransmissionDocumentViewModel.
 */
using System.Windows.Controls;
using Obratia.Soa.Application.Pipeline.ViewModel;

namespace Obratia.Soa.Application.Pipeline.View
{
    public partial class TransmissionMonitorView : UserControl
    {
        public TransmissionMonitorView()
        {
            InitializeComponent();
            TransmissionDocuments.SetBinding(ItemsControl.ItemsSourceProperty, new System.Windows.Data.Binding("TransmissionDocumentViewModels"));
            TransmissionDocuments.ItemTemplate = BaseView.GetDataTemplate(typeof(TransmissionDocumentView), typeof(TransmissionDocumentViewModel));
        }
    }
}
