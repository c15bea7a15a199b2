/*
 * Carries a shuttle speed as event data, tied to the JogWheel shuttled routed event.
 */
using System.Windows;

namespace Obratia.Soa.Application.Controls
{
  public class ShuttleEventArgs : RoutedEventArgs
  {
    public ShuttleEventArgs(double shuttleSpeed)
      : base(JogWheel.ShuttledEvent)
    {
      this.ShuttleSpeed = shuttleSpeed;
    }

    /// <summary>
    /// Set only by the constructor, so handlers all read the same speed.
    /// </summary>
    public double ShuttleSpeed { get; private set; }
  }
}
