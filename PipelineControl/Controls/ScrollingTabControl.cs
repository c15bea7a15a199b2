using System;
using System.Windows;
using System.Windows.Controls;
using Obratia.Soa.Application.Pipeline.Decorators;
using System.Windows.Input;

namespace Obratia.Soa.Application.Pipeline.Controls
{
	/// <summary>
	/// A TabControl with scrolling support
	/// </summary>
	[TemplatePart(Name="PART_HeaderPanel", Type=typeof(ScrollingTabPanel))]
	public class ScrollingTabControl : TabControl
	{
		/// <summary>
		/// Null until OnApplyTemplate finds a ScrollingTabPanel named PART_HeaderPanel; while null,
		/// both scroll commands stay disabled.
		/// </summary>
		private ScrollingTabPanel headerPanel;

		/// <summary>
		/// Initializes a new instance of the ScrollingTabControl
		/// </summary>
		public ScrollingTabControl(){
		}

		/// <summary>
		/// Static constructor
		/// </summary>
		static ScrollingTabControl(){
			// Makes the control look up its own default style keyed by this type rather than the
			// TabControl style.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ScrollingTabControl),
				new FrameworkPropertyMetadata(typeof(ScrollingTabControl)));
			
			// Set our "ItemsPanel" property to the new ScrollingTabPanel
			ItemsPanelTemplate template = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(ScrollingTabPanel)));
			// A template shared by the metadata of every instance must be sealed before it is used
			// as a default value.
			template.Seal();
			ItemsPanelProperty.OverrideMetadata(typeof(ScrollingTabControl), new FrameworkPropertyMetadata(template));
			
			// Prevent the ItemsControl from overriding our ContentTemplate, ContentTemplateSelector,
			// and ContentStringFormat properties
			ContentTemplateProperty.OverrideMetadata(typeof(ScrollingTabControl),
				new FrameworkPropertyMetadata(null));
			ContentTemplateSelectorProperty.OverrideMetadata(typeof(ScrollingTabControl),
				new FrameworkPropertyMetadata(null));
			ContentStringFormatProperty.OverrideMetadata(typeof(ScrollingTabControl),
				new FrameworkPropertyMetadata(null));

            // Runs once per type, so the class command bindings are registered exactly once and
            // apply to every instance.
            InitializeCommands();
		}

        #region Initialization

        /// <summary>
        /// Initializes tab control command.
        /// </summary>
        private static void InitializeCommands()
        {
            CanExecuteRoutedEventHandler canExecuteCommand;

            // ScrollRight Button
            scrollRightCommand = new RoutedCommand("ScrollRightCommand", typeof(ScrollingTabControl));
            canExecuteCommand = OnCanScrollRightCommand;
            // Class bindings let any element inside the template raise the command and reach the
            // control owning it by routing.
            CommandManager.RegisterClassCommandBinding(
                typeof(ScrollingTabControl),
                new CommandBinding(scrollRightCommand, OnScrollRightCommand, canExecuteCommand));

            // ScrollLeft Button
            scrollLeftCommand = new RoutedCommand("ScrollLeftCommand", typeof(ScrollingTabControl));
            canExecuteCommand = OnCanScrollLeftCommand;
            CommandManager.RegisterClassCommandBinding(
                typeof(ScrollingTabControl),
                new CommandBinding(scrollLeftCommand, OnScrollLeftCommand, canExecuteCommand));
        }
        
        #endregion

        private static ICommand scrollRightCommand;
        private static ICommand scrollLeftCommand;

        /// <summary>
        /// Gets ScrollRightCommand.
        /// </summary>
        public static ICommand ScrollRightCommand
        {
            get { return scrollRightCommand; }
        }

        /// <summary>
        /// Gets ScrollLeftCommand.
        /// </summary>
        public static ICommand ScrollLeftCommand
        {
            get { return scrollLeftCommand; }
        }

        /// <summary>
        /// Can execute ScrollRightCommand
        /// </summary>
		private bool CanScrollRight
		{
			get
			{
				bool canLine = false;

				if(headerPanel != null)
				{
					// Scrolling right is allowed only while content overflows and the offset has
					// not reached the overflow width. For example, extent 600 and viewport 400
					// allow offsets below 200.
					double scrollable = headerPanel.ExtentWidth - headerPanel.ViewportWidth;
					bool canScroll = scrollable > 0 && headerPanel.HorizontalOffset < scrollable;
					canLine = canScroll && headerPanel.CanHorizontallyScroll;
				}
				return canLine;
			}
		}

        /// <summary>
        /// Can execute ScrollLeftCommand
        /// </summary>
		private bool CanScrollLeft
		{
			get
			{
				bool canLine = false;

				if(headerPanel != null)
				{
					double scrollable = headerPanel.ExtentWidth - headerPanel.ViewportWidth;
					// Scrolling left requires both overflow and a positive offset.
					bool canScroll = scrollable > 0 && headerPanel.HorizontalOffset > 0;
					canLine = canScroll && headerPanel.CanHorizontallyScroll;
				}
				return canLine;
			}
		}

		/// <summary>
		/// Gets the header panel used by the control.
		/// </summary>
		public override void OnApplyTemplate()
		{
			// Read before the base call; a template without a matching part leaves headerPanel
			// null rather than throwing.
			headerPanel = GetTemplateChild("PART_HeaderPanel") as ScrollingTabPanel;
			base.OnApplyTemplate();
		}

        protected override Size MeasureOverride(Size constraint)
		{
			Size result = base.MeasureOverride(constraint);

            // Design: allows us to update the enabled/disabled state of the Scroll Left/Right TabItems
			CommandManager.InvalidateRequerySuggested();
			return result;
		}

        /// <summary>
        /// Command handler to scroll the tab panel right.
        /// </summary>
		private void OnScrollRight()
		{
			// Re-checks the CanExecute rule, because Executed can still arrive after the state has
			// changed.
			if(CanScrollRight && headerPanel != null)
			{
				headerPanel.LineRight();
			}
		}

        /// <summary>
        /// Command handler to scroll the tab panel left.
        /// </summary>
		private void OnScrollLeft()
		{
			if(CanScrollLeft && headerPanel != null)
			{
				headerPanel.LineLeft();
			}
		}

        /// <summary>
        /// Implementation of Scroll Right Command
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Arg.</param>
		private static void OnScrollRightCommand(object sender, ExecutedRoutedEventArgs e)
		{
			ScrollingTabControl tabControl = sender as ScrollingTabControl;
			if(tabControl!=null)
			{
				tabControl.OnScrollRight();
			}
		}

        /// <summary>
        /// Implementation of Scroll Right CanExecute Command
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Arg.</param>
		private static void OnCanScrollRightCommand(object sender, CanExecuteRoutedEventArgs e)
		{
			ScrollingTabControl tabControl = sender as ScrollingTabControl;
			if(tabControl!=null)
			{
				e.CanExecute = tabControl.CanScrollRight;
				// Marks the query handled so routing stops at this control.
				e.Handled = true;
			}
		}

        /// <summary>
        /// Implementation of Scroll Left Command
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Arg.</param>
		private static void OnScrollLeftCommand(object sender, ExecutedRoutedEventArgs e)
		{
			ScrollingTabControl tabControl = sender as ScrollingTabControl;
			if(tabControl!=null)
			{
				tabControl.OnScrollLeft();
				// The left handler marks Executed handled, but OnScrollRightCommand does not.
				e.Handled = true;
			}
		}

        /// <summary>
        /// Implementation of Scroll Left CanExecute Command
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Arg.</param>
		private static void OnCanScrollLeftCommand(object sender, CanExecuteRoutedEventArgs e)
		{
			ScrollingTabControl tabControl = sender as ScrollingTabControl;
			if (tabControl != null)
			{
				// Unlike the right-hand query, this does not set Handled, so routing continues to
				// ancestors.
				e.CanExecute = tabControl.CanScrollLeft;
			}
		}
	}
}
