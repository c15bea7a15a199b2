/*
 * Keeps the trigger engine's clips in step with a CalDAV calendar. A CalDavClient polls the server
 * and raises calendar, error and polling-status events. The calendar handler turns the first event
 * of each added, removed or changed calendar into engine clips keyed by a GUID derived from the
 * event UID, so later notifications find the same clip. StartService does not begin polling
 * itself: it only sets a flag, and the next call to Service starts the client. Clip state changes
 * flow the other way through OnSessionEvent, which reports each clip's state to the server.
 */
namespace Obratia.Soa.Pipeline
{
    using System;
    using Obratia.Soa.Calendar;
    using Obratia.Soa.Media;
    using Obratia.Soa.Vocabulary.Tokens;
    using Obratia.Soa.Pipeline.Extensions;

    public class CalDAVTrigger : Trigger
    {
        /// <summary>
        /// Polls the server; it is created once in the constructor with this trigger's handlers
        /// attached, and it is started and stopped by the service methods.
        /// </summary>
        private CalDavClient calDAVClient;
        /// <summary>
        /// Set by StartService and cleared by Service once the client has been started, so the
        /// client starts on the first frame serviced after a start request.
        /// </summary>
        private bool starting;
        /// <summary>
        /// Counter returned by the last CreateClipPath call. The next clip asks for lastCounter +
        /// 1, so counters keep rising across clips for the life of this instance.
        /// </summary>
        private uint lastCounter;
        /// <summary>
        /// Counts every error the client reports since polling last started; only a WebException
        /// that arrives while this is zero is passed on to the engine.
        /// </summary>
        private uint webErrorCount;


        /// <summary>
        /// A host the Uri constructor cannot parse is turned into an ArgumentException, and an
        /// empty username is rejected; the password is passed on unchecked.
        /// </summary>
        public CalDAVTrigger(TriggerEngine engine, string host, string username, string password)
            : base(engine)
        {
            Uri hostAdress = null;
            try
                {
                hostAdress = new Uri(host);
                }
            catch (Exception)
                {
                throw new ArgumentException("Please provide a valid hostname.");
                }
            if (string.IsNullOrEmpty(username))
                {
                throw new ArgumentNullException("Please provide a username");
                }
            this.calDAVClient = new CalDavClient(hostAdress, username, password);
            this.calDAVClient.CalendarEvent += new EventHandler<CalDavClient.CalendarEventArgs>(calDAVClient_CalendarEvent);
            this.calDAVClient.ErrorEvent += new EventHandler<System.IO.ErrorEventArgs>(calDAVClient_ErrorEvent);
        }
        /// <summary>
        /// Subscriptions are forwarded straight to the client, so handlers receive the client's own
        /// events with the client as sender.
        /// </summary>
        public event EventHandler<PollingStatusEventArgs> PollingStatusEvent
        {
            add { this.calDAVClient.PollingStatusEvent += value; }
            remove { this.calDAVClient.PollingStatusEvent -= value; }
        }

        /// <summary>
        /// Applies one polling result in a fixed order: added events become new clips, removed
        /// events end and drop their clips, and changed events update the matching clip's start,
        /// end and name. Only each calendar's FirstEvent is looked at.
        /// </summary>
        private void calDAVClient_CalendarEvent(object sender, CalDavClient.CalendarEventArgs e)
        {
            foreach (VCalendar calendar in e.AddedCalendars)
            {
                VEvent eventInstance = calendar.FirstEvent;
                if (eventInstance != null)
                {
                    // An event that names an attendee only gets a clip once Accepted is true;
                    // until then it is skipped.
                    if (!string.IsNullOrEmpty(eventInstance.Attendee) && !eventInstance.Accepted)
                    {
                        continue;
                    }
                    // Events that have already ended get no clip.
                    if (IsVEventInPresentOrFuture(eventInstance))
                    {
                        Clip clip = MakeClipFromVEvent(eventInstance);
                        this.engine.Add(clip);
                    }
                }

            }
            foreach (VCalendar calendar1 in e.RemovedCalendars)
            {
                VEvent eventInstance = calendar1.FirstEvent;
                if (eventInstance != null)
                {
                    // MakeClipFromVEvent used this same GUID as the clip's Identifier, so this
                    // finds the clip made for this UID, or null if none was made or it was already
                    // removed.
                    Clip clip = this.engine[CalDavClient.GetDeterministicGuid(eventInstance.Uid)];
                    if (clip != null)
                    {
                        // A clip still waiting for its start is cancelled first; EndWriting and
                        // removal then run under the engine lock whatever the clip's state.
                        if (clip.State == ClipState.Waiting)
                        {
                            clip.Cancel();
                        }
                        lock (engine)
                        {
                            clip.EndWriting();
                            this.engine.Remove(clip);
                        }
                    }

                }
            }
            foreach (VCalendar calendar2 in e.ChangedCalendars)
            {
                VEvent eventInstance = calendar2.FirstEvent;
                if (eventInstance != null)
                {
                    if (!string.IsNullOrEmpty(eventInstance.Attendee) && !eventInstance.Accepted)
                    {
                        continue;
                    }
                    Clip clip = this.engine[CalDavClient.GetDeterministicGuid(eventInstance.Uid)];
                    // With no clip yet, a changed event is handled like an added one, including
                    // the check that it has not ended.
                    if (clip == null)
                    {
                        if (!IsVEventInPresentOrFuture(eventInstance))
                        {
                            continue;
                        }
                        clip = MakeClipFromVEvent(eventInstance);
                        this.engine.Add(clip);
                    }
                    // The name set here is the sanitized summary alone. It replaces the
                    // token-based name MakeClipFromVEvent built, even for a clip created just
                    // above.
                    lock (engine)
                    {
                        TimeCode mid = TimeCode.FromDateTime(eventInstance.Start.LocalTime, this.engine.Time.FrameRate, this.engine.Time.DropFrame);
                        TimeCode end = TimeCode.FromDateTime(eventInstance.End.LocalTime, this.engine.Time.FrameRate, this.engine.Time.DropFrame);
                        clip.Start = mid;
                        clip.End = end;
                        clip.Name = Container.SanitizePartialFilename(eventInstance.Summary);
                        engine.OnSessionEvent(new ClipModifiedEventArgs(clip));
                    }
                }
            }
        }

        /// <summary>
        /// Decides which client errors reach the engine as session errors.
        /// </summary>
        private void calDAVClient_ErrorEvent(object sender, System.IO.ErrorEventArgs e)
        {
            System.Net.WebException cacheException = e.GetException() as System.Net.WebException;
            ConnectionRestoredException connectionStateException = e.GetException() as ConnectionRestoredException;
            // Example: after Service restarts polling, webErrorCount is 0, so the first
            // WebException is wrapped and reported, and later ones stay silent until the next
            // start. Because the count rises for every error, a ConnectionRestoredException
            // arriving first also silences later WebExceptions.
            if (cacheException != null && webErrorCount == 0)
                {
                lock (engine)
                    {
                    this.engine.OnSessionError(new System.Net.WebException("Pipeline could not connect to the CalDav server.", cacheException), false);
                    }
                }
            else if (connectionStateException != null)
                {
                // ConnectionRestoredException is reported every time, whatever the count.
                lock (engine)
                    {
                    this.engine.OnSessionError(connectionStateException, false);
                    }
                }

            webErrorCount++;
        }

        /// <summary>
        /// The comparison is made in UTC and ignores the start, so an event already in progress
        /// still counts. Example: an event ending at 10:00 UTC passes a check at 09:59 UTC but
        /// fails one at 10:01.
        /// </summary>
        private bool IsVEventInPresentOrFuture(VEvent eventInstance)
        {
            DateTime now = DateTime.UtcNow;
            return eventInstance.End.UniversalTime >= now;
        }

        /// <summary>
        /// Builds a clip for an event without adding it to the engine. Start and end come from the
        /// event's local times at the engine's frame rate and drop-frame setting.
        /// </summary>
        private Clip MakeClipFromVEvent(VEvent eventInstance)
        {
            TimeCode start = TimeCode.FromDateTime(eventInstance.Start.LocalTime, this.engine.Time.FrameRate, this.engine.Time.DropFrame);
            TimeCode end = TimeCode.FromDateTime(eventInstance.End.LocalTime, this.engine.Time.FrameRate, this.engine.Time.DropFrame);


            // The name template comes from RequestNameDelegate and stays null when no delegate is
            // set.
            string s = null;
            if (RequestNameDelegate != null)
                {
                RequestNameDelegate(out s);
                }
            TokensDocument tokensDocument = s.ToTokensDocument();
            // External tokens in the template take the sanitized summary, time tokens take the
            // start timecode and date tokens take the event's local start date. The result is
            // serialized back to XML as the clip name.
            tokensDocument = tokensDocument.ReplaceInstancesOf<External>(new Literal { Value = Container.SanitizePartialFilename(eventInstance.Summary) });
            tokensDocument = tokensDocument.ReplaceTimeTokensWithLiterals(start);
            string result = tokensDocument.ReplaceDateTokensWithLiterals(eventInstance.Start.LocalTime).ToXml();


            // Deriving the identifier from the UID is what lets later removed and changed
            // notifications locate this clip.
            var clip = new Clip(this.engine, start, end)
            {
                Identifier = CalDavClient.GetDeterministicGuid(eventInstance.Uid),
                Name = result,
            };
            uint counter;
            // CreateClipPath receives the next counter and returns the one it used, which is
            // stored so the following clip continues after it.
            clip.Path = this.engine.Container.CreateClipPath(clip, null, this.lastCounter + 1, out counter);
            this.lastCounter = counter;
            return clip;
        }

        /// <summary>
        /// Reports clip state changes back to the CalDAV server.
        /// </summary>
        public override void OnSessionEvent(EngineEventArgs args)
        {
            // Writer progress events are ignored, so progress updates never cause a server update.
            if (args is WriterProgressEventArgs)
                return;

            Clip clip = null;
            var e = args as ClipErrorEventArgs;
            if (e != null)
                {
                clip = e.Clip;
                }

            // The writer check comes second, so if args were both kinds, the writer's clip would
            // win.
            var w = args as WriterEventArgs;
            if (w != null)
                {
                var writer = w.Writer;
                if (writer != null)
                    {
                    clip = writer.Clip;
                    }
                }

            if (clip != null)
                {
                // The state is sent as its enum name, keyed by the clip identifier.
                calDAVClient.Update(clip.Identifier, clip.State.ToString());
                }
        }

        /// <summary>
        /// Only flags the start; the client is started from Service.
        /// </summary>
        public override void StartService()
        {
            this.starting = true;
        }

        /// <summary>
        /// Stops polling at once, unlike a start, which waits for the next Service call.
        /// </summary>
        public override void StopService()
        {
            calDAVClient.Stop();
        }

        /// <summary>
        /// Runs once per frame. After each StartService it resets the error count, so the first
        /// WebException of the new polling session is reported again, and it starts the client
        /// once.
        /// </summary>
        public override void Service(Net.RtpFrame frame)
        {
            if (this.starting)
                {
                this.webErrorCount = 0;
                this.calDAVClient.Start();
                this.starting = false;
                }
        }

    }
}
