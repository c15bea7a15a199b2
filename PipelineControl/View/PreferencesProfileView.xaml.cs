using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Obratia.Soa.Application.Pipeline.View
{
    /// <summary>
    /// Interaction logic for PreferencesProfileView.xaml
    /// </summary>
    public partial class PreferencesProfileView : UserControl
    {
        #region Constructors
		public PreferencesProfileView()
		{
			InitializeComponent();

            // Set the preferences to be databound to the view model
            // using a OneWay mode because the user is unable to edit the preferences
            // manually.
            Binding binding = new Binding( "Preferences" );
            // OneWay also avoids a write-back to the view model when the text box content changes.
            binding.Mode = BindingMode.OneWay;
            Preferences.SetBinding( TextBox.TextProperty, binding );
        }

        #endregion Constructors

    }
}
