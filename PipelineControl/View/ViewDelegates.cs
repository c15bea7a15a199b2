namespace Obratia.Soa.Application.Pipeline.View
{
  /// <summary>
  /// Handler for a request to remove an item from the wall.
  /// </summary>
  /// <param name="sender">The sender of the event.</param>
  /// <param name="args">The arguments that describe the removal.</param>
  public delegate void RemoveFromWallEventHandler( object sender, RemoveFromWallArgs args );

  /// <summary>
  /// Handler for an update of a video item document.
  /// </summary>
  /// <param name="sender">The sender of the event.</param>
  /// <param name="args">The arguments that describe the update.</param>
  public delegate void UpdateVideoItemDocumentHandler( object sender, UpdateVideoItemDocumentArgs args );
}
