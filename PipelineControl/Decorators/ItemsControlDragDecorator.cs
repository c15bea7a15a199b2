/*
 * Lets the user reorder items of the child ItemsControl by dragging them within it. A left press
 * records the item under the pointer. Moving past the system drag distance starts a WPF drag-drop
 * carrying that item under the ItemType format. While the drag is over the control, a
 * half-transparent ghost and an insertion slot adorner follow the pointer. On drop,
 * ItemsControlDragHelper picks the nearest container and a before/after slot and reorders the
 * backing list itself. If it cannot, a MoveItemRequested event asks handlers to do the move.
 * Per-drag state lives in private fields that EndDrag resets once DoDragDrop returns.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;

using System.Windows.Input;
using System.Windows.Media;
using Obratia.Soa.Application.Pipeline.Adorners;

namespace Obratia.Soa.Application.Pipeline.Decorators
{
	/// <summary>
	/// A decorator that allows moving items in an ItemsControl via drag/drop.  
	/// </summary>
	/// <remarks>
	/// In order to get drag/drop behavior to work, the child of this decorator MUST be an ItemsControl.
	/// </remarks>
	public class ItemsControlDragDecorator : ItemsControlDragDropDecorator
	{
		#region Events

		/// <summary>
		/// Raised after a drop in which the helper changed the collection itself. The args carry
		/// the moved item and the child ItemsControl.
		/// </summary>
		public static readonly RoutedEvent ItemMovedEvent = EventManager.RegisterRoutedEvent("ItemMoved",
		                                                                                     RoutingStrategy.Bubble,
		                                                                                     typeof (ItemMovedEventHandler), typeof (ItemsControlDragDecorator));

		public event ItemMovedEventHandler ItemMoved
		{
			add { AddHandler(ItemMovedEvent, value); }
			remove { RemoveHandler(ItemMovedEvent, value);}
		}

		/// <summary>
		/// Raised instead of ItemMoved when MoveContainer returns false, for instance when
		/// ItemsSource is not an IList. Handlers get the item, the neighbor item and the slot
		/// position, and must do the move themselves.
		/// </summary>
		public static readonly RoutedEvent MoveItemRequestedEvent = EventManager.RegisterRoutedEvent("MoveItemRequested",
																											 RoutingStrategy.Bubble, 
																											 typeof (MoveItemRequestedEventHandler),
																											 typeof (ItemsControlDragDecorator));

		public event MoveItemRequestedEventHandler MoveItemRequested
		{
			add { AddHandler(MoveItemRequestedEvent, value); }
			remove { RemoveHandler(MoveItemRequestedEvent, value); }
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Fill of the insertion slot adorner, defaulting to yellow. It is read only when a new
		/// slot adorner is created at drag enter.
		/// </summary>
		public static readonly DependencyProperty InsertSlotBrushProperty =
			DependencyProperty.Register("InsertSlotBrush", typeof (Brush), typeof (ItemsControlDragDecorator), new PropertyMetadata(Brushes.Yellow));

		public Brush InsertSlotBrush
		{
			get { return GetValue(InsertSlotBrushProperty) as Brush; }
			set { SetValue(InsertSlotBrushProperty, value); }
		}

		/// <summary>
		/// Checked only in OnPreviewMouseMove before a drag starts, so turning it off does not stop
		/// a drag already in progress.
		/// </summary>
		public static readonly DependencyProperty DragEnabledProperty = DependencyProperty.Register("DragEnabled", typeof (bool),
		                                                                                            typeof(ItemsControlDragDecorator), new PropertyMetadata(true));

		public bool DragEnabled
		{
			get { return (bool)GetValue(DragEnabledProperty); }
			set { SetValue(DragEnabledProperty, value); }
		}

		#endregion

		
		#region Base Class Overrides
		
		/// <summary>
		/// Removes exactly the seven handlers SubscribeDragDropEvents adds and drops the helper.
		/// AllowDrop is left as it is.
		/// </summary>
		protected override void UnsubscribeDragDropEvents()
		{
			var itemsControl = Child as ItemsControl;

			if (itemsControl != null)
			{
				itemsControl.PreviewMouseLeftButtonDown -= OnPreviewMouseLeftButtonDown; 
				itemsControl.PreviewMouseMove -= OnPreviewMouseMove;
				itemsControl.PreviewMouseLeftButtonUp -= OnPreviewMouseLeftButtonUp;
				
				itemsControl.PreviewDragEnter -= OnPreviewDragEnter;
				itemsControl.PreviewDragOver -= OnPreviewDragOver;
				itemsControl.PreviewDrop -= OnPreviewDrop;
				itemsControl.PreviewDragLeave -= OnPreviewDragLeave;

				dragHelper = null;
			}
		}

		protected override void SubscribeDragDropEvents()
		{
			var itemsControl = Child as ItemsControl;

			if (itemsControl != null)
			{
				itemsControl.PreviewMouseLeftButtonDown += OnPreviewMouseLeftButtonDown;
				itemsControl.PreviewMouseMove += OnPreviewMouseMove;
				itemsControl.PreviewMouseLeftButtonUp += OnPreviewMouseLeftButtonUp;

				itemsControl.PreviewDragOver += OnPreviewDragOver;
				itemsControl.PreviewDrop += OnPreviewDrop;
				itemsControl.PreviewDragEnter += OnPreviewDragEnter;
				itemsControl.PreviewDragLeave += OnPreviewDragLeave;
				
				// Without AllowDrop the control receives none of the Preview drag events handled
				// below.
				itemsControl.AllowDrop = true;
				dragHelper = new ItemsControlDragHelper(itemsControl);
			}
		}

		#endregion

		#region EventArgs sending 

		protected void OnItemMoved(object itemMoved)
		{
			RaiseEvent(new ItemMovedEventArgs(itemMoved, Child as ItemsControl));
		}

		protected void OnMoveItemRequested(object itemToMove, object neighbor, SlotPosition position)
		{
			RaiseEvent(new MoveItemEventArgs(itemToMove, neighbor, position));
		}
		#endregion

		#region Private Drag/Drop event handling

		/// <summary>
		/// Remembers the first item whose generated container is under the pointer and whose type
		/// fits ItemType. The press position is stored in items control coordinates so later moves
		/// can be measured against it. Containers that are not ContentControls are never chosen.
		/// </summary>
		private void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			var itemsControl = sender as ItemsControl;
			
			if (itemsControl != null)
			{
				Point mousePos = e.GetPosition(itemsControl);
				var generator = itemsControl.ItemContainerGenerator;
				foreach (var item in itemsControl.Items)
				{
					var uiElement = generator.ContainerFromItem(item) as ContentControl;
					// ContainerFromItem returns null for items without a generated container, such
					// as virtualized ones, so such items are skipped.
					if(uiElement != null && uiElement.IsMouseOver
						&& ItemType.IsAssignableFrom(item.GetType()))
					{
						containerBeingDragged = uiElement;
						itemBeingDragged = item;
						initialDragPos = mousePos;
						break;
					}
				}
			}
		}

		/// <summary>
		/// A drag begins only once the pointer has moved at least the system minimum on either
		/// axis. For example, with a 4-pixel horizontal minimum, a press at (10,10) and a move to
		/// (14,11) gives dx = 4 and starts it. DoDragDrop blocks until the drop or cancel, so
		/// EndDrag runs only after OnPreviewDrop has finished.
		/// </summary>
		private void OnPreviewMouseMove(object sender, MouseEventArgs e)
		{
			if (e.LeftButton == MouseButtonState.Pressed
				&& !isDragging)
			{
				var itemsControl = sender as ItemsControl;

				if (itemsControl != null && itemBeingDragged != null)
				{
					var mousePos = e.GetPosition(itemsControl);
					var calcHorizontalDifference = Math.Abs(mousePos.X - initialDragPos.X);
					var calcVerticalDifference = Math.Abs(mousePos.Y - initialDragPos.Y);

					if ( DragEnabled )
					{
						if (calcHorizontalDifference >= SystemParameters.MinimumHorizontalDragDistance || calcVerticalDifference >= SystemParameters.MinimumVerticalDragDistance)
						{
							isDragging = true;
							// The item is stored under the ItemType format so OnPreviewDragEnter
							// can read it back with the same key.
							var ghostToDrag = new DataObject(ItemType, itemBeingDragged);
							DragDrop.DoDragDrop(itemsControl, ghostToDrag, DragDropEffects.Move);
							EndDrag();
						}
					}
				}
			}
		}

		/// <summary>
		/// Clears the state for a press that was released without ever passing the drag threshold.
		/// </summary>
		private void OnPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			if (itemBeingDragged != null)
			{
				EndDrag();
			}
		}

		private void OnPreviewDragEnter(object sender, DragEventArgs e)
		{
			// isDragging limits this handler to drags that this decorator started.
			if (isDragging)
			{
				var itemsControl = sender as ItemsControl;
				var generator = itemsControl.ItemContainerGenerator;
				var draggedData = e.Data.GetData(ItemType);
				// The dragged item's container supplies the ghost's visual and its size.
				var uiElement = generator.ContainerFromItem(draggedData) as UIElement;

				SetupAdorners(uiElement);
				UpdateAdorners(e);
				// mark it as handled so that when we get the drop, we can tell
				// it was handled
				e.Handled = true;
			}
		}

		private void OnPreviewDragOver(object sender, DragEventArgs e)
		{
			if (isDragging)
			{
				UpdateAdorners(e);
			}
		}

		private void OnPreviewDrop(object sender, DragEventArgs e)
		{
			if (isDragging)
			{
				var itemsControl = sender as ItemsControl;
				var generator = itemsControl.ItemContainerGenerator;

				var initialUIElement = generator.ContainerFromItem(itemBeingDragged) as UIElement;

				var mousePosition = e.GetPosition(itemsControl);

				// Key is the target container, or null if none is generated. Value says whether
				// the item goes before or after it.
				var closestContainerAndPosition = dragHelper.ItemMouseIsOver(mousePosition);
				var hasModifiedCollection = dragHelper.MoveContainer(initialUIElement, closestContainerAndPosition.Key, closestContainerAndPosition.Value);

				if (hasModifiedCollection)
				{
					OnItemMoved(itemBeingDragged);
				}
				else
				{
					// The neighbor is passed as an item, not a container, so handlers can work on
					// the data collection directly.
					OnMoveItemRequested(itemBeingDragged, generator.ItemFromContainer(closestContainerAndPosition.Key),
					                    closestContainerAndPosition.Value);
				}
				e.Handled = true;
			}
		}

		/// <summary>
		/// Only the adorners are removed. SetupAdorners recreates them if the drag re-enters,
		/// because it builds each adorner only when its field is null.
		/// </summary>
		private void OnPreviewDragLeave(object sender, DragEventArgs e)
		{
			if (isDragging)
			{
				CleanupAdorners();
				e.Handled = true;
			}
		}

		#endregion

		#region Private Adorner stuff

		/// <summary>
		/// Nulling each field after Dispose is what lets SetupAdorners build fresh adorners on the
		/// next drag enter.
		/// </summary>
		private void CleanupAdorners()
		{
			if (draggedItemAdorner != null)
			{
				draggedItemAdorner.Dispose();
				draggedItemAdorner = null;
			}

			if (insertSlotAdorner != null)
			{
				insertSlotAdorner.Dispose();
				insertSlotAdorner = null;
			}
		}

		/// <summary>
		/// The ghost has the dragged container's rendered size at half opacity. The slot first sits
		/// after that container until UpdateAdorners moves it.
		/// </summary>
		private void SetupAdorners(UIElement containerToDrag)
		{
			// create and display the dragged ghost adorner
			var layer = AdornerLayer.GetAdornerLayer(Child);

			if (draggedItemAdorner == null)
			{
				draggedItemAdorner = new GhostAdorner(containerToDrag, layer)
				{
					Opacity = 0.5,
					AdornerWidth = containerToDrag.RenderSize.Width,
					AdornerHeight = containerToDrag.RenderSize.Height
				};
			}

			// create and display the insertion slot adorner
			if (insertSlotAdorner == null)
			{
				insertSlotAdorner = dragHelper.MakeInsertSlotAdorner();
				insertSlotAdorner.Fill = InsertSlotBrush;
				insertSlotAdorner.ItemToDrawSlotNear = containerToDrag;
				insertSlotAdorner.SlotPosition = SlotPosition.After;
			}
		}

		/// <summary>
		/// The ghost trails the pointer by 10 pixels on each axis, measured from the dragged
		/// container. A pointer at (40,5) relative to it puts the ghost at Left 50, Top 15.
		/// </summary>
		private void UpdateAdorners(DragEventArgs e)
		{
			// update the position of the dragged item adorner
			if (draggedItemAdorner != null)
			{
				var p = e.GetPosition(containerBeingDragged);
				p.Offset(10, 10);
				draggedItemAdorner.Left = p.X;
				draggedItemAdorner.Top = p.Y;
			}

			if (insertSlotAdorner != null)
			{
				// update the position of the insertion slot adorner
				var testPosition = e.GetPosition(Child);
				var closestContainerAndPosition = dragHelper.ItemMouseIsOver(testPosition);

				// Only change the adorner if we need to.  This will prevent flicker as the UIElement
				// we are dragging under the mouse will somtimes cause us to "wander" as the system
				// gets the UIElement under it.
				if (insertSlotAdorner.ItemToDrawSlotNear != closestContainerAndPosition.Key)
				{
					insertSlotAdorner.ItemToDrawSlotNear = closestContainerAndPosition.Key;
				}

				if (insertSlotAdorner.SlotPosition != closestContainerAndPosition.Value)
				{
					insertSlotAdorner.SlotPosition = closestContainerAndPosition.Value;
				}
			}
		}

		#endregion

		#region Clean up drag stuff

		/// <summary>
		/// Runs after every completed or cancelled drag and after a plain click, so the next press
		/// starts with no stale item, container or adorners.
		/// </summary>
		private void EndDrag()
		{
			CleanupAdorners();
			isDragging = false;
			itemBeingDragged = null;
			containerBeingDragged = null;
		}

		#endregion

		/// <summary>
		/// Reference element for placing the ghost adorner in UpdateAdorners.
		/// </summary>
		private UIElement containerBeingDragged;
		private object itemBeingDragged;
		private bool isDragging;
		/// <summary>
		/// Press position in items control coordinates, compared against later moves to detect the
		/// drag threshold.
		/// </summary>
		private Point initialDragPos = new Point();
		private GhostAdorner draggedItemAdorner;
		private InsertSlotAdorner insertSlotAdorner;
		private ItemsControlDragHelper dragHelper;
	}
}
