/*
 * Shows a storage path and a status line bound from the DataContext. A left click on the path asks
 * the StatusViewModel to show that path in Explorer.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Obratia.Soa.Application.Pipeline.ViewModel;
using Obratia.Soa.Pipeline;
using Obratia.Soa.Application.Pipeline.Controls;
using Obratia.Soa.Media;
using System.ComponentModel.Composition;
using System.Windows.Input;

namespace Obratia.Soa.Application.Pipeline.View
{
    public partial class StatusView : UserControl
    {
        public StatusView()
        {
            InitializeComponent();

            StorageText.SetBinding(TextBlock.TextProperty, new Binding("StoragePath"));
            StorageText.MouseLeftButtonUp += StorageText_MouseLeftButtonUp;
            StatusText.SetBinding(TextBlock.TextProperty, new Binding("StatusText"));
        }

        void StorageText_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The cast yields null when the DataContext is missing or of another type, and the
            // click is then ignored.
            var statusViewModel = DataContext as StatusViewModel;
            if (statusViewModel != null)
                statusViewModel.ShowStoragePathInExplorer();
        }
    }
}
