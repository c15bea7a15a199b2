/*
 * Puts a text box over a list item or another element in its adorner layer so a string can be
 * edited in place, and then commits or discards the edit. A static EditString overload builds the
 * adorner and adds it to the element's layer. The private constructors store the callbacks, the
 * original text and the invalid characters before Init creates the text box, because Init reads
 * the options and invalid fields. Once loaded, the adorner focuses the box and captures the mouse.
 * A click outside, application deactivation or Enter then leads to SaveAndClose, while Escape
 * leads to Close, and both remove the adorner from the layer.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;
using System.Collections;
using System.ComponentModel;

namespace Obratia.Soa.Application.Controls
{
    public class EditStringAdorner : Adorner
    {
        /// <summary>
        /// Flags, so values combine: AllowEmptyString | MaxLength256 equals 3, and each bit is
        /// tested separately with a bitwise AND.
        /// </summary>
        [Flags]
        public enum Options
        {
            None = 0,
            AllowEmptyString = 1,
            MaxLength256 = 2
        }

        /// <summary>
        /// Called by SaveAndClose only when the text changed. Returning false rejects the edit,
        /// restores the original text and keeps the editor open. The item container argument is
        /// null when the element overload was used.
        /// </summary>
        public delegate bool ValidateCallback(ItemsControl itemContainer, object dataObject, string text);
        /// <summary>
        /// Receives the new text after the adorner has been removed. It is called only when the
        /// text differs from the original and is either non-empty or allowed to be empty.
        /// </summary>
        public delegate void SaveChangesCallback(ItemsControl itemContainer, object dataObject, string text);

        /// <summary>
        /// Kept so Close can find and remove the adorners on the adorned element.
        /// </summary>
        private AdornerLayer adornerLayer;
		/// <summary>
		/// Null for the element overload. Otherwise it limits the width and is passed back to both
		/// callbacks.
		/// </summary>
		private ItemsControl itemContainer = null;
		private object dataObject = null;
		private TextBox textBox = null;
        private bool centerHorizontally = false;
        private bool centerVertically = false;
        private double horizontalOffset = 0;
        private double verticalOffset = 0;
        private Options options = Options.None;
        private ArrayList logicalChildren;
		/// <summary>
		/// Text at opening. SaveAndClose compares against it to decide whether anything changed,
		/// and restores it when validation fails.
		/// </summary>
		private string original;
		/// <summary>
		/// Characters refused on typing and pasting. Null turns filtering off and leaves the
		/// tooltip field null.
		/// </summary>
		private char[] invalid = null;
		private ToolTip tooltip = null;
		
		private ValidateCallback validateCallback = null;
		private SaveChangesCallback saveChangesCallback = null;

        /// <summary>
        /// Gives the anonymous method in SaveAndClose a concrete delegate type so
        /// Dispatcher.BeginInvoke can accept it.
        /// </summary>
        public delegate void MethodInvoker();

        // editing string on list item
        public static void EditString(ItemsControl itemContainer, 
                                        UIElement item, 
                                        int horizontalOffset, 
                                        int verticalOffset, 
                                        object dataObject, 
                                        string text, 
                                        char[] invalid,
                                        ValidateCallback validateCallback,
                                        SaveChangesCallback saveChangesCallback)
        {
            // Same as the overload below with no options: empty strings are not saved and the
            // length is unlimited.
            EditString(itemContainer, item, horizontalOffset, verticalOffset, dataObject, text, invalid, Options.None, validateCallback, saveChangesCallback);
        }
        public static void EditString(ItemsControl itemContainer, 
                                        UIElement item, 
                                        int horizontalOffset, 
                                        int verticalOffset, 
                                        object dataObject, 
                                        string text, 
                                        char[] invalid, 
                                        Options options, 
                                        ValidateCallback validateCallback,
                                        SaveChangesCallback saveChangesCallback)
        {
            // The adorner is attached to the item itself, so it is positioned relative to the item
            // and appears as soon as it is added to the layer.
            AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(item);
            adornerLayer.Add(new EditStringAdorner(adornerLayer, itemContainer, item, horizontalOffset, verticalOffset, dataObject, text, invalid, options, validateCallback, saveChangesCallback));
        }

        // editing String on ui element
        public static void EditString(UIElement element, 
                                        int minWidth, 
                                        int maxWidth, 
                                        int maxLines, 
                                        bool centerHorizontally, 
                                        bool centerVertically, 
                                        int horizontalOffset, 
                                        int verticalOffset, 
                                        object dataObject, 
                                        string text, 
                                        char[] invalid, 
                                        Options options, 
                                        ValidateCallback validateCallback,
                                        SaveChangesCallback saveChangesCallback)
		{
            AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(element);
            adornerLayer.Add(new EditStringAdorner(adornerLayer, element, minWidth, maxWidth, maxLines, centerHorizontally, centerVertically, horizontalOffset, verticalOffset, dataObject, text, invalid, options, validateCallback, saveChangesCallback));
        }

		private EditStringAdorner(AdornerLayer adornerLayer, 
                                    ItemsControl itemContainer, 
                                    UIElement item,
									int horizontalOffset,
									int verticalOffset,
									object dataObject, 
									string text, 
									char[] invalid, 
                                    Options options,
                                    ValidateCallback validateCallback,
                                    SaveChangesCallback saveChangesCallback)
			: base(item)
		{
			// These fields must be set before Init runs, since Init reads options for the length
			// limit and invalid for the tooltip.
			this.itemContainer = itemContainer;
			this.adornerLayer = adornerLayer;
			this.dataObject = dataObject;
			this.original = text;
			this.invalid = invalid;
            this.options = options;

            this.validateCallback = validateCallback;
            this.saveChangesCallback = saveChangesCallback;

			this.Init(text);

			// add max width constraint (so we dont overlap the main-window
            int maxWidth = 0;
            // Gives the width available to the right of the item inside the container. For a
            // container 300 wide, an item at X 50 and an offset of 10, this gives 300 - 50 - 10 -
            // 2 = 238.
            if (this.itemContainer != null)
            {
                Point itemOrigin = item.TranslatePoint(new Point(0, 0), this.itemContainer);
                maxWidth = (int)((this.itemContainer.ActualWidth - itemOrigin.X) - horizontalOffset - 2);
            }
            else
            {
                // Without a container, the box is limited to the item's own rendered width.
                maxWidth = (int)(item as FrameworkElement).ActualWidth;
            }
			this.textBox.MaxWidth = maxWidth;

			// set position
            this.horizontalOffset = horizontalOffset;
            this.verticalOffset = verticalOffset;
        }

        // editing String on ui element
        private EditStringAdorner(AdornerLayer adornerLayer, 
                                    UIElement item, 
                                    int minWidth, 
                                    int maxWidth, 
                                    int maxLines, 
                                    bool centerHorizontally, 
                                    bool centerVertically, 
                                    int horizontalOffset, 
                                    int verticalOffset, 
                                    object dataObject, 
                                    string text, 
                                    char[] invalid, 
                                    Options options,
                                    ValidateCallback validateCallback,
                                    SaveChangesCallback saveChangesCallback)
            : base(item)
        {
			this.itemContainer = null;
            this.adornerLayer = adornerLayer;
            this.dataObject = dataObject;
            this.original = text;
            this.invalid = invalid;
            this.options = options;

            this.validateCallback = validateCallback;
            this.saveChangesCallback = saveChangesCallback;

            this.Init(text);

            this.textBox.MinWidth = minWidth;
            this.textBox.MaxWidth = maxWidth;
            this.textBox.MaxLines = maxLines;
            // Text wraps only when more than one line is allowed, so a single-line editor keeps
            // its text on one line.
            if (maxLines > 1)
            {
                this.textBox.TextWrapping = TextWrapping.Wrap;
            }

            this.centerHorizontally = centerHorizontally;
            this.centerVertically = centerVertically;
            this.horizontalOffset = horizontalOffset;
            this.verticalOffset = verticalOffset;
        }

        protected void Init(string text)
        {
            // Empty context menu to disable
            
            this.ContextMenu = new ContextMenu();
            this.ContextMenu.Width = 0;
            this.ContextMenu.Height = 0;
          
            // The text box is this adorner's only visual and logical child. The overrides at the
            // end of the class expose it to layout and rendering.
            this.textBox = new TextBox();
            // MaxLength stays at the TextBox default of no limit unless the flag is set.
            if ((options & Options.MaxLength256) > 0)
            {
                this.textBox.MaxLength = 256;
            }
            this.textBox.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
			this.textBox.BorderBrush = new SolidColorBrush(Colors.Black);
			this.textBox.Text = text;
			this.textBox.KeyDown += new KeyEventHandler(textBox_KeyDown);
            this.textBox.PreviewKeyDown += new KeyEventHandler(textBox_PreviewKeyDown);
            this.textBox.PreviewTextInput += new TextCompositionEventHandler(textBox_PreviewTextInput);
			DataObject.AddPastingHandler(this.textBox, textBox_PasteHandler);
            this.textBox.MouseLeave += new MouseEventHandler(textBox_MouseLeave);
            
			this.AddLogicalChild(this.textBox);
			this.AddVisualChild(this.textBox);

            this.Loaded += EditStringAdorner_Loaded;

			// Fires only while this adorner holds mouse capture, which Loaded and several handlers
			// take again. A press outside the adorner commits the edit.
			Mouse.AddPreviewMouseDownOutsideCapturedElementHandler(this, MouseDownOutsideCapturedElementHandler);
 
            // Deactivation of the application commits the edit. The subscription is skipped when
            // there is no current Application.
            if (System.Windows.Application.Current != null)
            {
                System.Windows.Application.Current.Deactivated += new EventHandler(Application_Deactivated);
            }

            // The tooltip lists each printable invalid character followed by a space, after a
            // fixed heading. Control characters are left out of the list, although they are still
            // refused.
            if (invalid != null)
            {
                tooltip = new ToolTip();
                tooltip.StaysOpen = true;
                tooltip.PlacementTarget = textBox;
                tooltip.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                string content = "Cannot contain the following characters: ";
                content += "\n";
                foreach (char ch in invalid)
                {
                    if (char.IsControl(ch) == false)
                    {
                        content += ch;
                        content += ' ';
                    }
            }
                tooltip.Content = content;
        }
        }

        /// <summary>
        /// Does nothing when no invalid characters were given.
        /// </summary>
        protected void AddToolTip()
        {
            if (tooltip == null)
            {
                return;
            }

            textBox.ToolTip = tooltip;
            tooltip.IsOpen = true;
        }

        /// <summary>
        /// Closes and detaches the tooltip, so the box shows none until the next refusal.
        /// </summary>
        protected void RemoveToolTip()
        {
            if (tooltip == null)
    		{
                return;
            }

            tooltip.IsOpen = false;
            textBox.ToolTip = null;
        }

        private void EditStringAdorner_Loaded(object sender, RoutedEventArgs e)
        {
			if (invalid != null)
			{
				// The style is looked up only after loading, so the resource search starts from
				// the text box in its tree. A missing resource gives null and leaves the default
				// style.
				this.tooltip.Style = this.textBox.TryFindResource("BalloonToolTip") as Style;
			}

			// Fixing the minimum at the first laid-out width keeps the editor from shrinking as
			// text is deleted.
			this.textBox.MinWidth = this.textBox.ActualWidth;
            this.textBox.Focus();
            this.textBox.SelectAll();
            // SubTree capture keeps mouse input for the text box. It also makes clicks outside
            // raise the outside-captured handler registered in Init.
            Mouse.Capture(this, CaptureMode.SubTree);
        }

        private void MouseDownOutsideCapturedElementHandler(object sender, MouseButtonEventArgs e)
        {
            this.SaveAndClose();
        }

        private void Application_Deactivated(object sender, EventArgs e)
        {
            this.SaveAndClose();
        }

        private void textBox_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Capture is taken again each time the pointer leaves the box, so an outside click
            // still reaches the handler that commits.
            Mouse.Capture(this, CaptureMode.SubTree);
        }

        private void textBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Blocks the whole input chunk if any of its characters is invalid, with a beep and
            // the tooltip. Accepted input hides the tooltip.
            if (invalid != null && e.Text.IndexOfAny(invalid) != -1)
            {
                AddToolTip();
                System.Media.SystemSounds.Beep.Play();
                e.Handled = true;
            }
            else
            {
                RemoveToolTip();
            }
        }

        private void textBox_PasteHandler(object sender, DataObjectPastingEventArgs e)
        {
            string source = e.DataObject.GetData(typeof(string)) as string;
			// A paste is cancelled entirely if the string holds any invalid character. Data with
			// no string form reads as null and is allowed through.
			if (source != null && invalid != null && source.IndexOfAny(invalid) != -1)
			{
				System.Media.SystemSounds.Beep.Play();
				e.CancelCommand();
			}
        }

		private void textBox_PreviewKeyDown(object sender, KeyEventArgs e)
		{
            // Any key press hides the tooltip. PreviewTextInput shows it again if the resulting
            // input is refused.
            RemoveToolTip();
		}
		
		private void textBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape discards the edit without calling either callback and gives focus back to the
            // adorned element.
            if (e.Key == Key.Escape)
            {
                this.Close();
                e.Handled = true;
				this.AdornedElement.Focus();
            }
            // Enter commits. If validation refuses, SaveAndClose queues a deferred focus on the
            // text box, which runs after focus moves to the element here and so returns focus to
            // the still-open editor.
            if (e.Key == Key.Enter || e.Key == Key.Return)
            {
                this.SaveAndClose();
                e.Handled = true;
				this.AdornedElement.Focus();
            }
        }

        protected void SaveAndClose()
        {
            // save changes and close
            bool dataChanged = (this.textBox.Text.Length > 0 || (options & Options.AllowEmptyString) > 0) && !this.textBox.Text.Equals(original);
			// On refusal the editor stays open with the original text selected. Focus is deferred
			// to idle priority so it lands after the current input event finishes.
			if (dataChanged && validateCallback != null && !validateCallback(this.itemContainer, this.dataObject, this.textBox.Text))
            {
                Mouse.Capture(this, CaptureMode.SubTree);
                this.textBox.Text = original;
                this.textBox.SelectAll();
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, (MethodInvoker)delegate
                {
                    this.textBox.Focus();
                });
                return;
            }
            
			// The adorner is removed before saving, so the save callback runs with the editor
			// already gone.
			this.Close();
			if (dataChanged)
			{
				saveChangesCallback(this.itemContainer, this.dataObject, this.textBox.Text);
			}
		}

        protected void Close()
        {
            // Releases capture and the Deactivated subscription. The removal works with a new
            // delegate because delegates with the same target and method compare equal.
            RemoveToolTip();
            Mouse.Capture(null);
            if (System.Windows.Application.Current != null)
            {
                System.Windows.Application.Current.Deactivated -= new EventHandler(Application_Deactivated);
            }

            try
            {
                // Removes every EditStringAdorner on the adorned element, including this one. Any
                // exception from the layer is ignored.
                Adorner[] adorners = adornerLayer.GetAdorners(this.AdornedElement);
                foreach (Adorner adorner in adorners)
                {
                    if (adorner is Obratia.Soa.Application.Controls.EditStringAdorner)
                    {
                        adornerLayer.Remove(adorner);
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }

        protected override System.Windows.Size MeasureOverride(System.Windows.Size constraint)
        {
            // The adorner's size is exactly the text box's desired size within the given
            // constraint.
            this.textBox.Measure(constraint);
            return textBox.DesiredSize;
        }

        protected override System.Windows.Size ArrangeOverride(System.Windows.Size finalSize)
        {
			// position textBox on ItemsControl
            Point location = new Point(this.horizontalOffset, this.verticalOffset);

            // where an ui-element, handle centering
            FrameworkElement element = AdornedElement as FrameworkElement;
            if (this.centerHorizontally)
            {
                // Centering adds half the spare space to the offset: an element 200 wide, a box
                // 120 wide and an offset of 5 give X = 5 + 40 = 45. A box wider than the element
                // gives a negative shift.
                location.X += (element.ActualWidth - finalSize.Width) / 2;
            }
            if (this.centerVertically)
            {
                location.Y += (element.ActualHeight - finalSize.Height) / 2;
            }

            Rect finalPosition = new Rect(location, finalSize);
            this.textBox.Arrange(finalPosition);
            return finalSize;
        }

        protected override int VisualChildrenCount
        {
            // Look! We have a count of one, because we're drawing a single UIElement (textBox) 
            // Our rule of thumb: 
            //      VisualChildrenCount is the count of visual items drawn by this class, 
            //      NOT including children of those children.
            get
            {
                return 1;
            }
        }

        protected override Visual GetVisualChild(int index)
        {
            // Index 0 is the only valid child, matching the count of one.
            if (index != 0)
            {
                throw new ArgumentOutOfRangeException("index");
            }
            return this.textBox;
        }

        protected override IEnumerator LogicalChildren
        {
            get
            {
                // Built on first request and then reused; it holds only the text box.
                if (this.logicalChildren == null)
                {
                    this.logicalChildren = new ArrayList();
                    this.logicalChildren.Add(this.textBox);
                }

                return this.logicalChildren.GetEnumerator();
            }
        }
    }
}
