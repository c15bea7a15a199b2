using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Obratia.Soa.Application.Controls
{
    /// <summary>
    /// A button with a drop-down list of menu items. In Split mode the button runs the command of
    /// the current item (Items.CurrentItem) and the arrow opens the list; in Dropdown mode the
    /// button opens the list too.
    /// </summary>
    [TemplatePart(Name = "PART_Button", Type = typeof(ButtonBase))]
    public class SplitButton : ItemsControl
    {
        public static readonly DependencyProperty ModeProperty =
            DependencyProperty.Register("Mode", typeof(SplitButtonMode), typeof(SplitButton),
                new PropertyMetadata(SplitButtonMode.Split));

        public static readonly DependencyProperty IsDropDownOpenProperty =
            DependencyProperty.Register("IsDropDownOpen", typeof(bool), typeof(SplitButton),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        static SplitButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SplitButton),
                new FrameworkPropertyMetadata(typeof(SplitButton)));
        }

        public SplitButton()
        {
            // A click on any item closes the list.
            AddHandler(MenuItem.ClickEvent, new RoutedEventHandler((s, e) => IsDropDownOpen = false));
        }

        public SplitButtonMode Mode
        {
            get { return (SplitButtonMode)GetValue(ModeProperty); }
            set { SetValue(ModeProperty, value); }
        }

        public bool IsDropDownOpen
        {
            get { return (bool)GetValue(IsDropDownOpenProperty); }
            set { SetValue(IsDropDownOpenProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            ButtonBase button = GetTemplateChild("PART_Button") as ButtonBase;
            if (button != null)
            {
                button.Click += OnButtonClick;
            }

            // Items declared in XAML leave the collection before its first item.
            if (Items.CurrentItem == null)
            {
                Items.MoveCurrentToFirst();
            }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new MenuItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is MenuItem;
        }

        /// <summary>
        /// Runs the current item's command; opens the list when there is none to run.
        /// </summary>
        private void OnButtonClick(object sender, RoutedEventArgs e)
        {
            MenuItem current = ItemContainerGenerator.ContainerFromItem(Items.CurrentItem) as MenuItem;
            if (Mode == SplitButtonMode.Dropdown || current == null || current.Command == null)
            {
                IsDropDownOpen = true;
            }
            else if (current.Command.CanExecute(current.CommandParameter))
            {
                current.Command.Execute(current.CommandParameter);
            }
        }
    }
}
