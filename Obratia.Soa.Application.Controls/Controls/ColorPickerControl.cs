/*
 * Holds a Color that binds two-way by default. When the template supplies a ButtonBase named
 * PART_Button, a click opens a Windows Forms color dialog seeded with the current color and writes
 * the chosen color back only on OK. Colors cross between WPF and System.Drawing channel by
 * channel.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Obratia.Soa.Application.Controls
{
    /// <summary>
    /// Shows the selected color on a button; the button opens the color dialog.
    /// </summary>
    [TemplatePart(Name = "PART_Button", Type = typeof(ButtonBase))]
    public class ColorPickerControl : Control
    {
        /// <summary>
        /// Defaults to black; a binding on SelectedColor receives the dialog's choice without
        /// setting Mode.
        /// </summary>
        public static readonly DependencyProperty SelectedColorProperty =
            DependencyProperty.Register("SelectedColor", typeof(Color), typeof(ColorPickerControl),
                new FrameworkPropertyMetadata(Colors.Black, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        static ColorPickerControl()
        {
            // Makes the control look up its template from the style keyed by its own type.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ColorPickerControl),
                new FrameworkPropertyMetadata(typeof(ColorPickerControl)));
        }

        public Color SelectedColor
        {
            get { return (Color)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // A missing or non-button part is tolerated; the control then never opens the dialog.
            ButtonBase button = GetTemplateChild("PART_Button") as ButtonBase;
            if (button != null)
            {
                button.Click += OnButtonClick;
            }
        }

        private void OnButtonClick(object sender, RoutedEventArgs e)
        {
            // Cancelling leaves SelectedColor unchanged, and the dialog is disposed either way.
            using (System.Windows.Forms.ColorDialog dialog = new System.Windows.Forms.ColorDialog())
            {
                Color color = SelectedColor;
                dialog.Color = System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    SelectedColor = Color.FromArgb(dialog.Color.A, dialog.Color.R, dialog.Color.G, dialog.Color.B);
                }
            }
        }
    }
}
