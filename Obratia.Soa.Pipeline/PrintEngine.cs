using System;
using System.Diagnostics;
using System.Threading;
using Obratia.Soa.Media;
using Obratia.Soa.Net;

namespace Obratia.Soa.Pipeline
{
	/// <summary>
	/// Provides a way to specify output parameters for print/record using RTP packets and other media classes.
	/// </summary>
	public class PrintEngine : PlayoutEngine
	{
		/// <summary>
		/// Drives the deck through a state machine polled once per media tick: Idle, then
		/// Disconnected, TapeOut, Local, NextClip, AutoEdit, Cueing, Preroll, Edit, Postroll, and
		/// back to NextClip until the clip list runs out and the state becomes Done.
		/// </summary>
		public class DeviceController : DeviceControllerBase
		{
			/// <summary>
			/// the engine is a friend class that interacts primarily when playout is started via <see cref="StartPlayout"/>.
			/// </summary>
			private PrintEngine engine;

			/// <summary>
			/// the state is initialized to idle.
			/// </summary>
			private ControllerState state;

			/// <summary>
			/// a private timer countdown.
			/// </summary>
			private int timer;

			/// <summary>
			/// a private clip index.
			/// </summary>
			private int index;

			/// <summary>
			/// preroll in seconds. Default is 5 seconds.
			/// </summary>
			private int preroll = 5;

			/// <summary>
			/// postroll in seconds. Default is 2 seconds.
			/// </summary>
			private int postroll = 2;

			/// <summary>
			/// The clips contained in the controller.
			/// </summary>
			private System.Collections.Generic.List<Clip> clips;

			/// <summary>
			/// Edit mode.
			/// </summary>
			private DeviceMessage.EditMode mode = DeviceMessage.EditMode.None;

			/// <summary>
			/// Edit flags.
			/// </summary>
			private DeviceMessage.EditFlags flags = DeviceMessage.EditFlags.None;

			/// <summary>
			/// Preview mode.
			/// </summary>
			private bool preview = false;

			/// <summary>
			/// Single edit mode.
			/// </summary>
			private Clip singleEditClip;

			/// <summary>
			/// The clip list starts empty and is filled by Start, so a controller built here holds
			/// no clips until playout begins.
			/// </summary>
			public DeviceController(PrintEngine engine)
			{
				// initialize private members.
				this.engine = engine;
				index = 0;
				preview = false;
				mode = DeviceMessage.EditMode.None;
				flags = DeviceMessage.EditFlags.None;
				clips = new System.Collections.Generic.List<Clip>();
			}

			#region states
			/// <summary>
			/// render controller has a number of states.
			/// </summary>
			public enum ControllerState
			{
				/// <summary>
				/// the idle state.
				/// </summary>
				Idle,

				/// <summary>
				/// the failure state.
				/// </summary>
				Failure,

				/// <summary>
				/// the edit is done.
				/// </summary>
				Done,

				/// <summary>
				/// the device is disconnected from rs422.
				/// </summary>
				Disconnected,

				/// <summary>
				/// the device tape out state.
				/// </summary>
				TapeOut,

				/// <summary>
				/// record is inhibited - write protection switch.
				/// </summary>
				RecordInhibit,

				/// <summary>
				/// the tape transport is local.
				/// </summary>
				Local,

				/// <summary>
				/// determine the next clip to edit.
				/// </summary>
				NextClip,

				/// <summary>
				/// auto edit control.
				/// </summary>
				AutoEdit,

				/// <summary>
				/// cueing state for either edit or preview.
				/// </summary>
				Cueing,

				/// <summary>
				/// prerolling control.
				/// </summary>
				Preroll,

				/// <summary>
				/// record control state.
				/// </summary>
				Edit,

				/// <summary>
				/// postroll state.
				/// </summary>
				Postroll
			};

			#endregion

			/// <summary>
			/// Gets or sets a value indicating the device
			/// edit mode.
			/// </summary>
			public DeviceMessage.EditMode Mode
			{
				get { return mode; }
				set { mode = value; }
			}

			/// <summary>
			/// Gets or sets a value indicating the device
			/// edit flags.
			/// </summary>
			public DeviceMessage.EditFlags Flags
			{
				get { return flags; }
				set { flags = value; }
			}

			/// <summary>
			/// Gets or sets the state.
			/// </summary>
			/// <value>The state.</value>
			public ControllerState State
			{
				// State is read by the playout thread and written by the controller thread, so
				// both the getter and the setter take the same lock.
				get { lock (this) { return state; } }
				set { lock (this) { state = value; } }
			}

			/// <summary>
			/// Gets or sets the preroll.
			/// </summary>
			/// <value>The preroll.</value>
			public int Preroll
			{
				get { return preroll; }
				set { preroll = value; }
			}

			/// <summary>
			/// Gets or sets the postroll.
			/// </summary>
			/// <value>The postroll.</value>
			public int Postroll
			{
				get { return postroll; }
				set { postroll = value; }
			}

			/// <summary>
			/// Gets or sets a value indicating whether deck is in preview mode.
			/// </summary>
			/// <value>Is deck in preview mode.</value>
			public bool Preview
			{
				get { return preview; }
				set { preview = value; }
			}

			/// <summary>
			/// Clears this instance.
			/// </summary>
			public void Clear()
			{
				clips.Clear();
			}

			/// <summary>
			/// Gets a value indicating whether this instance is complete.
			/// </summary>
			/// <value><c>true</c> if this instance is complete; otherwise, <c>false</c>.</value>
			public Boolean IsComplete
			{
				// With mode None the state machine goes from Idle straight to Done, so this stays
				// false and playout ends only through the single edit clip postroll check or
				// termination.
				get { return mode != DeviceMessage.EditMode.None && state == ControllerState.Done; }
			}

			/// <summary>
			/// Determines whether this instance can playout.
			/// </summary>
			/// <value>
			/// 	<c>true</c> if this instance can playout; otherwise, <c>false</c>.
			/// </value>
			public Boolean CanPlayout
			{
				get
				{
					// Media flows freely when no edit is set up, but during an edit only from
					// preroll through postroll, so the deck sees frames only while it is rolling.
					return mode == DeviceMessage.EditMode.None ||
						state == ControllerState.Preroll ||
						state == ControllerState.Edit ||
						state == ControllerState.Postroll;
				}
			}

			/// <summary>
			/// Determines the next clip.
			/// </summary>
			private Clip NextClip()
			{
				// do boundary check.
				if ((index < 0) || (index >= clips.Count))
					return null;

				// find non null clip.
				while (index < clips.Count)
				{
					// The index moves past null entries as well, so a null clip is skipped once
					// and is never seen again.
					Clip clip = clips[index++];
					if (clip != null)
						return clip;
				}

				// return null. there's no more clips.
				return null;
			}

			/// <summary>
			/// Adds the clip to the device controller.
			/// </summary>
			/// <param name="clip">The clip.</param>
			private void AddClip(Clip clip)
			{
				clips.Add(clip);
			}

			/// <summary>
			/// Raises the <see cref="E:SessionEvent"/> event.
			/// </summary>
			/// <param name="args">The <see cref="Obratia.Soa.Pipeline.DeviceEventArgs"/> instance containing the event data.</param>
			private void OnSessionEvent(DeviceEventArgs args)
			{
				engine.OnSessionEvent(args);
			}

			/// <summary>
			/// Stops the controller.
			/// </summary>
			public override void Stop()
			{
				// don't send stop if device is disconnected. causes an exception to be thrown.
				if (Status != null && !Status.Rs422Disconnected)
				{
					// A failed stop must not keep base.Stop from running, so any exception from
					// the command is dropped here.
					try
					{
						SendDeviceCommand(DeviceCommand.Stop);
					}
					catch (Exception)
					{
						// ignore.
					}
				}

				base.Stop();
			}

			/// <summary>
			/// Gets or sets the single deck edit clip. This clip is used
			/// instead of all clips in the engine.
			/// The clip should not be in the engine.
			/// </summary>
			/// <value>The single edit clip.</value>
			public Clip SingleEditClip
			{
				get { return singleEditClip; }
				set { singleEditClip = value; }
			}

			/// <summary>
			/// Starts the controller.
			/// </summary>
			public override void Start()
			{
				State = ControllerState.Idle;
				index = 0;
				clips.Clear();

				// Clips are replaced on each start, so calling Start twice without Clear plays
				// each clip once.
				if (singleEditClip == null)
				{
					// transfer engine clips to device controller.
					for (int i = 0; i < engine.Count; i++)
					{
						Clip clip = engine[i];
						AddClip(clip);
					}
				}
				else
				{
					// use the single edit clip.
					AddClip(singleEditClip);
				}

				// kick off controller thread.
				Start(new ThreadStart(ControllerThread));
			}

			/// <summary>
			/// Controller Thread processing.
			/// </summary>
			private void ControllerThread()
			{
				Trace.WriteLineIf(Namespace.TraceVerbose, "started", "DeviceController.ControllerThread");
				try
				{
					// controller state machine.
					while (Active)
					{
						// wait for media pipeline to run.
						Wait();

						// next time code to record.
						TimeCode time = Time;

						// get latest device status.
						DeviceStatus status = Status;
						// Until the first status arrives from a video frame the state machine does
						// not advance, and the countdown timers do not run either.
						if (status != null)
						{
							// perform action based upon current controller state.
							switch (State)
							{
								case ControllerState.Idle:
									Idle(time, status);
									break;
								case ControllerState.Disconnected:
									Disconnected(time, status);
									break;
								case ControllerState.TapeOut:
									TapeOut(time, status);
									break;
								case ControllerState.RecordInhibit:
									RecordInhibit(time, status);
									break;
								case ControllerState.Local:
									Local(time, status);
									break;
								case ControllerState.NextClip:
									NextClip(time, status);
									break;
								case ControllerState.AutoEdit:
									AutoEdit(time, status);
									break;
								case ControllerState.Cueing:
									Cueing(time, status);
									break;
								case ControllerState.Preroll:
									Prerolling(time, status);
									break;
								case ControllerState.Edit:
									Edit(time, status);
									break;
								case ControllerState.Postroll:
									Postrolling(time, status);
									break;
							}
						}
					}
					Trace.WriteLineIf(Namespace.TraceVerbose, "exiting normally", "DeviceController.ControllerThread");
				}
				catch (Exception e)
				{
					// Any exception, including a failed device command, ends the thread and stops
					// the controller, leaving the state as it was.
					Trace.WriteLineIf(Namespace.TraceVerbose, string.Format("exiting due to exception: {0}", e), "DeviceController.ControllerThread");
					Stop();
				}
			}

			/// <summary>
			/// Sends the device command.
			/// </summary>
			/// <param name="command">The command.</param>
			private void SendDeviceCommand(DeviceCommand command)
			{
				DeviceMessage message = engine.Client.SendDeviceCommand(command);
				// A missing ack sets Failure, which no switch case handles, so the state machine
				// then stays there until it is restarted.
				if (!message.ContainsAck)
				{
					State = ControllerState.Failure;
					OnSessionEvent(new DeviceFailureEventArgs(DeviceFailure.Command));
				}
			}

			/// <summary>
			/// stop state processing.
			/// </summary>
			/// <param name="time">The time.</param>
			/// <param name="status">The status.</param>
			private void Idle(TimeCode time, DeviceStatus status)
			{
				// don't do anything when not in edit mode.
				if (mode == DeviceMessage.EditMode.None)
				{
					// This reads the Status property instead of the status argument, so it may see
					// a newer value than the one this tick was dispatched with.
					if (!Status.Rs422Disconnected)
						SendDeviceCommand(DeviceCommand.Record);

					State = ControllerState.Done;
				}
				else
				{
					// With an edit mode set, every start first passes through the connection, tape
					// and local checks before any clip is cued.
					State = ControllerState.Disconnected;
				}
			}

			/// <summary>
			/// Disconnected states processing.
			/// </summary>
			/// <param name="time">The time.</param>
			/// <param name="status">The status.</param>
			private void Disconnected(TimeCode time, DeviceStatus status)
			{
				// proceed to the next state when we're connected.
				if (!status.Rs422Disconnected)
				{
					State = ControllerState.TapeOut;
				}
				else
				{
					// not connected.
					if (--timer > 0)
						return;

					// reset the timer and send an alert.
					timer = time.Modulus * 5;
					OnSessionEvent(new DeviceAlertEventArgs(DeviceAlert.Disconnected));
				}
			}

			/// <summary>
			/// Tape states processing.
			/// </summary>
			/// <param name="time">The time.</param>
			/// <param name="status">The status.</param>
			private void TapeOut(TimeCode time, DeviceStatus status)
			{
				if (!status.TapeOut)
				{
					State = ControllerState.Local;
				}
				else
				{
					// do not actively try to set the state
					// that would kill the automation of the player.

					// use a timer to prevent spamming.
					if (--timer > 0)
						return;

					// reset the timer and send an alert.
					timer = time.Modulus;
					OnSessionEvent(new DeviceAlertEventArgs(DeviceAlert.TapeOut));
				}
			}

			/// <summary>
			/// RecordInhibit states processing.
			/// </summary>
			/// <param name="time">The time.</param>
			/// <param name="status">The status.</param>
			private void RecordInhibit(TimeCode time, DeviceStatus status)
			{
				// check if there's a superseding state switch.
				if (status.TapeOut)
				{
					State = ControllerState.TapeOut;
				}
				else
				{
					// proceed to the next state if record inhibit is off.
					if (!status.RecordInhibit)
					{
						State = ControllerState.Local;
					}
					else
					{
						// do not actively try to set the state
						// that would kill the automation of the player.

						// use a timer to prevent spamming.
						if (--timer > 0)
							return;

						// reset the timer and send an alert.
						timer = time.Modulus * 5;
						OnSessionEvent(new DeviceAlertEventArgs(DeviceAlert.RecordInhibited));
					}
				}
			}

			/// <summary>
			/// Local states processing.
			/// </summary>
			/// <param name="time">The time.</param>
			/// <param name="status">The status.</param>
			private void Local(TimeCode time, DeviceStatus status)
			{
				// check if there's a superseding state switch.
				if (status.TapeOut)
				{
					State = ControllerState.TapeOut;
				}
				else if (status.RecordInhibit)
				{
					State = ControllerState.RecordInhibit;
				}
				else
				{
					// proceed to the next clip if deck is off local.
					if (!status.Local)
					{
						State = ControllerState.NextClip;
					}
					else
					{
						// do not actively try to set the state
						// that would kill the automation of the player.

						// use a timer to prevent spamming.
						if (--timer > 0)
							return;

						// reset the timer and send an alert.
						timer = time.Modulus;
						OnSessionEvent(new DeviceAlertEventArgs(DeviceAlert.Local));
					}
				}
			}

			/// <summary>
			/// Nexts the clip.
			/// </summary>
			/// <param name="time">The time.</param>
			/// <param name="status">The status.</param>
			private void NextClip(TimeCode time, DeviceStatus status)
			{
				// get the next clip.
				Clip clip = NextClip();
				// if there's no more clips in the queue, stop playing.
				if (clip == null)
				{
					State = ControllerState.Done;
					return;
				}

				// send the rs422 commands to the deck.
				SendDeviceCommand(DeviceCommand.AutoModeOn);

				// determine the preroll, in, out points.
				TimeCode preTime = clip.Start.Clone();
				// The preroll duration is set as a frame count from seconds, so 5 seconds at a
				// Modulus of 30 gives 150 frames.
				preTime.TotalFrames = preroll * clip.Start.Modulus;
				SendDeviceCommand(DeviceCommand.PrerollPreset(preTime));

				// determine the port position.
				TimeCode inTime = clip.Start;
				SendDeviceCommand(DeviceCommand.InPreset(inTime));

				// determine the end position.
				TimeCode outTime = clip.End;
				SendDeviceCommand(DeviceCommand.OutPreset(outTime));

				// edit mode.
				if (flags == DeviceMessage.EditFlags.None)
				{
					SendDeviceCommand(DeviceCommand.EditPreset(mode));
				}
				else
				{
					SendDeviceCommand(DeviceCommand.EditPresetExtended(mode, flags));
				}

				// send the edit or preview down to the deck.
				if (preview)
				{
					SendDeviceCommand(DeviceCommand.Preview);
				}
				else
				{
					SendDeviceCommand(DeviceCommand.AutoEdit);
				}

				// move on and wait.
				State = ControllerState.AutoEdit;
				// The deck gets Modulus times five ticks to report auto edit or preview together
				// with preroll before the first timeout is raised.
				timer = time.Modulus * 5;
			}

			/// <summary>
			/// Auto Edit states processing.
			/// </summary>
			/// <param name="time">The time.</param>
			/// <param name="status">The status.</param>
			private void AutoEdit(TimeCode time, DeviceStatus status)
			{
				// check for local or remote auto edit failure.
				if (status.Local)
				{
					// the deck is in local based upon a user operation; don't proceed.
					State = ControllerState.Failure;
					OnSessionEvent(new DeviceFailureEventArgs(DeviceFailure.Local));
				}
				else if (status.AutoEdit && status.Preroll)
				{
					// go to the cueing state.
					State = ControllerState.Cueing;
				}
				else if (status.Preview && status.Preroll)
				{
					// go to the cueing state.
					State = ControllerState.Cueing;
				}
				else
				{
					// use a timer to check for timeout
					if (--timer > 0)
						return;

					// reset the timer and send an alert.
					timer = time.Modulus;
					// A timeout is reported but the state stays AutoEdit, so further timeouts
					// follow every Modulus ticks until the deck responds.
					OnSessionEvent(new DeviceFailureEventArgs(DeviceFailure.Timeout));
				}
			}

			/// <summary>
			/// Cueing state processing.
			/// </summary>
			/// <param name="time">The time.</param>
			/// <param name="status">The status.</param>
			private void Cueing(TimeCode time, DeviceStatus status)
			{
				// check for local or remote auto edit failure.
				if (status.Local)
				{
					// the tape deck is in local based upon a user operation; don't proceed.
					State = ControllerState.Failure;
					OnSessionEvent(new DeviceFailureEventArgs(DeviceFailure.Local));
				}
				else if (status.Preroll)
				{
					// do nothing
				}
				else if (status.AutoEdit)
				{
					State = ControllerState.Preroll;
				}
				else if (status.Preview)
				{
					// A preview skips the Preroll and Edit states and goes straight to Postroll,
					// which waits for both auto edit and preview to drop.
					State = ControllerState.Postroll;
				}
				else
				{
					// failure.
					State = ControllerState.Failure;
					// Losing preroll, auto edit and preview at the same moment while cueing is
					// treated as a failure, not as a normal finish.
					OnSessionEvent(new DeviceFailureEventArgs(DeviceFailure.Timeout));
				}
			}

			/// <summary>
			/// Prerolling states processing.
			/// </summary>
			/// <param name="time">The time.</param>
			/// <param name="status">The status.</param>
			private void Prerolling(TimeCode time, DeviceStatus status)
			{
				// check for local or remote auto edit failure.
				if (status.Local)
				{
					// the deck is in local based upon a user operation; don't proceed.
					State = ControllerState.Failure;
					OnSessionEvent(new DeviceFailureEventArgs(DeviceFailure.Local));
				}
				else if (!status.AutoEdit && !status.Preview)
				{
					// the edit mode chnaged and it's an abort; don't proceed.
					State = ControllerState.Failure;
					OnSessionEvent(new DeviceFailureEventArgs(DeviceFailure.Abort));
				}
				else if (status.Edit)
				{
					State = ControllerState.Edit;
				}
			}

			/// <summary>
			/// Edit state processing.
			/// </summary>
			/// <param name="time">The time.</param>
			/// <param name="status">The status.</param>
			private void Edit(TimeCode time, DeviceStatus status)
			{
				// check for local or remote auto edit failure.
				if (status.Local)
				{
					// the deck is in local based upon a user operation; don't proceed.
					State = ControllerState.Failure;
					OnSessionEvent(new DeviceFailureEventArgs(DeviceFailure.Local));
				}
				else if (!status.AutoEdit && !status.Preview)
				{
					// the edit mode chnaged and it's an abort; don't proceed.
					State = ControllerState.Failure;
					OnSessionEvent(new DeviceFailureEventArgs(DeviceFailure.Abort));
				}
				else if (!status.Edit)
				{
					// The end of the edit flag marks the out point; postroll then lasts until the
					// deck leaves auto edit or preview on its own.
					State = ControllerState.Postroll;
				}
			}

			/// <summary>
			/// Postroll state processing.
			/// </summary>
			/// <param name="time">The time.</param>
			/// <param name="status">The status.</param>
			private void Postrolling(TimeCode time, DeviceStatus status)
			{
				// check for local or remote auto edit failure.
				if (status.Local)
				{
					// the deck is in local based upon a user operation; don't proceed.
					State = ControllerState.Failure;
					OnSessionEvent(new DeviceFailureEventArgs(DeviceFailure.Local));
				}
				else if (!status.AutoEdit && !status.Preview)
				{
					// clear state and put deck into last in pause.
					SendDeviceCommand(DeviceCommand.EditPreset(DeviceMessage.EditMode.None));
					// The edit preset is cleared before auto mode is switched off so the next clip
					// starts from an empty edit setup.
					SendDeviceCommand(DeviceCommand.AutoModeOff);

					// move ahead to the next clip.
					State = ControllerState.NextClip;
				}
			}
		}

		private DeviceController device;
		private Clip readingClip;

		/// <summary>
		/// Initializes a new instance of the <see cref="PrintEngine"/> class.
		/// </summary>
		public PrintEngine()
		{
			device = new DeviceController(this);
		}

		/// <summary>
		/// Gets the device.
		/// </summary>
		/// <value>The device.</value>
		public DeviceController Device
		{
			get { return device; }
		}

		/// <summary>
		/// Gets the clip playing.
		/// </summary>
		public override Clip ClipPlaying
		{
			get { return readingClip; }
			protected set
			{
				// raise an event when changed.
				if (readingClip != value)
				{
					readingClip = value;
					// The event fires only on a real change, which keeps it from repeating each
					// time a frame tagged with the same clip goes by.
					OnSessionEvent(new ClipIsPlayingEngineEventArgs());
				}
			}
		}

		/// <summary>
		/// Adds the specified clip to the engine.
		/// </summary>
		/// <param name="clip">The clip.</param>
		public override void Add(Clip clip)
		{
			// disallow modifying clips after creating SDP and getting state past idle.
			if (State != EngineState.Idle && Operation != EngineOperation.Preview)
				throw new InvalidOperationException();
			base.Add(clip);
		}

		/// <summary>
		/// Removes the specified clip from the engine.
		/// </summary>
		/// <param name="clip">The clip.</param>
		public override void Remove(Clip clip)
		{
			// disallow modifying clips after creating SDP and getting state past idle.
			if (State != EngineState.Idle && Operation != EngineOperation.Preview)
				throw new InvalidOperationException();
			base.Remove(clip);
		}

		/// <summary>
		/// Clears this instance.
		/// </summary>
		public override void Clear()
		{
			// disallow modifying clips after creating SDP and getting state past idle.
			if (State != EngineState.Idle && Operation != EngineOperation.Preview)
				throw new InvalidOperationException();
			base.Clear();
			// The controller's copied clip list is cleared together with the engine list so the
			// next Start does not carry over old clips.
			device.Clear();
		}

		/// <summary>
		/// Adds a clip to the engine with the specified path, start, and duration.
		/// </summary>
		/// <param name="path">The path.</param>
		/// <param name="start">The start.</param>
		/// <param name="duration">The duration.</param>
		public Clip Add(string path, TimeCode start, int duration)
		{
			// disallow adding clips after starting.
			if (State != EngineState.Idle && Operation != EngineOperation.Preview)
				throw new InvalidOperationException();
			Clip clip = new Clip(this, start, duration);
			clip.Path = path;
			Add(clip);
			return clip;
		}

		/// <summary>
		/// Removes the clip from the engine.
		/// </summary>
		/// <param name="clip">The clip.</param>
		public void RemoveClip(Clip clip)
		{
			// disallow modifying clips after creating SDP and getting state past idle.
			if (State != EngineState.Idle && Operation != EngineOperation.Preview)
				throw new InvalidOperationException();
			// This bypasses the Remove override and goes straight to the list, while following the
			// same state rule.
			clips.Remove(clip);
		}

		/// <summary>
		/// Starts playout.
		/// </summary>
		public override void StartPlayout()
		{
			// stop if already started.
			Stop(false);

			// timer thread.
			Start(new ThreadStart(PlayoutThread), true);
		}

		/// <summary>
		/// Stateful controls for playout.
		/// </summary>
		private void PlayoutThread()
		{
			Trace.WriteLineIf(Namespace.TraceVerbose, "started", "PrintEngine.PlayoutThread");

			try
			{
				// queues start at zero.
				video.Queue.Clear();
				audio.Queue.Clear();
				application.Queue.Clear();

				// present time.
				video.Time = null;
				audio.Time = null;
				application.Time = null;
				Time = null;

				// Resetting it here raises the clip event once, so listeners see no clip before
				// setup begins.
				ClipPlaying = null;

				// setup.
				OnStateChanged(EngineState.Setup);
				SendMedia(new RtpSendFrame(SendVideo), new RtpSendFrame(SendAudio), new RtpSendFrame(SendApplication));
				// The controller starts after media sending is set up, because its status comes
				// only from frames passing through SendVideo.
				device.Start();

				// connected.
				OnStateChanged(EngineState.Connected);

				TimeCode videoTime = null;
				TimeCode audioTime = null;
				TimeCode applicationTime = null;

				// wait for time to be set.
				while (!Terminate)
				{
					if (video.Time != null)
					{
						// Each stream clock is cloned once; the loop below then copies only the
						// frame count into these clones and leaves the source times shared.
						videoTime = video.Time.Clone();
						break;
					}
					else
					{
						// don't peg the cpu.
						video.Queue.Wait(25);
					}
				}
				while (!Terminate)
				{
					if (audio.Time != null)
					{
						audioTime = audio.Time.Clone();
						break;
					}
					else
					{
						// don't peg the cpu.
						audio.Queue.Wait(25);
					}
				}
				while (!Terminate)
				{
					if (application.Time != null)
					{
						applicationTime = application.Time.Clone();
						break;
					}
					else
					{
						// don't peg the cpu.
						application.Queue.Wait(25);
					}
				}

				// active.
				OnStateChanged(EngineState.Active);

				while (!Terminate)
				{
					// is this player operating in a device controlled mode?
					// check for device completion.
					if (device.IsComplete)
						break;

					// check if device can playout.
					if (device.CanPlayout)
					{
						// wait until can playout.
						int retry;
						// Waits up to five seconds while the queue stays full, then goes on anyway
						// so one stalled stream cannot hold up playout forever; a deck that has
						// finished its edits stops pulling frames, which ends the wait and playout.
						for (retry = 0; video.Queue.WaitIfFull(1000) && retry < 5 && !device.IsComplete; retry++)
						{
						}
						if (device.IsComplete)
							break;
						// fetch the time before waiting for the clock to tick.
						if (video.Time != null)
						{
							videoTime.TotalFrames = video.Time.TotalFrames;
							// Clearing the time means the next pass resynchronizes only when the
							// stream reports a new time, and otherwise just counts up by one.
							video.Time = null;
						}
						// wait for an update.
						for (retry = 0; audio.Queue.WaitIfFull(1000) && retry < 5; retry++)
						{
						}
						// fetch the time before waiting for the clock to tick.
						if (audio.Time != null)
						{
							audioTime.TotalFrames = audio.Time.TotalFrames;
							audio.Time = null;
						}
						// wait for an update.
						for (retry = 0; application.Queue.WaitIfFull(1000) && retry < 5; retry++)
						{
						}
						// fetch the time before waiting for the clock to tick.
						if (application.Time != null)
						{
							applicationTime.TotalFrames = application.Time.TotalFrames;
							application.Time = null;
						}

						// increment for next frame.
						videoTime += 1;
						audioTime += 1;
						applicationTime += 1;

						// search for non-instant clip contains.
						Clip clip = null;
						// Only the first clip that holds the current time is read; all others,
						// including overlapping ones later in the list, are told to stop reading.
						for (int i = 0; i < clips.Count; i++)
						{
							// the first one that contains time gets the reader.
							if (clips[i].Contains(videoTime) && clip == null)
							{
								// save it for later.
								clip = clips[i];
								clip.BeginReading(videoTime);
							}
							else
							{
								// end reading all other clips.
								clips[i].EndReading(videoTime);
							}
						}

						PrepareMedia(videoTime, audioTime, applicationTime, clip);

						// check for single edit mode.
						if (device.Mode == DeviceMessage.EditMode.None &&
							device.SingleEditClip != null &&
							Time > (device.SingleEditClip.End + (device.Postroll * videoTime.Modulus)))
						{
							// In single edit mode without deck control, playout stops once the
							// time passes the clip end plus postroll, for example 2 seconds at
							// Modulus 30 adds 60 frames.
							break;
						}
					}
					else
					{
						// all it takes is on sleep to stop a 30mips device from playing in realtime.
						Thread.Sleep(10);
					}
				}

				// stopping.
				OnStateChanged(EngineState.Connected);
			}
			catch (Exception e)
			{
				Trace.WriteLineIf(Namespace.TraceVerbose, string.Format("exiting due to exception: {0}", e), "PrintEngine.PlayoutThread");
				// stop polling.
				Stop();
				// tell the world.
				OnSessionError(e);
			}
			finally
			{
				// tell the world.
				OnStateChanged(EngineState.Teardown);

				// stop device.
				device.Stop();

				// this is basically guaranteed.
				Teardown();

				// stop reading clips.
				for (int i = 0; i < clips.Count; i++)
				{
					// Every clip is released even if it was never read, so a failure partway
					// through never leaves a reader open.
					clips[i].EndReading(Time);
				}

				ClipPlaying = null;

				// tell the world.
				OnStateChanged(EngineState.Idle);
			}
		}

		/// <summary>
		/// Prepares set media for output.
		/// </summary>
		/// <param name="videoTime">The video time.</param>
		/// <param name="audioTime">The audio time.</param>
		/// <param name="applicationTime">The application time.</param>
		/// <param name="clip">The clip.</param>
		private void PrepareMedia(TimeCode videoTime, TimeCode audioTime, TimeCode applicationTime, Clip clip)
		{
			// create new frames.
			RtpVideoFrame videoFrame = video.NewFrame() as RtpVideoFrame;
			videoFrame.TimeCode = videoTime.Clone();
			RtpAudioFrame audioFrame = audio.NewFrame() as RtpAudioFrame;
			audioFrame.TimeCode = audioTime.Clone();
			RtpApplicationFrame applicationFrame = application.NewFrame() as RtpApplicationFrame;
			applicationFrame.TimeCode = applicationTime.Clone();

			// set the samples for audio.
			int samples = (int)(audio.GetFrameTime() - audioFrame.Time);
			audioFrame.Samples = samples;

			// read from clip into frames.
			if (clip != null)
			{
				clip.ReadMedia(videoTime, videoFrame, audioFrame, applicationFrame);
			}

			// queue the frames.
			video.Enqueue(videoFrame);
			audio.Enqueue(audioFrame);
			application.Enqueue(applicationFrame);

			// tag the right frame with the clip.
			videoFrame.Tag = clip;
		}

		/// <summary>
		/// SendVideo override to send to device.
		/// </summary>
		/// <param name="control">The control.</param>
		/// <returns></returns>
		protected override RtpFrame SendVideo(RtpFrame control)
		{
			if (control == null)
			{
				// A null control frame means the sender ended without a frame, which is reported
				// as an error and returns no frame.
				OnSessionError(new InvalidOperationException("Playout stopped abruptly."));
				return null;
			}
			else
			{
				RtpFrame videoFrame = base.SendVideo(control);
				// pass the device status carried by the frame on to the device controller.
				DeviceMessage message = client.ExtractSonyDevice(control);
				if (message.ContainsStatus)
				{
					device.SetStatus(control.TimeCode, message);
				}

				// use the frame as it's flowing by.
				ClipPlaying = control.Tag as Clip;
				return videoFrame;
			}
		}
	}
}
