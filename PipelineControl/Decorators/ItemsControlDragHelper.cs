/*
 * Holds the geometry and list-editing logic the drag and drop decorators share for one
 * ItemsControl. ItemMouseIsOver maps a pointer position in the control's coordinates to a
 * generated item container and a before/after slot. The slot is decided by which half of that
 * container the pointer is in. MakeInsertSlotAdorner picks a slot line orientation that runs
 * across the items panel's stacking direction. On drop, MoveContainer and InsertNewItem edit
 * ItemsSource when it is an IList, or otherwise the control's own Items collection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;

using Obratia.Soa.Application.Pipeline.Adorners;

namespace Obratia.Soa.Application.Pipeline.Decorators
{
	/// <summary>
	/// This class encapsulates the hit testing, insert slot and reordering
	/// logic shared by the items control drag and drop decorators.
	/// </summary>
	public class ItemsControlDragHelper
	{
		public ItemsControlDragHelper(ItemsControl itemsControl)
		{
			if (itemsControl == null) throw new ArgumentNullException("itemsControl");
			this.itemsControl = itemsControl;
		}

		/// <summary>
		/// Slot orientation comes from the items panel. A vertical stack gets a horizontal line
		/// between its items, and a horizontal stack gets a vertical one.
		/// </summary>
		public InsertSlotAdorner MakeInsertSlotAdorner()
		{
			InsertSlotAdorner adorner = null;

			Orientation orientation = DetermineSlotOrientation();
			var layer = AdornerLayer.GetAdornerLayer(itemsControl);

			if (orientation == Orientation.Horizontal)
			{
				adorner = new HorizontalInsertSlotAdorner(itemsControl);
			}
			else
			{
				adorner = new VerticalInsertSlotAdorner(itemsControl);
			}
		
			return adorner;
		}

		/// <summary>
		/// Returns the container that the position given by mousePos is over
		/// </summary>
		public KeyValuePair<UIElement, SlotPosition> ItemMouseIsOver(Point mousePos)
		{
			UIElement closestUIElement = FindContainerMouseIsOver(mousePos);
			if (closestUIElement == null)
			{
				closestUIElement = FindNearestContainer(mousePos);
			}
			SlotPosition slotPosition = SlotPosition.Before;

			if (closestUIElement != null)
			{
				slotPosition = DetermineSlotPosition(closestUIElement, mousePos);
			}

			return new KeyValuePair<UIElement, SlotPosition>(closestUIElement, slotPosition);
		}

		/// <summary>
		/// Returns false without changes when both containers are the same or no modifiable list is
		/// found. The item is removed before reinserting, so the neighbor's index is taken from the
		/// shortened list. In [A,B,C], moving A after C gives [B,C] first, then index 1 + 1 = 2,
		/// which equals Count, so A is appended to give [B,C,A].
		/// </summary>
		public bool MoveContainer(UIElement toMove, UIElement nextTo, SlotPosition position)
		{
			bool collectionModified = false;

			if (toMove != nextTo)
			{
				var collectionToModify = GetCollectionToModify();

				if (collectionToModify != null)
				{
					var generator = itemsControl.ItemContainerGenerator;
					UIElement uiElementToMove = toMove;
					UIElement uiElementToMoveNextTo = nextTo;

					object moveItem = generator.ItemFromContainer(uiElementToMove);
					object nextTo2 = generator.ItemFromContainer(uiElementToMoveNextTo);

					collectionToModify.Remove(moveItem);

					InsertNewItem(moveItem, nextTo2, position);

					collectionModified = true;
				}
			}
			return collectionModified;
		}

		/// <summary>
		/// This causes an item to be inserted into the 
		/// collection given with this list.
		/// </summary>
		public void InsertNewItem(object itemToInsert, object insertionNeighbor, SlotPosition position)
		{
			var collectionToModify = GetCollectionToModify();

			if (itemToInsert != null
				&& !collectionToModify.Contains(itemToInsert))
			{
				int insertIndex = CalculateInsertIndex(insertionNeighbor, position);

				if (insertIndex != -1)
				{
					collectionToModify.Insert(insertIndex, itemToInsert);
				}
				else
				{
					// go at end
					collectionToModify.Add(itemToInsert);
				}
			}
		}

		#region Private Utility Methods 

		/// <summary>
		/// A null neighbor gives -1, which means append. With [A,B,C] and neighbor B, Before gives
		/// 1 and After gives 2. An index equal to Count is turned into -1 so that Add is used
		/// instead of Insert.
		/// </summary>
		private int CalculateInsertIndex(object insertionNeighbor, SlotPosition position)
		{
			var collectionToModify = GetCollectionToModify();
			// ok, here, determine what position we need to insert
			// the item now.
			int insertIndex = -1;
			if (insertionNeighbor != null)
			{
				insertIndex = collectionToModify.IndexOf(insertionNeighbor);
				if(position == SlotPosition.After)
				{
					insertIndex++;
				}

				if (insertIndex >= collectionToModify.Count)
				{
					insertIndex = -1;
				}
			}
			return insertIndex;
		}

		/// <summary>
		/// Returns null when ItemsSource is set but is not an IList. MoveContainer treats that null
		/// as "cannot modify".
		/// </summary>
		private IList GetCollectionToModify()
		{
			IList collectionToModify = null;
			if (itemsControl.ItemsSource != null)
			{
				collectionToModify = itemsControl.ItemsSource as IList;
			}
			else
			{
				collectionToModify = itemsControl.Items;
			}
			return collectionToModify;
		}

		/// <summary>
		/// Instantiates the ItemsPanel template on every call just to inspect the panel type. A
		/// TabPanel always gets Vertical. Other panels can declare an orientation with the
		/// SlotOrientation attribute, and panels without one default to Horizontal.
		/// </summary>
		private Orientation DetermineSlotOrientation()
		{
			Orientation orientation = Orientation.Horizontal;
			var itemsPanel = itemsControl.ItemsPanel.LoadContent() as Panel;
			if (itemsPanel is StackPanel)
			{
				orientation = ((itemsPanel as StackPanel).Orientation == Orientation.Vertical)
				              	? Orientation.Horizontal
				              	: Orientation.Vertical;
			}
			else if (itemsPanel is VirtualizingStackPanel)
			{
				orientation = ((itemsPanel as VirtualizingStackPanel).Orientation == Orientation.Vertical)
				              	? Orientation.Horizontal
				              	: Orientation.Vertical;
			}
			else if (itemsPanel is WrapPanel)
			{
				orientation = ((itemsPanel as WrapPanel).Orientation == Orientation.Vertical)
				              	? Orientation.Horizontal
				              	: Orientation.Vertical;
			}
			else if (itemsPanel is TabPanel)
			{
				orientation = Orientation.Vertical;
			}
			else
			{
				// try to look for the custom attribute
				var attributes = itemsPanel.GetType().GetCustomAttributes(typeof (SlotOrientation), true);
				if (attributes.Length > 0)
				{
					var so = attributes[0] as SlotOrientation;
					if (so != null)
					{
						orientation = so.Orientation;
					}
				}
			}
			return orientation;
		}

		/// <summary>
		/// Each container's bounds are its top-left corner translated into items control
		/// coordinates plus its RenderSize. The first container in item order that contains the
		/// point wins. Null items and items without a generated container are skipped.
		/// </summary>
		private UIElement FindContainerMouseIsOver(Point mousePos)
		{
			UIElement retVal = null;
			var generator = itemsControl.ItemContainerGenerator;
			foreach (var item in itemsControl.Items)
			{
				if (item != null)
				{
					var uiContainer = generator.ContainerFromItem(item) as UIElement;
					if (uiContainer == null) continue;
					var itemRectangle = new Rect(
						uiContainer.TranslatePoint(new Point(), itemsControl), uiContainer.RenderSize);
					if (itemRectangle.Contains(mousePos))
					{
						retVal = uiContainer;
						break;
					}
				}
			}
			return retVal;
		}

		/// <summary>
		/// Compares the distances from the pointer to each container's center, seeded with the
		/// first generated container. With centers (50,10) and (50,30) and the pointer at (50,25),
		/// the distances are 15 and 5, so the second container wins. Ties keep the earlier
		/// container because the comparison is strict.
		/// </summary>
		private UIElement FindNearestContainer(Point mousePos)
		{
			UIElement retVal = null;
			var pointFound = new Point();
			var generator = itemsControl.ItemContainerGenerator;
			foreach (var item in itemsControl.Items)
			{
				if (item != null)
				{
					var uiContainer = generator.ContainerFromItem(item) as UIElement;
					if (uiContainer == null) continue;
					if (retVal == null)
					{
						retVal = uiContainer;
						pointFound = retVal.TranslatePoint(new Point(), itemsControl);
						var size = retVal.RenderSize;
						pointFound.Offset(size.Width / 2, retVal.RenderSize.Height / 2);
					}
					var testPoint = uiContainer.TranslatePoint(new Point(), itemsControl);
					var size1 = uiContainer.RenderSize; testPoint.Offset(size1.Width / 2, uiContainer.RenderSize.Height / 2);
					var point1 = Point.Subtract(mousePos, testPoint);
					var point2 = Point.Subtract(mousePos, pointFound);
					if (Math.Abs(point1.Length) < Math.Abs(point2.Length))
					{
						retVal = uiContainer;
						pointFound = testPoint;
					}
				}
			}
			return retVal;
		}

		/// <summary>
		/// Splits the container at its center. For a horizontal slot the Y values are compared,
		/// otherwise the X values. For a container 20 high with its top at 20, the center is at y =
		/// 30: a pointer at y = 30 gives After and y = 29 gives Before.
		/// </summary>
		private SlotPosition DetermineSlotPosition(UIElement container, Point mousePos)
		{
			Point linePos = container.TranslatePoint(new Point(), itemsControl);
			Size renderSize = container.RenderSize;
			linePos.Offset(renderSize.Width / 2, container.RenderSize.Height / 2);

			Orientation orientation = DetermineSlotOrientation();
			SlotPosition position = SlotPosition.Before;
			if (orientation == Orientation.Horizontal)
			{
				if (mousePos.Y >= linePos.Y)
				{
					position = SlotPosition.After;
				}
			}
			else if (mousePos.X >= linePos.X)
			{
				position = SlotPosition.After;
			}
			return position;
		}

		#endregion
		
		private ItemsControl itemsControl;
	}
}
