using System;
using System.IO;
using System.Threading;
using System.Collections.Generic;
using Obratia.Soa.Media;
using Obratia.Soa.Net;

namespace Obratia.Soa.Pipeline
{
	/// <summary>
	/// Represents a controller for a live acquisition engine.
	/// </summary>
	public class LogEngine : CaptureEngine
	{
		DeviceController device;
		List<Analyzer> analyzers;

		/// <summary>
		/// Initializes a new instance of LogEngine.
		/// </summary>
		public LogEngine()
		{
			device = new DeviceController(this);
			analyzers = new List<Analyzer>();
		}

		/// <summary>
		/// The analyzers for this engine.
		/// </summary>
		public List<Analyzer> Analyzers
		{
			get { return analyzers; }
		}

		/// <summary>
		/// The controller for the playout device.
		/// </summary>
		public DeviceController Device
		{
			get { return device; }
		}

		/// <summary>
		/// Add a clip to be captured.
		/// </summary>
		/// <param name="clip">The clip to add.</param>
		public override void Add(Clip clip)
		{
			// Clips may only change while the engine is idle or previewing; otherwise the capture
			// thread is reading the same collection.
			if (State != EngineState.Idle && Operation != EngineOperation.Preview)
				throw new InvalidOperationException();
			// A clip without a name gets a random file name so that every clip can be written
			// under a distinct name.
			if (clip.Name == null)
				clip.Name = Path.GetRandomFileName();
			base.Add(clip);
		}

		/// <summary>
		/// Remove a clip to be captured.
		/// </summary>
		/// <param name="clip">The clip to remove.</param>
		public override void Remove(Clip clip)
		{
			if (State != EngineState.Idle && Operation != EngineOperation.Preview)
				throw new InvalidOperationException();
			base.Remove(clip);
		}

		/// <summary>
		/// Clear the collection of clips to be captured.
		/// </summary>
		public override void Clear()
		{
			if (State != EngineState.Idle && Operation != EngineOperation.Preview)
				throw new InvalidOperationException();
			base.Clear();
		}

		/// <summary>
		/// Add a clip to to this acquisition engine.
		/// </summary>
		/// <param name="path">The relative local path for the media.</param>
		/// <param name="start">The timecode offset at which to begin capturing.</param>
		/// <param name="duration">The capture duration in frames.</param>
		/// <returns>The clip being captured.</returns>
		public Clip Add(string path, TimeCode start, int duration)
		{
			if (State != EngineState.Idle && Operation != EngineOperation.Preview)
				throw new InvalidOperationException();
			// This repeats the guard from the overload so that the clip is never constructed when
			// the engine would refuse it.
			Clip clip = new Clip(this, start, duration);
			clip.Path = path;
			Add(clip);
			return clip;
		}

		/// <summary>
		/// Receive video frame.
		/// </summary>
		/// <param name="frame">The video frame received.</param>
		protected override void ReceiveVideo(RtpFrame frame)
		{
			// Saving away the device capture status along with the video.
			frame.Tag = device.CaptureStatus;

			// The deck message is read before the frame is queued: once queued, the capture
			// thread may write and release it, which clears its header extension.
			DeviceMessage message = base.Client.ExtractSonyDevice(frame);

			// The capture status is attached to the frame before it is queued, so the capture
			// thread later sees the controller state as it was when the frame arrived, not the
			// current one.
			base.ReceiveVideo(frame);

			// Device status is updated from the deck message carried in the frame, so the
			// controller thread only advances as fast as frames arrive.
			device.SetStatus(frame.TimeCode, message);
		}

		/// <summary>
		/// Starts capturing.
		/// </summary>
		public override void StartCapture()
		{
			// Any previous capture run is stopped before a new capture thread starts, so two
			// capture threads never run at once.
			Stop(false);
			Start(new ThreadStart(CaptureThread), true);
		}
		#region CaptureStatus
		/// <summary>
		/// Represents a device capture status.
		/// </summary>
		public class CaptureStatus
		{
			/// <summary>
			/// CaptureStatus is an immutable snapshot of the state and tape taken together, so a
			/// frame tag never mixes the state of one moment with the tape of another.
			/// </summary>
			DeviceController.ControllerState state;
			DeviceController.Tape tape;

			/// <summary>
			/// Initializes a new instance of the CaptureStatus class.
			/// </summary>
			/// <param name="state">The controller state.</param>
			/// <param name="tape">The tape.</param>
			public CaptureStatus(DeviceController.ControllerState state, DeviceController.Tape tape)
			{
				this.state = state;
				this.tape = tape;
			}

			/// <summary>
			/// Gets a value indicating if the capture is complete.
			/// </summary>
			public bool Done
			{
				get { return state == DeviceController.ControllerState.Done; }
			}

			/// <summary>
			/// Gets a value indicating if the tape is playing.
			/// </summary>
			public bool Play
			{
				get { return state == DeviceController.ControllerState.Play; }
			}

			/// <summary>
			/// Gets the name of the tape.
			/// </summary>
			public string Tape
			{
				get
				{
					// An empty name is returned rather than null so that callers can compare it
					// against a clip tape without a null check.
					if (tape == null)
						return string.Empty;
					return tape.Name;
				}
			}
		}
		#endregion
		#region DeviceController
		/// <summary>
		/// Represents a DeviceController.
		/// </summary>
		public class DeviceController : DeviceControllerBase
		{
			LogEngine engine;
			CaptureStatus status;
			ControllerState state;
			/// <summary>
			/// Preroll and postroll are in seconds; they are multiplied by the timecode modulus to
			/// get frames.
			/// </summary>
			int preroll = 5;
			int postroll = 2;
			/// <summary>
			/// This is only a lower bound for joining segments; Start raises it to at least preroll
			/// + postroll + 2.
			/// </summary>
			int proximity = 30;
			bool eject;

			List<Tape> tapes;
			int index;

			Tape tape;
			Segment segment;
			int timer;

			/// <summary>
			/// Initializes a new instance of the DeviceController class.
			/// </summary>
			/// <param name="engine">The parent engine.</param>
			public DeviceController(LogEngine engine)
			{
				this.engine = engine;
				tapes = new List<Tape>();
			}

			/// <summary>
			/// Gets the current capture status.
			/// </summary>
			public CaptureStatus CaptureStatus
			{
				// Status and state are read under the controller lock because the capture thread
				// reads them while the controller thread writes them.
				get { lock (this) { return status; } }
			}

			/// <summary>
			/// The state of the device controller.
			/// </summary>
			/// <value>The device state.</value>
			public ControllerState State
			{
				get { lock (this) { return state; } }
				protected set 
				{
					lock (this)
					{
						// A new snapshot is made only when the state changes, so frames tagged in
						// the same state share one object.
						if (value != state)
							status = new CaptureStatus(value, this.tape);
						state = value;
					}
				}
			}

			/// <summary>
			/// Gets or sets the preroll duration in seconds.
			/// </summary>
			public int Preroll
			{
				get { return preroll; }
				set { preroll = value; }
			}

			/// <summary>
			/// Gets or sets the postroll duration in seconds.
			/// </summary>
			public int Postroll
			{
				get { return postroll; }
				set { postroll = value; }
			}

			/// <summary>
			/// Gets or sets the inter-clip proximity in seconds.
			/// </summary>
			public int Proximity
			{
				get { return proximity; }
				set { proximity = value; }
			}

			/// <summary>
			/// Gets or sets a value indicating whether to eject the tape when the capture ends.
			/// </summary>
			public bool AutoEject
			{
				get { return eject; }
				set { eject = value; }
			}

			void AddClip(Clip clip)
			{
				// Clips without a tape are grouped under the empty tape name, so they all fall
				// into one group.
				if (clip.Tape == null)
					clip.Tape = "";
				Tape tape = GetTape(clip.Tape);
				if (tape == null)
				{
					tape = new Tape(clip.Tape);
					this.tapes.Add(tape);
				}
				tape.AddClip(clip);
			}

			Tape GetTape(string name)
			{
				foreach (Tape tape in tapes)
				{
					// This relies on Tape.Equals accepting a string and comparing it with the tape
					// name.
					if (tape.Equals(name))
						return tape;
				}
				return null;
			}

			Tape GetNextTape()
			{
				// Returns null once every tape has been used, which ends the session by moving to
				// Done.
				if (index < 0 || index >= tapes.Count)
					return null;
				return tapes[index++];
			}

			void OnSessionEvent(DeviceEventArgs args)
			{
				engine.OnSessionEvent(args);
			}

			/// <summary>
			/// Start controlling the device.
			/// </summary>
			public override void Start()
			{
				// All per-session state is reset here, so Start can run again for a new capture on
				// the same controller.
				tape = null;
				manualControl = false;
				State = ControllerState.Idle;
				tapes.Clear();
				index = 0;
				segment = null;
				int proximity;
				for (int i = 0; i < engine.Count; i++)
				{
					Clip clip = engine[i];
					AddClip(clip);
				}
				// Each joined gap must cover a full postroll, a preroll and two seconds of margin;
				// with the defaults 5 + 2 + 2 = 9 s, so the configured 30 s applies.
				proximity = preroll + postroll + 2;
				if (this.proximity > proximity)
					proximity = this.proximity;
				foreach (Tape tape in tapes)
				{
					// Joining runs before sorting; JoinSegments leaves nulls in the list, and the
					// sort must tolerate them (CompareTo puts a real segment above null).
					tape.JoinSegments(proximity);
					tape.SortSegments();
				}
				Start(new ThreadStart(ControllerThread));
			}

			void ControllerThread()
			{
				System.Diagnostics.Trace.WriteLineIf(Namespace.TraceVerbose, "started", "DeviceController.ControllerThread");
				try
				{
					while (Active)
					{
						// Each pass waits for a new device status, so every timer below counts
						// status updates, not wall-clock time.
						Wait();
						TimeCode time = Time;
						DeviceStatus status = Status;
						// No state advances until the device has reported a status at least once.
						if (status != null)
						{
							// Failure and Done have no handler, so the controller stays in them
							// until it is restarted.
							switch (State)
							{
								case ControllerState.Idle:
									Idle(time, status);
									break;
								case ControllerState.NextTape:
									NextTape(time, status);
									break;
								case ControllerState.TapeName:
									TapeName(time, status);
									break;
								case ControllerState.Disconnected:
									Disconnected(time, status);
									break;
								case ControllerState.TapeOut:
									TapeOut(time, status);
									break;
								case ControllerState.Local:
									Local(time, status);
									break;
								case ControllerState.NextSegment:
									NextSegment(time, status);
									break;
								case ControllerState.Cueing:
									Cueing(time, status);
									break;
								case ControllerState.Cued:
									Cued(time, status);
									break;
								case ControllerState.Play:
									Play(time, status);
									break;
								case ControllerState.Stop:
									Stop(time, status);
									break;
								case ControllerState.Eject:
									Eject(time, status);
									break;
							}
						}
					}
					System.Diagnostics.Trace.WriteLineIf(Namespace.TraceVerbose, "exiting normally", "DeviceController.ControllerThread");
				}
				catch (Exception exception)
				{
					System.Diagnostics.Trace.WriteLineIf(Namespace.TraceVerbose, string.Format("exiting due to exception: {0}", exception), "DeviceController.ControllerThread");
					throw exception;
				}
			}

			void SendDeviceCommand(DeviceCommand command)
			{
				// Under manual control the operator drives the deck, so commands are dropped and
				// treated as successful.
				if (manualControl)
					return;
				DeviceMessage device = engine.Client.SendDeviceCommand(command);
				if (device.ContainsAck)
					return;
				// Any reply without an acknowledgement ends the session with a command failure.
				State = ControllerState.Failure;
				OnSessionEvent(new DeviceFailureEventArgs(DeviceFailure.Command));
			}

			#region ControllerState
			/// <summary>
			/// Prepare the device controller for a new session.
			/// </summary>
			/// <param name="time">The device time.</param>
			/// <param name="status">The device status.</param>
			void Idle(TimeCode time, DeviceStatus status)
			{
				State = ControllerState.Disconnected;
			}

			/// <summary>
			/// Detects if the device is disconnected.
			/// </summary>
			/// <param name="time">The device time.</param>
			/// <param name="status">The device status.</param>
			void Disconnected(TimeCode time, DeviceStatus status)
			{
				// Manual control bypasses the disconnection check, because the deck is then driven
				// by hand.
				if (!status.Rs422Disconnected || manualControl)
				{
					State = ControllerState.NextTape;
					return;
				}
				// The alert repeats once per timer expiry; reloading with the timecode modulus
				// spaces it about one second apart in status updates.
				if ((timer -= 1) > 0)
					return;
				timer = time.Modulus;
				// When time comes from the device the operator can only be alerted; otherwise the
				// handler may switch the session to manual control.
				if (engine.presentation.TimeBase == TimeBase.Device)
					OnSessionEvent(new DeviceAlertEventArgs(DeviceAlert.Disconnected));
				else
				{
					DeviceManualAlertEventArgs args = new DeviceManualAlertEventArgs(DeviceAlert.Disconnected);
					OnSessionEvent(args);
					manualControl = args.Manual;
				}
			}

			/// <summary>
			/// Retrieves the next tape.
			/// </summary>
			/// <param name="time">The device time.</param>
			/// <param name="status">The device status.</param>
			void NextTape(TimeCode time, DeviceStatus status)
			{
				tape = GetNextTape();
				State = tape != null ? ControllerState.TapeName : ControllerState.Done;
			}

			/// <summary>
			/// Requests confirmation of the tape name.
			/// </summary>
			/// <param name="time">The device time.</param>
			/// <param name="status">The device status.</param>
			void TapeName(TimeCode time, DeviceStatus status)
			{
				// This waits for the timer left from the previous state before prompting, and
				// re-prompts on every pass until the operator either accepts or rejects.
				if ((timer -= 1) > 0)
					return;
				DeviceTapeNameEventArgs args = new DeviceTapeNameEventArgs(tape.Name);
				OnSessionEvent(args);
				if (args.Accepted)
					State = ControllerState.TapeOut;
				// A rejected tape is skipped, and its segments are never captured.
				if (args.Rejected)
					State = ControllerState.NextTape;
			}

			/// <summary>
			/// Waits for a tape to be loaded.
			/// </summary>
			/// <param name="time">The device time.</param>
			/// <param name="status">The device status.</param>
			void TapeOut(TimeCode time, DeviceStatus status)
			{
				if (!status.TapeOut || manualControl)
				{
					State = ControllerState.Local;
					return;
				}
				if ((timer -= 1) > 0)
					return;
				timer = time.Modulus;
				OnSessionEvent(new DeviceAlertEventArgs(DeviceAlert.TapeOut));
			}

			/// <summary>
			/// Waits for the device to switch to remote control.
			/// </summary>
			/// <param name="time">The device time.</param>
			/// <param name="status">The device status.</param>
			void Local(TimeCode time, DeviceStatus status)
			{
				// A tape removed while waiting for remote control sends the controller back to
				// wait for a tape.
				if (status.TapeOut && !manualControl)
				{
					State = ControllerState.TapeOut;
					return;
				}
				if (!status.Local || manualControl)
				{
					State = ControllerState.NextSegment;
					return;
				}
				if ((timer -= 1) > 0)
					return;
				timer = time.Modulus;
				OnSessionEvent(new DeviceAlertEventArgs(DeviceAlert.Local));
			}

			/// <summary>
			/// Prepare the device for the next segment.
			/// </summary>
			/// <param name="time">The device time.</param>
			/// <param name="status">The device status.</param>
			void NextSegment(TimeCode time, DeviceStatus status)
			{
				segment = tape.GetNextSegment();
				if (segment == null)
				{
					// Ejection happens after each tape's last segment, and only when the deck is
					// under remote control.
					if (eject && !manualControl)
					{
						SendDeviceCommand(DeviceCommand.Eject);
						if (State == ControllerState.Failure)
							return;
						State = ControllerState.Eject;
						// State timeouts allow about five seconds' worth of status updates,
						// counted as the modulus times five.
						timer = time.Modulus * 5;
					}
					else
						State = ControllerState.NextTape;
					return;
				}
				// The cue point is the preroll before the segment; with 5 s at 25 frames per
				// second that is 125 frames before the start.
				TimeCode cue = segment.Start - preroll * segment.Start.Modulus;
				SendDeviceCommand(DeviceCommand.CueUpWithData(cue));
				if (State == ControllerState.Failure)
					return;
				State = ControllerState.Cueing;
				timer = time.Modulus * 5;
			}

			/// <summary>
			/// Waits for the device to start cueing.
			/// </summary>
			/// <param name="time">The device time.</param>
			/// <param name="status">The device status.</param>
			void Cueing(TimeCode time, DeviceStatus status)
			{
				if (status.Local && !manualControl)
				{
					State = ControllerState.Failure;
					OnSessionEvent(new DeviceFailureEventArgs(DeviceFailure.Local));
					return;
				}
				if (manualControl)
				{
					// In manual mode, cueing is only accepted once the operator has the deck
					// playing inside the preroll window but before the segment starts.
					if (!segment.Contains(Time, 0, 0) && segment.Contains(Time, preroll, 0) && status.Play)
					{
						State = ControllerState.Cued;
						timer = time.Modulus;
					}
					return;
				}
				// The device only has to report that cueing has begun; reaching the cue point is
				// checked in the Cued state.
				if (status.Cueing)
				{
					State = ControllerState.Cued;
					timer = time.Modulus;
					return;
				}
				if ((timer -= 1) > 0)
					return;
				State = ControllerState.Failure;
				OnSessionEvent(new DeviceFailureEventArgs(DeviceFailure.Timeout));
			}

			/// <summary>
			/// Waits for the device to finish cueing.
			/// </summary>
			/// <param name="time">The device time.</param>
			/// <param name="status">The device status.</param>
			void Cued(TimeCode time, DeviceStatus status)
			{
				if (status.Local && !manualControl)
				{
					State = ControllerState.Failure;
					OnSessionEvent(new DeviceFailureEventArgs(DeviceFailure.Local));
					return;
				}
				if (status.Cued || manualControl)
				{
					SendDeviceCommand(DeviceCommand.Play);
					if (State == ControllerState.Failure)
						return;
					State = ControllerState.Play;
					timer = time.Modulus * 5;
					return;
				}
				// While the device is still cueing the timeout does not count down, so a long seek
				// does not fail.
				if (status.Cueing || (timer -= 1) > 0)
					return;
				State = ControllerState.Failure;
				OnSessionEvent(new DeviceFailureEventArgs(DeviceFailure.Timeout));
			}

			/// <summary>
			/// Waits for the segment postroll duration to complete.
			/// </summary>
			/// <param name="time">The device time.</param>
			/// <param name="status">The device status.</param>
			void Play(TimeCode time, DeviceStatus status)
			{
				if (status.Local && !manualControl)
				{
					State = ControllerState.Failure;
					OnSessionEvent(new DeviceFailureEventArgs(DeviceFailure.Local));
					return;
				}
				// Play stops once time leaves the window from preroll + 1 seconds before the start
				// to postroll after the end; the extra second keeps the run from stopping right
				// after the cue point.
				if (!segment.Contains(time, preroll + 1, postroll))
				{
					SendDeviceCommand(DeviceCommand.Stop);
					if (State == ControllerState.Failure)
						return;
					State = ControllerState.Stop;
					timer = time.Modulus * 5;
					return;
				}
				// The play timeout only counts down while the device does not report play; once
				// playing, the segment window alone ends this state.
				if (status.Play || (timer -= 1) > 0)
					return;
				State = ControllerState.Failure;
				OnSessionEvent(new DeviceFailureEventArgs(DeviceFailure.Timeout));
			}

			/// <summary>
			/// Waits for the device to stop playing.
			/// </summary>
			/// <param name="time">The device time.</param>
			/// <param name="status">The device status.</param>
			void Stop(TimeCode time, DeviceStatus status)
			{
				if (status.Local && !manualControl)
				{
					State = ControllerState.Failure;
					OnSessionEvent(new DeviceFailureEventArgs(DeviceFailure.Local));
					return;
				}
				if (status.Stop || manualControl)
				{
					State = ControllerState.NextSegment;
					return;
				}
				if ((timer -= 1) > 0)
					return;
				State = ControllerState.Failure;
				OnSessionEvent(new DeviceFailureEventArgs(DeviceFailure.Timeout));
			}

			/// <summary>
			/// Waits for the tape to be ejected.
			/// </summary>
			/// <param name="time">The device time.</param>
			/// <param name="status">The device status.</param>
			void Eject(TimeCode time, DeviceStatus status)
			{
				// Success is detected by the tape-out flag, and manual control never reaches this
				// state.
				if (status.TapeOut)
				{
					State = ControllerState.NextTape;
					return;
				}
				if ((timer -= 1) > 0)
					return;
				State = ControllerState.Failure;
				OnSessionEvent(new DeviceFailureEventArgs(DeviceFailure.Timeout));
			}
			#endregion
			#region Tape
			/// <summary>
			/// Represents a tape in a device.
			/// </summary>
			public class Tape
			{
				string name;
				List<Segment> segments;
				int index;

				/// <summary>
				/// Initialize a new instance of the Tape class.
				/// </summary>
				/// <param name="name">The tape name.</param>
				public Tape(string name)
				{
					this.name = name;
					index = 0;
					segments = new List<Segment>();
				}

				/// <summary>
				/// The tape name.
				/// </summary>
				public string Name
				{
					get { return name; }
				}

				/// <summary>
				/// Gets the next segment in the sequence of segments.
				/// </summary>
				/// <returns>Returns the next segment in the sequence of segments.</returns>
				public Segment GetNextSegment()
				{
					// Null entries are segments that were merged away, so they are skipped.
					while (index < segments.Count)
					{
						Segment segment = segments[index++];
						if (segment != null)
							return segment;
					}
					return null;
				}

				/// <summary>
				/// Adds a segment corresponding to a clip to be captured.
				/// </summary>
				/// <param name="clip">The clip.</param>
				public void AddClip(Clip clip)
				{
					segments.Add(new Segment(clip));
				}

				/// <summary>
				/// Joins/eliminates segments within a certain proximity.
				/// </summary>
				/// <param name="proximity">The proximity in seconds.</param>
				public void JoinSegments(int proximity)
				{
					// Every pair is compared and merged into the earlier index; later entries
					// become null and are never compared again.
					for (int i = 0; i < segments.Count; i++)
						if (segments[i] != null)
							for (int j = i + 1; j < segments.Count; j++)
								if (segments[j] != null)
								{
									TimeCode iStart = segments[i].Start;
									TimeCode jStart = segments[j].Start;
									TimeCode iEnd = segments[i].End;
									TimeCode jEnd = segments[j].End;
									// Only timecodes with the same rate and drop-frame mode are
									// merged, because their differences are meaningless otherwise.
									if (iStart.Modulus == jStart.Modulus && iStart.Modulus == jEnd.Modulus &&
										iEnd.Modulus == jStart.Modulus && iEnd.Modulus == jEnd.Modulus &&
										iStart.DropFrame == jStart.DropFrame && iStart.DropFrame == jEnd.DropFrame &&
										iEnd.DropFrame == jStart.DropFrame && iEnd.DropFrame == jEnd.DropFrame)
									{
										if (jStart >= iStart && jStart <= iEnd)
										{
											// If j starts within i, merge j into i.
											if (iEnd < jEnd)
												segments[i].End = jEnd;
											segments[j] = null;
										}
										else if (jEnd >= iStart && jEnd <= iEnd)
										{
											// If j ends within i, merge j into i.
											if (iStart > jStart)
												segments[i].Start = jStart;
											segments[j] = null;
										}
										else if (jStart - iEnd < proximity * jStart.Modulus)
										{
											// Join the following segment.
											segments[i].End = jEnd;
											segments[j] = null;
										}
										else if (iStart - jEnd < proximity * iStart.Modulus)
										{
											// Join the preceding segment.
											segments[i].Start = jStart;
											segments[j] = null;
										}
									}
								}
				}

				/// <summary>
				/// Sorts the list of segments.
				/// </summary>
				public void SortSegments()
				{
					segments.Sort();
				}

				/// <summary>
				/// Implementation for Object.GetHashCode.
				/// </summary>
				/// <returns>Returns a hash of the receiver.</returns>
				public override int GetHashCode()
				{
					return base.GetHashCode();
				}

				/// <summary>
				/// Implementation for Object.Equals.
				/// </summary>
				/// <param name="other">The object to compare to the receiver.</param>
				/// <returns>Returns true if the receiver is equal to the other object.</returns>
				public override bool Equals(object other)
				{
					// Comparing with a string matches the tape name using an ordinal,
					// case-sensitive comparison.
					if (other is string)
					{
						string name = other as string;
						return string.Compare(this.name, name) == 0;
					}
					return base.Equals(other);
				}
			}
			#endregion
			#region Segment
			/// <summary>
			/// Represents a tape segment to be captured.
			/// </summary>
			public class Segment : IComparable<Segment>
			{
				TimeCode start;
				TimeCode end;

				/// <summary>
				/// Initializes a new instance of the Segment class.
				/// </summary>
				/// <param name="start">The segment start.</param>
				/// <param name="duration">The segment duration.</param>
				public Segment(TimeCode start, int duration)
				{
					this.start = start;
					// End is exclusive: a 100-frame segment starting at frame 0 ends at frame 100.
					this.end = this.start + duration;
				}

				/// <summary>
				/// Initializes a new instance of the Segment class.
				/// </summary>
				/// <param name="clip">The clip corresponding to this segment.</param>
				public Segment(Clip clip)
				{
					this.start = clip.Start;
					this.end = this.start + clip.Duration;
				}

				/// <summary>
				/// The start timecode for this segment.
				/// </summary>
				/// <value>The start timecode.</value>
				public TimeCode Start
				{
					get { return start; }
					set { start = value; }
				}

				/// <summary>
				/// The end timecode for this segment.
				/// </summary>
				/// <value>The end timecode.</value>
				public TimeCode End
				{
					get { return end; }
					set { end = value; }
				}

				/// <summary>
				/// Determines if a timecode is contained within this segment taking pre- and post-roll into account.
				/// </summary>
				/// <param name="time">The timecode.</param>
				/// <param name="prerollFrames">The preroll duration in seconds.</param>
				/// <param name="postrollFrames">The postroll duration in seconds.</param>
				/// <returns>Returns true if the timecode is with this segment; otherwise false.</returns>
				public bool Contains(TimeCode time, int prerollFrames, int postrollFrames)
				{
					// The window is widened by the roll in seconds converted to frames; Contains
					// treats these parameters as seconds despite their names.
					TimeCode start = this.start - prerollFrames * this.start.Modulus;
					TimeCode end = this.end + postrollFrames * this.end.Modulus;
					if (start < end)
					{
						if (time < start || time >= end)
							return false;
					}
					else if (time < start && time >= end)
						return false;
					return true;
				}

				/// <summary>
				/// Compares timecode values of two segments.
				/// </summary>
				/// <param name="other">The other object to compare to the receiver.</param>
				/// <returns>Returns 0 if they are equal, &lt; 0 if the receiver is less, or &gt; 0 if the receiver is greater</returns>
				public int CompareTo(Segment other)
				{
					// A non-null segment sorts after a null one.
					if (other == null)
						return 1;
					return start.CompareTo(other.start);
				}
			}
			#endregion
			/// <summary>
			/// Describes the various DeviceController states.
			/// </summary>
			public enum ControllerState
			{
				/// <summary>
				/// The inactive state.
				/// </summary>
				Idle,
				/// <summary>
				/// A controller failure occurred.
				/// </summary>
				Failure,
				/// <summary>
				/// The capture sequence is complete.
				/// </summary>
				Done,
				/// <summary>
				/// Waits for the device to be connected.
				/// </summary>
				Disconnected,
				/// <summary>
				/// Waits for a tape to be loaded.
				/// </summary>
				TapeOut,
				/// <summary>
				/// Waits for remote control.
				/// </summary>
				Local,
				/// <summary>
				/// Retrieves the next tape in the clip collection.
				/// </summary>
				NextTape,
				/// <summary>
				/// Gets the tape name.
				/// </summary>
				TapeName,
				/// <summary>
				/// Sets the device to play the tape from the next segment.
				/// </summary>
				NextSegment,
				/// <summary>
				/// Waits for the device to start cueing.
				/// </summary>
				Cueing,
				/// <summary>
				/// Waits for the device to cue up.
				/// </summary>
				Cued,
				/// <summary>
				/// Waits for the device to play.
				/// </summary>
				Play,
				/// <summary>
				/// Waits for the device to stop.
				/// </summary>
				Stop,
				/// <summary>
				/// Waits for the tape to be ejected.
				/// </summary>
				Eject
			}
		}
		#endregion

		#region ThreadMethods
		/// <summary>
		/// Executes the LogEngine worker thread.
		/// </summary>
		void CaptureThread()
		{
			try
			{
				System.Diagnostics.Trace.WriteLineIf(Namespace.TraceVerbose, "starting", "LogEngine.CaptureThread");
				// Clips are reset before the container starts, so the results of an earlier run do
				// not carry into this one.
				for (int i = 0; i < clips.Count; i++)
					clips[i].Reset();
				this.Container.Start();
			}
			catch (Exception exception)
			{
				// A failure during startup ends the thread at once; the state loop never runs.
				OnSessionError(exception);
				System.Diagnostics.Trace.WriteLineIf(Namespace.TraceVerbose, exception, "LogEngine.CaptureThread");
				return;
			}
			// Each pass moves the engine one step through Idle → Setup → Connected → Active and
			// back; the loop is left only through the Teardown or non-disconnect exits.
			for (;;)
			{
				try
				{
					if (State == EngineState.Idle)
					{
						OnStateChanged(EngineState.Setup);
						continue;
					}
					else if (State == EngineState.Setup)
					{
						if (Terminate)
							OnStateChanged(EngineState.Teardown);
						else
						{
							SetupReceive(new RtpFrameReceived(ReceiveVideo), new RtpFrameReceived(ReceiveAudio), new RtpFrameReceived(ReceiveApplication));
							OnStateChanged(EngineState.Connected);
						}
					}
					if (State == EngineState.Teardown)
					{
						Teardown();
						OnStateChanged(EngineState.Idle);
						break;
					}
					if (State != EngineState.Connected)
						throw new InvalidOperationException();
					// The deck controller starts only after the receivers are set up, so frames
					// carrying device messages can already reach it.
					device.Start();
					OnStateChanged(EngineState.Active);
					while (!Terminate)
					{
						if (Video.Queue.Overflow)
							throw new InvalidOperationException("Video queue overflowed.");
						// Each queue is waited on for up to five one-second timeouts before
						// dequeuing.
						for (int i = 0; Video.Queue.WaitIfEmpty(1000) && i < 5; i++)
						{
						}
						RtpVideoFrame videoFrame = Video.Queue.Dequeue();
						if (Audio.Queue.Overflow)
							throw new InvalidOperationException("Audio queue overflowed.");
						for (int i = 0; Audio.Queue.WaitIfEmpty(1000) && i < 5; i++)
						{
						}
						RtpAudioFrame audioFrame = Audio.Queue.Dequeue();
						if (Application.Queue.Overflow)
							throw new InvalidOperationException("Application queue overflowed.");
						for (int i = 0; Application.Queue.WaitIfEmpty(1000) && i < 5; i++)
						{
						}
						RtpApplicationFrame applicationFrame = Application.Queue.Dequeue();
						// Frames that arrive before the controller has a status carry no tag, and
						// nothing is written for them.
						CaptureStatus status = videoFrame.Tag as CaptureStatus;
						if (status == null || !status.Play)
						{
							videoFrame.Release();
							audioFrame.Release();
							applicationFrame.Release();
						}
						if (status != null)
						{
							// Done ends the receive loop, once every tape has been processed.
							if (status.Done)
								break;
							if (status.Play)
							{
								TimeCode time = videoFrame.TimeCode;
								// Analysers and clip writing hold the engine lock, so the clip set
								// does not change in the middle of a frame.
								lock (this)
								{
									bool breakDetected = false;
									foreach (Analyzer analyzer in analyzers)
									{
										if (analyzer is BreakAnalyzer)
											breakDetected = true;
										analyzer.Service(videoFrame, clips);
									}
									for (int i = 0; i < clips.Count; i++)
									{
										Clip clip = clips[i];
										// Only open clips on the tape being played are considered,
										// because timecodes repeat from tape to tape.
										if (clip.State != ClipState.Failed && clip.State != ClipState.Closed && status.Tape.Equals(clip.Tape))
										{
											// When a break analyser is present, a frame with the
											// same timecode as the previous one ends the clip
											// instead of being written again.
											if (clip.Contains(time) && (time != this.Time || !breakDetected))
											{
												clip.BeginWriting(time);
												clip.WriteMedia(time, videoFrame, audioFrame, applicationFrame);
											}
											else
												clip.EndWriting(time);
										}
									}
								}
								// Frames are released here on the play path; frames taken in
								// other states are released before the status is examined.
								videoFrame.Release();
								audioFrame.Release();
								applicationFrame.Release();
								Time = time;
							}
						}
					}
					OnStateChanged(EngineState.Connected);
					// Unless a disconnect was requested, the thread exits here without tearing
					// down the connection.
					if (!Disconnect)
						break;
					OnStateChanged(EngineState.Teardown);
				}
				catch (Exception exception)
				{
					System.Diagnostics.Trace.WriteLineIf(Namespace.TraceVerbose, exception, "LogEngine.CaptureThread");
					OnSessionError(exception);
					OnStateChanged(EngineState.Teardown);
				}
				finally
				{
					// The deck controller is stopped on every pass, whether the pass succeeded or
					// failed.
					this.device.Stop();
				}
			}
			try
			{
				System.Diagnostics.Trace.WriteLineIf(Namespace.TraceVerbose, "exiting", "LogEngine.CaptureThread");
				// End each clip.
				for (int i = 0; i < clips.Count; i++)
					clips[i].EndWriting();
				this.Container.Stop();
			}
			catch (Exception exception)
			{
				OnSessionError(exception);
				System.Diagnostics.Trace.WriteLineIf(Namespace.TraceVerbose, exception, "LogEngine.CaptureThread");
			}
		}
		#endregion
	}
}
