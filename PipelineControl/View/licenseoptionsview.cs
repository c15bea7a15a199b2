/*
 * Shows license status and active policies from the data context. It lets the user choose a
 * license file in a file dialog and hands its path to the view model's ImportLicense command.
 */
#region using

using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using Microsoft.Win32;

using Obratia.Soa.Application.Pipeline.ViewModel;

#endregion

namespace Obratia.Soa.Application.Pipeline.View
{
    public partial class LicenseOptionsView : BaseView
    {
        public LicenseOptionsView()
        {
            InitializeComponent();
            Status.SetBinding(TextBlock.TextProperty, new Binding("StatusText"));
            ActivePolicies.SetBinding(TextBlock.TextProperty, new Binding("ActivePoliciesText"));
            Import.Click += Import_Click;
        }

        private void Import_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing unless the data context is a LicenseOptionsViewModel, so no dialog
            // opens without a model to receive the file.
            var model = DataContext as LicenseOptionsViewModel;
            if (model != null)
            {
                // Starts in the user's documents folder and lists XML files. With CheckFileExists
                // off, a typed name for a file that doesn't exist is still accepted and passed on.
                var dialog = new OpenFileDialog
                {
                    Filter = "Pipeline license|*.xml;",
                    InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                    CheckPathExists = true,
                    CheckFileExists = false,
                    Title = "Import a Pipeline license"
                };

                // GetValueOrDefault treats a null dialog result the same as cancel, so nothing is
                // imported.
                if (dialog.ShowDialog().GetValueOrDefault())
                {
                    model.ImportLicense.Execute(dialog.FileName);
                }
            }
        }
    }
}
