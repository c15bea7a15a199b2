using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Obratia.Soa.Application.Pipeline.Controls;
using Obratia.Soa.Application.Pipeline.ViewModel;
using Obratia.Soa.Vocabulary;

namespace Obratia.Soa.Application.Pipeline.View
{
    public partial class DefaultMetadataLabelsView
    {
        /// <summary>
        /// Initializes a new instance of the DefaultMetadataLabelsView class.
        /// </summary>
        public DefaultMetadataLabelsView()
        {
            InitializeComponent();

            this.MetadataLabels.DisplayMemberPath = "Name";
            this.MetadataLabels.SetBinding(ScrollingTabControl.ItemsSourceProperty, new Binding("DocumentModel.DefaultMetadataLabels"));
            this.MetadataLabels.ContentTemplate = BaseView.GetDataTemplate(typeof(MetadataLabelView), typeof(Obratia.Soa.Vocabulary.Label));

            // Saves the labels whenever focus leaves the tab control, so edits are stored without
            // an explicit save step.
            this.MetadataLabels.LostFocus += new RoutedEventHandler(SelectedLabel_LostFocus);

            // Labels are generated when the expander opens, not when the view is built.
            this.Labels.Expanded += new RoutedEventHandler(Labels_Expanded);
        }

        /// <summary>
        /// Saves the default metadata labels
        /// </summary>
        private void SelectedLabel_LostFocus(object sender, RoutedEventArgs e)
        {
            // The DataContext is expected to be a ClipsViewModel; with any other context nothing
            // is saved.
            var viewModel = this.DataContext as ClipsViewModel;

            if (viewModel != null)
            {
                viewModel.DocumentModel.SaveDefaultMetadataLabels();
            }
        }

        /// <summary>
        /// Handles loading labels that don't already exist in this particular document
        /// </summary>
        /// <param name="sender">Object that sent event</param>
        /// <param name="e">The event arguments</param>
        private void Labels_Expanded(object sender, RoutedEventArgs e)
        {
            // With any DataContext other than a ClipsViewModel, expanding the labels does nothing.
            var viewModel = this.DataContext as ClipsViewModel;

            if (viewModel != null)
            {
                viewModel.DocumentModel.GenerateDefaultMetadataLabels();
            }
        }

    }
}
