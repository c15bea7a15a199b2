using System.Windows;
using System.Windows.Input;

namespace Obratia.Soa.Application.Pipeline.Input {
  /// <summary>
  /// The canacceptkeygesturecallback delegate.
  /// </summary>
  public delegate bool CanAcceptKeyGestureCallback( object targetElement, InputEventArgs inputEventArgs );
} // namespace
