namespace Obratia.Soa.Application.Pipeline.ViewModel
{
  using System;
  using System.ComponentModel;
  using System.Diagnostics;
  using System.Linq;
  using System.Threading;
  using System.Windows;
  using System.Windows.Threading;
  using Obratia.Soa.Application.Pipeline.Model;
  using Obratia.Soa.Application.Pipeline.Vocabulary;
  using Obratia.Soa.Media;
  using Obratia.Soa.Pipeline;
  using Obratia.Soa.Vocabulary;

  /// <summary>
  /// View model for a Print Document.
  /// </summary>
  public class PrintDocumentViewModel : DocumentViewModel<PrintDocumentModel>, IDisposable
  {
    GarbageCollectionTester test = new GarbageCollectionTester("PrintDocumentViewModel");

    /// <summary>
    /// Initializes a new instance of the PrintDocumentViewModel class.
    /// </summary>
    /// <param name="model">Document Model</param>
    public PrintDocumentViewModel(PrintDocumentModel model)
      : base(model, new PrintClipsViewModel(model))
    {
      // Unsubscribed in Dispose; without that the document would keep this view model alive
      // through the handler.
      Model.Document.PropertyChanged += OnPrintDocumentPropertyChanged;

      // get a ref
      var options = MainModel.OptionsModel;
      PropertyChanged += OnBaseViewModelPropertyChanged;
      // Engine events may arrive off the UI thread, so the handler marshals back to the dispatcher
      // before showing anything.
      this.Model.PlayoutEngine.SessionEvent += this.Engine_SessionEvent;
    }

    /// <summary>
    /// Delegate executed on session events async
    /// </summary>
    /// <param name="sender">object making the call.</param>
    /// <param name="e">System session args.</param>
    private void Engine_SessionEvent(object sender, Obratia.Soa.Pipeline.EngineEventArgs e)
    {
      if (e is Obratia.Soa.Pipeline.DeviceAlertEventArgs || e is Obratia.Soa.Pipeline.DeviceFailureEventArgs)
      {
        // Invoke is synchronous: the engine thread waits until the dialog call returns on the UI
        // thread.
        Application.Current.Dispatcher.Invoke((ThreadStart)(() => this.FireDisplayDialog(e)));
      }
    }

    /// <summary>
    /// Finalizes an instance of the PrintDocumentViewModel class.
    /// </summary>
    ~PrintDocumentViewModel()
    {
      // The finalizer calls the public Dispose, so Dispose runs even if the owner never calls it.
      Dispose();
    }

    /// <summary>
    /// Activates the document
    /// </summary>
    public override void Activate()
    {
      if (!this.CanActivate)
      {
        return;
      }

     // Check firmware version
      var thePipeline = (this.Model.Document.Service != null) ? this.Model.Document.Service.Name : string.Empty;
      // When the document has no service, the name is empty and the lookup normally finds nothing,
      // so the firmware check is skipped.
      var firmware = MainModel.PipelineServiceBrowser.Pipelines.FirstOrDefault(p => p.Name == thePipeline);
      
      if (firmware != null)
      {
        var versionNumbers = firmware.Version.Split('.');

        // Any version up to 2.5 is treated as outdated, e.g. "2.5", "1.3" and "1.9" stop
        // activation but "2.6" and "3.0" do not. A non-numeric part makes int.Parse
        // throw here, outside the try block.
        if (versionNumbers.Length >= 2 && (int.Parse(versionNumbers[0]) < 2 || (int.Parse(versionNumbers[0]) == 2 && int.Parse(versionNumbers[1]) <= 5)))
        {
          FireDisplayDialog(new UpdateFirmwareMessageBoxInfo());
          return;
        }
      }
      
      PrintEngine op = this.Model.PlayoutEngine as PrintEngine;
      var printDoc = this.Model.Document;
      // Captured before Stop, because Stop changes EngineState and the preview flag would then
      // always be false.
      this.wasPreviewingWhenActivated = this.Model.EngineOperation == EngineOperation.Preview && this.Model.EngineState != EngineState.Idle;
      try
      {
        if (this.Model.EngineState != EngineState.Idle)
        {
          this.Model.Stop();
        }

        OptionsModel options = MainModel.OptionsModel;
        // The engine must be initialized before the device preroll, postroll and clip list are set
        // on it.
        this.Model.InitializeEngine();

        op.Device.Preroll = options.Preroll;
        op.Device.Postroll = options.Postroll;

        this.Model.AddClips();

        op.Device.Preview = printDoc.Preview;
        // Mode is assigned, not OR-ed, so flags from an earlier activation never carry over. An
        // assemble (or crash) edit records every track; an insert edit records the chosen ones.
        op.Device.Mode = DeviceMessage.EditMode.Assemble;

        if (printDoc.PrintType == PrintDocument.PrintTypes.Crash)
        {
          op.Device.Mode |= DeviceMessage.EditMode.Assemble;
        }

        if (printDoc.PrintType == PrintDocument.PrintTypes.Insert)
        {
          op.Device.Preview = printDoc.Preview;
          op.Device.Mode = DeviceMessage.EditMode.Insert;
          op.Device.Mode |= printDoc.VideoTrack ? DeviceMessage.EditMode.Video : 0;
          op.Device.Mode |= printDoc.AnalogAudioTrack1 ? DeviceMessage.EditMode.Audio1 : 0;
          op.Device.Mode |= printDoc.AnalogAudioTrack2 ? DeviceMessage.EditMode.Audio2 : 0;

          // Digital audio tracks are sent as EditFlags, separate from the video and analog bits in
          // Mode.
          op.Device.Flags = DeviceMessage.EditFlags.None;
          op.Device.Flags |= printDoc.DigitalAudioTrack1 ? DeviceMessage.EditFlags.DigitalAudio1 : 0;
          op.Device.Flags |= printDoc.DigitalAudioTrack2 ? DeviceMessage.EditFlags.DigitalAudio2 : 0;
          op.Device.Flags |= printDoc.DigitalAudioTrack3 ? DeviceMessage.EditFlags.DigitalAudio3 : 0;
          op.Device.Flags |= printDoc.DigitalAudioTrack4 ? DeviceMessage.EditFlags.DigitalAudio4 : 0;

          // Must have at least one track if we are doing an Insert Edit
          if (op.Device.Mode == DeviceMessage.EditMode.Insert && op.Device.Flags == DeviceMessage.EditFlags.None)
          {
            FireDisplayDialog(new NoTrackSelectedMessageBoxInfo());
            return;
          }
        }

        op.StartPlayout();
      }
      catch (Exception e)
      {
        // Errors are traced and passed to the model instead of rethrown, so activation failures
        // reach the UI as error events.
        Trace.WriteLineIf(PipelineControl.TraceError, string.Format("PrintDocumentViewModel: Activate Error: {0}", e.Message));          
        this.Model.FireErrorOccurred(e);
      }
    }

    /// <summary>
    /// Gets or sets PrintType
    /// </summary>
    public int PrintType
    {
      get
      {
        return (int)this.Model.Document.PrintType;
      }

      set
      {
        PrintClipsViewModel printClipsVm = clipsViewModel as PrintClipsViewModel;
        this.Model.Document.PrintType = (PrintDocument.PrintTypes)value;
        if (this.Model.Document.PrintType == PrintDocument.PrintTypes.Assemble)
        {
          TimeCode tc = printClipsVm.MarkInTimeCode.Clone();
          // Assemble always starts at the mark in moved to 00:00:03:00 and switches to the
          // zero-based time base; other types follow the deck's (RS-422 device) time code.
          tc.FromTime(new TimeCodeTime { Hours = 0, Minutes = 0, Seconds = 3, Frames = 0 });
          printClipsVm.MarkInTimeCode = tc;
          this.Model.UpdateTimeBase(TimeBase.Zero);
        }
        else
        {
          this.Model.UpdateTimeBase(TimeBase.Device);
        }

        // Changing the type to Insert can leave no track selected, so the check runs here as well
        // as on track changes.
        this.EnsureInsertModeHasOneTrackSelected();

        this.OnPropertyChanged("PrintOptionsEnabled");
        printClipsVm.OnPropertyChanged("IsCrash");
      }
    }

    /// <summary>
    /// Gets a value indicating whether gets Is Print Disabled.
    /// </summary>
    public bool PrintOptionsEnabled
    {
      get
      {
        // Track options can only be edited in insert mode while controls are enabled.
        return this.ControlsEnabled && this.PrintType == (int)PrintDocument.PrintTypes.Insert;
      }
    }

    /// <summary>
    /// Base property changed
    /// </summary>
    /// <param name="sender">Sender object</param>
    /// <param name="e">Property changed args.</param>
    private void OnBaseViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName == "ControlsEnabled")
      {
        // PrintOptionsEnabled depends on ControlsEnabled, so bound views need a separate change
        // notice.
        this.OnPropertyChanged(new PropertyChangedEventArgs("PrintOptionsEnabled"));
      }
    }

    /// <summary>
    /// Property change delegate.
    /// </summary>
    /// <param name="sender">Event sender.</param>
    /// <param name="e">Event args.</param>
    private void OnPrintDocumentPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      switch (e.PropertyName)
      {
        case "VideoTrack":
        case "AnalogAudioTrack1":
        case "AnalogAudioTrack2":
        case "DigitalAudioTrack1":
        case "DigitalAudioTrack2":
        case "DigitalAudioTrack3":
        case "DigitalAudioTrack4":
          this.EnsureInsertModeHasOneTrackSelected();
          break;
      }
    }

    /// <summary>
    /// Make sure there is at least one track selected for insert mode.
    /// </summary>
    private void EnsureInsertModeHasOneTrackSelected()
    {
      PrintDocument printDoc = this.Model.Document;
      if (printDoc != null && printDoc.PrintType == PrintDocument.PrintTypes.Insert && !printDoc.VideoTrack
         && !printDoc.AnalogAudioTrack1 && !printDoc.AnalogAudioTrack2
         && !printDoc.DigitalAudioTrack1 && !printDoc.DigitalAudioTrack2
         && !printDoc.DigitalAudioTrack3 && !printDoc.DigitalAudioTrack4)
      {
        // Deferred at background priority so the current property change finishes before the
        // defaults are set. Setting the tracks here raises the same property changes again, but
        // the check then finds tracks selected and does not loop.
        Application.Current.Dispatcher.BeginInvoke(
          (ThreadStart)(() =>
        {
          // Show the message box
          this.FireDisplayDialog(new NoTrackSelectedMessageBoxInfo());

          // Enabled the video track and both analog tracks so a two track edit and insert is allowed
          printDoc.VideoTrack = true;
          printDoc.AnalogAudioTrack1 = true;
          printDoc.AnalogAudioTrack2 = true;
        }),
          DispatcherPriority.Background);
      }
    }

    /// <summary>
    /// Dispose the view model.
    /// </summary>
    public override void Dispose()
    {
      if (this.Model != null)
      {
        this.Model.PlayoutEngine.SessionEvent -= this.Engine_SessionEvent;

        if (this.Model.Document != null)
        {
          this.Model.Document.PropertyChanged -= this.OnPrintDocumentPropertyChanged;
        }
      }

      // Unsubscribed even when Model is null, because this subscription is on the view model
      // itself.
      PropertyChanged -= this.OnBaseViewModelPropertyChanged;

      base.Dispose();
    }
  }
}
