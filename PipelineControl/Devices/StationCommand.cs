namespace Obratia.Soa.Application.Pipeline.Devices {
  using System.Windows;
  using System.Windows.Controls;

  using Obratia.Soa.Media;
  using Obratia.Soa.Pipeline;

  /// <summary>
  /// Station command enumeration which defines different types of station commands.
  /// </summary>
  public enum StationCommand {
    /// <summary>
    /// The Rewind command.
    /// </summary>
    Rewind,

    /// <summary>
    /// The Fast forward command.
    /// </summary>
    FastForward,

    /// <summary>
    /// The Play command.
    /// </summary>
    Play,

    /// <summary>
    /// The Stop command.
    /// </summary>
    Stop,

    /// <summary>
    /// The Jog command.
    /// </summary>
    Jog,

    /// <summary>
    /// The Record command.
    /// </summary>
    Record,

    /// <summary>
    /// The Option command.
    /// </summary>
    Option
  };
}
