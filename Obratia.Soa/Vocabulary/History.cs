/*
 * An execution history document holding an ordered collection of Operation items and the
 * identifier of the one that is current. AddOperation appends an item and makes it current.
 * GetRelevantOperation finds it by linear search, and GetLastErrorMessage returns that operation's
 * LastError, or an empty string when no operation matches.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace Obratia.Soa.Vocabulary
{
	/// <summary>
	/// State: History of execution.
	/// </summary>
	[Serializable]
    [KnownType(typeof(ObservableCollection<Operation>))]
    [KnownType(typeof(Operation))]
    [System.Xml.Serialization.XmlRoot("History", Namespace = "urn:obratia.net:soa:core")]
    [DataContract(Namespace = "http://Obratia.Vantage.Sdk/2010/07")]
    public class History : Document
	{

		private ObservableCollection<Operation> operations;
		/// <summary>
		/// Stays Guid.Empty until the first AddOperation, then holds the Identifier of the
		/// operation added last, unless Relevant is assigned directly.
		/// </summary>
		private Guid relevant = Guid.Empty;


		/// <summary>
		/// Default Ctor
		/// </summary>
		public History()
		{
			operations = new ObservableCollection<Operation>();
		}

        [System.Xml.Serialization.XmlElement("Operation", Namespace = "urn:obratia.net:soa:core")]
        [DataMember]
        public virtual ObservableCollection<Operation> Operations
		{
			get { return operations; }
			set { operations = value; }
		}

        [System.Xml.Serialization.XmlAttribute("relevant", Namespace = "urn:obratia.net:soa:core")]
        [DataMember]
        public Guid Relevant
		{
			get { return relevant; }
			set { relevant = value; }
		}

		public void AddOperation(Operation operation)
		{
			operations.Add(operation);
			// Set after the add, so the operation just appended becomes the one
			// GetRelevantOperation returns.
			relevant = operation.Identifier;
		}

		public Operation GetRelevantOperation()
		{

			// Returns the first match; null when none matches, such as before any operation has
			// been added.
			foreach (Operation item in operations)
			{
				if (item.Identifier == relevant)
				{
					return item;
				}
			}
			return null;
		}

        public string GetLastErrorMessage()
        {
            Operation op;
            op = GetRelevantOperation();
            if (op == null)
            {
                return string.Empty;
            }
            return op.LastError;
        }
	}

}
