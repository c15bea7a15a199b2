using System.Windows;
using System.Windows.Controls;

namespace Obratia.Soa.Application.Controls
{
    /// <summary>
    /// Common base of NumericUpDown and IntegerUpDown: both take their template (PART_upButton,
    /// PART_downButton, PART_valueText) from the style keyed by this type.
    /// </summary>
    public abstract class NumericUpDownBase : Control
    {
        static NumericUpDownBase()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(NumericUpDownBase),
                new FrameworkPropertyMetadata(typeof(NumericUpDownBase)));
        }
    }
}
