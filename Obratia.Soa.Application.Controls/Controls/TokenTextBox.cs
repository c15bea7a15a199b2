using System.Windows;
using System.Windows.Controls;
using Obratia.Soa.IO;

namespace Obratia.Soa.Application.Controls
{
	/// <summary>
	/// Is used as a text box that disabled invalid filesystem path characters.
	/// </summary>
	[StyleTypedPropertyAttribute(Property = "Style", StyleTargetType = typeof(TokenTextBox))]
  public class TokenTextBox : TextBox
  {
		/// <summary>
		/// Typed characters from Path.InvalidNameChars are blocked, so the text stays usable in a
		/// file name.
		/// </summary>
		public TokenTextBox()
		{
			AcceptsReturn = false;

			FilteredTextBoxHelper.CreateHelper(this, Path.InvalidNameChars);
		}

		/// <summary>
		/// Marks the drag-over event as handled.
		/// </summary>
		/// <param name="e"><see cref="DragEventArgs"/>.</param>
		protected override void OnPreviewDragOver( DragEventArgs e )
		{
			// Handling the preview keeps the TextBox's own drag-over handling from running,
			// leaving drag feedback to outer handlers.
			e.Handled = true;
		}

		static TokenTextBox()
		{
			// Makes the control look up a style keyed by its own type.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(TokenTextBox), new FrameworkPropertyMetadata(typeof(TokenTextBox)));
		}
  }
}
