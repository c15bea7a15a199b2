/*
 * Lets the user pick a folder from a tree of InterplayFolderViewModel items bound to
 * InterplayFolders on the data context. A nested selector builds a recursive hierarchical template
 * for each folder level. OK is enabled by CanSaveSettings and sets DialogResult before closing,
 * while Cancel and the templated close button only close. The templated title bar lets the user
 * drag the window.
 */
#region using

using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

using Obratia.Soa.Application.Pipeline.ViewModel;

#endregion

namespace Obratia.Soa.Application.Pipeline.View
{

    [SuppressMessage( "StyleCop.CSharp.OrderingRules", "SA1201:ElementsMustAppearInTheCorrectOrder", Justification = "Reviewed. Suppression is OK here." )]
    public partial class InterplayBrowseDialog
    {
        /// <summary>
        /// Each template it builds uses a fresh selector for its children, so nested
        /// InterplayFolders of any depth render with InterplayFolderView.
        /// </summary>
        public class InterplayFolderSelector : DataTemplateSelector
        {
            public HierarchicalDataTemplate GetHierarchicalDataTemplate( System.Type viewModel, System.Type view )
            {
                return  new HierarchicalDataTemplate
                {
                    DataType = viewModel,
                    ItemTemplateSelector = new InterplayFolderSelector(),
                    ItemsSource = new Binding( "InterplayFolders" ),
                    VisualTree = new FrameworkElementFactory( view )
                };
            }
            /// <summary>
            /// Items that are not InterplayFolderViewModel get null, meaning no template is chosen
            /// for them.
            /// </summary>
            public override DataTemplate SelectTemplate( object item, DependencyObject container )
            {
                if (item is InterplayFolderViewModel)
                {
                    return GetHierarchicalDataTemplate( typeof( InterplayFolderViewModel ), typeof( InterplayFolderView ) );
                }
                return null;
            }
        }

        private UIElement titleBarPart;
        private Button closeButtonPart;

        public InterplayBrowseDialog()
        {
            InitializeComponent();
            Cancel.Click += OnCancelClick;
            OK.Click += OnOKClick;

            var binding = new Binding( "CanSaveSettings" );
            OK.SetBinding( IsEnabledProperty, binding );

            InterplayTree.SetBinding( ItemsControl.ItemsSourceProperty, new Binding( "InterplayFolders" ) );
            InterplayTree.ItemTemplateSelector = new InterplayFolderSelector();
        }

        /// <summary>
        /// The window's template must define PART_TitleBar and PART_CloseButton, because handlers
        /// are attached to the results of GetTemplateChild without a null check.
        /// </summary>
        public override void OnApplyTemplate()
        {
            titleBarPart =  GetTemplateChild( "PART_TitleBar" ) as UIElement;
            titleBarPart.MouseLeftButtonDown += OnTitleBarLeftMouseButtonDown;

            closeButtonPart = this.GetTemplateChild( "PART_CloseButton" ) as Button;
            closeButtonPart.Click += OnCancelClick;

            base.OnApplyTemplate();
        }

        private void OnTitleBarLeftMouseButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove only works while the left mouse button is down, which is why it is wired to
            // MouseLeftButtonDown.
            DragMove();
        }

        private void OnOKClick( object sender, RoutedEventArgs e )
        {
            // A true DialogResult lets the caller of ShowDialog tell acceptance apart from Cancel,
            // which leaves the result unset so ShowDialog returns false.
            DialogResult = true;
            Close();
        }

        private void OnCancelClick( object sender, RoutedEventArgs e )
        {
            Close();
        }
    }
}
