
namespace Obratia.Soa.Pipeline
{
  /// <summary>
  /// Base class for device controller events.
  /// </summary>
  public class DeviceEventArgs : EngineEventArgs
  {
    /// <summary>
    /// Default constructor.
    /// </summary>
    public DeviceEventArgs()
    {
    }
  }

  /// <summary>
  /// Event argument class for device failure.
  /// </summary>
  public class DeviceFailureEventArgs : DeviceEventArgs
  {
    /// <summary>
    /// Immutable device failure.
    /// </summary>
    private DeviceFailure failure;

    /// <summary>
    /// Construct event arguments with the failure.
    /// </summary>
    /// <param name="failure">Device failure.</param>
    public DeviceFailureEventArgs(DeviceFailure failure)
    {
      // The failure is set once here; the class exposes no setter for it.
      this.failure = failure;
    }

    /// <summary>
    /// Gets the device failure.
    /// </summary>
    public DeviceFailure Failure
    {
      get
      {
        return failure;
      }
    }
  }

  /// <summary>
  /// Event argument class for device alert.
  /// </summary>
  public class DeviceAlertEventArgs : DeviceEventArgs
  {
    /// <summary>
    /// Device alert.
    /// </summary>
    private DeviceAlert alert;

    /// <summary>
    /// Construct event arguments with the alert.
    /// </summary>
    /// <param name="alert">Device alert.</param>
    public DeviceAlertEventArgs(DeviceAlert alert)
    {
      this.alert = alert;
    }

    /// <summary>
    /// Gets or sets the device alert.
    /// </summary>
    public DeviceAlert Alert
    {
      get
      {
        return alert;
      }
      set
      {
        alert = value;
      }
    }
  }

  /// <summary>
  /// Event argument class for device alert.
  /// </summary>
  public class DeviceManualAlertEventArgs : DeviceAlertEventArgs
  {
    /// <summary>
    /// Flag that indicates if switching to manual control is acceptable.
    /// </summary>
    private bool manual;

    /// <summary>
    /// Construct event arguments with the alert.
    /// </summary>
    /// <param name="alert">Device alert.</param>
    public DeviceManualAlertEventArgs(DeviceAlert alert) :
      base(alert)
    {
    }

    /// <summary>
    /// Gets or sets a flag indicating if it is acceptable to switch to manual control.
    /// </summary>
    public bool Manual
    {
      get
      {
        return manual;
      }
      set
      {
        manual = value;
      }
    }
  }

  /// <summary>
  /// Event argument class for device tape name.
  /// </summary>
  public class DeviceTapeNameEventArgs : DeviceEventArgs
  {
    /// <summary>
    /// Device tape name specification.
    /// </summary>
    private string name;

    /// <summary>
    /// Flag that indicates if the inserted tape name was accepted.
    /// </summary>
    private bool accept;

    /// <summary>
    /// Flag that indicates if the inserted tape name was rejected.
    /// </summary>
    private bool reject;

    /// <summary>
    /// Construct event arguments with the name.
    /// </summary>
    /// <param name="name">Device tape name.</param>
    public DeviceTapeNameEventArgs(string name) :
      base()
    {
      // Accepted and Rejected both start false, so a handler that sets neither leaves the name
      // undecided.
      this.name = name;
    }

    /// <summary>
    /// Gets or sets the device tape name.
    /// </summary>
    public string Name
    {
      get
      {
        return name;
      }
      set
      {
        name = value;
      }
    }

    /// <summary>
    /// Gets or sets if the inserted tape name was accepted.
    /// </summary>
    public bool Accepted
    {
      get
      {
        return accept;
      }
      set
      {
        accept = value;
      }
    }

    /// <summary>
    /// Gets or sets if the inserted tape name was rejected.
    /// </summary>
    public bool Rejected
    {
      get
      {
        return reject;
      }
      set
      {
        reject = value;
      }
    }
  }
}
