using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Runtime.Serialization;

namespace Obratia.Soa.Vocabulary
{
    /// <summary>
    /// Represents a list of unique objects.
    /// </summary>
    /// <typeparam name="T">Objects must implement IUnique</typeparam>
    [System.Serializable]
    [KnownType(typeof(Unique))]
    [CollectionDataContract(Namespace = "http://Obratia.Vantage.Sdk/2010/07")]
    public class UniqueList<T> : ObservableCollection<T> where T : Unique
    {
        /// <summary>
        /// Creates a new instance.
        /// </summary>
        public UniqueList()
        {                      
        }

        /// <summary>
        /// Retrieves an item by its unique value.
        /// </summary>
        public T this[System.Guid identifier] 
        {
            get
            {
                // This is a linear scan that returns the first item with that identifier, or null.
                foreach (T t in this)
                {
                    if (t.Identifier == identifier)
                    {
                        return t;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Adds an item to this list.
        /// </summary>
        public new void Add(T item)
        {
            if (item == null)
            {
                throw new System.NullReferenceException("This list does not allow null items.");
            }
            
            // Duplicates are judged by the item's Equals override through Contains, not by
            // scanning identifiers here.
            if (Contains(item))
            {
                throw new DuplicateEntryException(
                    "This list already contains an item with the same unique identifier.");               
            }

            base.Add(item);
        }


        /// <summary>
        /// Adds an item to the list, replaces if it already exists.
        /// </summary>
        /// <param name="item"></param>
        public void AddReplaceIfDuplicate(T item)
        {
            if (item == null)
            {
                throw new System.NullReferenceException("This list does not allow null items.");
            }

            if (Contains(item))
            {
                // The existing item is removed and the new one appended, so a replaced item moves
                // to the end of the list.
                T existing = this[item.Identifier];
                Remove(existing);
            }

            base.Add(item);
        }

        /// <summary>
        /// Adds a range of items to the list.
        /// </summary>
        /// <param name="collection"></param>
        public void AddRange(IEnumerable<T> collection)
        {           
            // Null entries are skipped and duplicates are silently dropped. A null collection
            // throws.
            foreach (T t in collection)
            {
                try
                {
                    if (t != null)
                    {
                        Add(t);
                    }
                }
                catch (DuplicateEntryException)
                {
                }
            }
        }

        /// <summary>
        /// Adds a range of items to the list, replaces if necessary.
        /// </summary>
        /// <param name="collection"></param>
        public void AddRangeReplaceIfNecessary(IEnumerable<T> collection)
        {
            foreach (T t in collection)
            {
                // Null entries are skipped. Duplicates replace existing items and are moved to the
                // end.
                if(t != null)
                {
                    AddReplaceIfDuplicate(t);
                }
            }
        }

        /// <summary>
        /// Reset the list.
        /// </summary>
        public void Reset()
        {
            // This raises Reset without changing the contents, so bound listeners reload the whole
            // list.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
