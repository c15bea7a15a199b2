namespace Obratia.Soa.Application.Pipeline.Controls
{
  using System;
  using System.Windows;
  using System.Windows.Controls;



  /// <summary>
  /// Selection wrap around wrap around item right cliched handler.
  /// </summary>
  public delegate void WrapAroundItemRightClickedHandler( object sender, WrapAroundItemRightClickedArgs args );

  /// <summary>
  /// Delegate for an event raised when a range of time has been selected.
  /// </summary>
  /// <param name="sender">The sender of the event.</param>
  /// <param name="args">The arguments that describe which range of time
  /// has been selected.</param>
  public delegate void TimeRangeSelectedDelegate( object sender, TimeRangeSelectedArgs args );
}
