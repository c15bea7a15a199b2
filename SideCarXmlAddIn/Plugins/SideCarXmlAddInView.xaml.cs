/*
 * Code-behind for the plugin's settings panel: it binds the toggles, the browse button and the
 * path box to view-model properties by name. It also overrides the base view's dialog hook with a
 * file dialog used as a folder picker.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.IO;

using Microsoft.Win32;

using Obratia.Soa.Application.Pipeline.Properties;
using Obratia.Soa.Application.Pipeline.Plugins.ViewModel;
using Obratia.Soa.Application.Pipeline.View;

namespace Obratia.Soa.Application.Pipeline.Plugins
{
	/// <summary>
	/// Interaction logic for SideCarXmlAddInView.xaml
	/// </summary>
	public partial class SideCarXmlAddInView : BaseView
	{
		public SideCarXmlAddInView()
		{
			this.InitializeComponent();
			
			// Insert code required on object creation below this point.
            PublishOnCompletion.SetBinding( ToggleButton.IsCheckedProperty, new Binding( "PublishOnCompletion" ) );
            PublishOnCreation.SetBinding( ToggleButton.IsCheckedProperty, new Binding( "PublishOnCreation" ) );
            Browse.SetBinding( Button.CommandProperty, new Binding( "ChooseDestinationFolder" ) );
            // Two-way with a PropertyChanged trigger, so each keystroke is written into the
            // settings parameter rather than waiting for focus loss.
            DestinationFilePath.SetBinding( TextBox.TextProperty, new Binding( "DestinationFilePath" ) { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged } );
		}

		protected override Boolean OnDisplayDialog( object sender, object info )
		{
			OpenFileDialog chooseFolder = new OpenFileDialog();

			// Set filter options.
            chooseFolder.InitialDirectory = DestinationFilePath.Text;
            // A placeholder file name and a filter that matches no real files, with existence
            // checks off, let the user confirm from inside a folder. Only the folder part of the
            // returned name is kept.
            chooseFolder.FileName = "[Get Folder…]";
			chooseFolder.Filter = "Folders|no.files";
			chooseFolder.CheckFileExists = false;

			Nullable<bool> result = chooseFolder.ShowDialog();

			// Process open file dialog box results
			if( result.HasValue ? result.Value : false )
			{
                DestinationFilePath.Text = Path.GetDirectoryName(chooseFolder.FileName);
				return true;
			}
			return false;
		}
	}
}
