/*
 * One unit of work: a name, the machine name and a timestamp taken in the default constructor, a
 * last-error message, an optional missing-license flag and a collection of Session objects.
 * IsComplete combines the sessions' own completion. AddSession and RemoveSession maintain the
 * collection, and Locate finds a session by its Content GUID. The license flag is stored as a
 * Field<bool> that is null when unset and is written only as an XML element. MissingLicenseError
 * gives a plain bool view of it.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace Obratia.Soa.Vocabulary
{
	/// <summary>
	/// An operational element is a unit of work execution.  Represented by one, and 
	/// only one document, 
	/// </summary>
	[Serializable]
    [KnownType(typeof(ObservableCollection<Session>))]
    [KnownType(typeof(Session))]
	[System.Xml.Serialization.XmlRoot("Operation",  Namespace = "urn:obratia.net:soa:core")]
    [DataContract(Namespace = "http://Obratia.Vantage.Sdk/2010/07")]
	
    public class Operation : Unique
	{
		private string name;
		private ObservableCollection<Session> sessions;
		private string machine;
		/// <summary>
		/// The initializer gives MinValue, but the default constructor replaces it with the local
		/// DateTime.Now.
		/// </summary>
		private DateTime occurred = DateTime.MinValue;
		/// <summary>
		/// Starts as an empty string, which History.GetLastErrorMessage passes through unchanged.
		/// </summary>
		private string lastErrorSummaryMessage = string.Empty;
        private Field<bool> licenseNotPresent;


		/// <summary>
		/// Default constructor
		/// </summary>
		public Operation()
		{
			sessions = new ObservableCollection<Session>();
			machine = Environment.MachineName;
			occurred = DateTime.Now;
		}

        [System.Xml.Serialization.XmlElement("Session", Namespace = "urn:obratia.net:soa:core")]
        [DataMember]
        public virtual ObservableCollection<Session> Sessions
		{
			get { return sessions; }
			set { sessions = value; }
		}

        [System.Xml.Serialization.XmlAttribute("name", Namespace = "urn:obratia.net:soa:core")]
        [DataMember]
        public string Name
		{
			get { return name; }
			set { name = value; }
		}

        [System.Xml.Serialization.XmlAttribute("executedOn", Namespace = "urn:obratia.net:soa:core")]
        [DataMember]
        public string ExecutedOn
		{
			get { return machine; }
			set { machine = value; }
		}

        [System.Xml.Serialization.XmlAttribute("occurred", Namespace = "urn:obratia.net:soa:core")]
        [DataMember]
        public DateTime Occurred
		{
			get { return occurred; }
			set { occurred = value; }
		}

        [System.Xml.Serialization.XmlAttribute("error", Namespace = "urn:obratia.net:soa:core")]
        [DataMember]
        public string LastError
		{
			get { return lastErrorSummaryMessage; }
			set { lastErrorSummaryMessage = value; }
		}

        /// <summary>
        /// Has no DataMember, so only XML serialization carries the flag.
        /// </summary>
        [System.Xml.Serialization.XmlElement("MissingLicense", Namespace = "urn:obratia.net:soa:core")]
		public Field<bool> MissingLicense
		{
            get { return licenseNotPresent; }
            set { licenseNotPresent = value; }
		}

        [System.Xml.Serialization.XmlIgnore]
        public bool MissingLicenseError
		{
			// True only when the field exists and holds true; a null field or a Field holding
			// false both read as false.
			get { return (licenseNotPresent != null && licenseNotPresent.Value == true); }
            // Setting false drops the field to null rather than storing false, so no
            // MissingLicense element is written.
            set { if (value) { licenseNotPresent = new Field<bool>(true); } else { licenseNotPresent = null; } }
		}

		/// <summary>
		/// With no sessions the result is false. Otherwise every session must report complete.
		/// Example: three sessions, one still at Completed == MinValue, gives false; the loop still
		/// visits all three.
		/// </summary>
		public bool IsComplete()
		{
			bool complete = true;
			if (sessions.Count == 0)
			{
				return false;
			}
			for (int cx = 0; cx < sessions.Count; cx++)
			{
				complete &= sessions[cx].IsComplete();
			}
			return complete;
		}
		public virtual void AddSession(Session session)
		{
			sessions.Add(session);
		}
		
		/// <summary>
		/// Matches by Name, so the argument need not be the same instance. Only the first match is
		/// removed, and the break is required because going on enumerating the collection after
		/// Remove would throw InvalidOperationException.
		/// </summary>
		public virtual void RemoveSession(Session session)
		{
			foreach (Session item in sessions)
			{
				if (item.Name.Equals(session.Name))
				{
					sessions.Remove(item);
					break;
				}
			}
		}
		
		/// <summary>
		/// Returns the first session whose Content equals the identifier, or null.
		/// </summary>
		public Session Locate(Guid contentIdentifier)
		{
			foreach (Session item in sessions)
			{
				if (item.Content == contentIdentifier)
				{
					return item;
				}
			}
			return null;
		}
	}
}
