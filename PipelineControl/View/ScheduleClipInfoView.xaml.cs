/*
 * Code-behind for the editor of one scheduled clip that binds its controls by path to a view model
 * supplied as DataContext. The start and end pickers push each change straight to the view model
 * and show its validation errors. A toggle links the two times, and a list offers clip colours and
 * writes the chosen one back.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;

using Obratia.Soa.Application.Controls;
using Obratia.Soa.Application.Pipeline.Properties;
using Obratia.Soa.Application.Pipeline.ViewModel;
using Obratia.Soa.Application.Pipeline.Vocabulary;
using Obratia.Soa.Vocabulary;


namespace Obratia.Soa.Application.Pipeline.View
{
    /// <summary>
    /// Interaction logic for ScheduleClipInfoView.xaml
    /// </summary>
    public partial class ScheduleClipInfoView : UserControl
    {
        #region Construction.

        public ScheduleClipInfoView()
        {
            InitializeComponent();

            var start = new Binding("Start");
            // PropertyChanged pushes every edit at once instead of waiting for the default
            // trigger. The two validation flags surface errors reported through IDataErrorInfo and
            // exceptions thrown while the source is updated.
            start.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            start.ValidatesOnDataErrors = true;
            start.ValidatesOnExceptions = true;
            StartTime.SetBinding(DateTimePicker.ValueProperty, start);
            var end = new Binding("End");
            end.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            end.ValidatesOnDataErrors = true;
            end.ValidatesOnExceptions = true;
            EndTime.SetBinding(DateTimePicker.ValueProperty, end);

            var clipName = new Binding("FileNameTokensViewModel");
            clipName.ValidatesOnDataErrors = true;
            clipName.ValidatesOnExceptions = true;
            // Binding DataContext rather than content makes the file-name control, and every
            // binding inside it, resolve against FileNameTokensViewModel.
            ClipName.SetBinding(DataContextProperty, clipName);

            ErrorText.SetBinding(TextBlock.TextProperty, new Binding("Error"));

            var link = new Binding("LinkStartAndEnd");
            link.Mode = BindingMode.TwoWay;
            Link.SetBinding(ToggleButton.IsCheckedProperty, link);
            Link.ToolTip = Properties.Resources.LockDurationToolTip;

            var colors = new Binding("AvailableColors");
            Colors.SetBinding(ItemsControl.ItemsSourceProperty, colors);
            // Each colour option is drawn with the ColorOptionView template for
            // OptionViewModel<ClipColors>. The selection is bound two-way, so the list shows
            // SelectedColor as selected only when it is one of the AvailableColors items.
            Colors.ItemTemplate = BaseView.GetDataTemplate(typeof(ColorOptionView), typeof(OptionViewModel<ClipColors>));
            var selectedColor = new Binding("SelectedColor");
            selectedColor.Mode = BindingMode.TwoWay;
            Colors.SetBinding(Selector.SelectedItemProperty, selectedColor);
        }

        #endregion
    }
}
