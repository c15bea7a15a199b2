namespace Obratia.Soa.Application.Pipeline.ViewModel
{
  using Obratia.Soa.Application.Pipeline.Properties;

  /// <summary>
  /// Display's information for a message box to display, indicating that attempting to insert but no tracks are currently
  /// selected.
  /// </summary>
  public class NoTrackSelectedMessageBoxInfo
  {
    /// <summary> 
    /// Public Constructor
    /// </summary>
    public NoTrackSelectedMessageBoxInfo()
    {
    }

    /// <summary>
    /// Gets the message
    /// </summary>
    public string Message
    {
      get
      {
        // Text comes from the resource file, so it follows the UI culture; this class holds no
        // state and may be created freshly each time it is shown.
        return Resources.InsertModeNoTrackSelectedMessage;
      }
    }

    /// <summary>
    /// Gets the caption
    /// </summary>
    public string Caption
    {
      get
      {
        return Resources.InsertModeNoTrackSelectedCaption;
      }
    }
  }
}
