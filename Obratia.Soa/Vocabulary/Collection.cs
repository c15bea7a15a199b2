/*
 * Keeps a name and an observable list of parameters as serializable members and reports any change
 * to either as a PropertyChanged notification, including items being added to or removed from the
 * list. Both constructors install an empty list through the Parameters setter, so the item-change
 * handler is attached from the start. Lookup by identifier and AddParameter then work on that
 * list.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Obratia.Soa.Vocabulary
{
    /// <summary>
    /// A named unique document holding a list of parameters.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://Obratia.Vantage.Sdk/2010/07")]
    public abstract class Collection : Unique
    {
        private string name;
        private ObservableCollection<Parameter> parameters;

        /// <summary>
        /// Goes through the setter rather than the field so the new list gets its CollectionChanged
        /// handler, which AddParameter's change notice relies on.
        /// </summary>
        public Collection()
        {
            Parameters = new ObservableCollection<Parameter>();
        }

        public Collection(Guid identifier)
            : base(identifier)
        {
            Parameters = new ObservableCollection<Parameter>();
        }

        [DataMember]
        [XmlAttribute("name", Namespace = NamespaceUris.Core)]
        public string Name
        {
            get { return name; }
            set
            {
                // String equality compares by value, so assigning the same name raises no
                // notification and listeners only hear real changes.
                if (name == value)
                {
                    return;
                }
                name = value;
                OnPropertyChanged("Name");
            }
        }

        [DataMember]
        [XmlElement("Parameter", Namespace = NamespaceUris.Core)]
        public ObservableCollection<Parameter> Parameters
        {
            get { return parameters; }
            set
            {
                if (parameters == value)
                {
                    return;
                }
                parameters = value;
                OnPropertyChanged("Parameters");
                // A null list is stored and announced but has no events to subscribe to; the
                // indexer and AddParameter need a non-null list.
                if (parameters == null)
                {
                    return;
                }
                // Adding or removing parameters surfaces as a change of Parameters.
                parameters.CollectionChanged += ParametersCollectionChanged;
            }
        }

        /// <summary>
        /// The first parameter with that identifier, or null.
        /// </summary>
        public Parameter this[Guid identifier]
        {
            get
            {
                // Linear scan in list order, so with duplicate identifiers the earliest parameter
                // wins.
                foreach (Parameter parameter in parameters)
                {
                    if (parameter.Identifier == identifier)
                    {
                        return parameter;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Adds and returns a new parameter of the given value type.
        /// </summary>
        public Parameter AddParameter(Guid identifier, Type type)
        {
            Parameter parameter = new Parameter(identifier, type);
            // Add raises CollectionChanged, which ParametersCollectionChanged reports as a change
            // of Parameters.
            parameters.Add(parameter);
            return parameter;
        }

        private void ParametersCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("Parameters");
        }
    }
}
