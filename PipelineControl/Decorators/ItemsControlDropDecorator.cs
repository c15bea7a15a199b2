/*
 * Accepts data dragged from any source onto the child ItemsControl and turns it into a new item.
 * While a drag is over the control, a small icon adorner shows whether the data is accepted and an
 * insertion slot adorner tracks the target position. On drop, CanDropDataDelegate decides
 * acceptance and ConvertDataObjectDelegate builds the item for ItemType. The helper then either
 * inserts that item directly or raises DropRequested, depending on AutomaticDropEnabled.
 * DropFinished is queued at background priority both when a drag leaves and after every drop.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Obratia.Soa.Application.Pipeline.Adorners;
using System.Windows.Media;

namespace Obratia.Soa.Application.Pipeline.Decorators
{
	/// <summary>
	/// A decorator type for supporting drop items to items control.  
	/// </summary>
	/// <remarks>
	/// This is mostly intended for adding items to the item source of 
	/// an item control via drag/drop from outside sources, such as from
	/// a list box to a custom canvas.
	/// </remarks>
	public class ItemsControlDropDecorator : ItemsControlDragDropDecorator
	{
		#region Public events

		/// <summary>
		/// Raised from SetupAdorners when a drag enters carrying data that cannot be dropped, and
		/// only while DropEnabled is true.
		/// </summary>
		public static readonly RoutedEvent DropObjectNotSupportedEvent =
			EventManager.RegisterRoutedEvent("DropObjectNotSupported", RoutingStrategy.Bubble,
											 typeof (RoutedEventHandler), typeof (ItemsControlDropDecorator));

		public static readonly RoutedEvent DropFinishedEvent =
			EventManager.RegisterRoutedEvent("DropFinishedEvent", RoutingStrategy.Bubble,
											 typeof (RoutedEventHandler), typeof (ItemsControlDropDecorator));

		public static readonly RoutedEvent DropRequestedEvent = EventManager.RegisterRoutedEvent("DropRequested",
																								 RoutingStrategy.Bubble, 
																								 typeof (DropRequestedEventHandler), 
																								 typeof (ItemsControlDropDecorator));

		public event DropRequestedEventHandler DropRequested
		{
			add { AddHandler(DropRequestedEvent, value); }
			remove { RemoveHandler(DropRequestedEvent, value); }
		}

		public event RoutedEventHandler DropObjectNotSupported
		{
			add { AddHandler(DropObjectNotSupportedEvent, value); }
			remove { RemoveHandler(DropObjectNotSupportedEvent, value); }
		}

		public event RoutedEventHandler DropFinished
		{
			add { AddHandler(DropFinishedEvent, value); }
			remove { RemoveHandler(DropFinishedEvent, value); }
		}

		#endregion

		#region PublicProperties

		/// <summary>
		/// Shares the drag decorator's property, so the default is the same yellow brush.
		/// </summary>
		public static readonly DependencyProperty InsertSlotBrushProperty = ItemsControlDragDecorator.InsertSlotBrushProperty.AddOwner(typeof (ItemsControlDropDecorator));
		
		public Brush InsertSlotBrush { 
			get { return GetValue(InsertSlotBrushProperty) as Brush; }
			set { SetValue(InsertSlotBrushProperty, value); }
		}

		/// <summary>
		/// While this is null, CanDropData returns false and no drop is ever accepted.
		/// </summary>
		public CanDropDataHandler CanDropDataDelegate { get; set; }

		/// <summary>
		/// Receives the data object and ItemType. A null result means nothing is added and the drop
		/// event is left unhandled.
		/// </summary>
		public ConvertDataObjectHandler ConvertDataObjectDelegate { get; set; }

		/// <summary>
		/// Plain CLR property that defaults to false, so by default drops raise DropRequested
		/// instead of editing the list.
		/// </summary>
		public bool AutomaticDropEnabled { get; set; }

		public static readonly DependencyProperty DropEnabledProperty = DependencyProperty.Register("DropEnabled", typeof (bool),
		                                                                                            typeof (ItemsControlDropDecorator),
		                                                                                            new PropertyMetadata(true));
		public bool DropEnabled
		{
			get { return (bool)GetValue(DropEnabledProperty); }
			set { SetValue(DropEnabledProperty, value);}
		}
		#endregion
		
		#region Base Class Overrides

		protected override void UnsubscribeDragDropEvents()
		{
			var itemsControl = Child as ItemsControl;
			if (itemsControl != null)
			{
				itemsControl.PreviewDrop -= OnPreviewDrop;
				itemsControl.PreviewDragEnter -= OnPreviewDragEnter;
				itemsControl.PreviewDragOver -= OnPreviewDragOver;
				itemsControl.PreviewDragLeave -= OnPreviewDragLeave;
			}
		}

		/// <summary>
		/// Only drag target events are hooked, because this decorator never starts a drag itself.
		/// </summary>
		protected override void SubscribeDragDropEvents()
		{
			var itemsControl = Child as ItemsControl;
			if (itemsControl != null)
			{
				itemsControl.PreviewDrop += OnPreviewDrop;
				itemsControl.PreviewDragEnter += OnPreviewDragEnter;
                itemsControl.PreviewDragOver += OnPreviewDragOver;
                itemsControl.PreviewDragLeave += OnPreviewDragLeave;

				itemsControl.AllowDrop = true;
				dragHelper = new ItemsControlDragHelper(itemsControl);
			}
		}
		#endregion

		#region Drag/Drop event handling
		private void OnPreviewDragEnter(object sender, DragEventArgs e)
		{
			SetupAdorners(e);
			UpdateAdorners(e);
		}

		private void OnPreviewDragOver(object sender, DragEventArgs e)
		{
			UpdateAdorners(e);
		}

		/// <summary>
		/// Leaving the control also raises DropFinished, so handlers may see it both on leave and
		/// after a drop in the same drag.
		/// </summary>
		private void OnPreviewDragLeave(object sender, DragEventArgs e)
		{
			CleanupAdorners();
			OnDropFinished();
		}

		/// <summary>
		/// Adorners are removed first so they disappear whatever the outcome. DropFinished is
		/// raised even when the drop was refused.
		/// </summary>
		private void OnPreviewDrop(object sender, DragEventArgs e)
		{
			CleanupAdorners();
			if (DropEnabled && CanDropData(e.Data))
			{
				var newData = ConvertDropData(e.Data);
				if (newData != null)
				{
					AddConvertedDataToItemsControl(newData, e.GetPosition(Child));
					e.Handled = true;
				}
			}
			OnDropFinished();
		}

		private void OnDropObjectNotSupported()
		{
			if (DropEnabled)
			{
				// Queued at background priority so handlers run after the current drag event has
				// returned. The Windows Forms MethodInvoker is used only as a parameterless
				// delegate type.
				Dispatcher.BeginInvoke(new System.Windows.Forms.MethodInvoker(() => RaiseEvent(new RoutedEventArgs(DropObjectNotSupportedEvent))),
									   System.Windows.Threading.DispatcherPriority.Background);
			}
		}

		private void OnDropFinished()
		{
			Dispatcher.BeginInvoke(new System.Windows.Forms.MethodInvoker(() => RaiseEvent(new RoutedEventArgs(DropFinishedEvent))),
								   System.Windows.Threading.DispatcherPriority.Background);
		}

		private bool CanDropData(System.Windows.IDataObject data)
		{
			bool retVal = false;
			if (CanDropDataDelegate != null)
			{
				retVal = CanDropDataDelegate(data);
			}
			return retVal;
		}

		private object ConvertDropData(System.Windows.IDataObject data)
		{
			object retVal = null;
			if (ConvertDataObjectDelegate != null)
			{
				retVal = ConvertDataObjectDelegate(data, ItemType);
			}
			return retVal;
		}
		#endregion

		#region Private Adorner stuff

		/// <summary>
		/// The accept or refuse icon is chosen once, at creation on drag enter, from resources
		/// found by TryFindResource. A missing resource leaves Fill null. The icon is 15 by 15.
		/// </summary>
		private void SetupAdorners(DragEventArgs e)
		{
			// create and display the dragged cursor adorner
			if (cursorAdorner == null)
			{
				cursorAdorner = new DragCursorAdorner(Child, AdornerLayer.GetAdornerLayer(Child));
				bool canDrop = CanDropData(e.Data) && DropEnabled;
                string resourceToLookFor = canDrop ? "DragCopyIcon" : "DropNotAllowedIcon";

				if(!canDrop)
				{
					OnDropObjectNotSupported();
				}

				var objectToUseAsAdorner = TryFindResource(resourceToLookFor) as Brush;
				cursorAdorner.Fill = objectToUseAsAdorner;
				cursorAdorner.AdornerWidth = 15;
				cursorAdorner.AdornerHeight = 15;
			}

			// create and display the insertion slot adorner
			if (insertSlotAdorner == null)
			{
				insertSlotAdorner = dragHelper.MakeInsertSlotAdorner();
				insertSlotAdorner.Fill = InsertSlotBrush; 

				// Unlike the drag decorator, the slot is placed at the pointer right away instead
				// of after a dragged container.
				var pointToTest = e.GetPosition(Child);
				var result = dragHelper.ItemMouseIsOver(pointToTest);
				insertSlotAdorner.ItemToDrawSlotNear = result.Key;
				insertSlotAdorner.SlotPosition = result.Value;
			}
		}

		private void UpdateAdorners(DragEventArgs e)
		{
			// update the position of the cursor adorner
			if (cursorAdorner != null)
			{
				// The icon is positioned relative to the decorator itself, 10 pixels right of and
				// below the pointer. The slot is positioned in Child coordinates.
				var p = e.GetPosition(this);
				p.Offset(10, 10);
				cursorAdorner.Left = p.X;
				cursorAdorner.Top = p.Y;
			}

			if(insertSlotAdorner != null)
			{
				// update the position of the insertion slot adorner
				var testPosition = e.GetPosition(Child);
				var result = dragHelper.ItemMouseIsOver(testPosition);
				insertSlotAdorner.ItemToDrawSlotNear = result.Key;
				insertSlotAdorner.SlotPosition = result.Value;
			}
		}

		private void CleanupAdorners()
		{
			if (cursorAdorner != null)
			{
				cursorAdorner.Dispose();
				cursorAdorner = null;
			}

			if (insertSlotAdorner != null)
			{
				insertSlotAdorner.Dispose();
				insertSlotAdorner = null;
			}
		}

		/// <summary>
		/// When no container exists the neighbor item stays null. InsertNewItem then appends, and
		/// DropRequested carries a null neighbor.
		/// </summary>
		private void AddConvertedDataToItemsControl(object convertedData, Point mousePos)
		{
			var itemsControl = Child as ItemsControl;
			var closestContainerAndPosition = dragHelper.ItemMouseIsOver(mousePos);
			var generator = itemsControl.ItemContainerGenerator;
			object item = null;

			if (closestContainerAndPosition.Key != null)
			{
				item = generator.ItemFromContainer(closestContainerAndPosition.Key);
			}

			if (AutomaticDropEnabled)
			{
				dragHelper.InsertNewItem(convertedData, item, closestContainerAndPosition.Value);
			}
			else
			{
				RaiseEvent(new DropRequestedEventArgs(convertedData, item, closestContainerAndPosition.Value));
			}
		}

		#endregion

		private DragCursorAdorner cursorAdorner;
		private InsertSlotAdorner insertSlotAdorner;
		private ItemsControlDragHelper dragHelper;
	}

	/// <summary>
	/// Routed args for DropRequested. They carry the converted item, the neighboring item (null
	/// when the control has no containers) and whether to place the item before or after it.
	/// </summary>
	public class DropRequestedEventArgs : RoutedEventArgs
	{
		/// <summary>
		/// The item to drop is required and throws when null. The neighbor may be null.
		/// </summary>
		public DropRequestedEventArgs(object itemToDrop, object neighbor, SlotPosition position) : base(ItemsControlDropDecorator.DropRequestedEvent)
		{
			if (itemToDrop == null) throw new ArgumentNullException("itemToDrop");
			ItemToDrop = itemToDrop;
			Neighbor = neighbor;
			Position = position;
		}

		public object ItemToDrop { get; private set; }

		public object Neighbor { get; private set; }

		public SlotPosition Position { get; private set; }
	}
}
