/*
 * Sets up the three frame streams of Engine for sending and turns control frames from the client
 * into the queued media frames to send. SendMedia opens a TCP client to the presentation's URI and
 * resolves a profile for each stream from the container. It registers a send handler per stream
 * and then starts sending. SendVideo, SendAudio and SendApplication each read a ClientState from
 * the control frame's SynchronizationSource and use it to resync, to pick the queued frame with a
 * matching time code, or to fail. Subclasses supply StartPlayout.
 */
using Obratia.Soa.Net;
using System;

namespace Obratia.Soa.Pipeline
{
  /// <summary>
  /// Represents the base / abstract Pipeline playout engine class.
  /// </summary>
  public abstract class PlayoutEngine : Engine
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="PlayoutEngine"/> class.
    /// </summary>
    public PlayoutEngine()
    {
      // Engine's constructor creates no streams, but SetupReceive, Teardown and ReceivedDelay use
      // them, so they are built here, each with a queue maximum of 200.
      video = new Stream<RtpVideoFrame>(this, 200); 
      audio = new Stream<RtpAudioFrame>(this, 200);
      application = new Stream<RtpApplicationFrame>(this, 200);
    }


    /// <summary>
    /// Gets the clip playing.
    /// </summary>
    /// <value>The clip playing.</value>
    public virtual Clip ClipPlaying { get; protected set; }

    /// <summary>
    /// Initialize / Start.
    /// </summary>
    public abstract void StartPlayout();

    /// <summary>
    /// Presentation and Container must be set first. The client is opened and given its time base
    /// before the profiles are resolved and the handlers registered.
    /// </summary>
    protected void SendMedia(RtpSendFrame video, RtpSendFrame audio, RtpSendFrame application)
    {
      // Media with a zero frame size is rejected before any client is created.
      if (presentation.FrameSize == 0)
        throw new InvalidOperationException("The media is invalid for this format");

      Uri uri = presentation.GetUri();

      client = new Client(System.Net.Sockets.ProtocolType.Tcp);
      client.Open(uri, 2500);
      client.TimeBase = presentation.TimeBase;

      this.video.Profile = container.GetVideoProfile(presentation);

      if (this.video.Profile == null)
        throw new InvalidOperationException("The media is invalid for this format");

      client.SendMedia(this.video.Profile, video);

      this.audio.Profile = container.GetAudioProfile(presentation);

      client.SendMedia(this.audio.Profile, audio);

      this.application.Profile = container.GetApplicationProfile(presentation);

      client.SendMedia(this.application.Profile, application);

      this.video.Queue.Clear();
      this.audio.Queue.Clear();

      // Sending starts only after every handler is registered and the queues are cleared.
      client.StartSending();
    }

    /// <summary>
    /// A null control frame raises a session error and returns null. That error also closes open
    /// clips, but only when a SessionError handler is attached.
    /// </summary>
    protected virtual RtpFrame SendApplication(RtpFrame control)
    {
      RtpFrame frame = null;

      if (control == null)
      {
        OnSessionError(new InvalidOperationException("Playout stopped abruptly."));

        return null;
      }

      // If the client is null this does nothing, and the control frame keeps its existing time
      // code.
      ExtractTimeCode(control);

      ClientState state = (ClientState) control.SynchronizationSource;

      switch (state)
      {
        default: break;

        case ClientState.Idle:
          break;

        case ClientState.Wait:
          break;

        case ClientState.Sync:
          application.Queue.Clear();
          application.Time = control.TimeCode;
          break;

        case ClientState.Fill:
          // Frames are dequeued and dropped until one's time code matches the control's. For
          // example, with a queue of 10, 11, 12 and a control of 11, frame 10 is dropped, 11 is
          // returned and 12 stays. If nothing matches, the queue ends empty and the stream time
          // takes the control's code.
          while (!application.Queue.Empty)
          {
            RtpFrame _frame = application.Dequeue();

            if (_frame.TimeCode == control.TimeCode)
            {
              frame = _frame;
              
              break;
            }
          }

          if (frame == null)
            application.Time = control.TimeCode;
          
          break;

        case ClientState.Fail:
          throw new InvalidOperationException("Pipeline firmware fail on send application");
      }

      // The stream remembers the last control state. FrameSent is raised even when no frame was
      // found.
      application.State = state;

      OnFrameSent(frame);

      return frame;
    }


    /// <summary>
    /// Handles audio the same way SendApplication handles application frames, using the audio queue
    /// and stream.
    /// </summary>
    protected virtual RtpFrame SendAudio(RtpFrame control)
    {
      RtpFrame frame = null;

      if (control == null)
      {
        OnSessionError(new InvalidOperationException("Playout stopped abruptly."));

        return null;
      }

      ExtractTimeCode(control);

      ClientState state = (ClientState) control.SynchronizationSource;

      switch (state)
      {
        default: break;

        case ClientState.Idle:
          break;

        case ClientState.Wait:
          break;

        case ClientState.Sync:
          audio.Queue.Clear();
          audio.Time = control.TimeCode;
          break;

        case ClientState.Fill:
          while (!audio.Queue.Empty)
          {
            RtpFrame _frame = audio.Dequeue();

            if (_frame.TimeCode == control.TimeCode)
            {
              frame = _frame;

              break;
            }
          }

          if (frame == null)
            audio.Time = control.TimeCode;

          break;

        case ClientState.Fail:
          throw new InvalidOperationException("Pipeline firmware fail on send audio");
      }

      audio.State = state;

      OnFrameSent(frame);

      return frame;
    }

    /// <summary>
    /// Differs from the audio and application handlers in three ways. Sync and Fill also set the
    /// engine-wide Time. Sync reports a session error unless IgnoreDiscontinuities is set. Fail is
    /// reported before it is thrown.
    /// </summary>
    protected virtual RtpFrame SendVideo(RtpFrame control)
    {
      RtpFrame frame = null;

      if (control == null)
      {
        OnSessionError(new InvalidOperationException("Playout stopped abruptly."));

        return null;
      }

      ExtractTimeCode(control);

      ClientState state = (ClientState) control.SynchronizationSource;

      switch (state)
      {
        default: break;

        case ClientState.Idle:
          break;

        case ClientState.Wait:
          break;

        case ClientState.Sync:
          video.Queue.Clear();
          video.Time = control.TimeCode;
          Time = control.TimeCode;
          if (!IgnoreDiscontinuities)
            OnSessionError(new InvalidOperationException("Pipeline firmware sync on send video"));
          break;

        case ClientState.Fill:
          while (!video.Queue.Empty)
          {
            RtpFrame _frame = video.Dequeue();

            if (_frame.TimeCode == control.TimeCode)
            {
              frame = _frame;
              
              break;
            }
          }

          if (frame == null)
            video.Time = control.TimeCode;
          Time = control.TimeCode;
          
          break;

        case ClientState.Fail:
          Exception exception = new InvalidOperationException("Pipeline firmware fail on send video");
          OnSessionError(exception);
          throw exception;
      }

      video.State = state;

      // FrameSent is raised for the control frame on every non-null call, then again for the
      // matched frame, so a match gives two events.
      OnFrameSent(control);

      if (frame != null)
      {
        OnFrameSent(frame);
      }

      return frame;
    }
  }
}
