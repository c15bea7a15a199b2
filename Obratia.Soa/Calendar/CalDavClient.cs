/*
 * Polls a CalDAV calendar collection on a background thread and reports which calendar objects
 * were added, removed or changed. Each pass sends a depth-0 PROPFIND for the collection's getctag.
 * When that tag differs from the last one, when about an hour has passed, or when the connection
 * has just recovered, it runs a calendar-query REPORT for the window from one hour before now to
 * two hours after. It then compares the result with the previous snapshot by first-event UID and
 * ETag. Public Update queues description texts and wakes the thread, which writes them back with
 * PUT after its wait.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace Obratia.Soa.Calendar
{
	/// <summary>
	/// An implementation of the Caldav protocol to track calendar events.
	/// </summary>
	public class CalDavClient
	{
		/// <summary>
		/// Carries the three lists from one comparison in CalendarThread; the removed list is the
		/// old snapshot left over after every matched entry was taken out of it.
		/// </summary>
		public class CalendarEventArgs : EventArgs
		{
			private List<VCalendar> addedCalendars;
			private List<VCalendar> removedCalendars;
			private List<VCalendar> changedCalendars;

			public CalendarEventArgs(List<VCalendar> addedCalendars, List<VCalendar> removedCalendars, List<VCalendar> changedCalendars)
			{
				this.addedCalendars=addedCalendars;
				this.removedCalendars=removedCalendars;
				this.changedCalendars=changedCalendars;
			}

			public List<VCalendar> AddedCalendars
			{
				get { return addedCalendars; }
			}

			public List<VCalendar> RemovedCalendars
			{
				get { return removedCalendars; }
			}

			public List<VCalendar> ChangedCalendars
			{
				get { return changedCalendars; }
			}
		}

		/// <summary>
		/// The polling thread currently in charge; CalendarThread keeps looping only while it is
		/// this thread, so assigning a new one makes an older loop exit.
		/// </summary>
		private Thread thread;
		/// <summary>
		/// Set by Stop and cleared by Start, both under the monitor lock; the loop checks it once
		/// per pass, so stopping takes effect after the current poll and wait.
		/// </summary>
		private bool terminate;
		private string host;
		private string calendar;
		private string username;
		private string password;
		/// <summary>
		/// Shared by PropFind, Report and the private Update; each of these replaces the headers
		/// before it sends.
		/// </summary>
		private WebClient webClient=new WebClient();
		/// <summary>
		/// XML namespaces for WebDAV, the getctag extension and CalDAV; request bodies declare them
		/// with the prefixes D, CS and C.
		/// </summary>
		private XNamespace D="DAV:";
		private XNamespace CS="http://calendarserver.org/ns/";
		private XNamespace C="urn:ietf:params:xml:ns:caldav";
		/// <summary>
		/// Milliseconds between polls; it also sets the hourly refresh count (3600000/10000 = 360)
		/// and the retry time shown in status messages.
		/// </summary>
		private int pollTime=10000;
		/// <summary>
		/// Pending texts keyed by GetDeterministicGuid of an event UID, guarded by locking the
		/// dictionary itself.
		/// </summary>
		private Dictionary<Guid, string> updates=new Dictionary<Guid, string>();

		public event EventHandler<CalendarEventArgs> CalendarEvent;

        public event EventHandler<ErrorEventArgs> ErrorEvent;

		public event EventHandler<PollingStatusEventArgs> PollingStatusEvent;

		public CalDavClient(Uri hostUri)
			: this(hostUri, string.Empty, string.Empty)
		{
		}

		public CalDavClient(Uri hostUri, string username, string password)
		{
			host=hostUri.GetLeftPart(UriPartial.Authority);
			calendar=hostUri.GetComponents(UriComponents.PathAndQuery, UriFormat.UriEscaped);
			this.username=username;
			this.password=password;
			webClient.Credentials=new NetworkCredential(username, password);
			// Turns off caching, so each poll reaches the server rather than a stored response.
			webClient.CachePolicy=new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.NoCacheNoStore);
		}

		/// <summary>
		/// Pulsing the monitor makes a thread blocked in Wait return at once instead of sleeping
		/// out the poll interval; the join then waits at most five seconds.
		/// </summary>
		public void Stop()
		{
		    lock (this)
		    {
		        terminate = true;
		        Monitor.PulseAll(this);
		    }

			if (thread!=null && thread.IsAlive) thread.Join(5000);
		}

		/// <summary>
		/// Called on the polling thread, so handlers run synchronously and delay the next poll.
		/// </summary>
		protected internal virtual void OnCalendarEvent(CalendarEventArgs args)
		{
			if (CalendarEvent==null) return;
			CalendarEvent(this, args);
		}

		protected internal virtual void OnPollingStatus(PollingStatusEventArgs args)
		{
			if (PollingStatusEvent!=null)
				PollingStatusEvent(this, args);
		}

		protected internal virtual void OnErrorEvent(ErrorEventArgs args)
		{
			if (ErrorEvent!=null && args!=null)
				ErrorEvent(this, args);
		}

		public void Start()
		{
			Stop();
			// The new thread waits for one that outlived Stop's join; that one leaves its loop
			// once it is no longer the current thread.
			Thread previous=thread;
			Start(() => { if (previous!=null) previous.Join(); CalendarThread(); }, true);
		}

		/// <summary>
		/// Resets terminate and publishes the new thread under the same lock that Stop uses, so the
		/// new loop sees terminate as false and itself as the current thread.
		/// </summary>
		private void Start(ThreadStart start, bool reconnect)
		{
			lock (this)
			{
				terminate=false;
				thread=new Thread(start);
				thread.Name=start.Method.Name;
				thread.Start();
			}
		}

		/// <summary>
		/// Returns true when Stop or Update pulses the monitor and false on timeout; the local
		/// variable shadows the field and leaves it unchanged.
		/// </summary>
		protected bool Wait(int timeout)
		{
			bool terminate;
			lock (this)
			{
				terminate=Monitor.Wait(this, timeout);
			}
			return terminate;
		}

		/// <summary>
		/// calendars holds the previous snapshot and ctag the last collection tag; both live only
		/// inside this loop.
		/// </summary>
		private void CalendarThread()
		{
			List<VCalendar> calendars=new List<VCalendar>();
			string ctag="";
			// calculate the number of iterations in one hour
			int maxIterations=3600000/pollTime;
			int currentIteration=0;
			bool errorOccurred=false;
			bool priorErrorOccurred=false;
			while (!terminate && thread==Thread.CurrentThread)
			{
			    bool pollIntervalElapsed = false;
			    // Post-increment compares the old value, so with maxIterations 360 this fires when
			    // the counter reads 361, forcing a full REPORT on every 362nd pass even if the tag
			    // is unchanged.
			    if (currentIteration++>maxIterations)
				{
				    pollIntervalElapsed = true;
                    currentIteration=0;
				}

				List<XElement> elements=new List<XElement>();
				// Only getctag is requested; it changes whenever any object in the collection
				// changes, which lets a poll skip the full REPORT.
				elements.Add(new XElement(CS+"getctag"));

				XDocument doc=null;
				try
				{
                    OnPollingStatus(new PollingStatusEventArgs(PollingStatus.Polling, "Querying the calendar server..."));
                    
					doc=PropFind(elements, 0);

                    errorOccurred = false;

                    var now = DateTime.Now;
                    OnPollingStatus(new PollingStatusEventArgs(PollingStatus.PollingSuccessful, "Succesfully queried the calendar server. Pipeline will retry at " + now.Add(TimeSpan.FromMilliseconds(pollTime)).ToString("HH:mm:ss.fff")));
				}
				catch (WebException webException)
				{
                    // this exception should only be thrown by the webClient
                    OnErrorEvent(new ErrorEventArgs(webException));

				    errorOccurred = true;
                    
                    var now = DateTime.Now;
				    OnPollingStatus(new PollingStatusEventArgs(PollingStatus.PollingFailed, "Failed to query the calendar server. Pipeline will retry at " + now.Add(TimeSpan.FromMilliseconds(pollTime)).ToString("HH:mm:ss.fff")));
				}
				catch (Exception)
				{
				}

                // check if we are recovered from error
			    var connectionRestored = !errorOccurred && priorErrorOccurred;
			    // True only on the first successful poll after a pass that threw a WebException;
			    // it also forces a full refresh below.
			    if (connectionRestored)
			    {
                    OnErrorEvent(new ErrorEventArgs(new ConnectionRestoredException("The connection to the calendar has been restored.")));
			    }
                
                priorErrorOccurred = errorOccurred;
                
                // doc stays null when the query failed; the comparison is then skipped and ctag is
                // kept.
                if (doc!=null)
				{
					try
					{
						// Reads the tag from the first response; a missing element raises an
						// exception that the catch below absorbs, leaving ctag unchanged so the
						// next pass tries again.
						string result=doc.Element(D+"multistatus")
							.Element(D+"response")
							.Element(D+"propstat")
							.Element(D+"prop")
							.Element(CS+"getctag")
							.Value;

						if (result!=ctag || pollIntervalElapsed || connectionRestored)
						{
							DateTime time=DateTime.Now.ToUniversalTime();
							// Times are in UTC; an object that falls out of this window is not
							// returned and so ends up in the removed list.
							List<VCalendar> newCalendars=Report(time.AddHours(-1), time.AddHours(2));

							List<VCalendar> addedCalendars=new List<VCalendar>();
							List<VCalendar> changedCalendars=new List<VCalendar>();
							foreach (VCalendar calendar in newCalendars)
							{
								// Matches on the UID of the first event; a calendar with no events
								// never matches and is reported as added.
								VCalendar oldCalendar=calendars.Where(c => ((c.FirstEvent!=null && calendar.FirstEvent!=null) && c.FirstEvent.Uid==calendar.FirstEvent.Uid)).FirstOrDefault();
								if (oldCalendar==null)
								{
									addedCalendars.Add(calendar);
								}
								else
								{
									if (calendar.ETag!=oldCalendar.ETag)
									{
										changedCalendars.Add(calendar);
									}
									// Taking matched entries out leaves only the objects missing
									// from the new result, and those are passed as removed.
									calendars.Remove(oldCalendar);
								}
							}
							OnCalendarEvent(new CalendarEventArgs(addedCalendars, calendars, changedCalendars));

							calendars=newCalendars;
						}

						ctag=result;
					}
					catch (Exception)
					{
					}
				}

				// Wait for the poll interval, or until asked to wake up
				Wait(pollTime);

                // Runs after the wait, so an Update call cuts the wait short and the write-back
                // happens before the next poll, using the snapshot from the last REPORT.
                lock (updates)
				{
					if (updates.Count>0)
					{
						Update(calendars);
					}
				}
			}
		}

		/// <summary>
		/// Sends a depth-0 PROPFIND for the collection's own properties; exceptions reach the
		/// caller.
		/// </summary>
		public XDocument InitialQuery()
		{
			List<XElement> elements=new List<XElement>();
			elements.Add(new XElement(D+"resourcetype"));
			elements.Add(new XElement(D+"owner"));
			elements.Add(new XElement(D+"supported-report-set"));
			elements.Add(new XElement(C+"supported-calendar-component-set"));
			elements.Add(new XElement(CS+"getctag"));
			XDocument doc=null;
			try
			{
				doc=PropFind(elements, 0);
			}
			catch (Exception ex)
			{
				throw ex;
			}
			return doc;
		}

		/// <summary>
		/// Queries the server on every read and returns the name attribute of each comp element,
		/// such as VEVENT.
		/// </summary>
		public string[] SupportedComponents
		{
			get
			{
				XDocument doc=this.InitialQuery();
				if (doc==null) throw new SystemException("No document returned from server");
				return doc.Element(D+"multistatus")
					.Element(D+"response")
					.Element(D+"propstat")
					.Element(D+"prop")
					.Element(C+"supported-calendar-component-set")
					.Elements(C+"comp")
					.Select(x => x.Attribute("name").Value)
					.ToArray();
			}
		}

		/// <summary>
		/// Depth 1 makes the server also describe each member resource of the collection.
		/// </summary>
		public XDocument FindCalendarData()
		{
			List<XElement> elements=new List<XElement>();
			elements.Add(new XElement(D+"getcontenttype"));
			elements.Add(new XElement(D+"resourcetype"));
			elements.Add(new XElement(D+"getetag"));
			elements.Add(new XElement(D+"displayname"));
			return PropFind(elements, 1);
		}

		/// <summary>
		/// Wraps the given property elements in a propfind body, sends it to host+calendar with the
		/// PROPFIND method and the Depth header, and parses the reply; request and parse errors
		/// reach the caller.
		/// </summary>
		public XDocument PropFind(IEnumerable<XElement> elements, int depth)
		{
			XDocument doc=null;

			InitializeHeaders(depth);

			XDocument content=new XDocument();
			content.Add(new XElement(D+"propfind", new object[] {
				new XElement(D+"prop", elements),
				new XAttribute(XNamespace.Xmlns+"C", C),
				new XAttribute(XNamespace.Xmlns+"D", D),
				new XAttribute(XNamespace.Xmlns+"CS", CS)
			}));

			try
			{
				String result=webClient.UploadString(host+calendar, "PROPFIND", content.ToString());
				doc=XDocument.Parse(result);
			}
			catch (Exception ex)
			{
				throw ex;
			}

			return doc;
		}

		/// <summary>
		/// Clears any earlier headers, then sets Depth, the XML content type and a Basic credential
		/// built from the Base64 of the UTF-8 bytes of username:password.
		/// </summary>
		private void InitializeHeaders(int depth)
		{
			webClient.Headers.Clear();
			webClient.Headers.Add("Depth", depth.ToString());
			webClient.Headers.Add("Content-Type", "text/xml; charset=utf-8");
			var token=username+":"+password;
			webClient.Headers.Add("Authorization", " Basic "+Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(token)));
		}

		/// <summary>
		/// Uses the 16-byte MD5 digest of the string's bytes in the platform default encoding as
		/// the Guid, so equal UIDs give equal keys; callers of Update must derive identifiers this
		/// same way.
		/// </summary>
		public static Guid GetDeterministicGuid(string input)
		{
			var x=new MD5CryptoServiceProvider();
			byte[] data=Encoding.Default.GetBytes(input);
			byte[] hash=x.ComputeHash(data);

			Guid result=new Guid(hash);
			return result;
		}

		/// <summary>
		/// Adds or replaces the text for an identifier, then pulses the monitor so the polling
		/// thread writes it out.
		/// </summary>
		public void Update(Guid identifier, string description)
		{
		    lock (updates)
		    {
		        updates[identifier] = description;
		    }

		    lock (this)
		    {
		        Monitor.PulseAll(this);
		    }
		}

		/// <summary>
		/// Runs on the polling thread while the updates lock is held; each calendar whose
		/// first-event UID hashes to a pending key gets the text and is written back whole.
		/// </summary>
		private void Update(List<VCalendar> calendars)
		{
			foreach (VCalendar calendar in calendars)
			{
				VEvent vEvent=calendar.FirstEvent;
				if (vEvent!=null)
				{
					Guid uid=GetDeterministicGuid(vEvent.Uid);

					if (updates.Keys.Contains(uid))
					{
						string text=updates[uid];
						bool found=false;
						foreach (VEvent evt in calendar.Events)
						{
							// Only non-recurring events take the text directly, whether they are
							// stand-alone events or existing single-instance overrides.
							if (string.IsNullOrEmpty(evt.RRule))
							{
								evt.Description=text;
								found=true;
							}
						}

						// When there is only a series master, its copy loses RRULE and gets
						// RECURRENCE-ID set to the master's start, so only that occurrence carries
						// the text.
						if (!found && calendar.Events.Count==1)
						{
							VEvent evt=calendar.FirstRecurringEvent.Clone() as VEvent;
							evt.RRule=null;
							evt.RecurrenceId=calendar.FirstRecurringEvent.Start;
							evt.Description=text;
							calendar.Events.Add(evt);
						}

						webClient.Headers.Clear();
						webClient.Headers.Add("Content-Type", "text/calendar; charset=utf-8");
						// If-Match with the ETag from the last REPORT lets the server refuse the
						// PUT when the object has changed since then; a failed PUT is ignored.
						webClient.Headers.Add("If-match", calendar.ETag);
						var stream=new MemoryStream();
						calendar.Write(stream);
						// GetBuffer returns the whole internal buffer, so only the bytes up to
						// Position are decoded.
						var content=Encoding.UTF8.GetString(stream.GetBuffer(), 0, (int) stream.Position).Trim();
						try
						{
							webClient.UploadString(host+calendar.HRef, "PUT", content);
						}
						catch (Exception)
						{
						}
					}
				}
			}

			// Drops every pending entry, including ones that matched no calendar.
			updates.Clear();
		}

		/// <summary>
		/// Asks, at depth 1, for VEVENT components that overlap start to end, with calendar-data
		/// expanded over the same range, so recurring events come back as single instances;
		/// responses without propstat or prop are skipped.
		/// </summary>
		public List<VCalendar> Report(DateTime start, DateTime end)
		{
			List<VCalendar> result=new List<VCalendar>();

			InitializeHeaders(1);

			XDocument content=new XDocument();

			XElement expand=new XElement(C+"expand");
			expand.Add(new XAttribute("start", VCalendar.DateToString(start)));
			expand.Add(new XAttribute("end", VCalendar.DateToString(end)));

			XElement prop=new XElement(D+"prop");

			XElement getetag=new XElement(D+"getetag");
			prop.Add(getetag);

			XElement calendarData=new XElement(C+"calendar-data");
			calendarData.Add(expand);
			prop.Add(calendarData);

			XElement vcalendarFilter=new XElement(C+"comp-filter");
			vcalendarFilter.Add(new XAttribute("name", "VCALENDAR"));

			XElement vcalendarEventFilter=new XElement(C+"comp-filter");
			vcalendarEventFilter.Add(new XAttribute("name", "VEVENT"));

			XElement timeRange=new XElement(C+"time-range");
			timeRange.Add(new XAttribute("start", VCalendar.DateToString(start)));
			timeRange.Add(new XAttribute("end", VCalendar.DateToString(end)));
			vcalendarEventFilter.Add(timeRange);

			vcalendarFilter.Add(vcalendarEventFilter);

			XElement filter=new XElement(C+"filter");
			filter.Add(vcalendarFilter);

			XElement calQuery=new XElement(C+"calendar-query");
			calQuery.Add(new XAttribute(XNamespace.Xmlns+"C", C));
			calQuery.Add(new XAttribute(XNamespace.Xmlns+"D", D));
			calQuery.Add(prop);
			calQuery.Add(filter);
			content.Add(calQuery);

			string xml=content.ToString();
			String download=webClient.UploadString(host+calendar, "REPORT", xml);
			XDocument doc=XDocument.Parse(download);
			var responses=doc.Element(D+"multistatus").Elements(D+"response");
			foreach (var response in responses)
			{
				var propstat=response.Element(D+"propstat");
				if (propstat!=null)
				{
					string href=response.Element(D+"href").Value;
					prop=propstat.Element(D+"prop");
					if (prop!=null)
					{
						string etag=prop.Element(D+"getetag").Value;
						string data=prop.Element(C+"calendar-data").Value;
						var calendarStream=new MemoryStream(UTF8Encoding.UTF8.GetBytes(data));

						VCalendar vcalendar=new VCalendar();
						vcalendar.ETag=etag;
						vcalendar.HRef=href;
						vcalendar.Read(calendarStream);

						result.Add(vcalendar);
					}
				}
			}

			return result;
		}
	}
}
