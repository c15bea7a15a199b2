/*
 * A task groups the Event objects reported while it runs. It holds a name, a state, a detail text,
 * start and completion times, and the identifier of the event added most recently. AddEvent
 * appends an event and makes it current; GetRelevantEvent finds it by linear search. HasStarted
 * and IsComplete test Started and Completed against DateTime.MinValue.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace Obratia.Soa.Vocabulary
{
	/// <summary>
	/// A task collects associated events describing the occurences of a 
	/// collating concern as the task is progressing.
	/// </summary>
	[Serializable]
    [DataContract(Namespace = "http://Obratia.Vantage.Sdk/2010/07")]
    [KnownType(typeof(Event))]
    [KnownType(typeof(ObservableCollection<Event>))]
    [KnownType(typeof(TaskState))]
	public class Task : Unique
	{

		private string name;
		/// <summary>
		/// Defaults to construction time, so HasStarted is true for a new task unless Started is
		/// set to MinValue.
		/// </summary>
		private DateTime started = DateTime.Now;
		/// <summary>
		/// DateTime.MinValue marks a task that has not completed, as IsComplete checks.
		/// </summary>
		private DateTime completed = DateTime.MinValue;
		private TaskState state;
		private string detail;
		private ObservableCollection<Event> events;
		private Guid relevantEvent = Guid.Empty;


		/// <summary>
		/// Default ctor
		/// </summary>
		public Task()
		{
			events = new ObservableCollection<Event>();
		}
		/// <summary>
		/// Parameterized ctor: Performs needed initialization.
		/// </summary>
		public Task(string name, DateTime started)
		{
			// This constructor does not chain to the default one, so it creates the event
			// collection itself.
			events = new ObservableCollection<Event>();
			this.name = name;
			this.started = started;
		}


        [System.Xml.Serialization.XmlAttribute("state", Namespace = "urn:obratia.net:soa:core")]
        [DataMember]
        public TaskState State
		{
			get { return state; }
			set { state = value; }
		}

        [System.Xml.Serialization.XmlAttribute("name", Namespace = "urn:obratia.net:soa:core")]
        [DataMember]
        public string Name
		{
			get { return name; }
			set { name = value; }
		}

		
        [System.Xml.Serialization.XmlAttribute("started", Namespace = "urn:obratia.net:soa:core")]
        [DataMember]
        public DateTime Started
		{
			get { return started; }
			set { started = value; }
		}

        [System.Xml.Serialization.XmlAttribute("completed", Namespace = "urn:obratia.net:soa:core")]
        [DataMember]
        public DateTime Completed
		{
			get { return completed; }
			set { completed = value; }
		}

        [System.Xml.Serialization.XmlAttribute("detail", Namespace = "urn:obratia.net:soa:core")]
        [DataMember]
        public string Detail
		{
			get { return detail; }
			set { detail = value; }
		}

        [System.Xml.Serialization.XmlAttribute("relevant", Namespace = "urn:obratia.net:soa:core")]
        [DataMember]
        public Guid Relevant
		{
			get { return relevantEvent; }
			set { relevantEvent = value; }
		}

        [System.Xml.Serialization.XmlElement("Event", Namespace = "urn:obratia.net:soa:core")]
        [DataMember]
        public ObservableCollection<Event> Events
		{
			get { return events; }
			set { events = value; }
		}

		/// <summary>
		/// Example: new Task() has Started = now and returns true; after Started =
		/// DateTime.MinValue it returns false.
		/// </summary>
		public bool HasStarted()
		{
			if (Started == DateTime.MinValue)
			{
				return false;
			}
			return true;
		}

		public bool IsComplete()
		{
			if (Completed == DateTime.MinValue)
			{
				return false;
			}
			return true;
		}

		public void AddEvent(Event newEvent)
		{
			events.Add(newEvent);
            // Set after the add, so the event just appended becomes the one GetRelevantEvent
            // returns.
            relevantEvent = newEvent.Identifier;
		}


		public Event GetRelevantEvent()
		{

			// Returns the first event whose Identifier matches Relevant, or null when none does,
			// as before any AddEvent.
			foreach (Event item in events)
			{
				if (item.Identifier == Relevant)
				{
					return item;
				}
			}
			return null;
		}
	}
}
