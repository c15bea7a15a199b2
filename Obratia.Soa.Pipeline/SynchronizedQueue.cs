using System;
using System.Collections.Generic;
using System.Threading;

namespace Obratia.Soa.Pipeline
{
  /// <summary>
  /// Defines a synchronized queue.
  /// </summary>
  /// <typeparam name="T">Queue type.</typeparam>
  public class SynchronizedQueue<T>
  {
    /// <summary>
    /// Un-synchronized queue used for storage.
    /// </summary>
    private Queue<T> queue;

    /// <summary>
    /// Maximum number of items allowed.
    /// </summary>
    private int maximum;

    /// <summary>
    /// Flag that indicates an overflow has ocurred.
    /// </summary>
    private bool overflow;

    /// <summary>
    /// Flag that indicates an underflow has occured.
    /// </summary>
    private bool underflow;

    /// <summary>
    /// Construct a queue specifying the item capacity.
    /// </summary>
    /// <param name="maximum">The maximum capacity of the queue.</param>
    public SynchronizedQueue(int maximum)
    {
      // The queue never holds more than this many items; Enqueue throws instead of growing past
      // it.
      this.maximum = maximum;
      queue = new Queue<T>(maximum);
    }

    /// <summary>
    /// Gets the number of items currently in the queue.
    /// </summary>
    public int Count
    {
      get
      {
        lock(this)
        {
          return queue.Count;
        }
      }
    }

    /// <summary>
    /// Gets a value indicating whether or not the queue is empty.
    /// </summary>
    public bool Empty
    {
      get
      {
        lock(this)
        {
          return queue.Count == 0;
        }
      }
    }

    /// <summary>
    /// Gets a value indicating whether or not the queue got empty at a dequeue.
    /// </summary>
    public bool Underflow
    {
      // The flag is read without the lock and stays set until Clear.
      get
      {
        return underflow;
      }
    }

    /// <summary>
    /// Gets a value indicating if the queue is full.
    /// </summary>
    public bool Full
    {
      get
      {
        lock(this)
        {
          return queue.Count >= maximum;
        }
      }
    }

    /// <summary>
    /// Gets a value indicating whether or not the queue got full at an enqueue.
    /// </summary>
    public bool Overflow
    {
      // The flag is read without the lock and stays set until Clear.
      get
      {
        return overflow;
      }
    }

    /// <summary>
    /// Remove all items from the queue and clear state.
    /// </summary>
    public void Clear()
    {
      lock(this)
      {
        queue.Clear();
        underflow = false;
        overflow = false;
        Monitor.PulseAll(this);
      }
    }

    /// <summary>
    /// Add an item unto the queue and notify syncronized clients of the change.
    /// </summary>
    /// <param name="item">Item instance to add.</param>
    public void Enqueue(T item)
    {
      lock(this)
      {
        // Notify synchronized clients
        Monitor.PulseAll(this);

        // Check for pipeline overflow
        if(queue.Count >= maximum)
        {
          // The flag is set before the throw so callers can see afterwards that an item was
          // dropped. The pulse above has already woken waiters.
          overflow = true;
          throw new InvalidOperationException("Queue is full.");
        }

        // Enqueue the key
        queue.Enqueue(item);
      }
    }

    /// <summary>
    /// Dequeue an item from the queue and notify syncronized clients of the change.
    /// </summary>
    /// <returns>Dequeued item.</returns>
    public T Dequeue()
    {
      T item;
      lock(this)
      {
        // Notify synchronized clients
        Monitor.PulseAll(this);

        // Check for queue underflow: an empty queue gives null, which the engines read as a timeout
        if(queue.Count == 0)
        {
          underflow = true;
          return default(T);
        }

        // Dequeue the key
        item = queue.Dequeue();
      }
      return item;
    }

    /// <summary>
    /// Wait for indefinitely for state change notification.
    /// </summary>
    /// <returns>Always true.</returns>
    public bool Wait()
    {
      bool notified;
      lock(this)
      {
        notified = Monitor.Wait(this);
      }
      return notified;
    }

    /// <summary>
    /// Wait for limited time for state change notification.   
    /// </summary>
    /// <param name="timeout">Number of milliseconds to wait.</param>
    /// <returns>Indication that state change was notified.</returns>
    public bool Wait(int timeout)
    {
      bool notified;
      lock(this)
      {
        notified = Monitor.Wait(this, timeout);
      }
      return notified;
    }

    /// <summary>
    /// Wait for limited time for queue to be empty.
    /// </summary>
    /// <param name="timeout">Number of milliseconds to wait.</param>
    /// <returns>Empty state of queue.</returns>
    public bool WaitIfEmpty(int timeout)
    {
      bool empty;
      lock(this)
      {
        // The queue waits at most once; it can wake early on any pulse, so the result is read
        // again after waking.
        if(queue.Count == 0)
          Monitor.Wait(this, timeout);
        empty = queue.Count == 0;
      }
      return empty;
    }

    /// <summary>
    /// Wait for limited time for queue to be full.
    /// </summary>
    /// <param name="timeout">Number of milliseconds to wait.</param>
    /// <returns>Full state of queue.</returns>
    public bool WaitIfFull(int timeout)
    {
      bool full;
      lock(this)
      {
        // A single bounded wait that can wake on any pulse, such as a dequeue, followed by a fresh
        // check.
        if(queue.Count >= maximum)
          Monitor.Wait(this, timeout);
        full = queue.Count >= maximum;
      }
      return full;
    }
  }
}
