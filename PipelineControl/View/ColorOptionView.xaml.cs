/*
 * Shows one colour option as a swatch whose fill comes from the bound Value through
 * ClipColorsToBrushConverter, beside its FriendlyName text.
 */
namespace Obratia.Soa.Application.Pipeline.View
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Shapes;
    using Obratia.Soa.Application.Pipeline.ValueConverters;
    using Obratia.Soa.Application.Pipeline.ViewModel;

    /// <summary>
    /// Interaction logic for ColorOptionView.xaml
    /// </summary>
    public partial class ColorOptionView : UserControl
    {
        /// <summary>
        /// One converter instance per view, used by the swatch binding.
        /// </summary>
        private ClipColorsToBrushConverter colorConverter = new ClipColorsToBrushConverter();

        public ColorOptionView()
        {
            InitializeComponent();

            Binding colorBinding = new Binding("Value");
            colorBinding.Converter = this.colorConverter;
            // The converter turns the option's Value into the brush that fills the rectangle.
            this.ColorSwatch.SetBinding(Rectangle.FillProperty, colorBinding);
            this.Text.SetBinding(TextBlock.TextProperty, new Binding("FriendlyName"));
        }

    }
}
