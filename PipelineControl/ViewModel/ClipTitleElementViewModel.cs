/*
 * Holds one piece of a parsed clip title for display: its text, plus a background brush that is
 * transparent for literal text and black for other tokens. The brushes are frozen statics shared
 * by every instance.
 */
using System.Windows.Media;

namespace Obratia.Soa.Application.Pipeline.ViewModel
{
    /// <summary>
    /// View Model for a singular title element.  Used by translator UI.
    /// </summary>
    public class ClipTitleElementViewModel
    {
        private string text;
        private bool isLiteral;

        public ClipTitleElementViewModel(string text, bool isLiteral) 
        {
            this.text = text;
            this.isLiteral = isLiteral;
        }

        static ClipTitleElementViewModel()
        {
            transparentFrozenBrush = Brushes.Transparent;
            transparentFrozenBrush.Freeze();

            blackFrozenBrush = Brushes.Black;
            blackFrozenBrush.Freeze();
        }

        private static readonly Brush transparentFrozenBrush; 
        private static readonly Brush blackFrozenBrush; 

        public string Text 
        {
            get 
            {
                // Only non-literal tokens are renamed, so a literal Essence stays as written while
                // the Essence token shows as Codec.
                return !this.isLiteral && this.text == "Essence" ? "Codec" : this.text;
            }
        }

        public Brush Background 
        { 
            get 
            {
                return this.isLiteral ? transparentFrozenBrush : blackFrozenBrush;
            } 
        }
    }
}
