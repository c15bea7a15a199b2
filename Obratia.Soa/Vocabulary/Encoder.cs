/*
 * Describes an encoder component that holds a list of containers and a list of filters, plus the
 * Guid of the chosen container. SelectedContainer resolves that Guid against the container list
 * through Equals and writes a choice back as a Guid through Container, so only the Guid is
 * serialized as the selection. Changes to either collection, and property changes of items that
 * arrive through CollectionChanged, are raised again on the encoder as "Containers" or "Filters".
 * EnabledFilters builds a new list on each read.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Obratia.Soa.Vocabulary
{
    /// <summary>
    /// Container for Filter Settings and Container Settings.
    /// </summary>
    [Serializable]
    [ComponentKind("F9811A30-5FA6-4c82-B4B0-159B17A311BC")]
    [XmlRoot("Encoder", Namespace = Constants.Schema.Namespace)]
    public class Encoder : Component
    {
        /// <summary>
        /// Guid.Empty stands for no selection; SelectedContainer returns null unless some
        /// container's Equals accepts this Guid.
        /// </summary>
        private Guid container = Guid.Empty;

        /// <summary>
        /// Container collection.
        /// </summary>
        private ObservableCollection<Container> containers;

        /// <summary>
        /// Filter collection.
        /// </summary>
        private ObservableCollection<Filter> filters;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public Encoder()
        {
            // Assigned through the properties, not the fields, so each new collection gets its
            // CollectionChanged handler attached from the start.
            Containers = new ObservableCollection<Container>();
            Filters = new ObservableCollection<Filter>();
        }

        ///<summary>
        ///Returns the guid for the Container.
        ///</summary>      
        [XmlAttribute("container", Namespace = Constants.Schema.Namespace)]
        public Guid Container
        {
            get
            {
                return container;
            }
            set
            {
                // Setting the same Guid returns early, so no change notification is raised when
                // nothing changes.
                if (container == value)
                {
                    return;
                }
                container = value;
                OnPropertyChanged("Container");
            }
        }

        /// <summary>
        /// Returns the Selected Container.
        /// </summary>
        [XmlIgnore]
        [SoaSelectionAccessor]
        public Container SelectedContainer
        {
            get
            {
                if (containers == null)
                {
                    return null;
                }
                // Linear scan in list order; the first container that matches is returned, and
                // null if none match.
                foreach (Container f in containers)
                {
                    if (f.Equals(container))
                    {
                        return f;
                    }
                }
                return null;
            }
            set
            {
                if (containers == null)
                {
                    // Without a container list nothing can be selected, so the selection is
                    // cleared to Guid.Empty.
                    Container = Guid.Empty;
                    return;
                }

                Guid ident = Guid.Empty;

                // The loop has no break, so if several containers match, the last one's Identifier
                // wins; if none match, ident stays Guid.Empty and the selection is cleared.
                foreach (Container f in containers)
                {
                    if (f.Equals(value))
                    {
                        ident = f.Identifier;
                    }
                }
                // Goes through the Container property, so "Container" is raised only when the
                // stored Guid actually changes.
                Container = ident;
            }
        }

        /// <summary>
        /// Returns the list of Containers.
        /// </summary>
        [XmlElement(ElementName = "Container", Namespace = Constants.Schema.Namespace)]
        [SoaExclusiveCollection]
        public ObservableCollection<Container> Containers
        {
            get
            {
                return containers;
            }
            set
            {

                if (containers == value)
                {
                    return;
                }
                containers = value;

                OnPropertyChanged("Containers");

                if (containers == null)
                {
                    return;
                }
                // Only the newly assigned collection is hooked here; its CollectionChanged events
                // are what feed ContainersCollectionChanged.
                containers.CollectionChanged += ContainersCollectionChanged;
            }
        }

        /// <summary>
        /// Containers collection changed event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ContainersCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("Containers");
            if (e.NewItems != null)
            {
                // Each container added to the list gets ContainerPropertyChanged, so an edit
                // inside it is reported as a change to "Containers".
                foreach (Container n in e.NewItems)
                {
                    n.PropertyChanged += ContainerPropertyChanged;
                }
            }
        }

        /// <summary>
        /// Containers property changed event 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ContainerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged("Containers");
        }

        /// <summary>
        /// Returns the list of enabled Filters.
        /// </summary>
        [XmlIgnore]
        public System.Collections.Generic.List<Filter> EnabledFilters
        {
            get
            {
                // A fresh list on every read, so adding to or removing from it does not change
                // Filters; with no filter collection it is empty, not null.
                var enabledFilters = new System.Collections.Generic.List<Filter>();

                if (filters == null)
                {
                    return enabledFilters;
                }

                foreach (Filter f in filters)
                {
                    // Keeps list order; for example filters with Enabled true, false, true give a
                    // two-item list of the first and third.
                    if (f.Enabled)
                    {
                        enabledFilters.Add(f);
                    }
                }
                return enabledFilters;
            }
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
                // Attached after the notification; a null collection raises "Filters" but is left
                // unhooked.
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
                    // Each filter added to the list gets FilterPropertyChanged, so an edit inside
                    // it is reported as a change to "Filters".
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
