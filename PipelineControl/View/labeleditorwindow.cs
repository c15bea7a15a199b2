/*
 * Hosts the label editor: a folder box with a browse button, an editable list of label files, a
 * detail view for the selected label, and New and Delete buttons, all bound to a
 * LabelEditorViewModel. Renames typed into list items are routed to the view model, which can veto
 * them. The view model raises DisplayDialog to ask the window for either a rename-error box or a
 * folder chooser. When the window closes, the view model is told first and then the constructor's
 * subscriptions are removed.
 */
#region using

using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.CompilerServices;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using Microsoft.Win32;

using Obratia.Soa.Application.Pipeline.ViewModel;
using Obratia.Soa.Application.Pipeline.Controls;
using Obratia.Soa.Application.Pipeline.Properties;

#endregion

namespace Obratia.Soa.Application.Pipeline.View
{
    public partial class LabelEditorWindow
    {
        /// <summary>
        /// The delegate is kept in a field so the same instance can be passed to RemoveHandler when
        /// the window closes.
        /// </summary>
        private readonly ContentChangingHandler contentChangingHandler;
        public LabelEditorWindow()
        {
            InitializeComponent();

            // TwoWay mode with a PropertyChanged trigger pushes every keystroke in the folder box
            // to the view model, not only when focus leaves the box.
            var binding = new Binding("LabelFolder")
            {
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };
            LabelFolder.SetBinding(TextBox.TextProperty, binding);

            var binding2 = new Binding("LabelFolder")
            {
                Mode = BindingMode.OneWay
            };
            LabelFolder.SetBinding(ToolTipProperty, binding2);

            Browse.SetBinding(Button.CommandProperty, new Binding("ChooseLabelFolder") );

            LabelFiles.SetBinding(EditableListBox.ItemsSourceProperty, new Binding("LabelFiles") );
            LabelFiles.SetBinding(EditableListBox.SelectedValueProperty, new Binding("SelectedLabelFile"));
            // Item containers don't exist yet at this point, so tooltips are attached later, once
            // the generator reports its containers.
            LabelFiles.ItemContainerGenerator.StatusChanged += OnLabelFilesContainerGeneratorStatusChanged;

            LabelView.SetBinding( LabelView.DataContextProperty, new Binding("SelectedLabelViewModel") );

            contentChangingHandler = OnListBoxItemContentChanging;
            AddHandler( EditableListBoxItem.PreviewContentChangingEvent, contentChangingHandler );

            New.SetBinding(Button.CommandProperty, new Binding("NewCommand") );
            New.ToolTip = Properties.Resources.NewLabelFileToolTip;

            SelectedLabelName.SetBinding(TextBlock.TextProperty, new Binding("SelectedLabelFile"));
                
            Delete.SetBinding(Button.CommandProperty, new Binding("DeleteCommand"));
            Delete.ToolTip = Properties.Resources.DeleteLabelFileToolTip;

            Closed += OnLabelEditorWindowClosed;
        }

        /// <summary>
        /// Runs on every generator status change but acts only when containers are generated. Items
        /// without a realized container give null and are skipped. The existing-binding check stops
        /// repeated passes from rebinding an item. Each tooltip mirrors the item's own Content, so
        /// a renamed item shows its new name.
        /// </summary>
        void OnLabelFilesContainerGeneratorStatusChanged(object sender, EventArgs e)
        {
            var generator = LabelFiles.ItemContainerGenerator;
            if (generator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
            {
                foreach (var item in LabelFiles.Items)
                {
                    var labelFileItem = generator.ContainerFromItem(item) as EditableListBoxItem;
                    if (labelFileItem != null)
                    {
                        var expr = labelFileItem.GetBindingExpression(ToolTipProperty);
                        if (expr == null)
                        {
                            var binding = new Binding("Content") { Source = labelFileItem };
                            labelFileItem.SetBinding(ToolTipProperty, binding);
                        }
                    }
                }
            }
        }

        void OnLabelEditorWindowClosed(object sender, EventArgs e)
        {
            // Notifies the view model first, then undoes the routed-event and generator
            // subscriptions made in the constructor.
            var model = DataContext as LabelEditorViewModel;
            if ( model != null )
            {
                model.Closed();
            }

            RemoveHandler( EditableListBoxItem.PreviewContentChangingEvent, contentChangingHandler );
            LabelFiles.ItemContainerGenerator.StatusChanged -= OnLabelFilesContainerGeneratorStatusChanged;
        }

        /// <summary>
        /// On each DataContext change, moves the DisplayDialog subscription from the old view model
        /// to the new one so only the current model can open dialogs. A value on either side that
        /// isn't a LabelEditorViewModel is ignored.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property.Name == DataContextProperty.Name)
            {
                var oldValue = e.OldValue as LabelEditorViewModel;
                if ( oldValue != null )
                {
                    oldValue.DisplayDialog -= OnDisplayDialog;
                }

                var newValue = e.NewValue as LabelEditorViewModel;
                if ( newValue != null)
                {
                    newValue.DisplayDialog += OnDisplayDialog;
                }
            }
        }

        /// <summary>
        /// Returns true in both branches. A CantRenameLabelError shows its Reason in an error box,
        /// and any other info opens the folder chooser.
        /// </summary>
        protected bool OnDisplayDialog(object sender, object info)
        {
            if ( info is CantRenameLabelError)
            {
                var error = info as CantRenameLabelError;

                Controls.MessageBox.Show(this, error.Reason, Properties.Resources.CantRenameLabelCaption, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            else
            {
                // An OpenFileDialog serves as a folder picker. The placeholder file name, a filter
                // that matches no ordinary files, and CheckFileExists set to false let the user
                // accept while inside a folder.
                var dialog = new OpenFileDialog { InitialDirectory = LabelFolder.Text, FileName = @"[Get Folder…]", Filter = @"Folders|no.files",CheckFileExists = false};
                if (dialog.ShowDialog().GetValueOrDefault())
                {
                    // Only the directory part is kept, so a returned path ending in \Labels\[Get
                    // Folder…] becomes the Labels folder. It is written to both the text box and
                    // the model.
                    LabelFolder.Text = Path.GetDirectoryName(dialog.FileName);
                    var model = DataContext as LabelEditorViewModel;
                    if (model != null)
                    {
                        model.LabelFolder = LabelFolder.Text;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Handles the preview event for every editable list item in the window. RenameLabel
        /// decides the outcome, and a false result cancels the edit so the item keeps its old text.
        /// Without a LabelEditorViewModel, the event is left unhandled and not cancelled.
        /// </summary>
        private void OnListBoxItemContentChanging(object sender, ContentChangingEventArgs args)
        {
            var model = DataContext as LabelEditorViewModel;
            if ( model != null )
            {
                args.Cancel = !model.RenameLabel(args.OldContent as string, args.NewContent as string);
                args.Handled = true;
            }
        }
    }
}
