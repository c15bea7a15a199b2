/*
 * A ListBox whose items panel defaults to MarkInPanel and whose item containers are
 * MarkInListBoxItem. Most of its dependency properties share MarkInPanel's property identities
 * through AddOwner, and each change callback copies the new value onto the MarkInPanel found in
 * this control's visual tree. That panel is located lazily by a recursive visual-tree search and
 * then cached; until it is found, the callbacks drop values, so OnLoaded copies every styling and
 * tape value across once. DocumentMarkIn and DocumentMarkOut belong to this class only and just
 * ask the panel to redraw, as do selection changes and the first layout pass after containers are
 * generated.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Obratia.Soa.Media;

namespace Obratia.Soa.Application.Pipeline.Controls
{
    /// <summary>
    /// A simple ListBox control that has MarkInPanel as its Items Panel
    /// </summary>
    [StyleTypedProperty(Property = "ItemContainerStyle", StyleTargetType = typeof(MarkInListBoxItem))]
    public class MarkInListBox : ListBox
    {
        #region Font Properties

        /// <summary>
        /// AddOwner reuses MarkInPanel's property identity; the metadata given here only adds a
        /// change callback that copies the value to the panel.
        /// </summary>
        public static readonly DependencyProperty FontFamilyProperty =
            MarkInPanel.FontFamilyProperty.AddOwner(typeof(MarkInListBox), new PropertyMetadata(OnFontFamilyPropertyChanged));

        public Typeface FontFamily
        {
            // The as-cast reads back null when no Typeface is stored.
            get { return GetValue(FontFamilyProperty) as Typeface; }
            set { SetValue(FontFamilyProperty, value); }
        }

        public static readonly DependencyProperty FontSizeProperty =
            MarkInPanel.FontSizeProperty.AddOwner(typeof(MarkInListBox), new PropertyMetadata(OnFontSizePropertyChanged));

        public Double FontSize
        {
            // Unboxes directly, so a stored value that is not a double throws here.
            get { return (Double)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }

        public static readonly DependencyProperty FontBrushProperty =
            MarkInPanel.FontBrushProperty.AddOwner(typeof(MarkInListBox), new PropertyMetadata(OnFontBrushPropertyChanged));

        public Brush FontBrush
        {
            get { return GetValue(FontBrushProperty) as Brush; }
            set { SetValue(FontBrushProperty, value); }
        }

        #endregion Font Properties

        #region Cosmetic Properties

        /// <summary>
        /// The connector brushes follow the same pattern as the font properties: shared identity,
        /// forwarded to the panel on change and in OnLoaded.
        /// </summary>
        public static readonly DependencyProperty ConnectorStrokeProperty =
            MarkInPanel.ConnectorStrokeProperty.AddOwner(typeof(MarkInListBox), new PropertyMetadata(OnConnectorStrokePropertyChanged));

        public Brush ConnectorStroke
        {
            get { return GetValue(ConnectorStrokeProperty) as Brush; }
            set { SetValue(ConnectorStrokeProperty, value); }
        }

        public static readonly DependencyProperty ConnectorFillProperty =
            MarkInPanel.ConnectorFillProperty.AddOwner(typeof(MarkInListBox), new PropertyMetadata(OnConnectorFillPropertyChanged));

        public Brush ConnectorFill
        {
            get { return GetValue(ConnectorFillProperty) as Brush; }
            set { SetValue(ConnectorFillProperty, value); }
        }

        public static readonly DependencyProperty ConnectorSelectedFillProperty =
            MarkInPanel.ConnectorSelectedFillProperty.AddOwner(typeof(MarkInListBox), new PropertyMetadata(OnConnectorSelectedFillPropertyChanged));

        public Brush ConnectorSelectedFill
        {
            get { return GetValue(ConnectorSelectedFillProperty) as Brush; }
            set { SetValue(ConnectorSelectedFillProperty, value); }
        }


        /// <summary>
        /// Exposes MarkInPanel's MinChildWidth under the name ChildWidth, with a default of 400 on
        /// this control. The flags make a change re-measure, re-arrange and redraw the list box
        /// itself, while the callback sets MinChildWidth on the panel.
        /// </summary>
        public static readonly DependencyProperty ChildWidthProperty =
            MarkInPanel.MinChildWidthProperty.AddOwner(typeof(MarkInListBox), new FrameworkPropertyMetadata(400.0,
                FrameworkPropertyMetadataOptions.AffectsMeasure|FrameworkPropertyMetadataOptions.AffectsArrange|FrameworkPropertyMetadataOptions.AffectsRender, OnChildWidthPropertyChanged));

        public double ChildWidth
        {
            get { return (double)GetValue(ChildWidthProperty); }
            set { SetValue(ChildWidthProperty, value); }
        }

        public static readonly DependencyProperty FilmStripTileBrushProperty =
            MarkInPanel.FilmStripTileBrushProperty.AddOwner(typeof(MarkInListBox), new PropertyMetadata(OnFilmStripTileBrushPropertyChanged));

        public DrawingBrush FilmStripTileBrush
        {
            // Reads back null when the stored brush is not a DrawingBrush.
            get { return GetValue(FilmStripTileBrushProperty) as DrawingBrush; }
            set { SetValue(FilmStripTileBrushProperty, value); }
        }

        #endregion Cosmetic Properties

        #region Tape Time and Document Endpoint Properties

        public static readonly DependencyProperty CurrentTapeTimeProperty =
            MarkInPanel.CurrentTapeTimeProperty.AddOwner(typeof(MarkInListBox), new PropertyMetadata(OnCurrentTapeTimePropertyChanged));

        public TimeCode CurrentTapeTime
        {
            get { return GetValue(CurrentTapeTimeProperty) as TimeCode; }
            set { SetValue(CurrentTapeTimeProperty, value);  }
        }

        public static readonly DependencyProperty ReceivedDelayProperty =
            MarkInPanel.ReceivedDelayProperty.AddOwner(typeof(MarkInListBox), new PropertyMetadata(OnReceivedDelayPropertyChanged));

        public int ReceivedDelay
        {
            // Unboxed directly; a stored value that is not an int throws.
            get { return (int)GetValue(ReceivedDelayProperty); }
            set { SetValue(ReceivedDelayProperty, value);  }
        }

        public static readonly DependencyProperty IsWritingFramesProperty =
            MarkInPanel.IsWritingFramesProperty.AddOwner(typeof(MarkInListBox), new PropertyMetadata(OnIsWritingFramesPropertyChanged));

        public bool IsWritingFrames
        {
            get { return (bool)GetValue(IsWritingFramesProperty); }
            set { SetValue(IsWritingFramesProperty, value); }
        }

        /// <summary>
        /// Registered on this class alone, not shared with MarkInPanel, so there is no panel
        /// property for it to be copied to. The default TimeCode is built once when the metadata is
        /// created, and every MarkInListBox that has no value of its own reads back that single
        /// instance.
        /// </summary>
        public static readonly DependencyProperty DocumentMarkInProperty =
           DependencyProperty.Register("DocumentMarkIn", 
                typeof(TimeCode), 
                typeof(MarkInListBox), 
                new FrameworkPropertyMetadata(
                    new TimeCode(29.97, false),
                    FrameworkPropertyMetadataOptions.AffectsRender, 
                    new PropertyChangedCallback(OnDocumentMarkInPropertyChanged)));

        public TimeCode DocumentMarkIn
        {
            get { return GetValue(DocumentMarkInProperty) as TimeCode; }
            set { SetValue(DocumentMarkInProperty, value);  }
        }

        /// <summary>
        /// Same registration as DocumentMarkIn, with its own single default instance.
        /// </summary>
        public static readonly DependencyProperty DocumentMarkOutProperty =
           DependencyProperty.Register("DocumentMarkOut", 
                typeof(TimeCode), 
                typeof(MarkInListBox), 
                new FrameworkPropertyMetadata(
                    new TimeCode(29.97, false),
                    FrameworkPropertyMetadataOptions.AffectsRender, 
                    new PropertyChangedCallback(OnDocumentMarkOutPropertyChanged)));

        public TimeCode DocumentMarkOut
        {
            get { return GetValue(DocumentMarkOutProperty) as TimeCode; }
            set { SetValue(DocumentMarkOutProperty, value);  }
        }
        #endregion Tape Time and Document Endpoint Properties

        /// <summary>
        /// Cached MarkInPanel; stays null until the visual-tree search succeeds.
        /// </summary>
        private MarkInPanel panel;
        /// <summary>
        /// Each access searches the whole visual tree again until a panel is found, because a
        /// failed search leaves the cache null. Before the template is applied, or when ItemsPanel
        /// has been replaced by a different panel type, it returns null and every forwarding call
        /// below does nothing.
        /// </summary>
        private MarkInPanel Panel
        {
            get
            {
                if (panel == null)
                {
                    panel = FindItemsPanel(this);
                }

                return panel;
            }
        }

        public MarkInListBox()
        {
            // This handler is attached for the control's lifetime and is never removed.
            ItemContainerGenerator.StatusChanged += OnItemContainerGeneratorStatusChanged;
            // OnLoaded removes itself, so the one-time copy to the panel happens only on the first
            // load.
            this.Loaded += OnLoaded;
        }
        static MarkInListBox()
        {
            // Replace the item container's style with this styling change
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MarkInListBox),
                new FrameworkPropertyMetadata(typeof(MarkInListBox)));

            // Assume that MarkInPanel will be the panel of this control.
            ItemsPanelTemplate template = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(MarkInPanel)));
            // Sealing makes the template read-only, which matters because this one template
            // instance becomes the default for every MarkInListBox.
            template.Seal(); // Important to freeze the item panel style
            // Only a default: a style or local ItemsPanel value overrides it, and then Panel can
            // no longer find a MarkInPanel.
            ItemsControl.ItemsPanelProperty.OverrideMetadata(typeof(MarkInListBox),
            new FrameworkPropertyMetadata(template));
        }

        /// <summary>
        /// Forwards a request to the panel to update any geometry and re-render.
        /// </summary>
        public void RequestRender()
        {
            // Only queues a redraw of the panel; it does not re-measure or re-arrange anything.
            if (Panel != null)
            {
                Panel.InvalidateVisual();
            }
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            Size arrangedSize;
            arrangedSize = base.ArrangeOverride(arrangeBounds);
            return arrangedSize;
        }

        protected override void OnSelectionChanged(System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // The base runs first, so the selection is already updated when the panel's redraw is
            // queued.
            base.OnSelectionChanged(e);

            if (Panel != null)
            {
                Panel.InvalidateVisual();
            }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new MarkInListBoxItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            // Items that are already MarkInListBoxItem are used directly; any other item is
            // wrapped in a new one from GetContainerForItemOverride.
            return (item is MarkInListBoxItem);
        }

        private static void OnFontFamilyPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            // Each static callback below follows this pattern: cast the sender, skip it if it is
            // not a MarkInListBox, and pass the new value to the matching instance method.
            MarkInListBox newObj = obj as MarkInListBox;
            if (newObj != null)
            {
                newObj.OnFontFamilyChanged(e.NewValue as Typeface);
            }
        }

        private static void OnFontSizePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            MarkInListBox newObj = obj as MarkInListBox;
            if (newObj != null)
            {
                // Unboxes the new value; a value that is not a double throws here.
                newObj.OnFontSizeChanged((double)e.NewValue);
            }
        }

        private static void OnFontBrushPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            MarkInListBox newObj = obj as MarkInListBox;
            if (newObj != null)
            {
                newObj.OnFontBrushChanged(e.NewValue as Brush);
            }
        }

        private static void OnChildWidthPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            MarkInListBox newObj = obj as MarkInListBox;
            if (newObj != null)
            {
                newObj.OnChildWidthChanged((double)e.NewValue);
            }
        }

        private static void OnConnectorStrokePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            MarkInListBox newObj = obj as MarkInListBox;
            if (newObj != null)
            {
                newObj.OnConnectorStrokeChanged(e.NewValue as Brush);
            }
        }

        private static void OnConnectorFillPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            MarkInListBox newObj = obj as MarkInListBox;
            if (newObj != null)
            {
                newObj.OnConnectorFillChanged(e.NewValue as Brush);
            }
        }

        private static void OnConnectorSelectedFillPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            MarkInListBox newObj = obj as MarkInListBox;
            if (newObj != null)
            {
                newObj.OnConnectorSelectedFillChanged(e.NewValue as Brush);
            }
        }

        private static void OnFilmStripTileBrushPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            MarkInListBox newObj = obj as MarkInListBox;
            if (newObj != null)
            {
                newObj.OnFilmStripTileBrushChanged(e.NewValue as DrawingBrush);
            }
        }

        private static void OnIsWritingFramesPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            MarkInListBox newObj = obj as MarkInListBox;
            if (newObj != null)
            {
                newObj.OnIsWritingFramesChanged((bool)e.NewValue);
            }
        }

        private static void OnCurrentTapeTimePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            MarkInListBox newObj = obj as MarkInListBox;
            if (newObj != null)
            {
                // This calls the instance overload of the same name, which the compiler picks
                // because it takes a single TimeCode.
                newObj.OnCurrentTapeTimePropertyChanged(e.NewValue as TimeCode);
            }
        }

        private static void OnReceivedDelayPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            MarkInListBox newObj = obj as MarkInListBox;
            if (newObj != null)
            {
                newObj.OnReceivedDelayChanged((int)e.NewValue);
            }
        }

        private static void OnDocumentMarkInPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            MarkInListBox newObj = obj as MarkInListBox;
            if (newObj != null)
            {
                // The new value is passed on but the instance method does not use it; it only
                // requests a redraw.
                newObj.OnDocumentMarkInChanged(e.NewValue as TimeCode);
            }
        }

        private static void OnDocumentMarkOutPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            MarkInListBox newObj = obj as MarkInListBox;
            if (newObj != null)
            {
                newObj.OnDocumentMarkOutChanged(e.NewValue as TimeCode);
            }
        }

        /// <summary>
        /// Each forwarder below returns without effect when no panel has been found yet. Values set
        /// before Loaded are picked up by OnLoaded. A value set after Loaded while the panel was
        /// still missing stays on the list box and is not reapplied when the panel appears later.
        /// </summary>
        private void OnReceivedDelayChanged(int receivedDelay)
        {
            if (Panel != null)
            {
                Panel.ReceivedDelay = receivedDelay;
            }
        }

        private void OnCurrentTapeTimePropertyChanged(TimeCode timeCode)
        {
            if (Panel != null)
            {
                Panel.CurrentTapeTime = timeCode;
            }
        }

        private void OnIsWritingFramesChanged(bool isWritingFrames)
        {
            if (Panel != null)
            {
                Panel.IsWritingFrames = isWritingFrames;
            }
        }

        private void OnFontFamilyChanged(Typeface newTypeface)
        {
            if (Panel != null)
            {
                Panel.FontFamily = newTypeface;
            }
        }

        private void OnFontSizeChanged(double newFontSize)
        {
            if (Panel != null)
            {
                Panel.FontSize = newFontSize;
            }
        }

        private void OnFontBrushChanged(Brush newBrush)
        {
            if (Panel != null)
            {
                Panel.FontBrush = newBrush;
            }
        }

        private void OnConnectorStrokeChanged(Brush newStroke)
        {
            if (Panel != null)
            {
                Panel.ConnectorStroke = newStroke;
            }
        }

        private void OnConnectorFillChanged(Brush newFill)
        {
            if (Panel != null)
            {
                Panel.ConnectorFill = newFill;
            }
        }

        private void OnConnectorSelectedFillChanged(Brush newSelectedFill)
        {
            if (Panel != null)
            {
                Panel.ConnectorSelectedFill = newSelectedFill;
            }
        }

        private void OnChildWidthChanged(double newWidth)
        {
            if (Panel != null)
            {
                Panel.MinChildWidth = newWidth;
            }
        }

        private void OnFilmStripTileBrushChanged(DrawingBrush newFilmStrip)
        {
            if (Panel != null)
            {
                Panel.FilmStripTileBrush = newFilmStrip;
            }
        }

        private void OnDocumentMarkInChanged(TimeCode documentMarkIn)
        {
            if (Panel != null)
            {
                // The mark-in value itself is not handed to the panel; only a redraw is requested.
                Panel.InvalidateVisual();
            }
        }

        private void OnDocumentMarkOutChanged(TimeCode documentMarkOut)
        {
            if (Panel != null)
            {
                // As with mark-in, only a redraw is requested.
                Panel.InvalidateVisual();
            }
        }

        /// <summary>
        /// Attempts to render the children after the containers are generated.
        /// Registers to the Panel's LayoutUpdated event to know when the layout
        /// system has arranged them.
        /// </summary>
        private void OnItemContainerGeneratorStatusChanged(object sender, EventArgs e)
        {
            // please render when your ready
            if (ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated
                && Panel != null)
            {
                // Declared as null first so the lambda can refer to itself and detach.
                EventHandler renderCallback = null;
                renderCallback = (a, b) =>
                {
                    // Detaches before doing anything else, so the handler acts on one
                    // LayoutUpdated notification only, even if later layout passes follow.
                    Panel.LayoutUpdated -= renderCallback;
                    // The redraw is queued only when the arrange pass has completed. Otherwise the
                    // handler is already gone, so this path adds no redraw. Each switch of the
                    // status to ContainersGenerated attaches a fresh one-shot handler.
                    if (Panel.IsArrangeValid)
                    {
                        Panel.InvalidateVisual();
                    }
                };
                Panel.LayoutUpdated += renderCallback;
            }
        }

        /// <summary>
        /// Transfer the styling properties before transferring any events to Panel in case the 
        /// event affects a DrawingContext
        /// </summary>
         private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Detached first, so if the control is unloaded and loaded again, the values are not
            // copied a second time.
            this.Loaded -= OnLoaded;
            if (Panel != null)
            {
                // ChildWidth is copied into the panel's MinChildWidth. DocumentMarkIn and
                // DocumentMarkOut are not copied because the panel has no matching properties.
                Panel.MinChildWidth = this.ChildWidth;
                Panel.FontFamily = this.FontFamily;
                Panel.FontBrush = this.FontBrush;
                Panel.FontSize = this.FontSize;
                Panel.ConnectorStroke = this.ConnectorStroke;
                Panel.ConnectorFill = this.ConnectorFill;
                Panel.ConnectorSelectedFill = this.ConnectorSelectedFill;
                Panel.FilmStripTileBrush = this.FilmStripTileBrush;
                // The state values follow the styling values, in the order the summary above
                // requires.
                Panel.IsWritingFrames = this.IsWritingFrames;
                Panel.ReceivedDelay = this.ReceivedDelay;
                Panel.CurrentTapeTime = this.CurrentTapeTime;
            }
        }

        /// <summary>
        /// Depth-first, pre-order search that returns the first match, or null when none is found.
        /// For each child, a matching panel is returned at once; otherwise that child's subtree is
        /// searched before its next sibling is examined.
        /// </summary>
        private MarkInPanel FindItemsPanel(Visual root)
        {
            MarkInPanel panel = null;
            int count = VisualTreeHelper.GetChildrenCount(root);
            for (int index = 0; index < count; index++)
            {
                Visual child = VisualTreeHelper.GetChild(root, index) as Visual;
                if (child != null)
                {
                    // GetItemsOwner yields the ItemsControl for which the child is the items host.
                    // A MarkInPanel that hosts some other list's items therefore fails this test,
                    // and the search continues into that panel's own children.
                    if ((child is MarkInPanel) && ItemsControl.GetItemsOwner(child) == this)
                    {
                        panel = child as MarkInPanel;
                        break;
                    }
                    else
                    {
                        MarkInPanel recursedPanel = FindItemsPanel(child);
                        if (recursedPanel != null)
                        {
                            panel = recursedPanel;
                            break;
                        }
                        else
                        {
                            continue;
                        }
                    }
                }
            }
            return panel;
        }
    }
}
