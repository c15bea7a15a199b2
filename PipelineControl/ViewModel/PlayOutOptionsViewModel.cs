namespace Obratia.Soa.Application.Pipeline.ViewModel
{
  using System.ComponentModel;
  using Obratia.Soa.Application.Pipeline.Model;
  using Obratia.Soa.Application.Pipeline.Vocabulary;

  /// <summary>
  /// Setting for playout options.
  /// </summary>
  public class PlayOutOptionsViewModel : OptionsViewModel
  {
    /// <summary>
    /// Initializes a new instance of the PlayOutOptionsViewModel class
    /// </summary>
    /// <param name="optionsModel">Target document model.</param>
    public PlayOutOptionsViewModel(OptionsModel optionsModel)
      : base(optionsModel)
    {
    }

    /// <summary>
    /// Gets a value indicating whether user can save
    /// </summary>
    public override bool CanSave
    {
      get
      {
          // Saving is always allowed, because no property in this screen reports a validation
          // error.
          return true;
      }
    }

    /// <summary>
    /// Gets or sets a value indicating the current frame queue value.
    /// </summary>
    public uint FrameQueue
    {
      get
      {
         return OptionsModel.FrameQueue;
      }

      set
      {
        if (OptionsModel.FrameQueue != value)
        {
          OptionsModel.FrameQueue = value;
          // The notice names FrameValue, the display string, not FrameQueue; bindings to
          // FrameQueue itself get no notice from this setter.
          OnPropertyChanged(new PropertyChangedEventArgs("FrameValue"));
        }
      }
    }

    /// <summary>
    /// Gets a value indicating the frame queue value.
    /// </summary>
    public string FrameValue
    {
      get
      {
        // Singular only for exactly 1, e.g. 8 gives "8 frames".
        return OptionsModel.FrameQueue.ToString() + (OptionsModel.FrameQueue == 1 ? " frame" : " frames");
      }
    }

    /// <summary>
    /// Gets the Minimum value for FrameQueue
    /// </summary>
    public double MinFrameQueue
    {
      get
      {
        // Returned as double, likely for slider bindings; the setter itself does not enforce this
        // range.
        return 8;
      }
    }

    /// <summary>
    /// Gets the Maximum value for FrameQueue
    /// </summary>
    public double MaxFrameQueue
    {
      get
      {
        return 22;
      }
    }

    /// <summary>
    /// Gets or sets a value indicating the current frame offset value.
    /// </summary>
    public int FrameOffset
    {
      get
      {
        return OptionsModel.PlayoutFrameOffset;
      }

      set
      {
        if (OptionsModel.PlayoutFrameOffset != value)
        {
          OptionsModel.PlayoutFrameOffset = value;
          OnPropertyChanged(new PropertyChangedEventArgs("FrameOffsetValue"));
        }
      }
    }

    /// <summary>
    /// Gets a value indicating the frame offset value.
    /// </summary>
    public string FrameOffsetValue
    {
      get
      {
        // Negative offsets read as plural, e.g. -1 gives "-1 frames".
        return OptionsModel.PlayoutFrameOffset.ToString() + (OptionsModel.PlayoutFrameOffset == 1 ? " frame" : " frames");
      }
    }

    /// <summary>
    /// Gets the Minimum value for Frame Offset
    /// </summary>
    public int MinFrameOffset
    {
      get
      {
        // The range is for the view only; FrameOffset accepts any int.
        return -16;
      }
    }

    /// <summary>
    /// Gets the Maximum value for Frame Offset
    /// </summary>
    public int MaxFrameOffset
    {
      get
      {
        return 16;
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether to ignore lost frames during playout.
    /// </summary>
    public bool? IgnoreLostFramesOnPlayout
    {
      get
      {
        return OptionsModel.IgnoreLostFramesOnPlayout;
      }

      set
      {
        // Null from a three-state check box is stored as false, so clearing the box turns the
        // option off.
        if (OptionsModel.IgnoreLostFramesOnPlayout != (value ?? false))
        {
          OptionsModel.IgnoreLostFramesOnPlayout = value ?? false;
          OnPropertyChanged(new PropertyChangedEventArgs("IgnoreLostFramesOnPlayout"));
        }
      }
    }

    /// <summary>
    /// Gets or sets a value indicating the current preroll skip value.
    /// </summary>
    public int PrerollSkip
    {
      get
      {
        return OptionsModel.PrerollSkip;
      }

      set
      {
        if (OptionsModel.PrerollSkip != value)
        {
          OptionsModel.PrerollSkip = value;
          OnPropertyChanged(new PropertyChangedEventArgs("PrerollSkipValue"));
        }
      }
    }

    /// <summary>
    /// Gets a value indicating the preroll skip value.
    /// </summary>
    public string PrerollSkipValue
    {
      get
      {
        return OptionsModel.PrerollSkip.ToString() + (OptionsModel.PrerollSkip == 1 ? " frame" : " frames");
      }
    }

    /// <summary>
    /// Gets the Minimum value for PrerollSkip
    /// </summary>
    public int MinPrerollSkip
    {
      get
      {
        // The range is for the view only; PrerollSkip accepts any int.
        return -64;
      }
    }

    /// <summary>
    /// Gets the Maximum value for PrerollSkip
    /// </summary>
    public int MaxPrerollSkip
    {
      get
      {
        return 64;
      }
    }

    /// <summary>
    /// Gets an error message indicating what is wrong with this object.
    /// </summary>
    public override string Error
    {
      get
      {
        // Always empty, so IDataErrorInfo bindings never show an error for this object.
        return string.Empty; 
      }
    }

    /// <summary>
    /// Gets errors that occurred with specific properties.
    /// </summary>
    /// <param name="columnName">Name of property</param>
    /// <returns>error if there is one</returns>
    public override string this[string columnName]
    {
      get
      {
        return string.Empty; 
      }
    }
  }
}
