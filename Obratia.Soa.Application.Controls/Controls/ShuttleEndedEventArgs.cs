using System.Windows;

namespace Obratia.Soa.Application.Controls
{
  /// <summary>
  /// Shuttle operation ended event data.
  /// </summary>
  public class ShuttleEndedEventArgs : RoutedEventArgs
  {
    /// <summary>
    /// Class constructor.
    /// </summary>
    public ShuttleEndedEventArgs()
      : base(JogWheel.ShuttleEndedEvent)
    {
    }
  }
}
