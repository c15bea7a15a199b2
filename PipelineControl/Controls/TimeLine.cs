namespace Obratia.Soa.Application.Pipeline.Controls {
  using System;
  using System.Windows;
  using System.Windows.Controls;

  using Obratia.Soa.Pipeline;
  using Obratia.Soa.Media;

  /// <summary>
  /// Time interval enumeration.
  /// </summary>
  public enum TimeInterval {
    /// <summary>
    /// One vertical bar represents one minute.
    /// </summary>
    OneMinute = 60,
    /// <summary>
    /// One vertical bar represents five minutes.
    /// </summary>
    FiveMinutes = 300,
    /// <summary>
    /// One vertical bar represents fifteen minutes.
    /// </summary>
    FifteenMinutes = 900,
    /// <summary>
    /// One vertical bar represents thirty minutes.
    /// </summary>
    ThirtyMinutes = 1800,
    /// <summary>
    /// One vertical bar represents sixty minutes.
    /// </summary>
    SixtyMinutes = 3600
  }

  /// <summary>
  /// Delegate for a content changed event.
  /// </summary>
  /// <param name="sender">The sender of the event.</param>
  /// <param name="args">The arguments that declare how the content is changing.</param>
  public delegate void ContentChangedHandler( object sender, ContentChangedEventArgs args );

  /// <summary>
  /// Delegate for a content changing event.
  /// </summary>
  /// <param name="sender">The sender of the event.</param>
  /// <param name="args">The arguments that declare how the content is changing.</param>
  public delegate void ContentChangingHandler( object sender, ContentChangingEventArgs args );




  /// <summary>
  /// Interface for data that can be represented by an event item.
  /// </summary>
  public interface IEventItem {
    /// <summary>
    /// Gets the minimum time that can be displayed.
    /// </summary>
    TimeSpan MinTime { get; }
    /// <summary>
    /// Gets the maximum time that can be displayed.
    /// </summary>
    TimeSpan MaxTime { get; }
    /// <summary>
    /// Gets the maximum duration.
    /// </summary>
    TimeSpan MaxDuration { get; }
    /// <summary>
    /// Gets or sets the start time.
    /// </summary>
    TimeSpan Start { get; set; }
    /// <summary>
    /// Gets the end time.
    /// </summary>
    TimeSpan End { get; }
    /// <summary>
    /// Gets or sets the duration.
    /// </summary>
    TimeSpan Duration { get; set; }

    /// <summary>
    /// Determines if one event intersect with another
    /// </summary>
    /// <param name="start">The start time</param>
    /// <param name="duration">The duration</param>
    /// <returns>True if they intersect, false otherwise</returns>
    bool Intersects( TimeSpan start, TimeSpan duration );

    /// <summary>
    /// Determines if one item contains a time
    /// </summary>
    /// <param name="time">The Time that will be evaluated</param>
    /// <returns>True if it contains a time inclusive of the endpoints.</returns>
    bool Contains( TimeSpan time );

    /// <summary>
    /// Determines if the time falls within the time from the beginning.
    /// </summary>
    /// <param name="time">The start time.</param>
    /// <param name="threshold">The threshold.</param>
    /// <returns><c>true</c> if any time falls within time
    /// from start; otherwise, <c>false</c>.</returns>
    bool WithinStart( TimeSpan time, TimeSpan threshold );

    /// <summary>
    /// Determines if the time falls within the threshold of the end.
    /// </summary>
    /// <param name="time">The time to evaluate.</param>
    /// <param name="threshold">The threshold to evaluate within.</param>
    /// <returns><c>true</c> if any time falls within time
    /// of end; otherwise, <c>false</c>.</returns>
    bool WithinEnd( TimeSpan time, TimeSpan threshold );
  }

  /// <summary>
  /// Markin markout item interface.
  /// </summary>
  public interface IMarkInItem
  {
    /// <summary>
    /// Gets the MarkOut TimeCode.
    /// </summary>
    TimeCode MarkOut { get; }

    /// <summary>
    /// Gets the MarkIn TimeCode.
    /// </summary>
    TimeCode MarkIn { get; }
  }
}
