/*
 * Runs the capture loop for a set of triggers that open and close clips from incoming timecode.
 * CaptureThread starts the container and every trigger, then walks a state machine from Setup
 * through Connected to Active. In Active it takes one video, audio and application frame per pass,
 * lets each trigger react to the video frame, and writes the frame set into every open clip whose
 * range fits. ManualTrigger opens clips on request, optionally split into segments, while
 * BreakTrigger opens a new clip whenever the timecode breaks and resumes. Triggers and the loop
 * share the engine's clip list under a lock on the engine.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.Diagnostics;
using System.Threading;
using System.Collections.Generic;
using System.IO;

using Obratia.Soa.Net;

using Timecode = Obratia.Soa.Media.TimeCode;

namespace Obratia.Soa.Pipeline
{
	public class TriggerEngine : CaptureEngine
	{
		private List<Trigger> triggers;
		private bool literalDuration;

		public TriggerEngine()
		{
			triggers = new List<Trigger>();
		}

		public List<Trigger> Triggers
		{
			get 
			{
				return triggers;
			}
		}

		/// <summary>
		/// Caps how many times each queue is polled with WaitIfEmpty before a dequeue; it can only
		/// be set.
		/// </summary>
		private int retries = 5;

		public int Retries
		{
			set
			{
				retries = value;
			}
		}

		/// <summary>
		/// When set, a clip that has begun writing keeps taking frames until it has written
		/// Duration frames, whatever their timecode.
		/// </summary>
		public bool LiteralDuration
		{
			get
			{
				return literalDuration;
			}
			set
			{
				literalDuration = value;
			}
		}

		public override void StartCapture()
		{
			Stop(false);

			Start(new ThreadStart(CaptureThread), true);
		}

		private void CaptureThread()
		{
			try
			{
				Trace.WriteLineIf(Namespace.TraceVerbose, "starting", "TriggerEngine.CaptureThread");

				// A failure while starting the container or a trigger is reported and ends the
				// thread before the state machine runs.
				Container.Start();

				foreach (Trigger trigger in triggers)
				{
					trigger.StartService();
				}
			}
			catch (Exception e)
			{
				OnSessionError(e);

				Trace.WriteLineIf(Namespace.TraceVerbose, e, "TriggerEngine.CaptureThread");

				return;
			}

			// capture

			while (true)
			{
				try
				{
					// Each pass handles states in turn. Idle moves to Setup. Setup tears down when
					// Terminate is set; otherwise it sets up receiving and falls through to the
					// Connected check below in the same pass.
					if (State == EngineState.Idle)
					{
						OnStateChanged(EngineState.Setup);
						continue;
					}

					if (State == EngineState.Setup)
					{
						if (Terminate)
						{
							OnStateChanged(EngineState.Teardown);
						}
						else
						{
							SetupReceive(ReceiveVideo, ReceiveAudio, ReceiveApplication);
							OnStateChanged(EngineState.Connected);
						}
					}

					if (State == EngineState.Teardown)
					{
						Teardown();

						OnStateChanged(EngineState.Idle);

						break;
					}

					if (State == EngineState.Retry)
					{
						Teardown();

						Trace.WriteLineIf(Namespace.TraceVerbose, "waiting to reconnect...", "TriggerEngine.CaptureThread");

						// When disconnect is set, the wait is skipped and the loop ends in Idle
						// instead of retrying.
						if (!disconnect)
						{
							Wait(20000);
						}

						if (disconnect)
						{
							OnStateChanged(EngineState.Idle);
							break;
						}
						
						OnStateChanged(EngineState.Setup);
						continue;
					}

					// Only Connected may reach the media section; any other state here is an
					// error.
					if (State != EngineState.Connected)
					{
						throw new InvalidOperationException();
					}

					OnStateChanged(EngineState.Active);

					// media

					Dictionary<Clip, int> missingClips = new Dictionary<Clip, int>();

					// missingClips is rebuilt on each connect. It maps finished clips to a frame
					// countdown that runs before they are dropped from the clip list.
					while (!Terminate)
					{
						if (Video.Queue.Overflow)
						{
							throw new InvalidOperationException("Video queue overflowed.");
						}

						// Polls up to retries times while WaitIfEmpty keeps returning true, then
						// dequeues regardless; audio and application below follow the same
						// pattern.
						for (int i = 0; Video.Queue.WaitIfEmpty(1000) && i < retries; i++) 
						{
						}

						RtpVideoFrame video = Video.Queue.Dequeue();

						if (Audio.Queue.Overflow)
						{
							throw new InvalidOperationException("Audio queue overflowed.");
						}

						for (int i = 0; Audio.Queue.WaitIfEmpty(1000) && i < retries; i++)
						{
						}

						RtpAudioFrame audio = Audio.Queue.Dequeue();

						if (Application.Queue.Overflow)
						{
							throw new InvalidOperationException("Application queue overflowed.");
						}

						for (int i = 0; Application.Queue.WaitIfEmpty(1000) && i < retries; i++)
						{
						}

						RtpApplicationFrame application = Application.Queue.Dequeue();

						// The video frame's timecode drives clip matching for the whole frame set.
						Timecode time = video.TimeCode;

						// Triggers lock the engine itself when they add or remove clips, so Start
						// or Stop calls from other threads cannot interleave with matching.
						lock (this)
						{
							// Triggers run first, so clips they open or close for this timecode
							// take effect on this same frame.
							foreach (Trigger trigger in triggers)
							{
								trigger.Service(video);
							}

							for (int i = 0; i < clips.Count; i++)
							{
								// find active clips

								Clip clip = clips[i];

								if (clip.State == ClipState.Closed || clip.State == ClipState.Failed || clip.State == ClipState.Cancelled)
								{
									continue;
								}

								if (!LiteralDuration && clip.Contains(time))
								{
									clip.BeginWriting(time);

									clip.WriteMedia(time, video, audio, application);
									
									continue;
								}

								if (LiteralDuration)
								{
									// Literal mode starts a clip on a frame inside its range and
									// then keeps writing by frame count. With Duration 100, a clip
									// at CurrentFrame 40 still takes the frame even after the
									// timecode jumps outside its range, until CurrentFrame reaches
									// 100.
									if ((clip.Contains(time) && clip.CurrentFrame == 0) || (clip.CurrentFrame < clip.Duration && clip.CurrentFrame > 0))
									{
										clip.BeginWriting(time);

										clip.WriteMedia(time, video, audio, application);

										continue;
									}
								}

								// frame is out of range
								// handle any discontinuity caused by pause and resume

								clip.EndWriting(time);
							}

							// timeout active clips

							for (int i = 0; i < clips.Count; i++)
							{
								Clip clip = clips[i];

								// Clips still waiting or open are left alone; every other state is
								// ended once and then counted down.
								if (clip.State == ClipState.Waiting || clip.State == ClipState.Opened || clip.State == ClipState.Opening)
								{
									continue;
								}

								// decrement expire and remove missing clips

								int expire;

								// The countdown starts at Start.Modulus × 3600 (90000 for a
								// Modulus of 25) and drops by one per frame. Removal comes when
								// the value read is below zero, roughly 90000 frames after the
								// clip was first seen, and i-- keeps the loop from skipping the
								// next clip.
								if (missingClips.TryGetValue(clip, out expire))
								{
									missingClips[clip] = expire - 1;

									if (expire < 0)
									{
										clips.Remove(clip);
										i--;
									}
								}
								else
								{
									// frame is out of range, handle any discontinuity
									
									if (clip.Contains(time))
									{
										clip.EndWriting(time);
									}
									else
									{
										clip.EndWriting();
									}

									missingClips[clip] = clip.Start.Modulus * 60 * 60;
								}
							}
						}
						
						// release frames

						video.Release();
						audio.Release();
						application.Release();

						// current time

						Time = time;
					}

					// Terminate ended the media loop. Without Disconnect the thread leaves the
					// state machine directly; otherwise it goes through Teardown on the next pass.
					OnStateChanged(EngineState.Connected);

					if (!Disconnect)
					{
						break;
					}

					OnStateChanged(EngineState.Teardown);

					// loop
				}
				catch (Exception e)
				{
					Trace.WriteLineIf(Namespace.TraceVerbose, e, "TriggerEngine.CaptureThread");

					OnSessionError(e);

					// After a failure the next pass tears down, unless Reconnect is set; then
					// disconnect is cleared and the Retry state reconnects after a wait.
					OnStateChanged(EngineState.Teardown);

					if (Reconnect)
					{
						disconnect = false;

						OnStateChanged(EngineState.Retry);
						continue;
					}
				}
			}

			// clean up
			// close clips and release the container

			try
			{
				Trace.WriteLineIf(Namespace.TraceVerbose, "stopping", "TriggerEngine.CaptureThread");

				// Clips still in the list are ended whether or not a trigger still holds them.
				for (int i = 0; i < clips.Count; i++)
				{
					clips[i].EndWriting();
				}

				Container.Stop();

				foreach (Trigger trigger in triggers)
				{
					trigger.StopService();
				}
			}
			catch (Exception e)
			{
				OnSessionError(e);

				Trace.WriteLineIf(Namespace.TraceVerbose, e, "TriggerEngine.CaptureThread");
			}
		}

		/// <summary>
		/// Triggers see each session event after the base handling.
		/// </summary>
		protected internal override void OnSessionEvent(EngineEventArgs args)
		{
			base.OnSessionEvent(args);

			foreach (Trigger trigger in triggers)
			{
				trigger.OnSessionEvent(args);
			}
		}
	}

	/// <summary>
	/// Base for clip-opening policies. The engine calls StartService and StopService around the
	/// capture thread, Service with each video frame under the engine lock, and OnSessionEvent for
	/// every session event.
	/// </summary>
	public abstract class Trigger
	{
		protected TriggerEngine engine;

		public abstract void StartService();
		public abstract void StopService();

		private RequestName requestNameDelegate;

		public Trigger(TriggerEngine engine)
		{
			this.engine = engine;
		}

		public RequestName RequestNameDelegate
		{
			get
			{
				return requestNameDelegate;
			}
			set
			{
				requestNameDelegate = value;
			}
		}

		public delegate void RequestName(out string name);

		public virtual void Service(RtpFrame frame)
		{
		}

		public virtual void OnSessionEvent(EngineEventArgs args)
		{
		}
	}

	/// <summary>
	/// Opens one clip on request, optionally split into consecutive segments that together cover
	/// the requested frame count.
	/// </summary>
	public class ManualTrigger : Trigger
	{
		private Clip clip;

		private string name;
		private int duration;
		private int segments;
		private int segmentDuration;

		public ManualTrigger(TriggerEngine engine)
			: base(engine)
		{
		}

		public Clip Clip
		{
			get
			{
				return clip;
			}
		}

		public override void StartService()
		{
			Trace.WriteLineIf(Namespace.TraceVerbose, "started", "ManualTrigger.Start");
		}

		/// <summary>
		/// Drops the clip reference without ending the clip; the capture loop ends every listed
		/// clip during its own clean-up, before calling this.
		/// </summary>
		public override void StopService()
		{
			Trace.WriteLineIf(Namespace.TraceVerbose, "stopped", "ManualTrigger.Stop");

			clip = null;
		}

		public void Start(string name, int duration, int segments)
		{
			if (clip != null)
			{
				throw new InvalidOperationException("A clip is currently being captured");
			}

			if (String.IsNullOrEmpty(name))
			{
				name = Path.GetRandomFileName();
			}

			// The clip starts on the frame after the last one the capture loop processed.
			Timecode start = engine.Time + 1;

			this.duration = duration;
			this.name = name;
			this.segments = segments;

			if (this.segments <= 0)
			{
				this.segments = 1;
			}

			// Integer division: 100 frames in 3 segments give segments of 33, and the remainder
			// goes to the last segment (see Service).
			segmentDuration = this.duration / this.segments;

			CreateClip(start);
		}

		public void Stop()
		{
			if (clip == null)
			{
				return;
			}

			// Ends and removes the clip under the engine lock, so the capture loop is not matching
			// frames against it meanwhile.
			lock (engine)
			{
				Clip current = clip;

				current.EndWriting();

				engine.Remove(current);
			}

			clip = null;
		}

		private void CreateClip(Timecode start)
		{
			int duration = segmentDuration;

			// Caps a clip at half of start.Midnight; a zero length opens no clip and leaves clip
			// null.
			if (duration > start.Midnight / 2)
			{
				duration = start.Midnight / 2;
			}

			if (duration == 0)
			{
				return;
			}

			clip = new Clip(engine, start.Clone(), duration);

			clip.Name = name;

			Trace.WriteLine(clip.Start + "-" + clip.End);

			clip.Path = null;

			engine.Add(clip);
		}

		public override void Service(RtpFrame frame)
		{
			// Only segmented captures are handled here; a single clip is ended by the capture loop
			// once its range passes.
			if (segments <= 1)
			{
				return;
			}

			Timecode time = frame.TimeCode;

			if (clip == null)
			{
				return;
			}

			if (clip.Contains(time))
			{
				return;
			}

			lock (engine)
			{
				clip.EndWriting(time);

				engine.Remove(clip);
			}

			duration -= segmentDuration;

			// Once the remainder no longer leaves room for a full segment, the next segment takes
			// all of it. With 100 frames in 3, after two 33-frame segments 34 remain; 33 > 34 - 3,
			// so the last segment is 34 frames.
			if (segmentDuration > duration - segments)
			{
				segmentDuration = duration;
			}

			if (duration > 0)
			{
				// The new segment starts at the frame that left the previous one's range.
				CreateClip(time);
			}
		}

		/// <summary>
		/// Drops the reference only; the clip stays in the engine's list.
		/// </summary>
		public void Reset()
		{
			clip = null;
		}
	}

	/// <summary>
	/// Opens a new clip each time the timecode resumes after a break. It follows frames while they
	/// advance within FrameDiscontinuityThreshold, closes the clip on a jump or a repeated
	/// timecode, and stays paused until the timecode moves again.
	/// </summary>
	public class BreakTrigger : Trigger
	{
		private string name;
		private int duration;
		private Timecode time;
		private bool lastServoLock;
		private bool paused;
		private int frameDiscontinuityThreshold = 1;
		private Clip clip;

		public BreakTrigger(TriggerEngine engine)
			: base(engine)
		{
		}

		public Clip Clip
		{
			get
			{
				return clip;
			}
		}

		public string Name
		{
			get
			{
				return name;
			}
		}

		public override void StartService()
		{
			Trace.WriteLineIf(Namespace.TraceVerbose, "started", "BreakTrigger.Start");

			clip = null;

			this.lastServoLock = false;
		}

		public int FrameDiscontinuityThreshold
		{
			get
			{
				return frameDiscontinuityThreshold;
			}
			set
			{
				frameDiscontinuityThreshold = value;
			}
		}

		public override void Service(RtpFrame frame)
		{
			Timecode time = frame.TimeCode;

			// The first frame seen only seeds the last timecode.
			if (this.time == null)
			{
				this.time = time;
			}

			// name is null before Start and after Stop, Reset or StopService, so the trigger idles
			// then.
			if (name == null)
			{
				return;
			}

			// The smaller of the forward and backward distances, so a step in either direction
			// counts.
			int difference = Math.Min((this.time - time).TotalFrames, (time - this.time).TotalFrames);

			// With the default threshold of 1, 10:00:00:05 followed by 10:00:00:06 is in sequence.
			// A repeat of 10:00:00:05 gives difference 0 but equal times, so it falls through and
			// closes the clip.
			if (!paused && difference <= frameDiscontinuityThreshold)
			{
				// if we haven't restarted, just return if this frame is in sequence

				if (time != this.time)
				{
					this.time = time;
					
					return;
				}
			}

			// close the current clip

			if (clip != null)
			{
				// The trigger lets go of the clip before closing it, so a close handler that resets
				// the trigger whose clip closes (stop, duration) leaves a break's own close alone.
				Clip current = clip;

				clip = null;

				lock (engine)
				{
					current.EndWriting(time);

					engine.Remove(current);
				}
			}

			// if nothing happened, just continue paused

			if (time == this.time || engine.ShouldDiscardFrame(frame))
			{
				// A repeated timecode or a frame the engine discards keeps the trigger paused.
				// While paused, every frame falls through to here, and the first changed timecode
				// opens a new clip at that time.
				paused = true;
				return;
			}

			// time for a new clip

			paused = false;
			this.time = time;

			CreateClip(this.time);

			// determine if the clip name has user data that supersedes the name
			// if not, start a new clip with a default name

			bool hasCounter = false;
			bool hasMarkIn = false;
			bool hasDate = false;
			bool hasTime = false;

			try
			{
				// A name may be an XML document, and only the children of the root's first child
				// element are checked. A plain name fails to parse and leaves every flag false.
				XDocument document = XDocument.Parse(name);

				foreach (XElement element in document.Elements().First().Elements().First().Elements())
				{
					hasCounter |= element.Name.LocalName == "Counter";
					hasMarkIn |= element.Name.LocalName == "MarkIn";
					hasDate |= element.Name.LocalName == "Date";
					hasTime |= element.Name.LocalName == "Time";
				}
			}
			catch (Exception)
			{
			}

			clip.Name = name;

			// Without a Counter or MarkIn element, and without both Date and Time, the clip gets
			// an explicit path instead of a name. The path is the container's default path with
			// "_" and the timecode in the "00-00-00-00" format appended to the file name, keeping
			// its directory and extension.
			if (!hasCounter && !hasMarkIn && (!hasDate || !hasTime))
			{
				string s = engine.Container.CreateClipPath(clip, null);

				string leaf = String.Format("{0}_{1}", Path.GetFileNameWithoutExtension(s), time.ToString("00-00-00-00"));
				string directory = Path.GetDirectoryName(s);
				string extension = Path.GetExtension(s);

				clip.Name = null;

				clip.Path = Path.ChangeExtension(Path.Combine(directory, leaf), extension);
			}
		}

		public override void StopService()
		{
			Trace.WriteLineIf(Namespace.TraceVerbose, "stopped", "BreakTrigger.Stop");

			// Clearing name makes Service return early; the clip reference is kept.
			name = null;
		}

		private void CreateClip(Timecode start)
		{
			int duration = this.duration;

			if (duration > start.Midnight / 2)
			{
				duration = start.Midnight / 2;
			}

			clip = new Clip(engine, start.Clone(), duration);

			clip.Name = name;
			clip.Path = null;

			engine.Add(clip);
		}

		public void Start(string name, int duration)
		{
			if (clip != null)
			{
				throw new InvalidOperationException("A clip is currently being captured");
			}

			if (String.IsNullOrEmpty(name))
			{
				name = Path.GetRandomFileName();
			}

			Timecode start = engine.Time + 1;

			this.duration = duration;
			this.name = name;
			// Seeding with the current time makes the next frame, one later, fall within a
			// threshold of 1 and count as in sequence.
			this.time = engine.Time;

			CreateClip(start);
		}

		public void Stop()
		{
			if (clip != null)
			{
				lock (engine)
				{
					clip.EndWriting();

					engine.Remove(clip);
				}
			}

			name = null;
			clip = null;
		}

		/// <summary>
		/// Removes the clip from the engine without ending it, and clears name so Service idles.
		/// </summary>
		public void Reset()
		{
			if (clip == null)
			{
				return;
			}

			lock (engine)
			{
				engine.Remove(clip);
			}

			clip = null;
			name = null;
		}
	}
}
