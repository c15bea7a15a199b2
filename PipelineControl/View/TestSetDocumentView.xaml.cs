/*
 * Binds the test set document's controls to the TestSetDocumentViewModel's document settings and
 * switches the clip area between the ClipsView and TabularClipsView layouts. The layout choice is
 * kept in the view model's IsDisplayingTabular. It is re-read whenever the data context changes
 * and set by the two layout buttons, which also re-sort the clips by created time. A deactivation
 * request is answered through a Yes/No message box.
 */
using System.Windows;
using System.Windows.Controls;
using Obratia.Soa.Application.Pipeline.Properties;
using Obratia.Soa.Application.Pipeline.ViewModel;
using Obratia.Soa.Application.Pipeline.Controls;
using Primitives = System.Windows.Controls.Primitives;
using MessageBox = Obratia.Soa.Application.Pipeline.Controls.MessageBox;

namespace Obratia.Soa.Application.Pipeline.View
{
    public partial class TestSetDocumentView
    {
        public TestSetDocumentView()
        {
            InitializeComponent();

            var binding = new System.Windows.Data.Binding("Activated");
            binding.Converter = new BooleanToVisibilityConverter();

            CloseDocument.SetBinding(Button.CommandProperty, new System.Windows.Data.Binding("CloseCommand"));
            Activated.SetBinding(Primitives.ToggleButton.IsCheckedProperty, new System.Windows.Data.Binding("Activated"));
            // PropertyChanged pushes every keystroke to Model.Document.Path, instead of the
            // TextBox default of updating when focus is lost.
            Path.SetBinding(TextBox.TextProperty, new System.Windows.Data.Binding("Model.Document.Path")
            {
                UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged
            });
            // The slider and the text block read the same Frames source, so the text follows the
            // slider through the model.
            Frames.SetBinding(Primitives.RangeBase.ValueProperty, new System.Windows.Data.Binding("Model.Document.Frames"));
            FramesText.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("Model.Document.Frames"));
            IterateContainers.SetBinding(Primitives.ToggleButton.IsCheckedProperty, new System.Windows.Data.Binding("Model.Document.IterateContainers"));
            IterateVideo.SetBinding(Primitives.ToggleButton.IsCheckedProperty, new System.Windows.Data.Binding("Model.Document.IterateVideo"));
            IterateAudio.SetBinding(Primitives.ToggleButton.IsCheckedProperty, new System.Windows.Data.Binding("Model.Document.IterateAudio"));
            UseSigGen.SetBinding(Primitives.ToggleButton.IsCheckedProperty, new System.Windows.Data.Binding("Model.Document.UseSigGen"));
            ClearAllClips.Click += ClearAllClips_Click;
            ClipView.Click += ClipView_Click;
            ListView.Click += ListView_Click;

            // The clip layout is chosen here rather than in the constructor because it depends on
            // IsDisplayingTabular, which is only known once a data context arrives.
            DataContextChanged += TestSetDocumentView_DataContextChanged;
        }

        void TestSetDocumentView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var vm = DataContext as TestSetDocumentViewModel;
            // A missing context, or one that is not a TestSetDocumentViewModel, falls back to the
            // ClipsView layout.
            if (null != vm && vm.IsDisplayingTabular)
            {
                TestSetClips.ContentTemplate = GetDataTemplate(typeof(TabularClipsView), typeof(LogClipsViewModel));
            }
            else
            {
                TestSetClips.ContentTemplate = GetDataTemplate(typeof(ClipsView), typeof(LogClipsViewModel));
            }
            // The content comes from the view model's ClipsViewModel, which the template presents
            // as a LogClipsViewModel.
            TestSetClips.SetBinding(ContentProperty, new System.Windows.Data.Binding("ClipsViewModel"));
        }

        void ClearAllClips_Click(object sender, RoutedEventArgs e)
        {
            var vm = DataContext as TestSetDocumentViewModel;
            if (null != vm)
            {
                vm.ClipsViewModel.ClearAllClips();
            }
        }

        void ListView_Click(object sender, RoutedEventArgs e)
        {
            var vm = DataContext as TestSetDocumentViewModel;
            if (null != vm)
            {
                // Storing the flag lets a later data context change restore the tabular layout.
                // The template switch below happens even when no view model is present.
                vm.ClipsViewModel.SortClipsByCreatedTime(false);
                vm.IsDisplayingTabular = true;
            }
            
            TestSetClips.ContentTemplate = GetDataTemplate(typeof(TabularClipsView), typeof(LogClipsViewModel));
            TestSetClips.SetBinding(ContentProperty, new System.Windows.Data.Binding("ClipsViewModel"));
        }

        void ClipView_Click(object sender, RoutedEventArgs e)
        {
            var vm = DataContext as TestSetDocumentViewModel;
            if (null != vm)
            {
                // Mirrors ListView_Click, but clears the flag and returns to the ClipsView layout.
                vm.ClipsViewModel.SortClipsByCreatedTime(false);
                vm.IsDisplayingTabular = false;
            }
            
            TestSetClips.ContentTemplate = GetDataTemplate(typeof(ClipsView), typeof(LogClipsViewModel));
            TestSetClips.SetBinding(ContentProperty, new System.Windows.Data.Binding("ClipsViewModel"));
        }

        #region Overrides of DocumentView
        protected override bool OnDisplayDialog(object sender, object info)
        {
            base.OnDisplayDialog(sender, info);
            // For a deactivation request, Yes sets ForceDeactivation, and false is returned
            // whatever the answer. Any other info returns true.
            if (info is RequestDeactivationArg)
            {
                var arg = info as RequestDeactivationArg;
                {
                    var result = MessageBox.Show(
                        System.Windows.Application.Current.MainWindow,
                        Properties.Resources.ClipCapturingMessage,
                        Properties.Resources.ClipCapturingCaption,
                        MessageBoxButton.YesNo,
                        MessageBoxImage.Hand
                    );
                    // Puts the Activated toggle into its indeterminate state before the answer is
                    // written back to the request.
                    Activated.IsChecked = null;
                    arg.ForceDeactivation = result == MessageBoxResult.Yes;
                }
                return false;
            }
            return true;
        }
        #endregion
    }
}
