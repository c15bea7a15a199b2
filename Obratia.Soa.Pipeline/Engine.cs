using Obratia.Soa.Net;
using System;
using Obratia.Soa.Media;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Diagnostics;
using System.Net.Sockets;
using System.Collections.ObjectModel;

namespace Obratia.Soa.Pipeline
{
  /// <summary>
  /// Represents the base / abstract Pipeline engine class.
  /// </summary>
  public abstract class Engine
  {
    /// <summary>
    /// Occurs when the state changes.
    /// </summary>
    public event EventHandler<EngineEventArgs> StateChanged;

    /// <summary>
    /// Occurs when a session error occurs.
    /// </summary>
    public event EventHandler<EngineErrorEventArgs> SessionError;

    /// <summary>
    /// Occurs when a session event occurs.
    /// </summary>
    public event EventHandler<EngineEventArgs> SessionEvent;

    /// <summary>
    /// Occurs when frame is received.
    /// </summary>
    public event EngineFrameHandler FrameReceived;

    /// <summary>
    /// Occurs when frame is sent.
    /// </summary>
    public event EngineFrameHandler FrameSent;

    protected Presentation presentation;
    protected Container container;
    protected ObservableCollection<Clip> clips;
    private Thread thread;
    private bool terminate;
    protected bool disconnect = true;
    private EngineState state;
    private TimeCode time;
    protected Client client;
    private object timeLock = new object();
    private object stateLock = new object();
    protected Stream<RtpVideoFrame> video;
    protected Stream<RtpAudioFrame> audio;
    protected Stream<RtpApplicationFrame> application;
    private bool ignoreDiscontinuities;
    private bool onlyServoLockFrames;
    private bool reconnect;

    /// <summary>
    /// Initializes a new instance of the <see cref="Engine"/> class.
    /// </summary>
    public Engine()
    {
      clips = new ObservableCollection<Clip>();
    }

    /// <summary>
    /// Gets the <see cref="Clip"/> at the specified index.
    /// </summary>
    public Clip this[int index] { get { lock (this) return clips[index]; } }

    /// <summary>
    /// Gets the <see cref="Clip"/> with the specified identifier.
    /// </summary>
    public Clip this[Guid identifier] { get { lock (this) foreach (Clip clip in clips) if (clip.Identifier == identifier) return clip; return null; } }

    /// <summary>
    /// Gets the count.
    /// </summary>
    /// <value>The count.</value>
    public virtual int Count { get { lock (this) return clips.Count; } }

    /// <summary>
    /// Counts clips that still hold a session; Closed and other states are left out.
    /// </summary>
    public virtual int ActiveCount { get { lock (this) return clips.Count(c => c.State == ClipState.Closing || c.State == ClipState.Opened || c.State == ClipState.Opening); } }

    /// <summary>
    /// Adds the specified clip.
    /// </summary>
    /// <param name="clip">The clip.</param>
    public virtual void Add(Clip clip) { lock (this) clips.Add(clip); }

    /// <summary>
    /// Removes the specified clip.
    /// </summary>
    /// <param name="clip">The clip.</param>
    public virtual void Remove(Clip clip) { lock (this) clips.Remove(clip); }

    /// <summary>
    /// Clears this instance.
    /// </summary>
    public virtual void Clear() { lock (this) clips.Clear(); }

    /// <summary>
    /// Gets the state.
    /// </summary>
    /// <value>The state.</value>
    public virtual EngineState State { get { lock (stateLock) return state; } }

    /// <summary>
    /// Gets the current operation.
    /// </summary>
    /// <value>The operation.</value>
    public EngineOperation Operation
    {
      get
      {
        if (this.thread == null)
          return EngineOperation.None;

        // The operation is derived from the thread name, which Start sets to the entry method's
        // name, so renaming PreviewThread or the playout and capture entry points breaks this
        // mapping and throws below.
        if (this.thread.Name == "PreviewThread")
          return EngineOperation.Preview;

        if (this.thread.Name == "CaptureThread")
          return EngineOperation.Capture;

        if (this.thread.Name == "PlayoutThread")
          return EngineOperation.Playout;

        throw new InvalidOperationException();
      }
    }

    /// <summary>
    /// Gets a value indicating whether the engine should terminate.
    /// </summary>
    /// <value><c>true</c> if the engine should terminate; otherwise, <c>false</c>.</value>
    protected virtual bool Terminate { get { lock (this) return terminate; } }

    protected bool Disconnect { get { lock (this) return disconnect; } }

    protected bool Reconnect { get { lock (this) return reconnect; } }

    public bool IgnoreDiscontinuities { get { return ignoreDiscontinuities; } set { ignoreDiscontinuities = value; } }

    public bool OnlyServoLockFrames { get { return onlyServoLockFrames; } set { onlyServoLockFrames = value; } }

    /// <summary>
    /// Gets the clips snapshot.
    /// </summary>
    /// <value>The clips snapshot.</value>
    public Clip[] ClipsSnapshot
    {
      get
      {
        lock (this) return clips.ToArray();
      }
    }

    public void AddClipsCollectionChangedHandler(NotifyCollectionChangedEventHandler handler) { lock (this) clips.CollectionChanged += handler; }

    public void RemoveClipsCollectionChangedHandler(NotifyCollectionChangedEventHandler handler) { lock (this) clips.CollectionChanged -= handler; }

    /// <summary>
    /// Gets or sets the presentation.
    /// </summary>
    /// <value>The presentation.</value>
    public virtual Presentation Presentation
    {
      get { return presentation; }
      set
      {
        lock (this)
        {
          if (state != EngineState.Idle)
            throw new InvalidOperationException();

          presentation = value;
        }
      }
    }

    /// <summary>
    /// Gets or sets the container.
    /// </summary>
    /// <value>The container.</value>
    public virtual Container Container
    {
      get { return container; }
      set
      {
        lock (this)
        {
          // The container may be swapped while previewing, but not during capture or playout.
          if (state != EngineState.Idle && Operation != EngineOperation.Preview)
            throw new InvalidOperationException();

          container = value;
        }
      }
    }

    /// <summary>
    /// Gets the client.
    /// </summary>
    /// <value>The client.</value>
    public Client Client { get { return client; } }

    /// <summary>
    /// Gets the time.
    /// </summary>
    /// <value>The time.</value>
    public virtual TimeCode Time { get { lock (timeLock) return time; } set { lock (timeLock) time = value; } }

    protected virtual Stream<RtpVideoFrame> Video { get { return video; } }

    protected virtual Stream<RtpAudioFrame> Audio { get { return audio; } }

    protected virtual Stream<RtpApplicationFrame> Application { get { return application; } }

    public virtual int ReceivedDelay
    {
      get
      {
        int videoCount = video.Queue.Count;
        int audioCount = audio.Queue.Count;
        int applicationCount = application.Queue.Count;

        // Returns the deepest of the three receive queues; for counts 4, 7 and 5 the result is 7.
        if (videoCount > audioCount)
          if (applicationCount > videoCount) return applicationCount;
          else return videoCount;

        if (applicationCount > audioCount) return applicationCount;

        return audioCount;
      }
    }

    public long DeliveryDelay
    {
      get
      {
        return 0;
      }
    }

    /// <summary>
    /// Initialize / Start.
    /// </summary>
    /// <param name="start">The thread entry point.</param>
    /// <param name="reconnect">if set to <c>true</c> the engine reconnects after an error.</param>
    protected void Start(ThreadStart start, bool reconnect)
    {
      lock (this)
      {
        this.terminate = false;
        this.reconnect = reconnect;
        this.disconnect = true;
        this.thread = new Thread(start);
        // Gives the thread the entry method's name, which Operation reads back.
        this.thread.Name = start.Method.Name;

        // Raised before the thread starts, so listeners see the new operation with the old state.
        RaiseStateChangedEvent();

        thread.Start();
      }
    }

    /// <summary>
    /// Terminate.
    /// </summary>
    public void Stop() { Stop(true); }

    protected void Stop(bool disconnect)
    {
      lock (this)
      {
        terminate = true;
        reconnect = false;

        this.disconnect = disconnect;
        // Wakes any Wait so a thread sleeping before a reconnect sees terminate at once.
        Monitor.PulseAll(this);
      }

      if (thread == null || !thread.IsAlive)
        return;

      // Joins for at most five seconds; the thread reference is dropped even if it is still
      // running.
      thread.Join(5000);
      thread = null;

      RaiseStateChangedEvent();
    }

    protected bool Wait(int timeout)
    {
      lock (this)
        return Monitor.Wait(this, timeout);
    }

    public virtual void StartPreview()
    {
      // Stops without a disconnect so the old thread leaves its loop instead of going back to Idle
      // before the new one starts.
      Stop(false);

      Start(PreviewThread, true);

      RaiseStateChangedEvent();
    }

    /// <summary>
    /// The preview engine implementation.
    /// In this implementation, the presentation time code and RTP context
    /// objects are setup to receive presentation media. The thread then goes
    /// into an infinite loop, reading the video/audio and processing the messages.
    /// </summary>
    private void PreviewThread()
    {
      Trace.WriteLineIf(Namespace.TraceVerbose, "starting", "Engine.PreviewThread");

      while (true)
      {
        try
        {
          if (State == EngineState.Idle)
          {
            // Idle moves straight to Setup, so every thread begins by connecting.
            OnStateChanged(EngineState.Setup);

            continue;
          }
          else if (State == EngineState.Setup)
          {
            SetupReceive(ReceiveVideo, ReceiveAudio, ReceiveApplication);

            OnStateChanged(EngineState.Connected);
          }
          else if (State == EngineState.Teardown)
          {
            Teardown();

            OnStateChanged(EngineState.Idle);

            break;
          }
          else if (State == EngineState.Active)
          {
            OnStateChanged(EngineState.Teardown);

            Teardown();

            OnStateChanged(EngineState.Setup);

            continue;
          }
          else if (State == EngineState.Retry)
          {
            Teardown();

            Trace.WriteLineIf(Namespace.TraceVerbose, "waiting to reconnect...", "Engine.PreviewThread");

            // Waits 20 seconds before reconnecting unless Stop has already asked for a disconnect;
            // Stop pulses the monitor, so the wait ends early and the check below then leaves the
            // thread.
            if (!this.disconnect) Wait(20000);

            // A Stop(true) during the wait sets disconnect, which ends the thread in Idle instead
            // of reconnecting.
            if (this.disconnect)
            {
              OnStateChanged(EngineState.Idle);

              break;
            }

            OnStateChanged(EngineState.Setup);

            continue;
          }
          else if (State != EngineState.Connected)
          {
            throw new InvalidOperationException();
          }

          while (!Terminate)
          {
            if (Video.Queue.Overflow)
              throw new InvalidOperationException("Video queue overflowed");

            // Waits up to five one-second rounds for a frame; the loop stops early as soon as
            // WaitIfEmpty returns false, so an empty queue after about five seconds makes Dequeue
            // return null and ends the session as a timeout.
            for(int i = 0; Video.Queue.WaitIfEmpty(1000) && i < 5; i++);

            RtpVideoFrame video = Video.Queue.Dequeue();
            if (video == null)
              throw new NullReferenceException("Video queue timeout");

            if (Audio.Queue.Overflow)
              throw new InvalidOperationException("Audio queue overflowed");

            for (int i = 0; Audio.Queue.WaitIfEmpty(1000) && i < 5; i++) ;

            RtpAudioFrame audio = Audio.Queue.Dequeue();
            if (audio == null)
              throw new NullReferenceException("Audio queue timeout");

            if (Application.Queue.Overflow)
              throw new InvalidOperationException("application queue overflowed");

            for (int i = 0; Application.Queue.WaitIfEmpty(1000) && i < 5; i++) ;

            RtpApplicationFrame application = Application.Queue.Dequeue();
            if (application == null)
              throw new NullReferenceException("application queue timeout");

            // Preview only paces the streams and publishes time code, so each frame is handed back
            // right after it is read.
            // The engine time follows the video frame only; audio and application frames are
            // dequeued in step to keep the three queues even.
            Time = video.TimeCode;

            video.Release();
            audio.Release();
            application.Release();
          }

          // A Stop(false) from StartPreview leaves the loop without a teardown, so the new
          // thread's Start can run while this one exits; otherwise the next pass tears down and
          // goes to Idle.
          if (!this.Disconnect) break;

          OnStateChanged(EngineState.Teardown);
        }
        catch (Exception exception)
        {
          Trace.WriteLineIf(Namespace.TraceVerbose, exception, "Engine.PreviewThread");

          OnSessionError(exception);

          OnStateChanged(EngineState.Teardown);

          // Only reconnects when Start was given reconnect = true and Stop has not cleared it
          // since; otherwise the next pass sees Teardown and exits through Idle.
          if (Reconnect)
          {
            // Cleared so the Retry branch waits and reconnects rather than going straight to Idle.
            disconnect = false;

            OnStateChanged(EngineState.Retry);

            continue;
          }
        }
      }

      Trace.WriteLineIf(Namespace.TraceVerbose, "exiting", "Engine.PreviewThread");
    }

    /// <summary>
    /// Shoulds the discard frame.
    /// </summary>
    /// <param name="frame">The frame.</param>
    /// <returns>
    /// 	<c>true</c> if the specified frame should be discarded; otherwise, <c>false</c>.
    /// </returns>
    public bool ShouldDiscardFrame(RtpFrame frame)
    {
      // With servo-lock filtering on, a frame is dropped only when its device status is readable,
      // the RS-422 link is up and servo lock is off; any frame without that status is kept.
      if (onlyServoLockFrames)
      {
        DeviceMessage sonyDevice = client.ExtractSonyDevice(frame);
        if (sonyDevice != null)
        {
          DeviceStatus status = DeviceStatus.Create(sonyDevice);
          if (status != null && !status.Rs422Disconnected)
          {
            if (!status.ServoLock)
            {
              return true;
            }
          }
        }
      }
      return false;
    }

    protected virtual void ReceiveVideo(RtpFrame frame)
    {
      ExtractTimeCode(frame);

      // Caption data is read only for video frames; the cast yields null for others and the call
      // returns at once.
      ExtractCaptionData(frame as RtpVideoFrame);

      // Listeners see the frame before it is queued, so they run on the receive callback.
      OnFrameReceived(frame);

      Video.Queue.Enqueue(frame as RtpVideoFrame);
    }

    protected virtual void ReceiveAudio(RtpFrame frame)
    {
      ExtractTimeCode(frame);

      OnFrameReceived(frame);

      Audio.Queue.Enqueue(frame as RtpAudioFrame);
    }

    protected virtual void ReceiveApplication(RtpFrame frame)
    {
      ExtractTimeCode(frame);

      OnFrameReceived(frame);

      Application.Queue.Enqueue(frame as RtpApplicationFrame);
    }

    protected void SetupReceive(RtpFrameReceived video, RtpFrameReceived audio, RtpFrameReceived application)
    {
      Uri uri = presentation.GetUri();

      client = new Client(ProtocolType.Tcp);
      client.Open(uri, 2500);
      client.TimeBase = presentation.TimeBase;

      // Video and audio need a profile for this presentation; the application profile is passed on
      // even when it is null.
      this.video.Profile = container.GetVideoProfile(presentation);

      if (this.video.Profile == null)
        throw new InvalidOperationException("The media is invalid for this format");

      client.ReceiveMedia(this.video.Profile, video);

      this.audio.Profile = container.GetAudioProfile(presentation);

      if (this.audio.Profile == null)
        throw new InvalidOperationException("The media is invalid for this format");

      client.ReceiveMedia(this.audio.Profile, audio);

      this.application.Profile = container.GetApplicationProfile(presentation);

      client.ReceiveMedia(this.application.Profile, application);

      // Queues are emptied after the receivers are registered but before receiving starts, so old
      // frames never mix with the new session.
      this.video.Queue.Clear();
      this.audio.Queue.Clear();
      this.application.Queue.Clear();

      client.StartReceiving();
    }

    protected void ExtractTimeCode(RtpFrame frame)
    {
      if (frame == null) return;

      // Client is null before setup and after teardown; frames arriving then keep their time code.
      if (client == null) return;

      TimeCode timeCode = client.ExtractTimeCode(frame);

      frame.TimeCode = timeCode;
    }

    protected void ExtractCaptionData(RtpVideoFrame frame)
    {
      if (frame == null) return;

      if (client == null) return;

      byte[] data = client.ExtractCaptionData(frame);

      frame.CaptionData = data;
    }

    protected virtual void Teardown()
    {
      if (client != null)
      {
        client.Stop();
        client = null;
      }

      video.Profile = null;
      audio.Profile = null;
      application.Profile = null;

      video.Queue.Clear();
      audio.Queue.Clear();
      application.Queue.Clear();
    }

    protected virtual void OnFrameReceived(RtpFrame frame)
    {
      if (FrameReceived != null) FrameReceived(frame);
    }

    protected virtual void OnFrameSent(RtpFrame frame)
    {
      if (FrameSent != null) FrameSent(frame);
    }

    protected virtual void RaiseStateChangedEvent()
    {
      if (StateChanged == null) return;

      StateChanged(this, new EngineEventArgs(state, Operation));
    }

    /// <summary>
    /// Raises the <see cref="E:StateChanged"/> event.
    /// </summary>
    /// <param name="state">The state.</param>
    protected virtual void OnStateChanged(EngineState state)
    {
      lock (stateLock)
      {
        // Setting the same state twice raises no event.
        if (state == this.state)
          return;

        this.state = state;
      }

      RaiseStateChangedEvent();
    }

    /// <summary>
    /// Raises the <see cref="E:SessionError"/> event.
    /// </summary>
    /// <param name="error">The error.</param>
    protected internal virtual void OnSessionError(Exception error) { OnSessionError(error, true); }

    /// <summary>
    /// Raises the <see cref="E:SessionError"/> event.
    /// </summary>
    /// <param name="error">The error.</param>
    /// <param name="closeOpenClips">if set to <c>true</c> [close open clips].</param>
    protected internal virtual void OnSessionError(Exception error, bool closeOpenClips)
    {
      if (error == null) return;

      // With no SessionError listener the clips are left open as well, since the method returns
      // before closing them.
      if (SessionError == null) return;

      EngineErrorEventArgs args = new EngineErrorEventArgs(state, Operation, error);

      SessionError(this, args);

      // Only Opened and Opening clips are ended; each also gets the error as a session event.
      if (closeOpenClips)
        foreach (Clip clip in ClipsSnapshot)
          if (clip.State == ClipState.Opened || clip.State == ClipState.Opening)
          {
            clip.EndWriting();

            clip.OnSessionEvent(args);
          }
    }

    /// <summary>
    /// Raises the <see cref="E:SessionEvent"/> event.
    /// </summary>
    /// <param name="args">The event arguments.</param>
    protected internal virtual void OnSessionEvent(EngineEventArgs args)
    {
      if (SessionEvent == null) return;

      // State and operation are overwritten here, whatever the caller put in the arguments.
      args.State = state;
      args.Operation = Operation;

      SessionEvent(this, args);
    }

    protected class Stream<T> where T : RtpFrame
    {
      private Engine engine;
      private RtpProfile profile;
      private SynchronizedQueue<T> queue;
      private TimeCode time;
      private ClientState state;
      private int frames;

      public event EventHandler<StreamEventArgs<T>> DequeuedEvent;

      public Stream(Engine engine, int maximum)
      {
        this.engine = engine;
        queue = new SynchronizedQueue<T>(maximum);
      }

      public RtpProfile Profile { get { return profile; } set { profile = value; } }

      public SynchronizedQueue<T> Queue { get { return queue; } }

      public ClientState State { get { return state; } set { state = value; } }

      public TimeCode Time { get { return time; } set { time = value; } }

      public void Enqueue(T frame)
      {
        queue.Enqueue(frame);
      }

      public T Dequeue()
      {
        T frame = queue.Dequeue();
        if (DequeuedEvent == null) return frame;

        var args = new StreamEventArgs<T>(frame);
        DequeuedEvent(this, args);
        return frame;
      }

      public long GetFrameTime()
      {
        if (profile == null) return 0;

        return profile.GetTime(frames);
      }

      public RtpFrame NewFrame()
      {
        if (profile == null) return null;
        RtpFrame frame = RtpFrame.Acquire(profile);
        // Each new frame takes the time of the next frame index, so frame n is stamped with
        // profile.GetTime(n) and the counter never resets within a stream.
        frame.Time = profile.GetTime(frames++);
        
        // A pooled frame may come back with old data, so its length is reset to empty.
        if (frame.Buffer != null)
          frame.Length = 0;

        return frame;
      }
    }

    public class StreamEventArgs<T> : EventArgs
    {
      private T item;

      public StreamEventArgs()
      { }

      public StreamEventArgs(T item)
      {
        this.item = item;
      }

      public T Item { get { return item; } }
    }
  }
}
