using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Obratia.Soa.Vocabulary.Tokens;
namespace Obratia.Soa.Application.Controls
{
    /// <summary>
    /// Holds a single selected token item.
    /// </summary>
    public class TokenBoxItem : ListBoxItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TokenBoxItem"/> class.
        /// </summary>
        public TokenBoxItem()
        {
        }
        /// <summary>
        /// Initializes static members of the <see cref="TokenBoxItem"/> class.
        /// </summary>
        static TokenBoxItem()
        {
            // Points the default style key at this type so a theme style keyed by TokenBoxItem is
            // applied.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TokenBoxItem),
                new FrameworkPropertyMetadata(typeof(TokenBoxItem)));
        }

        /// <summary>
        /// Selects the item when the right mouse button is pressed.
        /// </summary>
        /// <param name="e">Event args.</param>
        protected override void OnPreviewMouseRightButtonDown(MouseButtonEventArgs e)
        {
            // base is not called, so a right press only selects the item and the ListBox's own
            // mouse handling for this press does not run.
            this.IsSelected = true;
        }

        /// <summary>
        /// Selects the item when the left mouse button is pressed.
        /// </summary>
        /// <param name="e">Event args.</param>
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // base is not called, so a left press always sets selection without the ListBox's
            // extended or toggle selection behavior.
            this.IsSelected = true;
        }
    }

    /// <summary>
    /// A ListBox control that holds Token items.
    /// </summary>
    [System.Windows.StyleTypedProperty(Property = "ItemContainerStyle", StyleTargetType = typeof(TokenBoxItem))]
    public class TokensBox : ListBox
    {
        #region Fields

        /// <summary>
        /// Holds a helper member that does a lot of heavy lifting regarding interacting with Items.
        /// </summary>
        private readonly ItemsHelper itemsHelper;

        /// <summary>
        /// Holds a reference to when a non literal token is removed through the Delkey.
        /// </summary>
        private bool nonLiteralRemovedFromDelkey;

        /// <summary>
        /// Holds the key for the TokenString dependency property.
        /// </summary>
        private static readonly DependencyPropertyKey TokenStringPropertyKey;

        /// <summary>
        /// Holds the TokenString dependency property.
        /// </summary>
        public static readonly DependencyProperty TokenStringProperty;

        /// <summary>
        /// Holds the TokenStringChanged routed event.
        /// </summary>
        public static readonly RoutedEvent TokenStringChangedEvent;
        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="TokensBox"/> class.
        /// </summary>
        public TokensBox()
        {
            // The helper reads and writes whichever collection is in use, the bound ItemsSource or
            // the local Items.
            this.itemsHelper = new ItemsHelper(this);
        }

        /// <summary>
        /// Instantiate static constructor.
        /// </summary>
        static TokensBox()
        {
            // Read-only to outside code; only this class and subclasses can set it, through the
            // protected setter and the key.
            TokenStringPropertyKey =
            DependencyProperty.RegisterReadOnly("TokenString", typeof(string), typeof(TokensBox),
                new FrameworkPropertyMetadata(string.Empty, OnTokenStringPropertyChanged));
            TokenStringProperty = TokenStringPropertyKey.DependencyProperty;

            // Register routed event
            TokenStringChangedEvent = EventManager.RegisterRoutedEvent("TokenStringChanged",
                RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TokensBox));
            //Set Items Panel Template
            FrameworkElementFactory factory = new FrameworkElementFactory(typeof(TokensPanel));
            ItemsPanelTemplate template = new ItemsPanelTemplate(factory);
            // The template is sealed before it is shared as default metadata across all TokensBox
            // instances.
            template.Seal();
            ItemsPanelProperty.OverrideMetadata(typeof(TokensBox), new FrameworkPropertyMetadata(template));
            //Instantiate Custom Style
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TokensBox), new FrameworkPropertyMetadata(typeof(TokensBox)));
            // The local handler attaches property-change handlers and inserts the required
            // literals whenever a new source is bound.
            ItemsSourceProperty.OverrideMetadata(typeof(TokensBox), new FrameworkPropertyMetadata(null, OnItemsSourceChanged));
        }

        #endregion Constructors

        #region Events

        /// <summary>
        /// Occurs when the TokenString property has changed.
        /// </summary>
        public event RoutedEventHandler TokenStringChanged
        {
            add { AddHandler(TokenStringChangedEvent, value); }
            remove { RemoveHandler(TokenStringChangedEvent, value); }
        }
        #endregion Events

        #region Properties

        /// <summary>
        /// Gets the string representation of the Tokens.
        /// </summary>
        public string TokenString
        {
            get { return GetValue(TokenStringProperty) as string; }
            protected set { SetValue(TokenStringPropertyKey, value); }
        }

        /// <summary>
        /// Gets or sets an System.Collections.IEnumerable collection used to generate the content of the
        /// System.Windows.Controls.ItemsControl. This is Tokens only and it overrides the base classes object.
        /// </summary>
        public IEnumerable<Token> ItemsSource
        {
            // Returns null when the bound source is not an IEnumerable<Token>, even though
            // base.ItemsSource is set.
            get { return base.ItemsSource as IEnumerable<Token>; }
            set { base.ItemsSource = value; }
        }
        #endregion Properties

        #region Methods

        /// <summary>
        /// Builds the visual tree for the System.Windows.Controls.ListBox control when a new
        /// template is applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }

        /// <summary>
        /// When overridden in a derived class, returns a new instance of a TokenBoxItem as a container.
        /// </summary>
        /// <returns>A TokenBoxItem.</returns>
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new TokenBoxItem();
        }

        /// <summary>
        /// Defines whether the item is a TokenBoxItem.
        /// </summary>
        /// <param name="item">Item in question.</param>
        /// <returns>True if item is TokenBoxItem.</returns>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is TokenBoxItem;
        }

        /// <summary>
        /// Called when items has changed.
        /// </summary>
        /// <param name="e">Event args.</param>
        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            // Reset is skipped, so a cleared or replaced collection gets no literal upkeep or
            // string refresh here.
            if (e.Action != NotifyCollectionChangedAction.Reset)
            {
                //Queue this process on the UI thread, so that bindings can get populated first
                Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new ThreadStart(() =>
                    {
                        switch (e.Action)
                        {
                            case NotifyCollectionChangedAction.Add:
                                // Every added item, literals included, gets a handler so text
                                // edits inside a literal refresh the string.
                                List<Token> newTokens = e.NewItems.OfType<Token>().ToList();
                                AttachHandlers(newTokens);
                                List<Token> newNonLiteralTokens = (from token in e.NewItems.OfType<Token>()
                                                                   where !(token is Literal)
                                                                   select token).ToList();
                                // Order matters: literals are first added around the new tokens,
                                // then the empty surplus is dropped, then neighboring literals are
                                // merged.
                                EnsureLiteralsBetweenTokens(newNonLiteralTokens);
                                RemoveExcessLiterals();
                                MergeAdjacentNonEmptyLiterals();
                                break;
                            case NotifyCollectionChangedAction.Remove:
                                List<Token> removedTokens = e.OldItems.OfType<Token>().ToList();
                                DetachHandlers(removedTokens);
                                // Unlike the Add case, this takes every non-literal still in
                                // Items, so all tokens are bounded by literals again after a
                                // removal.
                                List<Token> removedNonLiteralTokens = (from token in this.Items.OfType<Token>()
                                                                       where !(token is Literal)
                                                                       select token).ToList();
                                EnsureLiteralsBetweenTokens(removedNonLiteralTokens);
                                // The cleanup after a removal runs only when the removal came from
                                // the Delete or Back key or DeleteSelectedToken; the flag is
                                // cleared right away so it covers one removal.
                                if (nonLiteralRemovedFromDelkey)
                                {
                                    nonLiteralRemovedFromDelkey = false;
                                    List<Token> newNotLiteralTokens = (from token in e.OldItems.OfType<Token>()
                                                                       where !(token is Literal)
                                                                       select token).ToList();
                                    if (newNotLiteralTokens.Count > 0)
                                    {
                                        RemoveExcessLiterals();
                                        MergeAdjacentNonEmptyLiterals();
                                    }
                                    // Keeps an empty literal so the box never becomes empty.
                                    EnsureAtLeastOneLiteral();
                                }
                                break;
                        }
                        // Runs after every Add or Remove, including removals that did not go
                        // through the delete key.
                        RefreshTokenString();
                    })); //End Dispatcher Method
            }
        }

        /// <summary>
        /// Called when key is pressed.
        /// </summary>
        /// <param name="e">Event args.</param>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Only non-literal tokens are deleted by key; on a selected literal the key is passed
            // on so it can edit text.
            switch (e.Key)
            {
                case Key.Back:
                case Key.Delete:
                    Token token = SelectedItem as Token;
                    if (token != null && !(token is Literal))
                    {
                        // Set before removing so the queued OnItemsChanged step knows to run the
                        // full cleanup.
                        nonLiteralRemovedFromDelkey = true;
                        itemsHelper.Remove(token);
                        e.Handled = true;
                    }
                    break;
                default:
                    break;
            }

            // The base handler runs even when e.Handled is true.
            base.OnKeyDown(e);
        }

        /// <summary>
        /// Deletes the selected token.
        /// </summary>
        /// <returns>True if deleted otherwise false.</returns>
        public bool DeleteSelectedToken()
        {
            // Same rule as the delete key: literals are never removed this way, and false is
            // returned.
            Token token = SelectedItem as Token;
            if (token != null && !(token is Literal))
            {
                nonLiteralRemovedFromDelkey = true;
                itemsHelper.Remove(token);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Called when the TokenString property value changes.
        /// </summary>
        /// <param name="newValue">New string value.</param>
        protected virtual void OnTokenStringChanged(string newValue)
        {
            RaiseEvent(new RoutedEventArgs(TokenStringChangedEvent, this));
        }


        /// <summary>
        /// Ensures that the argumented tokens are bounded before and after by literals.
        /// </summary>
        /// <param name="tokens">Tokens in question.</param>
        private void EnsureLiteralsBetweenTokens(List<Token> tokens)
        {
            if (tokens != null)
            {
                List<Token> nonLiteralTokens = (from token in tokens
                                                where !(token is Literal)
                                                select token).ToList();
                foreach (Token token in nonLiteralTokens)
                {
                    // Uses the token's current index for each side, because inserting before the
                    // token moves it right by one.
                    int index = itemsHelper.IndexOf(token) - 1;
                    InsertLiteralIfMissing(index);
                    // When the token is last, this index equals Count and InsertLiteralIfMissing
                    // appends a literal.
                    index = itemsHelper.IndexOf(token) + 1;
                    InsertLiteralIfMissing(index);
                }
            }
        }


        /// <summary>
        /// Adds a literal to the collection if none exist.
        /// </summary>
        private void EnsureAtLeastOneLiteral()
        {
            if (this.itemsHelper.Count == 0)
            {
                this.itemsHelper.Add(new Literal());
            }
        }

        /// <summary>
        /// Inserts a Literal if one is not at the specified index.
        /// </summary>
        /// <param name="index">Index to insert.</param>
        private void InsertLiteralIfMissing(int index)
        {
            // A token at index 0 makes the prior index -1; it is set to 0 so a literal goes in
            // front of the token.
            if (index < 0)
            {
                index = 0;
            }
            Literal item = new Literal();
            // A literal is inserted only where the slot holds something else; an existing literal
            // is kept.
            if (index >= 0 && index < itemsHelper.Count)
            {
                Literal existing = itemsHelper[index] as Literal;
                if (existing == null)
                {
                    this.itemsHelper.Insert(index, item);
                }
            }
            else if (index >= itemsHelper.Count)
            {
                this.itemsHelper.Add(item);
            }
        }

        /// <summary>
        /// Iterates through the literal Token collection and finds any literals that are 
        /// not adjacent to non literal tokens.
        /// </summary>
        private void RemoveExcessLiterals()
        {
            //Get list of literal tokens that are empty.
            List<Literal> emptyLiterals = (from literal in Items.OfType<Literal>()
                                           where string.IsNullOrEmpty(literal.Value)
                                           select literal).ToList();
            //Collection to contain tokens to remove.
            List<Literal> literalsToRemove = new List<Literal>();
            //loop through literal tokens that are empty
            foreach (Literal literal in emptyLiterals)
            {
                //Get the index in this items collection.
                int literalIndex = this.Items.IndexOf(literal);
                //Get item before literal.
                int priorIndex = literalIndex - 1;
                //Get item after the literal.
                int nextIndex = literalIndex + 1;
                //Determine of prior item or next item is a non literal token.
                bool isNonEmptyPriorLiteralOrTokenItem = IsNonEmptyLiteralOrRegToken(priorIndex);
                // An empty literal is kept when a neighbor is a token or a non-empty literal,
                // unless a literal sits next to it.
                bool isNonEmptyNextLiteralOrTokenItem = IsNonEmptyLiteralOrRegToken(nextIndex);
                bool isLiteralOnBothSides = IsLiteral(priorIndex);
                // The name says both sides, but |= makes this true when a literal is on either
                // side.
                isLiteralOnBothSides |= IsLiteral(nextIndex);

                //If prior literal token is not non empty Literal and is not 
                //surrounded on both side by literals remove it otherwise leave it.
                if (!isNonEmptyPriorLiteralOrTokenItem && !isNonEmptyNextLiteralOrTokenItem || isLiteralOnBothSides)
                {
                    //empty literal does not get removed if it is the only item in the collection.
                    bool isOnlyItem = this.itemsHelper.Count == 1;
                    // Count is read again on each pass, but removal happens only after the loop,
                    // so this compares against the size before any removal.
                    if (!isOnlyItem)
                    {
                        literalsToRemove.Add(literal);
                    }
                }
            }
            //remove literals that are tagged for removal.
            foreach (Literal token in literalsToRemove)
            {
                this.itemsHelper.Remove(token);
            }
        }


        /// <summary>
        /// Iterates through the literal Token collection and finds consective literals and
        /// merges there values and removes the excess literal.
        /// </summary>
        private void MergeAdjacentNonEmptyLiterals()
        {
            // Walked from last to first so each literal's text is added onto its left neighbor,
            // and a run like "a","b","c" ends as "abc" in the first one.
            List<Literal> literals = Items.OfType<Literal>().ToList();
            //Collection to contain tokens to remove.
            List<Literal> tokensToRemove = new List<Literal>();

            int count = literals.Count;
            for (int i = count - 1; i >= 0; i--)
            {
                Literal literal = literals[i];
                // Removed literals are still in the list until the end, so this index lookup must
                // use Items, which still holds them at this point.
                int literalIndex = this.Items.IndexOf(literal);
                int priorIndex = literalIndex - 1;
                if (this.IsLiteral(priorIndex))
                {
                    Literal priorLiteral = itemsHelper[priorIndex] as Literal;
                    // Value is joined by string concatenation, so a null on either side counts as
                    // empty.
                    priorLiteral.Value = priorLiteral.Value + literal.Value;
                    //This literal token is no longer needed.
                    tokensToRemove.Add(literal);
                }
            }

            //remove literals that are tagged for removal.
            foreach (Literal token in tokensToRemove)
            {
                this.itemsHelper.Remove(token);
            }
        }

        /// <summary>
        /// Determines whether item at index is a literal token of has a value 
        /// otherwise determines whether item is a non literal token.
        /// </summary>
        /// <param name="index">Index in question</param>
        /// <returns>True if literal token and is not empty.</returns>
        private bool IsNonEmptyLiteralOrRegToken(int index)
        {
            // Out-of-range indexes and items that are not Tokens count as false.
            bool isNonEmptyLiteralOrRegToken = false;
            if (index >= 0 && index < itemsHelper.Count)
            {
                Token item = itemsHelper[index] as Token;
                Literal literal = item as Literal;
                if (literal != null && !string.IsNullOrEmpty(literal.Value))
                {
                    isNonEmptyLiteralOrRegToken = true;
                }
                else if (item != null && !(item is Literal))
                {
                    isNonEmptyLiteralOrRegToken = true;
                }
            }
            return isNonEmptyLiteralOrRegToken;
        }

        /// <summary>
        /// Determines whether item is a literal token.
        /// </summary>
        /// <param name="index">Index in question</param>
        /// <returns>True if literal token.</returns>
        private bool IsLiteral(int index)
        {
            bool isLiteral = false;
            if (index >= 0 && index < itemsHelper.Count)
            {
                // Out-of-range indexes give false, so the ends of the list do not count as
                // literals.
                isLiteral = itemsHelper[index] as Literal != null;
            }
            return isLiteral;
        }

        /// <summary>
        /// Refreshes the Token string representation.
        /// </summary>
        private void RefreshTokenString()
        {
            // Background priority puts serialization after the ContextIdle item upkeep has run.
            Dispatcher.BeginInvoke(new Action(
               (()
                   =>
                   {
                       TokensDocument document = new TokensDocument();
                       // SourceCollection is the bound source or, with no ItemsSource, the
                       // ItemCollection; its Token items are taken either way.
                       IEnumerable<Token> source = Items.SourceCollection.OfType<Token>();
                       // The document receives a copy, so serializing does not enumerate the
                       // live collection.
                       var tokens = new ObservableCollection<Token>(source);
                       document.Tokens = tokens;
                       string tokenString = string.Empty;
                       try
                       {
                           tokenString = document.Serialize();
                           TokenString = tokenString;
                       }
                       catch (Exception) { }
                   })), DispatcherPriority.Background);
        }

        /// <summary>
        /// Attaches event handlers to .argumented Tokens.
        /// </summary>
        /// <param name="newTokens">Tokens to that PropertyChanged Event handlers will be attached to.</param>
        private void AttachHandlers(List<Token> newTokens)
        {
            foreach (Token token in newTokens)
            {
                //Property change events to Document are for Value and Format changes.
                token.PropertyChanged += OnTokenPropertyChanged;
            }
        }

        /// <summary>
        /// Detaches event handlers to .argumented Tokens.
        /// </summary>
        /// <param name="removedTokens">Tokens that PropertyChanged Event handlers will be removed from.</param>
        private void DetachHandlers(List<Token> removedTokens)
        {
            foreach (Token token in removedTokens)
            {
                token.PropertyChanged -= this.OnTokenPropertyChanged;
            }
        }

        /// <summary>
        /// Called when Token property is changed.
        /// </summary>
        /// <param name="sender">Token that changed.</param>
        /// <param name="e">Event args.</param>
        private void OnTokenPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only Value and Format changes change the serialized string; other property changes
            // are ignored.
            if (e.PropertyName == "Value" || e.PropertyName == "Format")
            {
                RefreshTokenString();
            }
        }


        /// <summary>
        /// Handle Items Source Changed event.
        /// </summary>
        /// <param name="obj">Object that changed</param>
        /// <param name="e">Event args.</param>
        private static void OnItemsSourceChanged(DependencyObject obj,
            DependencyPropertyChangedEventArgs e)
        {
            TokensBox tokenBox = obj as TokensBox;
            //Only re-attach handlers if collection has changed.
            if (tokenBox != null && tokenBox.ItemsSource != e.OldValue)
            {
                //Remove handlers for old for all items in old collection if any
                IEnumerable oldComp = e.OldValue as IEnumerable;
                // Handlers are taken off the old collection's tokens so replaced tokens no longer
                // refresh this control.
                if (oldComp != null && oldComp is IEnumerable)
                {
                    //Remove handlers for old for all items in old collection.
                    List<Token> removedItems = oldComp.OfType<Token>().ToList();
                    tokenBox.DetachHandlers(removedItems);
                }
                //Add handlers if new collection has any items
                if (tokenBox.ItemsSource != null)
                {
                    List<Token> newItems = null;
                    newItems = (tokenBox.ItemsSource).OfType<Token>().ToList();
                    //Add handlers for new for all items in new collection.
                    tokenBox.AttachHandlers(newItems);
                    // The box must not be empty, so a literal is added first; the new literal is
                    // not in newItems and gets no handler here.
                    tokenBox.EnsureAtLeastOneLiteral();
                    tokenBox.EnsureLiteralsBetweenTokens(newItems);
                }
            }
        }

        /// <summary>
        /// Handle TokenString property change.
        /// </summary>
        /// <param name="obj">Object that changed</param>
        /// <param name="e">Event args.</param>
        private static void OnTokenStringPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            TokensBox tokenBox = obj as TokensBox;
            if (tokenBox != null)
            {
                //Signal that a property was changed
                //The string generally represents a view from bindings.
                tokenBox.OnTokenStringChanged(e.NewValue as string);
                // The string change can change the measured size, so layout is redone.
                tokenBox.InvalidateMeasure();
            }
        }

        /// <summary>
        /// If exists scrolls into view the last Token item in the collection.
        /// </summary>
        public void ScrollToLastToken()
        {
            // Throws when the box has no items, because the index is then -1.
            ScrollIntoView(this.itemsHelper[itemsHelper.Count - 1]);
        }
        #endregion Methods

        /// <summary>
        /// Provides some handy methods that are useful when dealing with ItemsControls.
        /// </summary>
        private class ItemsHelper
        {

            /// <summary>
            /// Holds the control that operations will be performed on.
            /// </summary>
            private ItemsControl itemsControl;

            /// <summary>
            /// Initializes a new instance of the <see cref="ItemsHelper"/> class.
            /// </summary>
            /// <param name="itemsControl">Control for operations.</param>
            public ItemsHelper(ItemsControl itemsControl)
            {
                this.itemsControl = itemsControl;
            }

            /// <summary>
            /// Gets the number of items in the control.
            /// </summary>
            public int Count
            {
                get
                {
                    int count = 0;
                    // A non-null IList always wins; the generic route is used only when it is null
                    // and a source is bound.
                    IList list = GetIList();
                    Type genericList = GetGenericIListType();
                    if (list != null)
                    {
                        count = list.Count;
                    }
                    else if (genericList != null)
                    {
                        Type genericICollectionInterface = genericList.GetInterface("ICollection`1");
                        // Count is read through ICollection<T> by reflection, because IList<T>
                        // does not declare Count itself.
                        count = (int)genericICollectionInterface.GetProperty("Count", typeof(int)).GetValue(this.itemsControl.ItemsSource, null);
                    }
                    return count;
                }
            }

            /// <summary>
            /// Gets the item at the specified index.
            /// </summary>
            /// <param name="index">Index of item to get.</param>
            /// <returns>Requested item.</returns>
            public object this[int index]
            {
                get
                {
                    object item = null;
                    IList list = GetIList();
                    Type genericList = GetGenericIListType();
                    if (list != null)
                    {
                        item = list[index];
                    }
                    else if (genericList != null)
                    {
                        item = genericList.GetProperty("Item").GetValue(this.itemsControl.ItemsSource, new object[] { index });
                    }
                    return item;
                }
            }

            /// <summary>
            /// Gets the index of the item.
            /// </summary>
            /// <param name="item">Item to get the index for.</param>
            /// <returns>Items index.</returns>
            public int IndexOf(object item)
            {
                int index = -1;
                IList list = GetIList();
                Type genericList = GetGenericIListType();
                if (list != null)
                {
                    index = list.IndexOf(item);
                }
                else if (genericList != null)
                {
                    index = (int)genericList.GetMethod("IndexOf").Invoke(this.itemsControl.ItemsSource, new object[] { item });
                }
                return index;
            }

            /// <summary>
            /// Adds item.
            /// </summary>
            /// <param name="item">Item to add.</param>
            /// <returns>Added item.</returns>
            public int Add(object item)
            {
                // The generic route returns -1 because ICollection<T>.Add gives no index.
                int index = -1;
                IList list = GetIList();
                Type genericList = GetGenericIListType();
                if (list != null)
                {
                    index = list.Add(item);
                }
                else if (genericList != null)
                {
                    Type genericICollectionInterface = genericList.GetInterface("ICollection`1");
                    genericICollectionInterface.GetMethod("Add").Invoke(this.itemsControl.ItemsSource, new object[] { item });
                }
                return index;
            }

            /// <summary>
            /// Removes the item.
            /// </summary>
            /// <param name="item">Item to to remove.</param>
            /// <returns>True if removed, otherwise false.</returns>
            public bool Remove(object item)
            {
                bool wasRemoved = false;
                IList list = GetIList();
                Type genericList = GetGenericIListType();
                if (list != null)
                {
                    // IList.Remove reports nothing, so true is returned here even when the item
                    // was not present.
                    list.Remove(item);
                    wasRemoved = true;
                }
                else if (genericList != null)
                {
                    Type genericICollectionInterface = genericList.GetInterface("ICollection`1");
                    wasRemoved = (bool)genericICollectionInterface.GetMethod("Remove").Invoke(this.itemsControl.ItemsSource, new object[] { item });
                }
                return wasRemoved;
            }

            /// <summary>
            /// Inserts a item at the specified index.
            /// </summary>
            /// <param name="index">Index to insert at.</param>
            /// <param name="item">Item to insert.</param>
            public void Insert(int index, object item)
            {
                IList list = GetIList();
                Type genericList = GetGenericIListType();
                if (list != null)
                {
                    list.Insert(index, item);
                }
                else if (genericList != null)
                {
                    genericList.GetMethod("Insert").Invoke(this.itemsControl.ItemsSource, new object[] { index, item });
                }
            }

            /// <summary>
            /// Gets an System.Collections.IList when box not bound to a collection.
            /// </summary>
            /// <returns>IList of items.</returns>
            private IList GetIList()
            {
                IList list = null;
                if (itemsControl.ItemsSource != null)
                {
                    // The cast is on the control, not its source, so for a bound ListBox this
                    // gives null and the generic IList<T> route is used.
                    list = itemsControl as IList;
                }
                //Get IList returned by Items, when control is not initialized by a collection
                else if (itemsControl.Items != null)
                {
                    // Without ItemsSource the local ItemCollection is edited directly.
                    list = itemsControl.Items;
                }
                return list;
            }

            /// <summary>
            /// Gets the generic list type.
            /// </summary>
            /// <returns>The System.Type of the generic IList of the collection.</returns>
            private Type GetGenericIListType()
            {
                Type genericList = null;
                if (itemsControl.ItemsSource != null)
                {
                    Type collectionType = itemsControl.ItemsSource.GetType();
                    // Null when the bound source does not implement IList<T>; every helper member
                    // then does nothing or returns its default.
                    genericList = collectionType.GetInterface("IList`1");
                }
                return genericList;
            }
        }
    }
}
