/*
 * Holds the single process-wide station slot: setting Station raises PropertyChanged, then
 * MCSStationUnplugged for the replaced station, then MCSStationPlugged for the new one, so a swap
 * fires both.
 */
namespace Obratia.Soa.Application.Pipeline.Devices {
  using System;
  using System.ComponentModel;

  /// <summary>
  /// The MCS station plugged into this machine, if any, shared by every document view.
  /// </summary>
  public class ConnectedMCSStation : INotifyPropertyChanged {
    /// <summary>
    /// Private, so Instance is the only object.
    /// </summary>
    private ConnectedMCSStation() {
    }

    public static ConnectedMCSStation Instance {
      get { return instance; }
    }

    /// <summary>
    /// The plugged station, or null.
    /// </summary>
    public MCSStation Station {
      get { return station; }
      set {
        // Reassigning the same station raises no events.
        if ( station == value ) {
          return;
        }
        // Kept so Unplugged can name the old station; every handler already reads the new Station.
        MCSStation old = station;
        station = value;
        if ( PropertyChanged != null ) {
          PropertyChanged( this, new PropertyChangedEventArgs( "Station" ) );
        }
        if ( old != null && MCSStationUnplugged != null ) {
          MCSStationUnplugged( this, new MCSStationArgs( old ) );
        }
        if ( station != null && MCSStationPlugged != null ) {
          MCSStationPlugged( this, new MCSStationArgs( station ) );
        }
      }
    }

    public event EventHandler<MCSStationArgs> MCSStationPlugged;

    public event EventHandler<MCSStationArgs> MCSStationUnplugged;

    public event PropertyChangedEventHandler PropertyChanged;

    private static readonly ConnectedMCSStation instance = new ConnectedMCSStation();
    private MCSStation station;
  }
}
