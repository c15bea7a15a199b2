using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Obratia.Soa.Application.Pipeline.Decorators;

namespace Obratia.Soa.Application.Pipeline.Controls
{
	/// <summary>
	/// Horizontally scrolling tab panel.
	/// </summary>
	[SlotOrientation(Orientation.Vertical)]
	public class ScrollingTabPanel : Panel, IScrollInfo
	{
		#region Data Members

		private Size viewportSize = new Size(0, 0);
		private Size extentSize = new Size(0, 0);
		private Vector scrollOffsetPercent = new Vector();

		private ScrollViewer scrollOwner;

		#endregion

		#region Public Methods

		/// <summary>
		/// Default ScrollingTabPanel constructor.
		/// </summary>
		public ScrollingTabPanel()
		{
		}

		#endregion

		#region Scrolling Implementation
		
		/// <summary>
		/// Verify that control is in scrolling mode (it has a ScrollOwner)
		/// </summary>
		bool IsScrolling
		{
			get { return (this.scrollOwner!=null); }
		}

		/// <summary>
		/// Framework override -- responds to changes in items used to populate this panel
		/// </summary>
		/// <param name="viewport">Available size.</param>
		/// <returns>Viewport size.</returns>
		///
		protected override Size MeasureOverride(Size viewport)
		{
			// The result starts as the available size and is reduced only where the content is
			// smaller or the constraint is unbounded.
			Size desiredPorportions = viewport;
			Size desiredSize = MeasureChildren(viewport);

			// Toggle horizontal scrolling on if the viewport size is infinite or if our desired display
			// size is ... otherwise, show our children in their desired size
			if(Double.IsInfinity(viewport.Width) || Double.IsNaN(viewport.Width) ||
				desiredPorportions.Width > desiredSize.Width)
			{
				desiredPorportions.Width = desiredSize.Width;
			}

			// Toggle vertical measure off
			if(Double.IsInfinity(viewport.Height) || Double.IsNaN(viewport.Height))
			{
				desiredPorportions.Height = desiredSize.Height;
			}

			// Update viewport/extents now because we're not passed a call to ArrangeOverride
			// if (and only if) our panel is set to auto-size
			UpdateViewportAndExtent(desiredPorportions);

			return desiredPorportions;
		}

		/// <summary>
		/// Arranges our panel's last measured content so that it's in the right scroll position.
		/// </summary>
		/// <param name="finalViewport">Final size for the viewport.</param>
		/// <returns>Size.</returns>
		protected override Size ArrangeOverride(Size finalViewport)
		{
			// The extent measurement inside re-measures every child at infinite size, which
			// overwrites their constrained DesiredSize.
			UpdateViewportAndExtent(finalViewport);
			
			double startX = 0;
			foreach( UIElement child in this.InternalChildren)
			{
				if(child != null)
				{

					double childWidth = child.DesiredSize.Width;
					// Every tab gets the full panel height regardless of its own desired height.
					double childHeight = finalViewport.Height;
					// Each child is shifted left by the current offset. For example, with offset
					// 30 the first tab is placed at x = -30.
					Point childsPosition = new Point(startX - this.HorizontalOffset, 0);
					Rect childRect = new Rect(childsPosition, new Size(childWidth, childHeight));
					child.Arrange(childRect);
					startX += childWidth;
				}
			}

			return finalViewport;
		}

        protected override Geometry GetLayoutClip(Size layoutSlotSize)
        {
            // Returning no clip lets children draw outside the layout slot, for example scrolled
            // tabs that extend past the panel edge.
            return null;
        }
        
		/// <summary>
		/// Helper method to return an element's desired size without applying any defined margins
		/// </summary>
		/// <param name="child">Child element.</param>
		/// <returns>Size without margins.</returns>
		Size GetDesiredSizeWithoutMargins(UIElement child)
		{
			// Margins are subtracted and the result is clamped at 0, so negative margins cannot
			// produce a negative size.
			Thickness margin = (Thickness)child.GetValue(MarginProperty);
			return new Size()
				{
					Width = Math.Max(0, child.DesiredSize.Width - margin.Left - margin.Right), 
					Height = Math.Max(0, child.DesiredSize.Height - margin.Top - margin.Bottom)
				};
		}

		/// <summary>
		/// Measures all items held by this panel; returns total width/height of combined items
		/// </summary>
		/// <param name="viewport">Available size.</param>
		/// <returns>Children size.</returns>
		Size MeasureChildren(Size viewport)
		{
			Size measure = new Size();
			foreach(UIElement child in this.InternalChildren)
			{
				if(child!=null)
				{
					child.Measure(viewport);
					Size childSize = GetDesiredSizeWithoutMargins(child);
					// Widths add up because the tabs sit side by side; height is the tallest
					// child.
					measure.Width += childSize.Width;
					if (measure.Height < childSize.Height)
					{
						measure.Height = childSize.Height;
					}
				}
			}
			return measure;
		}

		/// <summary>
		/// Update scroll information for content of this panel.
		/// </summary>
		/// <param name="newViewport">New viewport.</param>
		void UpdateViewportAndExtent(Size newViewport)
		{
			bool changed = false;

			// Change viewport if it needs to be updated
			if(viewportSize!=newViewport)
			{
				viewportSize = newViewport;
				changed = true;
			}

			// most of our measurements happen as if we have infinite space ... otherwise
			// we can't get to knowing what our max breadth
			Size measuredExtentSize = MeasureChildren(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
			if(extentSize!=measuredExtentSize )
			{
				extentSize = measuredExtentSize;
				changed = true;
			}

			// If something has changed, call our ScrollOwner's InvalidateScrollInfo 
			// (this will cause the scroll bars to reevaluate their enabled/disabled state, etc.)
			if (changed)
			{
				InvalidateScrollInfo();
			}
		}

		/// <summary>
		/// Needed by container scrolling controls to update their layout arrangements.
		/// </summary>
		private void InvalidateScrollInfo()
		{
            if (IsScrolling)
            {
                // Posted at Input priority, so the owner refreshes after the current layout pass
                // rather than during it.
                Dispatcher.BeginInvoke(new System.Windows.Forms.MethodInvoker(delegate { scrollOwner.InvalidateScrollInfo(); }),
                    System.Windows.Threading.DispatcherPriority.Input, null);
            }
		}

		#endregion

		#region IScrollInfo Members
		/// <summary>
		/// Gets or sets whether or not the panel horizontally scrolls.
		/// </summary>
		public bool CanHorizontallyScroll
		{
			// Always reports horizontal scrolling as available; assignments from the ScrollViewer
			// are ignored.
			get{ return true; }
			set{}
		}
		
		/// <summary>
		/// Gets or sets whether or not the panel vertically scrolls.
		/// </summary>
		public bool CanVerticallyScroll 
		{
			get { return false; }
			set{}
		}
		
		/// <summary>
		/// Gets the maximum vertical size calculated by our measurements.
		/// </summary>
		public double ExtentHeight
		{
			get { return extentSize.Height; }
		}
		
		/// <summary>
		/// Gets the maximum horizontal size calculated by our measurements.
		/// </summary>
		public double ExtentWidth
		{
			get { return extentSize.Width; }
		}
        
		/// <summary>
		/// Gets the distance that the panel has scrolled horizontally.
		/// </summary>
		public double HorizontalOffset
		{
			get
			{
				double scrollable = ExtentWidth - ViewportWidth;
                if (scrollable < 0)
                {
                    scrollable = 0;
                }
				// Converts the stored fraction back to pixels using the current range, which is
				// clamped at 0 when the tabs fit.
				return scrollOffsetPercent.X * scrollable;
			}
		}

        public void LineDown()
        {
        }
		
		/// <summary>
		/// Command handler for ScrollLeft
		/// </summary>
		public void LineLeft()
		{
			double scrollAmount = this.HorizontalOffset;
			this.SetHorizontalOffset(scrollAmount - 10);
		}

		/// <summary>
		/// Command handler for ScrollRight
		/// </summary>
		public void LineRight()
		{
			double scrollAmount = this.HorizontalOffset;
			this.SetHorizontalOffset(scrollAmount + 10);
		}

        public void LineUp()
        {
        }

		/// <summary>
		/// Command handler for MakeVisible
		/// </summary>
		public Rect MakeVisible(Visual visual, Rect rectangle)
		{
			rectangle = visual.TransformToAncestor(this).TransformBounds(rectangle);
			
			Rect viewRect = new Rect(0, 0, this.viewportSize.Width, this.viewportSize.Height);

			// Only the horizontal distance is applied, because this panel never scrolls
			// vertically.
			double offsetX = viewRect.Left - rectangle.Left; 
			if(!viewRect.Contains(rectangle))
			{
				this.SetHorizontalOffset(this.HorizontalOffset - offsetX);
			}

			rectangle = new Rect(0, 0, rectangle.Width, rectangle.Height);
			return rectangle;
		}
		
		/// <summary>
		/// Command handler for MouseWheelDown
		/// </summary>
		public void MouseWheelDown()
		{
		}
		
		/// <summary>
		/// Command handler for MouseWheelUp
		/// </summary>
		public void MouseWheelUp()
		{
		}

		/// <summary>
		/// Command handler for MouseWheelLeft
		/// </summary>
		public void MouseWheelLeft()
		{
		}

		/// <summary>
		/// Command handler for MouseWheelRight
		/// </summary>
		public void MouseWheelRight()
		{
		}

		public void PageDown()
		{
		}

		public void PageLeft()
		{
		}

		public void PageRight()
		{
		}

		public void PageUp()
		{
		}
		
		/// <summary>
		/// Gets or sets the ScrollViewer associated with the panel.
		/// </summary>
		public ScrollViewer ScrollOwner
		{
			get { return this.scrollOwner; }
			set { this.scrollOwner = value; }
		}
		
		/// <summary>
		/// Sets the distance the panel is scrolled horizontally.
		/// </summary>
		/// <param name="offset">Scroll offset.</param>
		public void SetHorizontalOffset(double offset)
		{
			// Range uses the stored viewport, for example extent 600 minus viewport 400 gives 200.
			double scrollable = this.ExtentWidth - this.viewportSize.Width;
			if(scrollable<0)
			{
				scrollable = 0;
			}
			if(offset < 0)
			{
				offset = 0;
			}
			else if(offset > scrollable)
			{
				offset = scrollable;
			}

			// The divisor is changed only when the range is exactly 0, where the offset is already
			// clamped to 0.
			if(scrollable == 0)
			{
				scrollable = 1;
			}
			scrollOffsetPercent.X = offset / scrollable;

			if(this.IsScrolling)
			{
				this.InvalidateScrollInfo();
				// ArrangeOverride places children using HorizontalOffset, so the panel must be
				// redrawn at the new position.
				this.InvalidateVisual();
			}
		}

		/// <summary>
		/// Set vertical scroll offset.
		/// </summary>
		/// <param name="offset">Scroll offset.</param>
		public void SetVerticalOffset(double offset)
		{
		}
		
		/// <summary>
		/// Gets the distance the panel is scrolled vertically.
		/// </summary>
		public double VerticalOffset
		{
			get { return 0; }
		}
		
		/// <summary>
		/// Gets the height of the viewport as determined by the size passed to our MeasureOverride method.
		/// </summary>
		public double ViewportHeight
		{
			get{ return this.viewportSize.Height; }
		}
		
		/// <summary>
		/// Gets the width of the viewport as determined by the size passed to our MeasureOverride method.
		/// </summary>
		public double ViewportWidth
		{
			get{ return this.viewportSize.Width; }
		}
		#endregion
	}
}
