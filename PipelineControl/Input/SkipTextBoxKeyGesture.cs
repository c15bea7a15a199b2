using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Obratia.Soa.Application.Pipeline.Input {
  /// <summary>
  /// A key gesture that does not fire while a text field has the keyboard focus, so plain keys
  /// (letters, space) can be shortcuts and still be typed. Unlike KeyGesture it accepts letter
  /// keys without modifiers.
  /// </summary>
  public class SkipTextBoxKeyGesture : InputGesture {
    public SkipTextBoxKeyGesture( Key key )
      : this( key, ModifierKeys.None ) {
    }

    public SkipTextBoxKeyGesture( Key key, ModifierKeys modifiers ) {
      this.key = key;
      this.modifiers = modifiers;
    }

    public override bool Matches( object targetElement, InputEventArgs inputEventArgs ) {
      KeyEventArgs keyEventArgs = inputEventArgs as KeyEventArgs;
      if ( keyEventArgs == null || keyEventArgs.Key != key || Keyboard.Modifiers != modifiers ) {
        return false;
      }
      return !( Keyboard.FocusedElement is TextBoxBase );
    }

    private readonly Key key;
    private readonly ModifierKeys modifiers;
  }
} // namespace
