/*
 * One session of execution: a name, start and completion times, a detail text, an ExecutionState
 * starting at Idle, a content GUID, a collection of Task objects with the identifier of the
 * current one, and a log of Record entries. AddTask appends a task and makes it current;
 * GetRelevantTask finds it by linear search. IsComplete depends only on Completed having moved off
 * DateTime.MinValue, not on the tasks' states, and Operation.IsComplete builds on it.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace Obratia.Soa.Vocabulary
{
	/// <summary>
	/// Object representing a session of collaborative execution.
	/// </summary>
	[Serializable]
    [DataContract(Namespace = "http://Obratia.Vantage.Sdk/2010/07")]
    [KnownType(typeof(ExecutionState))]
    [KnownType(typeof(ObservableCollection<Record>))]
    [KnownType(typeof(Task))]
    [KnownType(typeof(ObservableCollection<Task>))]
    [KnownType(typeof(Record))]
    public class Session : Element
	{
		private string name;
		private DateTime started = DateTime.Now;
		private DateTime completed = DateTime.MinValue;
		private string detail;
		/// <summary>
		/// Starts at Idle; nothing in this class changes it apart from the State setter.
		/// </summary>
		private ExecutionState sessionState = ExecutionState.Idle;
		private ObservableCollection<Task> tasks;
		private Guid contentEntry = Guid.Empty;
		private Guid relevantTask = Guid.Empty;
		private ObservableCollection<Record> log;
		
		/// <summary>
		/// Default Ctor
		/// </summary>
		public Session()
		{
			tasks = new ObservableCollection<Task>();
			log = new ObservableCollection<Record>();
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

        [System.Xml.Serialization.XmlAttribute("state", Namespace = "urn:obratia.net:soa:core")]
        [DataMember]
        public ExecutionState State
		{
			get { return sessionState; }
			set { sessionState = value; }
		}

        /// <summary>
        /// Has no DataMember, so only XML serialization carries it. Operation.Locate searches
        /// sessions by this value.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute("content", Namespace = "urn:obratia.net:soa:core")]
        public Guid Content
		{
			get { return contentEntry; }
			set { contentEntry = value; }
		}

        [System.Xml.Serialization.XmlAttribute("relevant", Namespace = "urn:obratia.net:soa:core")]
        [DataMember]
        public Guid Relevant
		{
			get { return relevantTask; }
			set { relevantTask = value; }
		}
		/// <summary>
		/// Example: a new session has Completed == DateTime.MinValue and returns false, even when
		/// all its tasks are complete.
		/// </summary>
		public bool IsComplete()
		{
			if (Completed == DateTime.MinValue)
			{
				return false;
			}
			return true;
		}

        [System.Xml.Serialization.XmlElement("Tasks",  Namespace = "urn:obratia.net:soa:core")]
        [DataMember]
        public ObservableCollection<Task> Tasks
		{
			get { return tasks; }
			set { tasks = value; }
		}
        [System.Xml.Serialization.XmlElement("Log", Namespace = "urn:obratia.net:soa:core")]
        [DataMember]
        public ObservableCollection<Record> Log
		{
			get { return log; }
			set { log = value; }
		}
		public void AddTask(Task task)
		{
			tasks.Add(task);
            // Updated after the add, so the task just appended becomes the one GetRelevantTask
            // returns.
            relevantTask = task.Identifier;
		}

		/// <summary>
		/// Only appends; it does not touch the current-task identifier.
		/// </summary>
		public void AddRecord(Record record)
		{
			log.Add(record);
		}


		public Task GetRelevantTask()
		{

			// Compares against Relevant and returns the first match, or null when none matches, as
			// before any AddTask.
			foreach (Task task in tasks)
			{
				if (task.Identifier == Relevant)
				{
					return task;
				}
			}
			return null;
		}
	}
}
