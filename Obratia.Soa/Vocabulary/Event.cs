/*
 * Holds the progress of one event: a unit kind, a name, current and total counts, a state, start
 * and completion times and a detail text. Each of these is both an XML attribute and a data
 * contract member. Percentage is worked out from Current and Total and is left out of XML.
 * IsComplete decides completion only by whether Completed has moved off DateTime.MinValue, so a
 * new event reads as incomplete until something assigns Completed.
 */
using System;
using System.Runtime.Serialization;

namespace Obratia.Soa.Vocabulary
{
	/// <summary>
	/// Instance representing an evnt as it transpires
	/// </summary>
	[Serializable]
    [DataContract(Namespace = "http://Obratia.Vantage.Sdk/2010/07")]
    [KnownType(typeof(UnitType))]
    [KnownType(typeof(TaskState))]
    public class Event : Unique
	{

		private UnitType unit;
		private string name;
		private long current;
		private long total;
		private TaskState state;
		/// <summary>
		/// Defaults to the moment the default constructor runs; the parameterized constructor
		/// replaces it with the caller's value.
		/// </summary>
		private DateTime started = DateTime.Now;
		/// <summary>
		/// DateTime.MinValue is the "not completed" mark that IsComplete tests, so assigning
		/// MinValue again makes the event incomplete.
		/// </summary>
		private DateTime completed = DateTime.MinValue;
		private string detail;

		/// <summary>
		/// Default Ctor
		/// </summary>
		public Event()
		{
		}
		/// <summary>
		/// Parameterized constructor: initializes an event
		/// </summary>
		public Event(string name, DateTime started, UnitType unit)
		{
			this.name = name;
			this.started = started;
			this.unit = unit;
		}

        [System.Xml.Serialization.XmlAttribute("unit", Namespace = "urn:obratia.net:soa:core")]
        [DataMember]
		public UnitType Unit
		{
			get { return unit; }
			set { unit = value; }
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

        [System.Xml.Serialization.XmlAttribute("current", Namespace = "urn:obratia.net:soa:core")]
        [DataMember]
        public long Current
		{
			get { return current; }
			set { current = value; }
		}

        [System.Xml.Serialization.XmlAttribute("total", Namespace = "urn:obratia.net:soa:core")]
        [DataMember]
        public long Total
		{
			get { return total; }
			set { total = value; }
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

        /// <summary>
        /// The whole-number percentage of Current over Total, cut toward zero. The product is taken
        /// in long before the cast, and a Total of 0 returns 0 instead of dividing. Example:
        /// Current 37 and Total 200 give 3700 / 200 = 18.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public int Percentage
		{
			get
			{
				if (Total == 0)
				{
					return 0;
				}
				long pc = Current;
				return (int)((pc * 100) / Total);
			}
		}

		/// <summary>
		/// Reads only Completed; State, Current and Total play no part.
		/// </summary>
		public bool IsComplete()
		{
			if (Completed == DateTime.MinValue)
			{
				return false;
			}
			return true;
		}
	}
}
