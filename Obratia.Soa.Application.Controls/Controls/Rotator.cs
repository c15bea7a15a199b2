/*
 * Declares the two rotate directions and a handler delegate receiving RotatedEventArgs.
 */
using System.Windows;
using System.Windows.Controls;

namespace Obratia.Soa.Application.Controls
{
  public enum RotateDirection
  {
    Clockwise,
    Counterclockwise,
  }

  public delegate void RotatedRoutedEventHandler(object sender, RotatedEventArgs args);
}
