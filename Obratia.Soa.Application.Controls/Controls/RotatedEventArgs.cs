using System.Windows;

namespace Obratia.Soa.Application.Controls
{
  /// <summary>
  /// Rotation event data for the Rotated event.
  /// </summary>
  public class RotatedEventArgs : RoutedEventArgs
  {
    /// <summary>
    /// The value is set once in the constructor and is read-only afterward.
    /// </summary>
    private RotateDirection direction;
    private double degreesRotated;
    /// <summary>
    /// Class constructor.
    /// </summary>
    /// <param name="direction">Wheel rotation direction.</param>
    /// <param name="degreesRotated">Degree amount rotated.</param>
    public RotatedEventArgs(RotateDirection direction, double degreesRotated)
      : base(JogWheel.RotatedEvent)
    {
      this.direction = direction;
      this.degreesRotated = degreesRotated;
    }
    /// <summary>
    /// Get the wheel rotation direction.
    /// </summary>
    public RotateDirection Direction
    {
      get { return this.direction; }
    }
    /// <summary>
    /// Gets the number of degrees the wheel rotated since the last event.
    /// </summary>
    public double DegreesRotated
    {
      get { return this.degreesRotated; }
    }
  }
}
