/*
 * A CollectionView that can be detached from its source. Dispose unhooks the view's change handler
 * from a source that raises collection-change notifications, and the finalizer does the same if
 * Dispose was never called.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Data;

namespace Obratia.Soa.Application.Pipeline.Plugins.ViewModel
{
	public class DisposableCollectionView:CollectionView,IDisposable
	{
		public DisposableCollectionView(IEnumerable enumerable)
			:base(enumerable)
		{

		}

		~DisposableCollectionView()
		{
			this.Dispose();
		}

		public void Dispose()
		{
			// For a source without change notifications, such as a LINQ query, only finalization
			// is suppressed.
			INotifyCollectionChanged notifyCollectionChanged = SourceCollection as INotifyCollectionChanged;
			if (notifyCollectionChanged != null)
			{
				notifyCollectionChanged.CollectionChanged -= new NotifyCollectionChangedEventHandler(this.OnCollectionChanged);
			}

			System.GC.SuppressFinalize(this);
		}
	}
}
