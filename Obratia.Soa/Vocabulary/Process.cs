/*
 * Holds an ordered collection of filters for a process component and turns any change to that
 * collection, or to a filter added to it, into a "Filters" property change on the process. The
 * constructor assigns through the Filters property so the handler is wired from the start, and
 * assigning a new collection hooks that one in turn.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Obratia.Soa.Vocabulary
{
    /// <summary>
    /// Describes a process.
    /// </summary>
    [Serializable]
    [XmlRoot("Process", Namespace = Constants.Schema.Namespace)]
    public class Process : Component
    {
        /// <summary>
        /// Filter collection.
        /// </summary>
        private ObservableCollection<Filter> filters;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public Process()
        {
            // Going through the property rather than the field attaches FiltersCollectionChanged
            // to the initial collection.
            Filters = new ObservableCollection<Filter>();
        }

        /// <summary>
        /// Returns the list of selected Filters.
        /// </summary>
        [XmlElement(ElementName = "Filter", Namespace = Constants.Schema.Namespace)]
        public ObservableCollection<Filter> Filters
        {
            get
            {
                return filters;
            }
            set
            {
                // Assigning the same collection again returns early, so its handler is not
                // attached twice.
                if (filters == value)
                {
                    return;
                }

                filters = value;

                OnPropertyChanged("Filters");

                if (filters == null)
                {
                    return;
                }
                filters.CollectionChanged += FiltersCollectionChanged;
            }
        }

        /// <summary>
        /// Filter collection changed event 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FiltersCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("Filters");
            if (e.NewItems != null)
            {
                foreach (Filter n in e.NewItems)
                {
                    // Each filter arriving through CollectionChanged forwards its own property
                    // changes as "Filters".
                    n.PropertyChanged += FilterPropertyChanged;
                }
            }
        }

        /// <summary>
        /// Filter property changed event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FilterPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged("Filters");
        }
    }
}
