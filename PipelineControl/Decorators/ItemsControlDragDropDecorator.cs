using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Obratia.Soa.Application.Pipeline.Adorners;

namespace Obratia.Soa.Application.Pipeline.Decorators
{
	/// <summary>
	/// Arguments for when an item is dropped inside an ItemsControl with drag&drop enabled
	/// </summary>
	public class ItemMovedEventArgs : RoutedEventArgs
	{
		/// <summary>
		/// Indicates the item that was dropped inside the ItemsControl
		/// </summary>
		/// <remarks>This value is set inside an ItemMovedEvent</remarks>
		public object ItemMoved { get; private set; }

		/// <summary>
		/// The ItemsControl where this item was dropped.
		/// </summary>
		/// <remarks>This value is set inside an ItemMovedEvent</remarks>
		public ItemsControl ItemsControl { get; private set; }

		/// <summary>
		/// Creates a new instance of ItemMovedEventArgs
		/// </summary>
		/// <param name="itemMoved">The item that was moved, not necesarily an element from ItemsControl<see cref="ItemMoved"/></param>
		/// <param name="itemsControl">The ItemsControl involved</param>
		public ItemMovedEventArgs(object itemMoved, ItemsControl itemsControl)
			: base(ItemsControlDragDecorator.ItemMovedEvent)
		{
			ItemMoved = itemMoved;
			ItemsControl = itemsControl;
		}
	}

	/// <summary>
	/// Arguments for when an item dropped inside an ItemsControl is requested to be moved
	/// </summary>
	public class MoveItemEventArgs : RoutedEventArgs
	{

		/// <summary>
		/// The item that will be moved
		/// </summary>
		public object Item { get; private set; }

		/// <summary>
		/// Neighbor to use as a threshold for an insertion operation
		/// </summary>
		public object Neighbor { get; private set; }

		/// <summary>
		/// Position of the inserted item relative to its neighbor
		/// </summary>
		public SlotPosition Position { get; private set; }

		/// <summary>
		/// Creates a new instance of MoveItemEventArgs
		/// </summary>
		/// <param name="itemToMove">Item to move around</param>
		/// <param name="neighbor">Neighbor to use as a threshold</param>
		/// <param name="position">Position of item relative to its neighbor</param>
		public MoveItemEventArgs(object itemToMove, object neighbor, SlotPosition position) : 
			base(ItemsControlDragDecorator.MoveItemRequestedEvent)
		{
			if (itemToMove == null) throw new ArgumentNullException("itemToMove");

			Item = itemToMove;
			Neighbor = neighbor;
			Position = position;
		}

	}

	/// <summary>
	/// Base class to create decorators that allow nesting another decorator in its content
	/// and save a bit of typing by defining the Child property
	/// </summary>
	public abstract class NestableDecorator : Decorator
	{
		/// <summary>
		/// Gets or sets the single child element in this <see cref="NestableDecorator"/><typeparam name="TDecorator"></typeparam> object.
		/// </summary>
		/// <value>The single child element in this <see cref="NestableDecorator"/><typeparam name="TDecorator"></typeparam> object.</value>
		/// <remarks>Returns the first non-Decorator child it encounters, 
		/// otherwise if it can't find one returns child of first decorator.</remarks>
		public override UIElement Child
		{
			get
			{
				// Unwraps only one level: a nested decorator's own Child getter unwraps its
				// content in turn.
				var child = base.Child;

				if (child is NestableDecorator)
				{
					var inner = child as NestableDecorator;
					child = inner.Child;
				}

				return child;
			}
			set
			{
				base.Child = value;
			}
		}
	}

	/// <summary>
	/// Utility class to allow for matching item sources to item types
	/// </summary>
	public abstract class ItemsControlDragDropDecorator : NestableDecorator
	{
		/// <summary>
		/// Need to override the Child to ensure only the proper objects can be
		/// nested inside. Also will be used to subscribe to the proper events
		/// </summary>
		public override UIElement Child
		{
			get
			{
				return base.Child;

			}
			set
			{
				// Only an ItemsControl or another nestable decorator may be placed inside, so the
				// drag and drop handlers always find an ItemsControl at the end of the chain.
				if (!(value is NestableDecorator || value is ItemsControl))
					throw new InvalidOperationException(string.Format("Child must be of type {0}, or {1}", typeof(NestableDecorator), typeof(ItemsControl)));

				// Reassigning the same child does nothing, which avoids subscribing to its events
				// twice.
				if (base.Child != value)
				{
					// Unsubscribe runs while the old child is still set, so handlers are removed
					// from the element they were attached to.
					UnsubscribeDragDropEvents();
					base.Child = value;
					SubscribeDragDropEvents();
				}
			}
		}

		/// <summary>
		/// Base class to create a decorator object whose children are of a specific type
		/// </summary>
		public ItemsControlDragDropDecorator()
		{
			// Subscription is repeated on load because the child can be assigned before the
			// template or nested decorators are ready.
			Loaded += OnDecoratorLoaded;
		}

		/// <summary>
		/// Must implement to subscribe to proper events
		/// based on the current child. This is called up
		/// after a new child has been assigned
		/// </summary>
		protected abstract void SubscribeDragDropEvents();

		/// <summary>
		/// Must implement to unsubscribe from proper events based
		/// on the current child. This is called when the 
		/// decorator is ready to accepted a new child
		/// </summary>
		protected abstract void UnsubscribeDragDropEvents();

		/// <summary>
		/// Type this decorator must be its child
		/// </summary>
		private Type itemType = typeof(object);
		public Type ItemType
		{
			get { return itemType; }
			set
			{
				// A null assignment is ignored, so ItemType is never null and defaults to object.
				if (itemType != value && value != null)
				{
					itemType = value;
				}
			}
		}

		private void OnDecoratorLoaded(object sender, RoutedEventArgs e)
		{
			// Detached at once so a second Loaded, for example after re-parenting, does not
			// subscribe again.
			Loaded -= OnDecoratorLoaded;

			var child = Child;
			if (child != null)
			{
				// Unsubscribing first keeps handlers from being attached twice when the Child
				// setter already subscribed.
				UnsubscribeDragDropEvents();
				SubscribeDragDropEvents();
			}
		}


	}
}
