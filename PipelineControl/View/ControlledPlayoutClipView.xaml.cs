/*
 * Code-behind for a single clip item view; it shows the playout badge only while the bound clip
 * reports IsPlayingOut.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Shapes;
using Obratia.Soa.Application.Pipeline.ViewModel;

namespace Obratia.Soa.Application.Pipeline.View
{
    /// <summary>
    /// Interaction logic for ControlledPlayoutClipView.xaml
    /// </summary>
    public partial class ControlledPlayoutClipView : UserControl
    {
        public ControlledPlayoutClipView()
        {
            InitializeComponent();

            Binding visibleBinding = new Binding("Clip.IsPlayingOut");
            // BooleanToVisibilityConverter maps true to Visible and false to Collapsed, so the
            // hidden badge takes no layout space.
            visibleBinding.Converter = new BooleanToVisibilityConverter();
            PlayoutBadge.SetBinding(Path.VisibilityProperty, visibleBinding);
        }
    }
}
