namespace Obratia.Soa.Application.Pipeline.Devices {
  using System;

  /// <summary>
  /// A jog/shuttle control station (MCS) on a serial port: it reports its button and jog
  /// commands and whether its wheel is in jog or shuttle mode.
  /// </summary>
  public class MCSStation {
    public MCSStation( string portName ) {
      this.portName = portName;
    }

    public string PortName {
      get { return portName; }
    }

    /// <summary>
    /// True in jog mode, false in shuttle mode.
    /// </summary>
    public bool IsJogging {
      get { return isJogging; }
      set {
        if ( isJogging != value ) {
          isJogging = value;
          EventHandler handler = IsJoggingChanged;
          if ( handler != null ) {
            handler( this, EventArgs.Empty );
          }
        }
      }
    }

    public event EventHandler IsJoggingChanged;

    public event EventHandler<StationCommandArgs> CommandReceived;

    private readonly string portName;
    private bool isJogging;
  }

  /// <summary>
  /// A station command and its value (the jog amount as a boxed int for Jog).
  /// </summary>
  public class StationCommandArgs : EventArgs {
    public StationCommandArgs( StationCommand command, object data ) {
      Command = command;
      Data = data;
    }

    public StationCommand Command { get; private set; }

    public object Data { get; private set; }
  }

  public class MCSStationArgs : EventArgs {
    public MCSStationArgs( MCSStation station ) {
      Station = station;
    }

    public MCSStation Station { get; private set; }
  }
}
