/*
 * Builds a one-line-per-item status text for a document's capture or playout engine and
 * republishes it as EngineState. It listens for EngineState and SessionEvent changes on the
 * document model and raises its own EngineState change through the WPF dispatcher. PreviewCommand
 * is passed straight through from the main window view model. Dispose detaches the listener.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

using Obratia.Soa.Application.Pipeline.Model;
using Obratia.Soa.Pipeline;

using Obratia.Soa.Application.Pipeline.Properties;
using Obratia.Soa.Application.Pipeline.Controls;

namespace Obratia.Soa.Application.Pipeline.ViewModel
{
  class EngineStateViewModel : BaseViewModel, IDisposable
  {
    #region Constructor

    public EngineStateViewModel(DocumentModel documentModel, MainWindowViewModel mainWindowViewModel) 
    {
      this.documentModel = documentModel;
      this.mainWindowViewModel = mainWindowViewModel;
      this.documentModel.PropertyChanged += new PropertyChangedEventHandler(documentModel_PropertyChanged);
    }


    /// <summary>
    /// Other document properties are ignored; the notification is skipped when no WPF Application
    /// exists.
    /// </summary>
    private void documentModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName == "EngineState" || e.PropertyName == "SessionEvent")
      {
        if (System.Windows.Application.Current != null)
        {
          System.Windows.Application.Current.Dispatcher.BeginInvoke((ThreadStart)delegate
          {
            this.OnPropertyChanged(new PropertyChangedEventArgs("EngineState"));
          });
        }
      }
    }

    /// <summary>
    /// Detaches the handler only if Dispose was never called, because Dispose suppresses
    /// finalization.
    /// </summary>
    ~EngineStateViewModel()
    {
      this.Dispose();
    }

    #endregion

    #region Models And References
    private DocumentModel documentModel;

    private MainWindowViewModel mainWindowViewModel;

    public DocumentModel DocumentModel
    {
      get
      {
        return this.documentModel;
      }
    }
    #endregion

    #region Commands
    /// <summary>
    /// Exposes the main window's command instance directly, so enabling and execution follow that
    /// command.
    /// </summary>
    public ICommand PreviewCommand
    {
      get 
      { 
        return this.mainWindowViewModel.PreviewCommand;
      }
    }
    #endregion

    #region Data Members

    /// <summary>
    /// Example: a playout engine playing "a.mxf" gives only "Playing Out : a.mxf". A capture engine
    /// with clip x Opening and clip y Closing gives "Indexing : x", a line break, then "Closing :
    /// y".
    /// </summary>
    public string EngineState
    {
      get
      {
        string s = null;
        List<Clip> clips = new List<Clip>();

        var playoutEngine = documentModel.PlayoutEngine;
        var captureEngine = documentModel.CaptureEngine;
        // A playout engine's snapshot takes precedence; the capture engine is used only when no
        // playout engine exists.
        if (playoutEngine != null)
          clips = playoutEngine.ClipsSnapshot.ToList();
        else if (captureEngine != null)
          clips = captureEngine.ClipsSnapshot.ToList();

        if (playoutEngine != null && playoutEngine.ClipPlaying != null)
        {
          // Emptying the list makes the playing clip the sole line, hiding every other clip's
          // state.
          clips = new List<Clip>();
          s = String.Format("Playing Out : {0}", System.IO.Path.GetFileName(playoutEngine.ClipPlaying.Path));
        }

        foreach (var clip in clips)
        {
          var fileName = System.IO.Path.GetFileName(clip.Path);
          switch (clip.State)
          {
            case ClipState.Opening:
              if (s != null)
                s += "\r\n";
              s += "Indexing : " + fileName;
              break;
            case ClipState.Opened:
              if (s != null)
                s += "\r\n";
              // Opened clips are described only while Active: as Writing for Capture and as
              // Reading for Playout.
              if (documentModel.EngineState == Obratia.Soa.Pipeline.EngineState.Active)
              {
                if (documentModel.EngineOperation == EngineOperation.Capture)
                  s += "Writing : " + fileName;
                if (documentModel.EngineOperation == EngineOperation.Playout)
                  s += "Reading : " + fileName;
              }
              break;
            case ClipState.Closing:
              if (s != null)
                s += "\r\n";
              s += "Closing : " + fileName;
              break;
          }
        }

        // When no line was produced, the result falls back to localized text for Active,
        // Connected (previewing) and Retry, or to the enum name otherwise.
        if (s == null)
        {
          switch (documentModel.EngineState)
          {
            case Obratia.Soa.Pipeline.EngineState.Active:
              s = Resources.EngineStateWaiting;
              break;
            case Obratia.Soa.Pipeline.EngineState.Connected:
              s = Resources.EngineStatePreviewing;
              break;
            case Obratia.Soa.Pipeline.EngineState.Retry:
              s = Resources.EngineStateReconnecting;
              break;
            default:
              s = documentModel.EngineState.ToString();
              break;
          }
        }
        return s;
      }
    }

    #endregion

    #region IDisposable implementation

    public void Dispose()
    {
      this.documentModel.PropertyChanged -= new PropertyChangedEventHandler(documentModel_PropertyChanged);
      GC.SuppressFinalize(this);
    }
    #endregion
  }
}
