/*
 * Lets collection and property-change listeners run through a dispatcher chosen when they
 * subscribe, so a collection changed from a worker thread can notify listeners bound to another
 * thread. DispatchEvent keeps a locked list that pairs each handler with a dispatcher. Both
 * collection classes route subscriptions to their CollectionChanged and PropertyChanged events
 * into DispatchEvent instances. Their On... overrides then fire those instances instead of the
 * base events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Threading;

namespace WPFExtensions.Collections.ObjectModel
{
    public class DispatchEvent
    {
        #region RecordData
        private List< DispatchHandler > handlers = new List<DispatchHandler> ();
        #endregion RecordData

        #region Methods
        public void Add(Delegate handler)
        {
            // Without an explicit dispatcher, the handler is bound to the subscribing thread's
            // Dispatcher.CurrentDispatcher, which WPF creates for that thread if it has none.
            Add(handler, Dispatcher.CurrentDispatcher);
        }
        public void Add(Delegate handler, Dispatcher dispatcher)
        {
            lock (handlers)
                handlers.Add(new DispatchHandler(handler, dispatcher));
        }
        public void Remove(Delegate handler)
        {
            lock (handlers)
            {
                // Only the first matching entry is removed and disposed, so a delegate added twice
                // must be removed twice.
                DispatchHandler target = handlers.Where(h => h.DelegateEquals(handler)).FirstOrDefault();
                if(target != null)
                {
                    handlers.Remove(target);
                    target.Dispose();
                }
            }
        }
        public void Fire(object sender, EventArgs args)
        {
            DispatchHandler[] snapshot;
            lock (handlers)
            {
                // Entries that report IsDisposable are pruned under the lock before every fire.
                foreach (var disposable in handlers.Where(h => h.IsDisposable).ToArray())
                {
                    handlers.Remove(disposable);
                    disposable.Dispose();
                }
                // The snapshot is taken under the lock and invoked outside it, so handlers can
                // subscribe or unsubscribe during a fire without changing the list being walked.
                snapshot = handlers.ToArray();
            }
            foreach (var handler in snapshot)
                handler.Invoke(sender, new object[] {args});
        }
        #endregion Methods
    }

    public class ReadOnlyDispatchedObservableCollection<T> : ReadOnlyObservableCollection<T>
    {
        #region RecordData
        private DispatchEvent collectionChanged = new DispatchEvent();
        private DispatchEvent propertyChanged = new DispatchEvent();
        #endregion RecordData

        #region ControlFunction
        public ReadOnlyDispatchedObservableCollection(ObservableCollection<T> collection) : base(collection)
        { }
        #endregion ControlFunction

        #region EventManager
        /// <summary>
        /// Overriding add and remove sends subscribers into the DispatchEvent, so the base class's
        /// own event has no subscribers of its own.
        /// </summary>
        protected override event NotifyCollectionChangedEventHandler CollectionChanged
        {
            add { collectionChanged.Add(value); }
            remove { collectionChanged.Remove(value); }
        }
        protected override event PropertyChangedEventHandler PropertyChanged
        {
            add { propertyChanged.Add(value); }
            remove { propertyChanged.Remove(value); }
        }
        #endregion EventManager

        #region Methods
        /// <summary>
        /// When the base class raises a change it calls these overrides, which forward to the
        /// dispatched lists.
        /// </summary>
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs args)
        {
            collectionChanged.Fire(this, args);
        }
        protected override void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            propertyChanged.Fire(this, args);
        }
        #endregion Methods
    }

    /// <summary>
    /// An ObservableCollection whose listeners are called through the dispatcher of the thread
    /// that subscribed, so it can be filled from a worker thread.
    /// </summary>
    public class DispatchedObservableCollection<T> : ObservableCollection<T>
    {
        #region RecordData
        private DispatchEvent collectionChanged = new DispatchEvent();
        private DispatchEvent propertyChanged = new DispatchEvent();
        #endregion RecordData

        #region EventManager
        /// <summary>
        /// Unlike the read-only wrapper, this collection exposes CollectionChanged publicly, so
        /// external subscribers also get dispatched delivery.
        /// </summary>
        public override event NotifyCollectionChangedEventHandler CollectionChanged
        {
            add { collectionChanged.Add(value); }
            remove { collectionChanged.Remove(value); }
        }
        protected override event PropertyChangedEventHandler PropertyChanged
        {
            add { propertyChanged.Add(value); }
            remove { propertyChanged.Remove(value); }
        }
        #endregion EventManager

        #region Methods
        /// <summary>
        /// Items are added one at a time, so each item raises its own collection and property
        /// notifications; an empty sequence raises none.
        /// </summary>
        public void AddRange(IEnumerable<T> items)
        {
            foreach (T item in items)
                Add(item);
        }
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs args)
        {
            collectionChanged.Fire(this, args);
        }
        protected override void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            propertyChanged.Fire(this, args);
        }
        #endregion Methods
    }
}
