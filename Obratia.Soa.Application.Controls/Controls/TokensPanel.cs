/*
 * Lays out TokenBoxItem children in one horizontal row at their desired widths and makes that row
 * horizontally scrollable through IScrollInfo. MeasureOverride sums child widths and takes the
 * tallest height; ArrangeOverride places each child after the previous one, shifted left by the
 * horizontal offset, and stretches a trailing Literal item over the leftover width. Both passes
 * report extent and viewport to one shared ScrollInfo, to which most IScrollInfo members forward.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Markup;
using Obratia.Soa.Vocabulary.Tokens;
using Obratia.Soa.Application.Pipeline.Controls;

namespace Obratia.Soa.Application.Controls
{
  public class TokensPanel : Panel, IScrollInfo
  {
    /// <summary>
    /// Source of every offset, extent and viewport value this panel reports; built around this
    /// panel in the constructor.
    /// </summary>
    private readonly ScrollInfo scrollInfo;

    public TokensPanel()
    {
      this.scrollInfo = new ScrollInfo(this);
    }

    #region Dependency properties
    public double BaseLineWidth
    {
      get { return (double)GetValue(BaseLineWidthProperty); }
      set { SetValue(BaseLineWidthProperty, value); }
    }
    /// <summary>
    /// Minimum width, default 20, given to a trailing Literal item in ArrangeOverride;
    /// AffectsArrange means changing it re-runs arrange but not measure.
    /// </summary>
    public static readonly DependencyProperty BaseLineWidthProperty =
    DependencyProperty.Register("BaseLineWidth", typeof(double), typeof(TokensPanel),
    new FrameworkPropertyMetadata(20.0, FrameworkPropertyMetadataOptions.AffectsArrange));
    #endregion

    #region Overrides
    /// <summary>
    /// Returns summed child widths and the largest child height: children 50 and 70 wide, 20 and 24
    /// high give 120 by 24.
    /// </summary>
    protected override Size MeasureOverride(Size viewport)
    {
      Size size = new Size();
      Size availableSize = viewport;

      // Infinite width if scrolling
      if (this.scrollInfo.IsScrolling && this.scrollInfo.CanHorizontallyScroll)
        availableSize.Width = double.PositiveInfinity;

      // measure children
      for (int i = 0, max = InternalChildren.Count; i < max; ++i)
      {
        // Children that are not TokenBoxItem are neither measured nor counted, and ArrangeOverride
        // skips them too.
        var child = InternalChildren[i] as TokenBoxItem;

        if (null != child)
        {
          child.Measure(availableSize);
          size.Width = size.Width + child.DesiredSize.Width;
          size.Height = Math.Max(size.Height, child.DesiredSize.Height);
        }
      }

      // value return
      if (scrollInfo.IsScrolling)
      {
        // bind width and height to viewport
        size.Width = Math.Min(size.Width, viewport.Width);
        size.Height = Math.Min(size.Height, viewport.Height);
        // Extent here is the already clamped size, so it never exceeds the viewport;
        // ArrangeOverride later reports the full unclamped width.
        scrollInfo.UpdateExtent(size);
        scrollInfo.UpdateViewport(viewport);
      }
      return size;
    }

    protected override Size ArrangeOverride(Size finalViewport)
    {
      Size extent = new Size(0.0, finalViewport.Height);
      // Starting X at minus the horizontal offset shifts the whole row left as the user scrolls;
      // offset 30 puts the first child at X -30.
      Rect layout = new Rect(-scrollInfo.HorizontalOffset, 0.0, 0, 0);
      double previousWidth = 0.0;
      int max = InternalChildren.Count;

      // arrange all children
      for (int i = 0; i < max; ++i)
      {
        var child = InternalChildren[i] as TokenBoxItem;

        if (null != child)
        {
          // X advances by the previous arranged child's desired width, so the first child stays at
          // the start and each next one abuts the last.
          layout.X += previousWidth;
          layout.Width = child.DesiredSize.Width;
          layout.Height = Math.Max(finalViewport.Height, child.DesiredSize.Height);
          previousWidth = child.DesiredSize.Width;

          // Only a Literal in the very last slot stretches to the viewport's right edge, never
          // below its desired width or BaseLineWidth: with viewport 300 and X 180 it gets 120, but
          // at X 290 a desired 40 wins.
          if (i == max - 1 && child.Content is Literal)
          {
            double availableWidth = finalViewport.Width - layout.X;
            availableWidth = Math.Max(availableWidth, child.DesiredSize.Width);
            availableWidth = Math.Max(availableWidth, this.BaseLineWidth);
            layout.Width = availableWidth;
          }

          // Extent width sums the widths actually arranged, including any stretched trailing
          // Literal, and does not depend on the scroll offset.
          extent.Width += layout.Width;
          child.Arrange(layout);
        }
      }

      // value return
      if (scrollInfo.IsScrolling)
      {
        scrollInfo.UpdateViewport(finalViewport);
        scrollInfo.UpdateExtent(extent);
      }
      return finalViewport;
    }
    #endregion

    #region IScrollInfo Members
    /// <summary>
    /// Read by MeasureOverride: when scrolling with this true, children are measured with unbounded
    /// width.
    /// </summary>
    public bool CanHorizontallyScroll
    {
      get { return scrollInfo.CanHorizontallyScroll; }
      set { scrollInfo.CanHorizontallyScroll = value; }
    }
    public bool CanVerticallyScroll
    {
      get { return scrollInfo.CanVerticallyScroll; }
      set
      {
        // Nothing currently uses this property. If they attempt to set this property, ignore the request.
      }
    }
    public double ExtentHeight
    {
      get { return scrollInfo.ExtentHeight; }
    }
    public double ExtentWidth
    {
      get { return scrollInfo.ExtentWidth; }
    }
    public double HorizontalOffset
    {
      get { return scrollInfo.HorizontalOffset; }
    }

    public void LineDown()
    {
      // Since we do not vertically scroll, ignore this command.
    }
    public void LineLeft()
    {
      scrollInfo.LineLeft();
    }
    public void LineRight()
    {
      scrollInfo.LineRight();
    }
    public void LineUp()
    {
      // Since we do not vertically scroll, ignore this command.
    }
    public Rect MakeVisible(Visual visual, Rect rectangle)
    {
      return scrollInfo.MakeVisible(visual, rectangle);
    }

    public void MouseWheelDown()
    {
      // Since we do not vertically scroll, ignore this command.
    }
    public void MouseWheelLeft()
    {
      scrollInfo.MouseWheelLeft();
    }
    public void MouseWheelRight()
    {
      scrollInfo.MouseWheelRight();
    }
    public void MouseWheelUp()
    {
      // Since we do not vertically scroll, ignore this command.
    }

    public void PageDown()
    {
      // Since we do not vertically scroll, ignore this command.
    }
    public void PageLeft()
    {
      scrollInfo.PageLeft();
    }
    public void PageRight()
    {
      scrollInfo.PageRight();
    }
    public void PageUp()
    {
      // Since we do not vertically scroll, ignore this command.
    }

    public ScrollViewer ScrollOwner
    {
      get { return scrollInfo.ScrollOwner; }
      set { scrollInfo.ScrollOwner = value; }
    }
    public void SetHorizontalOffset(double offset)
    {
      scrollInfo.SetHorizontalOffset(offset);
    }
    public void SetVerticalOffset(double offset)
    {
      scrollInfo.SetVerticalOffset(offset);
    }
    public double VerticalOffset
    {
      get { return scrollInfo.VerticalOffset; }
    }
    public double ViewportHeight
    {
      get { return scrollInfo.ViewportHeight; }
    }
    public double ViewportWidth
    {
      get { return scrollInfo.ViewportWidth; }
    }
    #endregion
  }
  
}
