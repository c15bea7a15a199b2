/*
 * Plays a queue of clips over RTP, with position and speed set by control stations. A reader
 * thread (PlayoutThread) reads video, audio and application frames of the clip being read into
 * per-clip dictionaries keyed by frame number. It keeps a window of about 100 frames around the
 * playout position. The SendVideo callback applies station commands to speed, position and cueing,
 * picks the playing clip from the playlist queue, serves the matching frame and queues that frame
 * time, which SendAudio and SendApplication dequeue to serve frames for the same clip and time.
 * Fields such as position, speed, syncThreadTime and the clips-to-remove flags link the callbacks
 * to the reader, and each dictionary and queue is locked on itself. Clips must be queued with
 * SetCurrentAndNextQueueingClips before StartPlayout, since the reader starts at the current
 * clip's Start.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Threading;
using System.Diagnostics;
using Obratia.Soa.Net;
using Obratia.Soa.Media;

namespace Obratia.Soa.Pipeline
{
    /// <summary>
    /// Position moves only by speed on each video callback, and speed, seeks, cues and jumps come
    /// from control station commands serviced inside SendVideo.
    /// </summary>
    public class ControlledPlayoutEngine : PlayoutEngine
    {
        /// <summary>
        /// Each station is started when the reader thread begins, serviced once per video callback
        /// in SendVideo, and stopped after the thread tears down.
        /// </summary>
        private List<ControlStation> controlStations;

        /// <summary>
        /// Clip the reader thread is reading. It equals ClipPlaying while the reader is inside the
        /// playing clip, and differs once the reader has moved on to the queued next clip.
        /// </summary>
        private Clip currentClip;
        /// <summary>
        /// Clip the reader moves to when its read time leaves currentClip. When it is null and the
        /// playlist is empty, SendVideo treats the playing clip as the last one and holds the
        /// position inside it.
        /// </summary>
        private Clip nextClip;
        /// <summary>
        /// Signed frames added to position on each Fill video callback. 0 is stopped and negative
        /// is reverse. It comes from command.Speed and is forced to 0 at clip edges when nothing
        /// follows.
        /// </summary>
        private double speed;
        /// <summary>
        /// Kept as a double so fractional speeds add up. Example: speed 0.5 moves 1000.0 to 1000.5
        /// and then to 1001.0, while Time takes only the whole part.
        /// </summary>
        private double position;
        /// <summary>
        /// Reset to 0 when the thread starts, so a fresh start plays forward until a reverse speed
        /// or a negative jog arrives.
        /// </summary>
        private double lastOffset;
        /// <summary>
        /// Set by seeks, jumps and changes of the speed multiplier. The reader clears it on its
        /// next pass and moves its own read time to position.
        /// </summary>
        private bool syncThreadTime;
        /// <summary>
        /// Set when StopAfterEachClip parks the position at a clip's End. The next play at speed 1
        /// from a stop then asks the host for a new clip through PlaylistEmptyEngineEventArgs.
        /// </summary>
        private bool jumpToNextClip;
        /// <summary>
        /// True from a timecode cue until the next speed command. It is reported as Cueing, and as
        /// Cued only when a real media frame is sent.
        /// </summary>
        private bool cued;
        /// <summary>
        /// Set when a cue lands before the playing clip's Start, and cleared once a SendVideo frame
        /// time falls inside the clip. While it is set, the reader does not move on to the next
        /// clip and SendVideo shows the clip's Start frame.
        /// </summary>
        private bool prerollBeforeClipStart;
        /// <summary>
        /// Direction the reader used on its previous pass, so a change of direction can be
        /// detected.
        /// </summary>
        private bool lastReverseDirection;
        /// <summary>
        /// Frames added to position when play at speed 1 starts after a preroll cue.
        /// </summary>
        private int prerollSkip;
        /// <summary>
        /// Set by a preroll cue. It is cleared only when a nonzero prerollSkip is applied at speed
        /// 1, and while it is set SendVideo does not clamp the position on the last clip.
        /// </summary>
        private bool isPreroll;

        /// <summary>
        /// Set by the send side when a clip's video time leaves its bounds. The reader releases and
        /// drops that clip's buffered video frames once the clip is no longer ClipPlaying.
        /// </summary>
        private Clip videoClipToRemove;
        /// <summary>
        /// Same hand-off as the video flag, set from SendAudio.
        /// </summary>
        private Clip audioClipToRemove;
        /// <summary>
        /// Same hand-off as the video flag, set from SendApplication.
        /// </summary>
        private Clip applicationClipToRemove;

        /// <summary>
        /// Count of video frames buffered for the clip last looked up in
        /// GetVideoFrameForClipAndTime. ReceivedDelay returns it.
        /// </summary>
        private int videoDictionarySize;

        /// <summary>
        /// Per-clip buffers mapping clip to frame number to frame. The reader adds frames, the send
        /// callbacks look them up, and frames are Released when they are trimmed, flushed by a jump
        /// or dropped with their clip.
        /// </summary>
        private Dictionary<Clip, Dictionary<int, RtpFrame>> videoDictionary = new Dictionary<Clip, Dictionary<int, RtpFrame>>();
        private Dictionary<Clip, Dictionary<int, RtpFrame>> audioDictionary = new Dictionary<Clip, Dictionary<int, RtpFrame>>();
        private Dictionary<Clip, Dictionary<int, RtpFrame>> applicationDictionary = new Dictionary<Clip, Dictionary<int, RtpFrame>>();

        /// <summary>
        /// Clips waiting to become ClipPlaying, dequeued by MoveToNextClipToPlay. Its lock also
        /// orders clip switches between the control side, the reader and SendVideo.
        /// </summary>
        private Queue<Clip> clipsPlaylist = new Queue<Clip>();
        /// <summary>
        /// Gets one entry per Fill video callback, holding the frame time and clip for the matching
        /// audio send, so audio follows the video timeline. A key of int.MinValue means no audio
        /// for that frame.
        /// </summary>
        private Queue<KeyValuePair<int, Clip>> audioTimeList = new Queue<KeyValuePair<int, Clip>>();
        /// <summary>
        /// Gets one entry per Fill video callback, holding the served frame time and clip for
        /// SendApplication. The key here is never the int.MinValue marker.
        /// </summary>
        private Queue<KeyValuePair<int, Clip>> applicationTimeList = new Queue<KeyValuePair<int, Clip>>();

        public ControlledPlayoutEngine()
        {
            // Stations must be added through ControlStations before StartPlayout, because they are
            // started only when the reader thread begins.
            this.controlStations = new List<ControlStation>();
        }

        public List<ControlStation> ControlStations
        {
            get
            {
                // Returns the list object itself, so callers add or remove stations on it
                // directly.
                return this.controlStations;
            }
        }

        /// <summary>
        /// When true, SendVideo parks at a clip edge with speed 0 instead of moving on. Audio and
        /// application sends then stop flagging clips for removal.
        /// </summary>
        public bool StopAfterEachClip { get; set; }

        /// <summary>
        /// When stopped, the sign of the last position offset decides direction, so jog commands
        /// keep the reverse state.
        /// </summary>
        private bool IsReversePlayout { get { return this.speed < 0.0 || (this.speed == 0.0 && this.lastOffset < 0.0); } }
        public bool IsStopped { get { return this.speed == 0.0; } }
        /// <summary>
        /// Whole-number speed magnitude, at least 1. Example: speed 2.7 gives 2, and speed 0.5
        /// gives 1.
        /// </summary>
        private int QueueTimeMultiplier { get {
            int times = (int)Math.Abs(this.speed);
            if (times == 0) times = 1;
            return times;
        } }

        /// <summary>
        /// Added to position as is. A value of 0 leaves position unchanged and also leaves
        /// isPreroll set.
        /// </summary>
        public int PrerollSkip { get { return this.prerollSkip; } set { this.prerollSkip = value; } }

        public override void Add(Clip clip)
        {
            // The playlist can change only while idle or in preview.
            if (this.State != EngineState.Idle && this.Operation != EngineOperation.Preview)
                throw new System.InvalidOperationException();

            base.Add(clip);
        }

        public override void Remove(Clip clip)
        {
            // Same guard as Add: the playlist is edited only while idle or in preview.
            if (this.State != EngineState.Idle && this.Operation != EngineOperation.Preview)
                throw new System.InvalidOperationException();

            base.Remove(clip);
        }

        public override void Clear()
        {
            // Same guard as Add, applied before the base playlist is emptied.
            if (this.State != EngineState.Idle && this.Operation != EngineOperation.Preview)
                throw new System.InvalidOperationException();

            base.Clear();
        }

        /// <summary>
        /// Builds a clip owned by this engine from start and duration, sets its path and adds it.
        /// The state guard runs again inside Add(Clip).
        /// </summary>
        public Clip Add(string path, TimeCode start, int duration)
        {
            if (this.State != EngineState.Idle && this.Operation != EngineOperation.Preview)
                throw new System.InvalidOperationException();

            Clip clip = new Clip(this, start, duration);
            clip.Path = path;
            this.Add(clip);

            return clip;
        }

        /// <summary>
        /// Replaces the queue with current and then next, which sets the order MoveToNextClipToPlay
        /// dequeues in.
        /// </summary>
        public void SetCurrentAndNextQueueingClips(Clip current, Clip next)
        {
            // Locking the playlist keeps SendVideo and MoveToNextClipToPlay from dequeuing while
            // the queue is rebuilt.
            lock (this.clipsPlaylist)
            {
                this.currentClip = current;
                this.nextClip = next;

                this.clipsPlaylist.Clear();
                // A null clip is not queued, so passing null for next leaves only current in the
                // queue.
                if (this.currentClip != null)
                    this.clipsPlaylist.Enqueue(this.currentClip);
                if (this.nextClip != null)
                    this.clipsPlaylist.Enqueue(this.nextClip);
            }
        }

        /// <summary>
        /// Releases every buffered frame before the jump so no frame from the old position is sent.
        /// The new time is the clip start going forward, or the last frame before End going in
        /// reverse.
        /// </summary>
        public void JumpToClips(Clip jumpToClip, Clip nextClip, Direction direction)
        {
            // The playlist lock is held for the whole jump, so SendVideo, which takes the same
            // lock in Fill, cannot serve a frame between the flush and the new time.
            lock (this.clipsPlaylist)
            {
                lock (this.videoDictionary)
                {
                    foreach (Dictionary<int, RtpFrame> dvideo in this.videoDictionary.Values)
                    {
                        // Each value is cast to RtpVideoFrame, so the video buffer must hold only
                        // video frames or the loop throws.
                        foreach (RtpVideoFrame rframe in dvideo.Values)
                        {
                            rframe.Release();
                        }
                    }

                    this.videoDictionary.Clear();
                }

                lock (this.audioDictionary)
                {
                    foreach (Dictionary<int, RtpFrame> daudio in this.audioDictionary.Values)
                    {
                        foreach (RtpAudioFrame rframe in daudio.Values)
                        {
                            rframe.Release();
                        }
                    }

                    this.audioDictionary.Clear();
                }

                lock (this.applicationDictionary)
                {
                    foreach (Dictionary<int, RtpFrame> dapplication in this.applicationDictionary.Values)
                    {
                        foreach (RtpApplicationFrame rframe in dapplication.Values)
                        {
                            rframe.Release();
                        }
                    }

                    this.applicationDictionary.Clear();
                }

                // ClipPlaying is cleared and the new clips queued, so the next Fill video callback
                // dequeues jumpToClip through GetClipToPlay.
                Clip clipWasPlaying = this.ClipPlaying;
                this.ClipPlaying = null;
                this.SetCurrentAndNextQueueingClips(jumpToClip, nextClip);

                // Example: jumping in reverse to a clip with End 500 starts at 499, the last frame
                // inside the exclusive End. jumpToClip must not be null here.
                TimeCode time = direction == Direction.Foward ? this.currentClip.Start.Clone() : this.currentClip.End.Clone() - 1;

                // Moves Time and position and raises syncThreadTime, so the reader resumes from
                // the new time on its next pass.
                UpdateTimeAndSyncPlayoutThread(time);

                OnClipIsNowPlaying(jumpToClip, clipWasPlaying);

                // Clears any pending StopAfterEachClip jump, so the next play does not ask for yet
                // another clip.
                this.jumpToNextClip = false;
            }
        }

        /// <summary>
        /// Only the next clip stays queued; the current clip is assumed to be already playing.
        /// </summary>
        public void UpdateNextQueueingClip(Clip nextClip)
        {
            lock (this.clipsPlaylist)
            {
                this.nextClip = nextClip;

                // Clearing drops everything still queued, including a current clip that has not
                // yet been dequeued.
                this.clipsPlaylist.Clear();

                if (this.nextClip != null)
                    this.clipsPlaylist.Enqueue(this.nextClip);
            }
        }

        /// <summary>
        /// Makes the reader's clip the one already playing and queues only next, so SendVideo moves
        /// on to next when the playing clip ends.
        /// </summary>
        public void UpdateCurrentAndNextQueueingClips(Clip next)
        {
            lock (this.clipsPlaylist)
            {
                this.currentClip = this.ClipPlaying;
                this.nextClip = next;

                this.clipsPlaylist.Clear();

                if (this.nextClip != null)
                    this.clipsPlaylist.Enqueue(this.nextClip);
            }
        }

        public void RemoveClip(Clip clip)
        {
            if (this.State != EngineState.Idle && this.Operation != EngineOperation.Preview)
                throw new System.InvalidOperationException();

            // Removes from the inherited clips list directly, without calling base.Remove.
            this.clips.Remove(clip);
        }

        public override void StartPlayout()
        {
            // base.Stop runs before base.Start, so the new PlayoutThread starts after any previous
            // playout has been stopped.
            base.Stop(false);
            base.Start(new ThreadStart(this.PlayoutThread), true);
        }

        public void OnRequestJumpToClip(Clip clip)
        {
            // The engine does not jump here. It only raises the request as a session event for the
            // host to act on.
            RequestJumpToClipEngineEventArgs args = new RequestJumpToClipEngineEventArgs();
            args.Clip = clip;
            this.OnSessionEvent(args);
        }

        /// <summary>
        /// Reader thread: it fills the per-clip frame buffers ahead of the playout position, while
        /// the Send callbacks consume them in step with the controllers.
        /// </summary>
        private void PlayoutThread()
        {
            // When a control station fails to start, playout does not begin, and the error has
            // already been reported.
            if (!PlayoutThread_StartStations())
            {
                return;
            }

            try
            {
                // Buffers and time queues from a previous run are emptied before reading starts.
                ClearDictionaries();
                // Playout begins stopped at the current clip's Start with no jog history, so
                // IsReversePlayout starts false.
                this.speed = 0;
                UpdateTimeAndPosition(this.currentClip.Start);
                this.lastOffset = 0;
                // The reader keeps its own read time, separate from Time, which the send side
                // moves.
                TimeCode time = this.Time.Clone();

                // With ClipPlaying cleared and the queue rebuilt, the first Fill video callback
                // dequeues currentClip as the playing clip.
                this.ClipPlaying = null;
                this.SetCurrentAndNextQueueingClips(this.currentClip, this.nextClip);

                this.OnStateChanged(EngineState.Setup);
                // Registers the three send callbacks. Each receives a control frame that carries
                // the client state in its SynchronizationSource.
                SendMedia(new RtpSendFrame(this.SendVideo), new RtpSendFrame(this.SendAudio), new RtpSendFrame(this.SendApplication));
                this.OnStateChanged(EngineState.Active);

                bool isReversePlayout = false;
                this.lastReverseDirection = isReversePlayout;
                this.syncThreadTime = false;
                // Set when the reader wraps from a clip into the same clip again. Going forward it
                // then reads only the first 100 frames of the repeat, and in reverse only the last
                // 100, until the playout position reaches that region.
                bool prerollReadingNext = false;

                while (!this.Terminate)
                {
                    // A seek, jump or change of speed multiplier moves the reader to the new
                    // position, then steps past frames already buffered so the same frame is not
                    // read twice.
                    if (syncThreadTime)
                    {
                        syncThreadTime = false;
                        // The cast truncates, so a position of 1040.5 restarts reading at 1040.
                        time.TotalFrames = (int)this.position;

                        lock (this.videoDictionary)
                        {
                            Dictionary<int, RtpFrame> dvideo = null;
                            if (this.videoDictionary.TryGetValue(this.currentClip, out dvideo))
                            {
                                // Example going forward: position 1040 with frames 1040 to 1045
                                // already buffered moves the read time to 1046. In reverse it
                                // steps downward instead.
                                while (dvideo.Keys.Contains(time.TotalFrames))
                                {
                                    time = isReversePlayout ? time - 1 : time + 1;
                                }
                            }
                        }
                    }

                    // change direction
                    isReversePlayout = IsReversePlayout;
                    // On a change of direction the reader restarts at the playout position. If it
                    // had run ahead into another clip, that clip is marked for release and reading
                    // returns to the clip that is playing.
                    if (this.lastReverseDirection != isReversePlayout)
                    {
                        DirectionChangedEngineEventArgs args = new DirectionChangedEngineEventArgs(this.State, this.Operation);
                        args.ClipNowPlaying = ClipPlaying;
                        args.Direction = isReversePlayout ? Direction.Reverse : Direction.Foward;
                        this.OnSessionEvent(args);

                        // The read time restarts at the playout position, since frames buffered
                        // ahead in the old direction are behind in the new one.
                        time.TotalFrames = (int)this.position;
                        this.lastReverseDirection = isReversePlayout;

                        if (this.ClipPlaying != this.currentClip)
                        {
                            // The frame time -1 lies below Start for any clip starting at 0 or
                            // later, so this flags the read-ahead clip's video buffer for release.
                            // Its audio and application buffers are not flagged here.
                            RemoveClipIfVideoTimeIsOutsideBounds(this.currentClip, -1);
                            this.currentClip = this.ClipPlaying;
                        }

                        // The direction-changed handler supplies args.Next for the new direction.
                        // A null answer leaves the queue empty.
                        UpdateNextQueueingClip(args.Next);
                    }

                    #region Remove Clip
                    // remove clip if video time is outside bounds
                    if (this.videoClipToRemove != null && this.videoClipToRemove != this.ClipPlaying)
                    {
                        Clip clip = this.videoClipToRemove;
                        lock (this.videoDictionary)
                        {
                            Dictionary<int, RtpFrame> dvideo = null;
                            if (this.videoDictionary.TryGetValue(clip, out dvideo))
                            {
                                foreach (RtpFrame frame in dvideo.Values)
                                {
                                    frame.Release();
                                }

                                // The inner buffer is emptied after its frames are released, and
                                // then the clip entry itself is removed.
                                dvideo.Clear();
                            }

                            this.videoDictionary.Remove(clip);
                        }

                        // Clearing the flag after the drop lets the send side flag another clip.
                        this.videoClipToRemove = null;
                    }

                    // remove clip if audio time is outside bounds
                    if (this.audioClipToRemove != null && this.audioClipToRemove != this.ClipPlaying)
                    {
                        Clip clip = this.audioClipToRemove;
                        lock (this.audioDictionary)
                        {
                            Dictionary<int, RtpFrame> daudio = null;
                            if (this.audioDictionary.TryGetValue(clip, out daudio))
                            {
                                foreach (RtpFrame frame in daudio.Values)
                                {
                                    frame.Release();
                                }

                                daudio.Clear();
                            }

                            this.audioDictionary.Remove(clip);
                        }

                        this.audioClipToRemove = null;
                    }

                    // remove clip if application time is outside bounds
                    if (this.applicationClipToRemove != null && this.applicationClipToRemove != this.ClipPlaying)
                    {
                        Clip clip = this.applicationClipToRemove;
                        lock (this.applicationDictionary)
                        {
                            Dictionary<int, RtpFrame> dapplication = null;
                            if (this.applicationDictionary.TryGetValue(clip, out dapplication))
                            {
                                foreach (RtpFrame frame in dapplication.Values)
                                {
                                    frame.Release();
                                }

                                dapplication.Clear();
                            }

                            this.applicationDictionary.Remove(clip);
                        }

                        this.applicationClipToRemove = null;
                    }
                    #endregion

                    if (!isReversePlayout)
                    {
                        // While the reader has moved on to a clip that is not yet playing, the
                        // window is measured from that clip's start instead of the playout
                        // position.
                        int playoutPositionPlus100 = ClipPlaying == currentClip ? (int)this.position : currentClip.Start.TotalFrames;
                        // The three buffers are trimmed one at a time, each under its own lock.
                        Dictionary<Clip, Dictionary<int, RtpFrame>>[] listOfDictionaries = new Dictionary<Clip, Dictionary<int, RtpFrame>>[] { this.videoDictionary, this.audioDictionary, this.applicationDictionary };
                        for (int i = 0; i < 3; i++)
                        {
                            Dictionary<Clip, Dictionary<int, RtpFrame>> dictionary = listOfDictionaries[i];

                            Dictionary<int, RtpFrame> dcurrentClip;
                            // The lock covers only the following if statement, which includes the
                            // whole trim loop.
                            lock (dictionary)
                            if (dictionary.TryGetValue(this.currentClip, out dcurrentClip))
                            {
                                int framesFromStart = time.TotalFrames - this.currentClip.Start.TotalFrames;
                                // In forward play a frame is released when it lies more than 100
                                // frames ahead of the playout position, unless it falls within the
                                // last stretch before the clip end, or when it lies more than 100
                                // frames behind. Example: Start 1000, time 1040, so
                                // framesFromStart is 40 and frames at or after End - 60 are kept
                                // even when far ahead.
                                List<KeyValuePair<int, RtpFrame>> removeFrames = dcurrentClip.Where(r => ((r.Value.TimeCode.TotalFrames > playoutPositionPlus100 + 100 && r.Value.TimeCode < currentClip.End - (100 - framesFromStart)) ||
                                    r.Value.TimeCode.TotalFrames < playoutPositionPlus100 - 100)).ToList();
                                // Matches are collected into a list first, because entries cannot
                                // be removed while the dictionary is being enumerated.
                                foreach (var frame in removeFrames)
                                {
                                    frame.Value.Release();
                                    dcurrentClip.Remove(frame.Key);
                                }
                            }
                        }

                        // Once the playout position is back within the first 100 frames of the
                        // clip being read, the wrapped read has been reached and the limit is
                        // lifted.
                        if (this.position < this.currentClip.Start.TotalFrames + 100)
                        {
                            prerollReadingNext = false;
                        }

                        // When stopped with the reader on a clip other than the playing one and
                        // its time already past that clip's End, the reader returns to the playing
                        // clip.
                        if (this.ClipPlaying != this.currentClip && this.IsStopped)
                        {
                            if (time.TotalFrames > this.currentClip.End.TotalFrames)
                            {
                                this.currentClip = this.ClipPlaying;
                            }
                        }

                        // The reader runs only while it is no more than 100 frames ahead of the
                        // playout position; otherwise it sleeps 100 ms and checks again, so the
                        // buffer holds roughly a 100-frame lead.
                        if ((this.ClipPlaying != this.currentClip || !prerollReadingNext || time <= (this.currentClip.Start + 100)) && time.TotalFrames <= playoutPositionPlus100 + 100)
                        {

                        }
                        else
                        {
                            Thread.Sleep(100);
                            continue;
                        }
                    }
                    else
                    {
                        // When the reader is on a clip that is not yet playing, the reverse window
                        // is measured from that clip's End.
                        int playoutPositionMinus100 = ClipPlaying == currentClip ? (int)this.position : currentClip.End.TotalFrames;
                        Dictionary<Clip, Dictionary<int, RtpFrame>>[] listOfDictionaries = new Dictionary<Clip, Dictionary<int, RtpFrame>>[] { this.videoDictionary, this.audioDictionary, this.applicationDictionary };
                        for (int i = 0; i < 3; i++)
                        {
                            Dictionary<Clip, Dictionary<int, RtpFrame>> dictionary = listOfDictionaries[i];

                            Dictionary<int, RtpFrame> dcurrentClip;
                            lock (dictionary)
                            if (dictionary.TryGetValue(this.currentClip, out dcurrentClip))
                            {
                                // Example: End 2000 and read time 1960 give framesFromEnd 40, so
                                // frames at or below Start + 60 are kept even when far behind.
                                int framesFromEnd = this.currentClip.End.TotalFrames - time.TotalFrames;
                                // Mirror of the forward trim for reverse play: frames more than
                                // 100 behind are dropped unless they sit near the clip start, and
                                // frames more than 100 ahead are always dropped.
                                List<KeyValuePair<int, RtpFrame>> removeFrames = dcurrentClip.Where(r => (r.Value.TimeCode.TotalFrames < playoutPositionMinus100 - 100 && r.Value.TimeCode > currentClip.Start + (100 - framesFromEnd)) ||
                                    r.Value.TimeCode.TotalFrames > playoutPositionMinus100 + 100).ToList();
                                foreach (var frame in removeFrames)
                                {
                                    frame.Value.Release();
                                    dcurrentClip.Remove(frame.Key);
                                }
                            }
                        }

                        // Mirror of the forward reset: a playout position within 100 frames of End
                        // lifts the wrap limit.
                        if (this.position > this.currentClip.End.TotalFrames - 100)
                        {
                            prerollReadingNext = false;
                        }

                        // Reverse counterpart of the read-ahead limit: the reader waits while it
                        // is more than 100 frames below the playout position, or while it is still
                        // preroll-reading the playing clip away from its end.
                        if (this.ClipPlaying == currentClip && prerollReadingNext != false && time < this.currentClip.End - 100 || time.TotalFrames < playoutPositionMinus100 - 100)
                        {
                            Thread.Sleep(100);
                            continue;
                        }
                    }

                    // When the reader passes the clip bounds it moves to the queued next clip. It
                    // waits while the clip being read is not the one playing, so it never reads
                    // two clips ahead.
                    if (currentClip != null && IsTimeOutsideClipBounds(currentClip, time) && !this.prerollBeforeClipStart)
                    {
                        // The reader waits rather than moving a second clip ahead. It proceeds
                        // once SendVideo has made this clip ClipPlaying.
                        if (this.currentClip != this.ClipPlaying)
                        {
                            Thread.Sleep(100);
                            continue;
                        }

                        // When the next clip is the same clip, reading is not ended because the
                        // same clip is read again.
                        prerollReadingNext = this.currentClip == this.nextClip;
                        // EndReading receives the read time that has just crossed the bound.
                        if (!prerollReadingNext)
                            this.currentClip.EndReading(time);

                        // With no next clip, the reader stays on currentClip and reads nothing
                        // while its time is outside the clip.
                        if (this.nextClip != null)
                        {
                            this.currentClip = this.nextClip;
                            // Reverse reading enters the next clip at End, which lies outside the
                            // bounds. That pass reads nothing, and the step below moves the time
                            // to End - 1 at speed 1.
                            TimeCode timeTemp = isReversePlayout ? this.currentClip.End.Clone() : this.currentClip.Start.Clone();
                            time = timeTemp;

                            // The handler supplies the clip after the new one in the current
                            // direction. A non-null answer is queued so SendVideo can move on to
                            // it later.
                            ClipsToQueueEngineEventArgs args = new ClipsToQueueEngineEventArgs();
                            args.Direction = isReversePlayout ? Direction.Reverse : Direction.Foward;
                            this.OnSessionEvent(args);
                            this.nextClip = args.Next;

                            if (this.nextClip != null)
                            {
                                lock (this.clipsPlaylist)
                                {
                                    this.clipsPlaylist.Enqueue(this.nextClip);
                                }
                            }
                        }
                    }

                    // Only in-bounds times are read. The same time is passed for video, audio and
                    // application, so the three buffers line up frame by frame.
                    if (currentClip != null && !IsTimeOutsideClipBounds(this.currentClip, time))
                    {
                        this.currentClip.BeginReading(time);
                        PrepareMedia(time, time, time, this.currentClip);
                    }

                    // Speeds above 1 advance the reader by whole frames per pass. Example: speed
                    // -3 gives a multiplier of 3 in reverse.
                    time = isReversePlayout ? time - this.QueueTimeMultiplier : time + this.QueueTimeMultiplier;
                }
            }
            catch (Exception e)
            {
                // Any exception ends the loop. It is traced, Stop is called and the error is
                // reported to the session.
                Trace.WriteLineIf(Namespace.TraceVerbose, string.Format("exiting due to exception: {0}", e), "ControlledPlayoutEngine.PlayoutThread");
                Trace.WriteLineIf(Namespace.TraceError, e.StackTrace, "ControlledPlayoutEngine.PlayoutThread");
                Stop();

                this.OnSessionError(e); // Invoke the SessionError notification
            }
            finally
            {
                // Teardown runs even after an exception, so every clip's reading is ended and the
                // state returns to Idle.
                OnStateChanged(EngineState.Teardown);
                Teardown();

                // Stop Reading for remaining clips
                for (int i = 0; i < this.clips.Count; i++)
                {
                    // EndReading is called on every clip in the list, including clips that were
                    // never read.
                    Clip clip = this.clips[i];
                    clip.EndReading(this.Time);
                }

                this.ClipPlaying = null;

                this.OnStateChanged(EngineState.Idle);
            }

            // Stations are stopped after teardown. An exception from one station ends the loop
            // over the rest and is reported.
            try
            {
                Trace.WriteLineIf(Namespace.TraceVerbose, "stoping", "ControlledPlayoutEngine.PlayoutThread");
                foreach (ControlStation station in this.controlStations)
                {
                    station.StopService();
                }
            }
            catch (Exception e)
            {
                this.OnSessionError(e);

                Trace.WriteLineIf(Namespace.TraceVerbose, e, "ControlledPlayoutEngine.PlayoutThread");
            }
        }

        /// <summary>
        /// Starts stations in list order. The first failure ends the loop, so later stations are
        /// not started, and stations already started are not stopped here.
        /// </summary>
        private bool PlayoutThread_StartStations()
        {
            bool result = true;
            try
            {
                Trace.WriteLineIf(Namespace.TraceVerbose, "starting", "ControlledPlayoutEngine.PlayoutThread");
                foreach (ControlStation station in this.controlStations)
                {
                    station.StartService();
                }
            }
            catch (Exception e)
            {
                this.OnSessionError(e); // Invoke the SessionError notification

                Trace.WriteLineIf(Namespace.TraceVerbose, e, "ControlledPlayoutEngine.PlayoutThread");

                result = false;
            }
            return result;
        }

        private void ClearDictionaries()
        {
            // Each collection is cleared under its own lock, the same locks the reader and send
            // callbacks use.
            lock (this.videoDictionary)
            {
                this.videoDictionary.Clear();
            }

            lock (this.audioDictionary)
            {
                this.audioDictionary.Clear();
            }

            lock (this.applicationDictionary)
            {
                this.applicationDictionary.Clear();
            }

            lock (this.audioTimeList)
            {
                this.audioTimeList.Clear();
            }

            lock (this.applicationTimeList)
            {
                this.applicationTimeList.Clear();
            }
        }

        /// <summary>
        /// Audio send callback. It returns the audio frame buffered for the time SendVideo queued,
        /// or null to send nothing for this slot.
        /// </summary>
        protected override RtpFrame SendAudio(RtpFrame control)
        {
            RtpFrame audioFrame = null;

            // A null control frame is reported as a session error, and no frame is sent.
            if (control == null)
            {
                this.OnSessionError(new InvalidOperationException("Playout stopped abruptly."));
                return null;
            }

            ExtractTimeCode(control);

            // The client state travels in the control frame's SynchronizationSource field.
            ClientState state = (ClientState)control.SynchronizationSource;

            TimeCode time = null;
            Clip audioClip = null;

            // Waits until the video callback has queued a time for this frame, which keeps audio
            // in step with video. A key of int.MinValue marks a frame clamped at a clip edge, and
            // it is sent without audio.
            while (time == null && !this.Terminate)
            {
                lock (this.audioTimeList)
                {
                    if (this.audioTimeList.Count > 0)
                    {
                        KeyValuePair<int, Clip> newaudioTimeList = this.audioTimeList.Dequeue();
                        if (newaudioTimeList.Key != int.MinValue)
                        {
                            time = this.Time.Clone();
                            time.TotalFrames = newaudioTimeList.Key;
                        }

                        audioClip = newaudioTimeList.Value;
                        break;
                    }
                }

                // Reached only while the queue is empty, because the break above skips it. When
                // Terminate is set the loop ends with time still null, and nothing is sent.
                Thread.Sleep(100);
            }

            switch (state)
            {
                case ClientState.Fill:
                    // Audio is sent only when moving faster than 0.1, so there is no audio while
                    // paused or jogging slowly.
                    if (Math.Abs(this.speed) > 0.1 && time != null)
                    {
                        int frameTime = time.TotalFrames;
                        RtpFrame aframe = null;
                        bool hasAudioFrame = false;

                        // At multiples of normal speed, any frame within the step may stand in for
                        // the exact time.
                        for (int i = 0; i < this.QueueTimeMultiplier; i++)
                        {
                            // Example: time 1000 at speed 3 tries 1000, 1001 and 1002 and takes
                            // the first one buffered.
                            if (this.GetAudioFrameForClipAndTime(audioClip, frameTime + i, out aframe))
                            {
                                hasAudioFrame = true;
                                break;
                            }
                        }

                        if (hasAudioFrame)
                        {
                            audioFrame = aframe;
                            audioFrame.Acquire();
                            break;
                        }

                        // With StopAfterEachClip, a missing frame never flags the clip, because
                        // SendVideo parks at the edge instead.
                        if (this.StopAfterEachClip)
                        {
                            break;
                        }
                        // Past the clip bounds the clip is only flagged; the reader thread frees
                        // its buffers later.
                        if (!this.RemoveClipIfAudioTimeIsOutsideBounds(audioClip, frameTime))
                        {
                            break;
                        }
                    }
                    break;
                case ClientState.Fail:
                    // A Fail state throws out of the callback instead of sending.
                    throw new InvalidOperationException("Pipeline firmware fail on send audio");
                default:
                    break;
            }

            // The stream state follows the control frame even when no audio frame is sent.
            this.audio.State = state;
            // OnFrameSent receives null when no audio frame was found.
            this.OnFrameSent(audioFrame);

            return audioFrame;
        }

        /// <summary>
        /// Same pattern as SendAudio, with two differences: the queue key is always a real time,
        /// and there is no speed threshold, so application frames are also served while paused.
        /// </summary>
        protected override RtpFrame SendApplication(RtpFrame control)
        {
            RtpFrame applicationFrame = null;

            if (control == null)
            {
                this.OnSessionError(new InvalidOperationException("Playout stopped abruptly."));
                return null;
            }

            ExtractTimeCode(control);

            ClientState state = (ClientState)control.SynchronizationSource;

            TimeCode time = null;
            Clip applicationClip = null;

            while (time == null && !this.Terminate)
            {
                lock (this.applicationTimeList)
                {
                    if (this.applicationTimeList.Count > 0)
                    {
                        time = this.Time.Clone();
                        KeyValuePair<int, Clip> newapplicationTimeList = this.applicationTimeList.Dequeue();
                        // The queued key is the frame time SendVideo served for this slot.
                        time.TotalFrames = newapplicationTimeList.Key;
                        applicationClip = newapplicationTimeList.Value;
                        break;
                    }
                }

                Thread.Sleep(100);
            }

            switch (state)
            {
                case ClientState.Fill:
                    if (time != null)
                    {
                        int frameTime = time.TotalFrames;
                        RtpFrame aframe = null;
                        bool hasApplicationFrame = false;

                        for (int i = 0; i < this.QueueTimeMultiplier; i++)
                        {
                            if (this.GetApplicationFrameForClipAndTime(applicationClip, frameTime + i, out aframe))
                            {
                                hasApplicationFrame = true;
                                break;
                            }
                        }

                        if (hasApplicationFrame)
                        {
                            applicationFrame = aframe;
                            applicationFrame.Acquire();
                            break;
                        }

                        if (this.StopAfterEachClip)
                        {
                            break;
                        }
                        // Out-of-bounds times flag the clip's application buffer for the reader to
                        // release.
                        if (!this.RemoveClipIfApplicationTimeIsOutsideBounds(applicationClip, frameTime))
                        {
                            break;
                        }
                    }
                    break;
                case ClientState.Fail:
                    throw new InvalidOperationException("Pipeline firmware fail on send application");
                default:
                    break;
            }

            this.application.State = state;
            this.OnFrameSent(applicationFrame);

            return applicationFrame;
        }

        public override int ReceivedDelay
        {
            get
            {
                // A count of buffered video frames for the clip last looked up, not a time value.
                return this.videoDictionarySize;
            }
        }

        /// <summary>
        /// Video send callback, which drives the timeline. It services the stations, serves the
        /// video frame for the truncated position, advances position by speed, queues that time for
        /// audio and application, and stamps the timecode and deck status.
        /// </summary>
        protected override RtpFrame SendVideo(RtpFrame control)
        {
            RtpFrame videoFrame = null;

            if (control == null)
            {
                this.OnSessionError(new InvalidOperationException("Playout stopped abruptly."));
                return null;
            }

            DeviceStatus status;
            bool local = true;

            try
            {
                // A command from any station is applied before the frame time is taken, so speed,
                // seeks and jumps affect this frame. Any RS422 station makes the deck report
                // remote control.
                foreach (ControlStation station in this.controlStations)
                {
                    if (station is RS422ControlStation)
                    {
                        local = false;
                    }

                    // Service runs for every station on every callback, so each station can return
                    // a command for this frame.
                    ControlStationCommand command = station.Service(control);
                    if (command != null)
                    {
                        if (command.Speed != null)
                        {
                            double oldSpeed = this.speed;
                            // The old multiplier is read before speed changes, so a change of
                            // reader step can be detected below.
                            int oldMult = this.QueueTimeMultiplier;

                            this.speed = (double)command.Speed;

                            // Extra handling applies only when starting from a stop: the preroll
                            // skip is added at play, a clip stopped at its end jumps to the next
                            // clip, and reverse from past the end requests the playing clip again.
                            if (oldSpeed == 0)
                            {
                                if (this.speed == 1 && this.isPreroll && this.prerollSkip != 0)
                                {
                                    // Example: a preroll cue to 900 with prerollSkip 10 starts
                                    // play from 910.
                                    this.position += this.prerollSkip;
                                    this.isPreroll = false;
                                }

                                if (this.speed == 1 && this.StopAfterEachClip && this.jumpToNextClip)
                                {
                                    this.jumpToNextClip = false;
                                    PlaylistEmptyEngineEventArgs args = new PlaylistEmptyEngineEventArgs();
                                    this.OnSessionEvent(args);
                                    if (args.Current != null)
                                    {
                                        // The supplied clip becomes the only queued clip, is
                                        // dequeued at once as ClipPlaying, and playout restarts at
                                        // its Start.
                                        this.SetCurrentAndNextQueueingClips(args.Current, null);
                                        this.MoveToNextClipToPlay();
                                        this.UpdateTimeAndSyncPlayoutThread(args.Current.Start.Clone());
                                    }
                                }
                                else if (this.speed < 0 && this.ClipPlaying != null && this.nextClip == null && this.position >= this.ClipPlaying.End.TotalFrames)
                                {
                                    RequestJumpToClipEngineEventArgs args = new RequestJumpToClipEngineEventArgs(this.State, this.Operation);
                                    args.Clip = this.ClipPlaying;
                                    args.Direction = Direction.Reverse;
                                    this.OnSessionEvent(args);
                                }
                            }

                            // A change in the multiplier changes the reader step, so the reader is
                            // resynchronized.
                            if (oldMult != this.QueueTimeMultiplier)
                            {
                                this.syncThreadTime = true;
                            }

                            // Any speed command ends the cued state.
                            this.cued = false;
                        }

                        if (command.PositionOffset != null)
                        {
                            double positionOffset = (double)command.PositionOffset;
                            // Offsets are added straight to position, so jogging moves even while
                            // speed is 0. Example: offset -1 at 1000 gives 999, and the negative
                            // offset makes the engine count as reverse while stopped.
                            this.position += positionOffset;
                            this.lastOffset = positionOffset;
                        }

                        if (command.Clip != null)
                        {
                            // The clip is only requested. The switch happens if a handler acts on
                            // the event.
                            this.OnRequestJumpToClip(command.Clip);
                        }

                        if (command.TimeCode != null)
                        {
                            // A cue before the playing clip's start lets preroll run outside the
                            // clip without it being treated as the end of the clip.
                            if (this.ClipPlaying != null && command.TimeCode < this.ClipPlaying.Start.TotalFrames)
                            {
                                this.prerollBeforeClipStart = true;
                            }

                            if (command.IsPreroll)
                            {
                                this.isPreroll = true;
                            }

                            // The cue moves Time and position and makes the reader resync to the
                            // cued frame.
                            UpdateTimeAndSyncPlayoutThread(command.TimeCode);

                            this.cued = true;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            // Direction is sampled after the commands, so a reverse command applies to this very
            // frame.
            bool isReversePlayout = IsReversePlayout;

            // Time takes the truncated position. Example: 1000.5 sends timecode 1000.
            this.Time.TotalFrames = (int)this.position;
            control.TimeCode = this.Time.Clone();

            ClientState state = (ClientState)control.SynchronizationSource;
            switch (state)
            {
                case ClientState.Fill:

                    lock (this.clipsPlaylist)
                    {
                        RtpFrame vframe = null;
                        int frameTime = this.Time.TotalFrames;
                        // The playlist lock keeps the clip choice and queue state consistent with
                        // changes made from the control side.
                        Clip currentClip = GetClipToPlay();

                        bool hasVideoFrame = false;
                        for (int i = 0; i < this.QueueTimeMultiplier; i++)
                        {
                            // Example: at speed 2 and frame 1000, frames 1000 and then 1001 are
                            // tried.
                            if (this.GetVideoFrameForClipAndTime(currentClip, frameTime + i, out vframe))
                            {
                                hasVideoFrame = true;
                                break;
                            }
                        }

                        // verify if we reached the end of clip, whichever comes first
                        bool timeIsOutsideClipBounds = this.IsTimeOutsideClipBounds(currentClip, frameTime);
                        if (!timeIsOutsideClipBounds)
                        {
                            // A frame time inside the clip ends a preroll that started before its
                            // Start.
                            this.prerollBeforeClipStart = false;
                        }

                        if (hasVideoFrame)
                        {
                            videoFrame = vframe;
                            videoFrame.Acquire();
                        }
                        else if (this.StopAfterEachClip && timeIsOutsideClipBounds)
                        {
                            // Example: with Start 100 and End 200, frame 203 parks at 200 and sets
                            // jumpToNextClip, while frame 97 parks at 100 and does not.
                            TimeCode time = frameTime < currentClip.Start.TotalFrames ? currentClip.Start : currentClip.End;
                            // This moves Time and position without resyncing the reader, and the
                            // next callback serves the parked frame.
                            this.UpdateTimeAndPosition(time);
                            this.speed = 0;
                            this.jumpToNextClip = time == currentClip.End;
                        }
                        else if (this.RemoveClipIfVideoTimeIsOutsideBounds(currentClip, frameTime))
                        {
                            Clip moveToNextClipToPlay = this.MoveToNextClipToPlay();
                            // The move to the new clip happens only when one was dequeued and no
                            // preroll cue lies before the old clip's Start. The branches below
                            // handle the other cases.
                            if (moveToNextClipToPlay != null && !prerollBeforeClipStart)
                            {
                                currentClip = moveToNextClipToPlay;

                                // Forward play continues at the new clip's Start. Reverse play
                                // continues at its End, which lies outside the clip, so no frame
                                // is found until position drops below End.
                                TimeCode timeTemp = isReversePlayout ? moveToNextClipToPlay.End.Clone() : moveToNextClipToPlay.Start.Clone();
                                this.UpdateTimeAndSyncPlayoutThread(timeTemp);
                                // The control frame's timecode is rewritten to match the new clip.
                                control.TimeCode = timeTemp.Clone();

                                frameTime = this.Time.TotalFrames;
                                for (int i = 0; i < this.QueueTimeMultiplier; i++)
                                {
                                    if (this.GetVideoFrameForClipAndTime(currentClip, i + frameTime, out vframe))
                                    {
                                        hasVideoFrame = true;
                                        break;
                                    }
                                }

                                if (hasVideoFrame)
                                {
                                    videoFrame = vframe;
                                    videoFrame.Acquire();
                                }
                            }
                            else if (this.prerollBeforeClipStart)
                            {
                                // During a preroll before the clip, its Start frame is shown as a
                                // still.
                                if (this.GetVideoFrameForClipAndTime(currentClip, currentClip.Start.TotalFrames, out vframe))
                                {
                                    hasVideoFrame = true;
                                }

                                if (hasVideoFrame)
                                {
                                    videoFrame = vframe;
                                    videoFrame.Acquire();
                                }
                            }
                            else
                            {
                                // With nothing left to play, the engine stops and the position is
                                // clamped into [Start, End - 1].
                                this.speed = 0;

                                if (this.position < currentClip.Start.TotalFrames)
                                    this.position = currentClip.Start.TotalFrames;

                                if (this.position >= currentClip.End.TotalFrames)
                                    this.position = currentClip.End.TotalFrames - 1;
                            }
                        }

                        // The position moves after the frame is chosen, so the timecode sent
                        // matches the frame served.
                        this.position += this.speed;

                        // The served time is taken from Time, which was set before position
                        // advanced, so the clamp below cannot change it.
                        int frameTimeTemp = this.Time.TotalFrames;
                        // On the last clip, the position is held inside the clip, and audio is
                        // told not to play the clamped frame.
                        if (currentClip != null && this.nextClip == null && this.clipsPlaylist.Count == 0 && !this.isPreroll && !StopAfterEachClip)
                        {
                            if (this.position < currentClip.Start.TotalFrames)
                            {
                                this.position = currentClip.Start.TotalFrames;
                                // Example: reverse play from Start 100 reaches 99, is clamped back
                                // to 100, and this frame is marked for no audio.
                                frameTimeTemp = int.MinValue;
                            }

                            if (this.position >= currentClip.End.TotalFrames)
                            {
                                this.position = currentClip.End.TotalFrames - 1;
                                frameTimeTemp = int.MinValue;
                            }
                        }

                        lock (this.audioTimeList)
                        {
                            // The audio entry holds the time served now, or the marker, so audio
                            // plays the same frame as video.
                            KeyValuePair<int, Clip> audioKeyValuePair = new KeyValuePair<int, Clip>(frameTimeTemp, currentClip);
                            this.audioTimeList.Enqueue(audioKeyValuePair);
                        }

                        lock (this.applicationTimeList)
                        {
                            // The application entry always holds the served time, even when audio
                            // is marked not to play.
                            KeyValuePair<int, Clip> applicationKeyValuePair = new KeyValuePair<int, Clip>(this.Time.TotalFrames, currentClip);
                            this.applicationTimeList.Enqueue(applicationKeyValuePair);
                        }
                    }
                    break;
                case ClientState.Fail:
                    throw new InvalidOperationException("Pipeline firmware fail on send video");
                default:
                    break;
            }

            this.video.State = state;
            // The control frame is reported as sent on every callback, before any media frame.
            this.OnFrameSent(control);

            // video flicker -- had to defer sending VIDEO-DIGITIZED
            // until its associated video (digitized) was sent first
            RtpFrame video = control;
            // Timecode and deck status travel in the header of the media frame when one exists,
            // and otherwise in the control frame.
            if (videoFrame != null)
            {
                this.OnFrameSent(videoFrame);

                // The media frame is stamped with the served time. That can differ from its
                // buffered timecode when a neighbouring frame within the step was used.
                videoFrame.TimeCode = this.Time.Clone();
                video = videoFrame;
            }

            // Append the timecode and status for Avid playout
            video.HeaderExtension.RemoveAllExtensions();
            // Extensions already on the frame were removed just above, so only this frame's
            // timecode and the device message below are carried.
            this.client.InsertTimeCode(video);

            // Reports a MixerVTR device that is stopped at speed 0 and playing at any other speed.
            status = DeviceStatus.Create((int)DeviceClass.MixerVTR);
            status.Local = local;
            status.Stop = (this.speed == 0);
            status.Play = (this.speed == 0 ? false : true);
            // Servo lock and cued are reported only when a real frame is being sent.
            status.ServoLock = (this.speed == 1.0 && video == videoFrame);
            status.TapeOut = false;
            status.Cued = this.cued && video == videoFrame;
            // Cueing stays set from a cue until the next speed command.
            status.Cueing = this.cued;

            this.client.InsertDeviceMessage(video, status.Message);

            // Returns null when there is no media frame. The control frame still carried the
            // timecode and status.
            return videoFrame;
        }

        private void UpdateTimeAndPosition(TimeCode time)
        {
            // Position is reset to Time's whole frame count, which drops any fractional part.
            this.Time = time.Clone();
            this.position = this.Time.TotalFrames;
        }

        /// <summary>
        /// Used for seeks, cues and jumps. Besides moving Time and position, it makes the reader
        /// resync on its next pass.
        /// </summary>
        public void UpdateTimeAndSyncPlayoutThread(TimeCode time)
        {
            UpdateTimeAndPosition(time);
            this.syncThreadTime = true;
        }

        /// <summary>
        /// Returns false when clip is null, when it has no video buffer, or when frameTime is not
        /// buffered.
        /// </summary>
        private bool GetVideoFrameForClipAndTime(Clip clip, int frameTime, out RtpFrame videoFrame)
        {
            bool result = false;
            videoFrame = null;

            Dictionary<int, RtpFrame> dvideo = null;
            lock (this.videoDictionary)
            {
                if (clip != null && this.videoDictionary.TryGetValue(clip, out dvideo))
                {
                    // The size of the playing clip's video buffer is kept for ReceivedDelay.
                    this.videoDictionarySize = dvideo.Count();
                    if (dvideo.TryGetValue(frameTime, out videoFrame))
                    {
                        result = true;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Like the video lookup, but it does not record the buffer size.
        /// </summary>
        private bool GetAudioFrameForClipAndTime(Clip clip, int frameTime, out RtpFrame audioFrame)
        {
            bool result = false;
            audioFrame = null;

            Dictionary<int, RtpFrame> daudio = null;
            lock (this.audioDictionary)
            {
                if (clip != null && this.audioDictionary.TryGetValue(clip, out daudio) &&
                    daudio.TryGetValue(frameTime, out audioFrame))
                {
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Like the video lookup, but it does not record the buffer size.
        /// </summary>
        private bool GetApplicationFrameForClipAndTime(Clip clip, int frameTime, out RtpFrame applicationFrame)
        {
            bool result = false;
            applicationFrame = null;

            Dictionary<int, RtpFrame> dapplication = null;
            lock (this.applicationDictionary)
            {
                if (clip != null && this.applicationDictionary.TryGetValue(clip, out dapplication) &&
                    dapplication.TryGetValue(frameTime, out applicationFrame))
                {
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Only flags the clip. The reader thread releases its frames later, and the result says
        /// whether frameTime is outside the clip, false for a null clip.
        /// </summary>
        private bool RemoveClipIfVideoTimeIsOutsideBounds(Clip clip, int frameTime)
        {
            bool result = false;
            if (clip != null && this.IsTimeOutsideClipBounds(clip, frameTime))
            {
                this.videoClipToRemove = clip;
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Audio counterpart of the video flag, called from SendAudio.
        /// </summary>
        private bool RemoveClipIfAudioTimeIsOutsideBounds(Clip clip, int frameTime)
        {
            bool result = false;
            if (clip != null && this.IsTimeOutsideClipBounds(clip, frameTime))
            {
                this.audioClipToRemove = clip;
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Application counterpart of the video flag, called from SendApplication.
        /// </summary>
        private bool RemoveClipIfApplicationTimeIsOutsideBounds(Clip clip, int frameTime)
        {
            bool result = false;
            if (clip != null && this.IsTimeOutsideClipBounds(clip, frameTime))
            {
                this.applicationClipToRemove = clip;
                result = true;
            }
            return result;
        }

        private bool IsTimeOutsideClipBounds(Clip clip, TimeCode time)
        {
            // Compares the whole frame count against the clip bounds.
            return this.IsTimeOutsideClipBounds(clip, time.TotalFrames);
        }

        private bool IsTimeOutsideClipBounds(Clip clip, int frameTime)
        {
            // End is exclusive: a clip with Start 100 and End 200 covers frames 100 through 199.
            return frameTime < clip.Start.TotalFrames || frameTime >= clip.End.TotalFrames;
        }

        /// <summary>
        /// Reads one frame of each stream for the given times from clip, and buffers each frame
        /// that holds data under that clip and its own timecode.
        /// </summary>
        private void PrepareMedia(TimeCode videoTime, TimeCode audioTime, TimeCode applicationTime, Clip clip)
        {
            // Each stream supplies a new frame, cast with as to its concrete frame type.
            RtpVideoFrame video = this.video.NewFrame() as RtpVideoFrame;
            video.TimeCode = videoTime.Clone();

            RtpAudioFrame audio = this.audio.NewFrame() as RtpAudioFrame;
            audio.TimeCode = audioTime.Clone();

            RtpApplicationFrame application = this.application.NewFrame() as RtpApplicationFrame;
            application.TimeCode = applicationTime.Clone();

            // Audio samples for one frame are the difference between the audio stream's frame time
            // and the time of the new frame.
            int samples = (int)(this.audio.GetFrameTime() - audio.Time);
            audio.Samples = samples;

            if (clip != null)
            {
                clip.ReadMedia(videoTime, video, audio, application);
            }

            // Frames with no data are not buffered.
            if (video.Length > 0)
            {
                lock (this.videoDictionary)
                {
                    // A clip's buffer is created when its first frame arrives.
                    if (!this.videoDictionary.ContainsKey(clip))
                    {
                        this.videoDictionary.Add(clip, new Dictionary<int, RtpFrame>());
                    }

                    // A frame already buffered for that time is kept, and the new read is
                    // released, so each time holds one frame per clip.
                    if (!this.videoDictionary[clip].ContainsKey(video.TimeCode.TotalFrames))
                    {
                        this.videoDictionary[clip].Add(video.TimeCode.TotalFrames, video);
                    }
                    else
                    {
                        video.Release();
                    }
                }
            }

            if (audio.Length > 0)
            {
                lock (this.audioDictionary)
                {
                    if (!this.audioDictionary.ContainsKey(clip))
                    {
                        this.audioDictionary.Add(clip, new Dictionary<int, RtpFrame>());
                    }

                    if (!this.audioDictionary[clip].ContainsKey(audio.TimeCode.TotalFrames))
                    {
                        this.audioDictionary[clip].Add(audio.TimeCode.TotalFrames, audio);
                    }
                    else
                    {
                        audio.Release();
                    }
                }
            }

            if (application.Length > 0)
            {
                lock (this.applicationDictionary)
                {
                    if (!this.applicationDictionary.ContainsKey(clip))
                    {
                        this.applicationDictionary.Add(clip, new Dictionary<int, RtpFrame>());
                    }

                    if (!this.applicationDictionary[clip].ContainsKey(application.TimeCode.TotalFrames))
                    {
                        this.applicationDictionary[clip].Add(application.TimeCode.TotalFrames, application);
                    }
                    else
                    {
                        application.Release();
                    }
                }
            }
        }

        private Clip GetClipToPlay()
        {
            // The playing clip is kept. A new clip is dequeued only when none is playing.
            if (this.ClipPlaying == null)
            {
                return MoveToNextClipToPlay();
            }
            return this.ClipPlaying;
        }

        /// <summary>
        /// Dequeues the next clip, marks it as playing and raises the event. It returns null when
        /// the queue is empty.
        /// </summary>
        private Clip MoveToNextClipToPlay()
        {
            Clip clip = null;
            Clip clipWasPlaying;

            // The lock makes the dequeue and the ClipPlaying update one step against
            // SetCurrentAndNextQueueingClips and JumpToClips.
            lock (this.clipsPlaylist)
            {
                clipWasPlaying = this.ClipPlaying;
                if (this.clipsPlaylist.Count > 0)
                {
                    clip = this.clipsPlaylist.Dequeue();
                    this.ClipPlaying = clip;

                    // The event is raised inside the playlist lock, so handlers run while the
                    // playlist is held.
                    OnClipIsNowPlaying(clip, clipWasPlaying);
                }
            }

            return clip;
        }

        /// <summary>
        /// Raises ClipIsPlaying with the new and the previous clip. The previous clip is null when
        /// nothing was playing before.
        /// </summary>
        private void OnClipIsNowPlaying(Clip clipNowPlaying, Clip clipWasPlaying)
        {
            ClipIsPlayingEngineEventArgs args = new ClipIsPlayingEngineEventArgs();
            args.ClipNowPlaying = clipNowPlaying;
            args.ClipWasPlaying = clipWasPlaying;

            base.OnSessionEvent(args);
        }
    }
}
