using System;
using System.Runtime.Serialization;

namespace Obratia.Soa.Vocabulary
{
	/// <summary>
	/// An instance record indicating a frequently presented entry.
	/// </summary>
	[Serializable]
    [DataContract(Namespace = "http://Obratia.Vantage.Sdk/2010/07")]
	public class Record : Element
	{
		/// <summary>
		/// Entry starts as an empty string rather than null when the default constructor is used.
		/// </summary>
		private string entry = string.Empty;
		private DateTime occurred = DateTime.Now;

		/// <summary>
		/// Default ctor
		/// </summary>
		public Record()
		{
		}

		/// <summary>
		/// Parameterized ctor: Initializes a previously allocated record to contain a specific entry.
		/// </summary>
		public Record(string entry)
		{
			this.entry = entry;
			// Stamped with local time at construction, overwriting the field initializer with the
			// same kind of value.
			occurred = DateTime.Now;
		}

        [System.Xml.Serialization.XmlAttribute("entry", Namespace = "urn:obratia.net:soa:core")]
        [DataMember]
        public string Entry
		{
			get { return entry; }
			set { entry = value; }
		}

        [System.Xml.Serialization.XmlAttribute("occurred", Namespace = "urn:obratia.net:soa:core")]
        [DataMember]
        public DateTime Occurred
		{
			get { return occurred; }
			set { occurred = value; }
		}
	}
}
