/*
 * WPF collection views that can be disposed to detach the view's OnCollectionChanged handler from
 * a source collection that raises change notifications. One wraps any IEnumerable<T> and adds
 * typed SourceCollection and CurrentItem accessors. The other wraps an IList. Both also run
 * Dispose from their finalizers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Data;

namespace Obratia.Soa.Application.Pipeline.Pipeline
{
	public class DisposableCollectionView<T> : CollectionView, IDisposable
	{
		public DisposableCollectionView(IEnumerable<T> enumerable)	: base(enumerable)
        { }

		~DisposableCollectionView()
		{
			this.Dispose();
		}

		public override IEnumerable SourceCollection
		{
			// The constructor only accepts IEnumerable<T>, so the cast returns the same source,
			// typed for callers.
			get { return base.SourceCollection as  IEnumerable<T>; }
		}

		/// <summary>
		/// Casts the base current item to T. A value-type T throws when there is no current item,
		/// because the null from the base cannot be unboxed.
		/// </summary>
		public	T	CurrentItem	{ get { return (T) base.CurrentItem; } }

		#region IDisposable Members
		public void Dispose()
		{
			// Sources that do not raise CollectionChanged have nothing to detach.
			INotifyCollectionChanged collectionChanged = this.SourceCollection as INotifyCollectionChanged;
			if (collectionChanged != null)
				collectionChanged.CollectionChanged -= new NotifyCollectionChangedEventHandler(OnCollectionChanged);
		
			GC.SuppressFinalize(this);
		}
		#endregion // IDisposable Members
	}



    public class DisposableListCollectionView : ListCollectionView, IDisposable
	{
		public DisposableListCollectionView (IList list) : base(list)
        { }

		~DisposableListCollectionView()
		{
			this.Dispose();
		}

		#region IDisposable Members
		public void Dispose()
		{
			INotifyCollectionChanged collectionChanged = this.SourceCollection as INotifyCollectionChanged;
			if (collectionChanged != null)
				collectionChanged.CollectionChanged -= new NotifyCollectionChangedEventHandler(OnCollectionChanged);

			GC.SuppressFinalize(this);
		}
		#endregion // IDisposable Members
	}
}
