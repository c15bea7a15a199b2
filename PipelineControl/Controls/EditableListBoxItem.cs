using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Obratia.Soa.Application.Pipeline.Controls
{
    /// <summary>
    /// Event arguments fired if content has changed.
    /// </summary>
    public class ContentChangedEventArgs : RoutedEventArgs
    {
        public ContentChangedEventArgs(object oldContent, object newContent) : base(EditableListBoxItem.ContentChangedEvent)
        {
            OldContent = oldContent;
            Newcontent = newContent;
        }

        /// <summary>
        /// The content of the item before the edit.
        /// </summary>
        public object OldContent { get; private set; }

        /// <summary>
        /// The content of the item after the edit.
        /// </summary>
        public object Newcontent { get; private set; }
    }

    /// <summary>
    /// Event arguments fired if content is changing.
    /// </summary>
    public class ContentChangingEventArgs : RoutedEventArgs
    {
        public ContentChangingEventArgs(object oldContent, object newContent, RoutedEvent routedEvent) : base(routedEvent)
        {
            OldContent = oldContent;
            NewContent = newContent;
        }

        /// <summary>
        /// The content of the item before the edit.
        /// </summary>
        public object OldContent { get; private set; }

        /// <summary>
        /// The proposed content of the item when the edit is complete.
        /// </summary>
        public object NewContent { get; private set; }

        /// <summary>
        /// Set this to true if the edit of the item should not occur for some reason.  The edit
        /// will be canceled.
        /// </summary>
        public bool Cancel { get; set; }
    }

    [TemplatePart(Name="PART_TextBox", Type=typeof(TextBox))]
    [TemplatePart(Name="PART_ContentPresenter", Type=typeof(ContentPresenter))]
    public class EditableListBoxItem : ListBoxItem
    {
        private TextBox textBox;
        private ContentPresenter contentPresenter;
        /// <summary>
        /// Track which key ended the edit so that the LostFocus which follows can commit on Return
        /// or discard on Escape.
        /// </summary>
        private bool escapePressed = false;
        private bool returnPressed = false;

        /// <summary>
        /// RoutedEvent ID for the ContentChanged routed event.
        /// </summary>
        public static readonly RoutedEvent ContentChangedEvent;

        /// <summary>
        /// RoutedEvent ID for the PreviewContentChanging routed event.
        /// </summary>
        public static readonly RoutedEvent PreviewContentChangingEvent;

        /// <summary>
        /// RoutedEvent ID for the ContentChanging routed event.
        /// </summary>
        public static readonly RoutedEvent ContentChangingEvent;

        public EditableListBoxItem()
        {
        }

        static EditableListBoxItem()
        {
            EditableListBoxItem.ContentChangedEvent = EventManager.RegisterRoutedEvent("ContentChanged", RoutingStrategy.Bubble, typeof(ContentChangedHandler), typeof(EditableListBoxItem));
            EditableListBoxItem.PreviewContentChangingEvent = EventManager.RegisterRoutedEvent("PreviewContentChanging", RoutingStrategy.Tunnel, typeof(ContentChangingHandler), typeof(EditableListBoxItem));
            EditableListBoxItem.ContentChangingEvent = EventManager.RegisterRoutedEvent("ContentChanging", RoutingStrategy.Bubble, typeof(ContentChangingHandler), typeof(EditableListBoxItem));
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(EditableListBoxItem), new FrameworkPropertyMetadata(typeof(EditableListBoxItem)));
        }

        /// <summary>
        ///     An event that notifies listeners that the
        ///     content has changed.
        /// </summary>
        public event ContentChangedHandler ContentChanged
        {
            add { AddHandler(EditableListBoxItem.ContentChangedEvent, value); }
            remove { RemoveHandler(EditableListBoxItem.ContentChangedEvent, value); }
        }

        /// <summary>
        ///     An event that notifies listeners that the
        ///     content is about to change.  This event is a tunnel.
        /// </summary>
        public event ContentChangingHandler PreviewContentChangingHandler
        {
            add { AddHandler(EditableListBoxItem.PreviewContentChangingEvent, value); }
            remove { RemoveHandler(EditableListBoxItem.PreviewContentChangingEvent, value); }
        }

        /// <summary>
        ///     An event that notifies listeners that the
        ///     content is about to change.
        /// </summary>
        public event ContentChangingHandler ContentChangingHandler
        {
            add { AddHandler(EditableListBoxItem.ContentChangingEvent, value); }
            remove { RemoveHandler(EditableListBoxItem.ContentChangingEvent, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            if (textBox != null)
            {
                textBox.PreviewKeyDown -= OnTextBoxPreviewKeyDown;
                textBox.LostFocus -= OnTextBoxLostFocus;
            }

            textBox = GetTemplateChild("PART_TextBox") as TextBox;

            if (textBox != null)
            {
                textBox.PreviewKeyDown += OnTextBoxPreviewKeyDown;
                textBox.LostFocus += OnTextBoxLostFocus;
            }

            contentPresenter = GetTemplateChild("PART_ContentPresenter") as ContentPresenter;
        }

        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            // Marked handled so the double-click isn't bubbled up as well; the text box is filled
            // from the current content before it is shown.
            e.Handled = true;
            base.OnMouseDoubleClick(e);
            if (textBox == null || textBox.Visibility != Visibility.Visible)
            {
                UpdateTextBoxFromContent();
                ShowTextBox();
            }
        }

        /// <summary>
        /// A method to raise the ContentChanged event.
        /// </summary>
        /// <param name="oldContent">The previous content of the list item.</param>
        /// <param name="newContent">The proposed content of the list item after the edit.</param>
        protected virtual void OnRaiseContentChanged(object oldContent, object newContent)
        {
            // Reference comparison, so text equal to the old string but held in another instance
            // still raises the event.
            if (oldContent != newContent)
            {
                ContentChangedEventArgs args = new ContentChangedEventArgs(oldContent, newContent);
                RaiseEvent(args);
            }
        }

        /// <summary>
        /// A method to raise the PreviewContentChanging event.
        /// </summary>
        /// <param name="oldContent">The previous content of the list item.</param>
        /// <param name="newContent">The proposed content of the list item after the edit.</param>
        protected virtual bool OnRaisePreviewContentChanging(object oldContent, object newContent)
        {
            return OnContentChanging(oldContent, newContent, EditableListBoxItem.PreviewContentChangingEvent);
        }

        /// <summary>
        /// A method to raise the ContentChanging event.
        /// </summary>
        /// <param name="oldContent">The previous content of the list item.</param>
        /// <param name="newContent">The proposed content of the list item after the edit.</param>
        protected virtual bool OnRaiseContentChanging(object oldContent, object newContent)
        {
            return OnContentChanging(oldContent, newContent, EditableListBoxItem.ContentChangingEvent);
        }

        /// <summary>
        /// Returns true only when a handler sets Cancel; identical references raise nothing and are
        /// never cancelled.
        /// </summary>
        private bool OnContentChanging(object oldContent, object newContent, RoutedEvent routedEvent)
        {
            bool cancel = false;

            if (oldContent != newContent)
            {
                ContentChangingEventArgs args = new ContentChangingEventArgs(oldContent, newContent, routedEvent);
                RaiseEvent(args);
                cancel = args.Cancel;
            }

            return cancel;
        }

        private void OnTextBoxPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                escapePressed = true;
            }

            if (e.Key == Key.Return)
            {
                returnPressed = true;
            }

            // Hiding the text box takes focus from it, so LostFocus then runs
            // UpdateContentFromTextBox and reads these flags.
            if (escapePressed || returnPressed)
            {
                HideTextBox();
                e.Handled = true;
            }
        }

        private void ShowTextBox()
        {
            if (textBox != null)
            {
                if (contentPresenter != null)
                {
                    contentPresenter.Visibility = Visibility.Hidden;
                }

                textBox.Visibility = Visibility.Visible;
                
                // Wait until it receives focus then select all the text
                KeyboardFocusChangedEventHandler gotFocusHandler = null;
                // The handler removes itself after its first run so later focus doesn't select all
                // the text again.
                gotFocusHandler = (a, b) =>  
                {
                    textBox.GotKeyboardFocus -= gotFocusHandler;
                    textBox.SelectAll();
                };
                textBox.GotKeyboardFocus += gotFocusHandler;

                textBox.Focus();
            }
        }

        private void HideTextBox()
        {
            if (textBox != null)
            {
                textBox.Visibility = Visibility.Hidden;

                if (contentPresenter != null)
                {
                    contentPresenter.Visibility = Visibility.Visible;
                }
            }
        }

        private void OnTextBoxLostFocus(object sender, RoutedEventArgs e)
        {
            // After Return or Escape the box is already hidden; either way the content update runs
            // and clears the flags.
            if (escapePressed == false && returnPressed == false)
            {
                HideTextBox();
            }

            UpdateContentFromTextBox();
        }

        private void UpdateContentFromTextBox()
        {
            // Escape drops the edit; Return and a plain loss of focus both commit it.
            if (escapePressed == true)
            {
                escapePressed = false;
            }
            else 
            {
                if (returnPressed == true)
                {
                    returnPressed = false;
                }

                if (textBox != null && Content != null)
                {
                    // Only string content is edited; other content is shown as ToString in the box
                    // but is never written back.
                    if (Content is string)
                    {
                        object oldContent = Content as string;
                        object proposedNewContent = textBox.Text;

                        // Both the tunnel and the bubble events are always raised, and a cancel
                        // from either one stops the change.
                        bool cancelPreview = OnRaisePreviewContentChanging(oldContent, proposedNewContent);
                        bool cancel = OnRaiseContentChanging(oldContent, proposedNewContent);

                        if (cancelPreview == false && cancel == false)
                        {
                            Content = textBox.Text;
                            OnRaiseContentChanged(oldContent, Content);
                        }
                    }
                }
            }
        }

        private void UpdateTextBoxFromContent()
        {
            if (textBox != null)
            {
                string text = string.Empty;

                if (Content != null)
                {
                    text = Content is string ? Content as string : Content.ToString();
                }

                textBox.Text = text;
            }
        }
    }
}
