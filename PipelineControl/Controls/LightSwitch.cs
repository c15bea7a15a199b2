using System.Windows;
using System.Windows.Controls.Primitives;

namespace Obratia.Soa.Application.Pipeline.Controls
{
    /// <summary>
    /// The documents' on/off switch: a three-state toggle drawn as a lamp (Themes/Generic.xaml),
    /// lit when checked and shown as pending while IsChecked is null.
    /// </summary>
    public class LightSwitch : ToggleButton
    {
        static LightSwitch()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LightSwitch), new FrameworkPropertyMetadata(typeof(LightSwitch)));
        }
    }
}
