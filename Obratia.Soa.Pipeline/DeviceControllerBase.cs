using System.Linq;
using System.Threading;
using Obratia.Soa.Media;

namespace Obratia.Soa.Pipeline
{
  /// <summary>
  /// Defines an abstracted device controller with monitorization.
  /// </summary>
  public abstract class DeviceControllerBase
  {
    /// <summary>
    /// Receiver thread.
    /// </summary>
    private Thread thread;

    /// <summary>
    /// Flag that indicates the thread is active.
    /// </summary>
    private bool active;

    /// <summary>
    /// Time of last status update.
    /// </summary>
    private TimeCode time;

    /// <summary>
    /// Current device status.
    /// </summary>
    private DeviceStatus status;

    /// <summary>
    /// Flag that indicates if the controller should play at the end of capture.
    /// </summary>
    protected bool manualControl;

    /// <summary>
    /// Default constructor.
    /// </summary>
    public DeviceControllerBase()
    {
    }

    /// <summary>
    /// Gets a boolean value indicating if the monitor is active.
    /// </summary>
    protected bool Active
    {
      get
      {
        bool value;
        lock(this)
        {
          value = active;
        }
        return value;
      }
    }

    /// <summary>
    /// Gets the version of last status received.
    /// </summary>
    public TimeCode Time
    {
      get
      {
        TimeCode value;
        lock(this)
        {
          value = time;
        }
        return value;
      }
    }

    /// <summary>
    /// Gets the last status from the monitor.
    /// </summary>
    protected DeviceStatus Status
    {
      get
      {
        DeviceStatus value;
        lock(this)
        {
          value = status;
        }
        return value;
      }
    }

    /// <summary>
    /// Wait for status version update.
    /// </summary>
    protected void Wait()
    {
      lock(this)
      {
        Monitor.Wait(this);
      }
    }

    /// <summary>
    /// Update monitor status
    /// </summary>
    /// <param name="time">Transition time.</param>
    /// <param name="message">Device message status.</param>
    public void SetStatus(TimeCode time, DeviceMessage message)
    {
      lock(this)
      {
        status = DeviceStatus.Create(message);
        // In manual control, a status whose time is exactly one frame after the previous one marks
        // the deck as playing even if the message did not say so. The first status has no previous
        // time and is never adjusted.
        if(manualControl && this.time != null)
        {
          TimeCode next = this.time + 1;
          if(time == next)
            status.Play = true;
        }
        // The time is stored after the comparison, because the comparison needs the previous
        // value.
        this.time = time;
        // This wakes every thread blocked in Wait, whether it waits for a new status or for a
        // stop.
        Monitor.PulseAll(this);
      }
    }

    /// <summary>
    /// Start a worker thread.
    /// </summary>
    protected void Start(ThreadStart start)
    {
      thread = new Thread(start);
      // Active is set before the thread starts, so the worker sees itself as active from its first
      // check.
      active = true;
      thread.Start();
    }

    /// <summary>
    /// Start the controller.
    /// </summary>
    public abstract void Start();

    /// <summary>
    /// Request controller stop.
    /// </summary>
    public virtual void Stop()
    {
      lock(this)
      {
        // Clearing the flag and pulsing under the lock lets a worker blocked in Wait wake up and
        // see that it should exit.
        active = false;
        Monitor.PulseAll(this);
      }

      if(thread != null)
      {
        // Joining waits at most one second; the reference is dropped even if the thread has not
        // ended by then.
        thread.Join(1000);
        thread = null;
      }
    }
  }
}
