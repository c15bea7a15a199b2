/*
 * Edits a file-name pattern as a row of tokens plus a split button of token choices. Whenever the
 * token string changes, it is copied into the DataContext, which may be either of two view-model
 * types. When the choice menu's containers are generated, each menu item is bound to the context's
 * InsertToken command, with the token's type as parameter. A click on a menu item marks the token
 * row to scroll to its end after the next change. The generator handler is attached on Loaded and
 * detached on Unloaded.
 */
using System.Windows;
using System.Windows.Controls;
using Obratia.Soa.Application.Controls;
using Obratia.Soa.Application.Pipeline.ViewModel;
using System;

namespace Obratia.Soa.Application.Pipeline.View
{
	public partial class FileNameTokensView : UserControl
	{
		/// <summary>
		/// Set by a menu-item click, and cleared once the next token-string change has scrolled to
		/// the last token.
		/// </summary>
		bool performScroll = false;

		public FileNameTokensView ()
		{
			InitializeComponent ();
			Tokens.SetBinding (ItemsControl.ItemsSourceProperty, new System.Windows.Data.Binding ("TokensDocument.Tokens"));
			Tokens.TokenStringChanged += OnTokenStringChanged;

			TokenChoices.SetBinding (SplitButton.ItemsSourceProperty, new System.Windows.Data.Binding ("TokenChoices"));

			InformationIcon.SetBinding (UIElement.VisibilityProperty, new System.Windows.Data.Binding ("InformationVisibility"));
			InformationIcon.Source = TryFindResource ("WarningIcon") as System.Windows.Media.DrawingImage;
			InformationBorder.SetBinding (Border.BorderThicknessProperty, new System.Windows.Data.Binding ("InformationBorderThickness"));

			Loaded += OnLoaded;
			Unloaded += OnUnloaded;
		}

		private void OnTokenStringChanged (object sender, RoutedEventArgs e)
		{
			// Both checks run independently, so a context of either type receives the new string.
			var model = DataContext as FileNameTokensOptionsViewModel;
			if (model != null) {
				model.FileTokenString = Tokens.TokenString;
			}
			var doc = DataContext as FileNameTokensViewModel;
			if (doc != null) {
				doc.FileTokenString = Tokens.TokenString;
			}
			
			if (this.performScroll) {
				Tokens.ScrollToLastToken ();

				performScroll = false;
			}
		}

		private void OnLoaded (object sender, RoutedEventArgs e)
		{
			// Each menu item needs to know when it was clicked so that we can update the scroll position
			TokenChoices.ItemContainerGenerator.StatusChanged += new EventHandler (OnItemContainerGeneratorStatusChanged);
		}

		private void OnUnloaded (object sender, RoutedEventArgs e)
		{
			// Remove the existing event handler to prevent memory leaks
			TokenChoices.ItemContainerGenerator.StatusChanged -= new EventHandler (OnItemContainerGeneratorStatusChanged);
		}

		private void OnItemContainerGeneratorStatusChanged (object sender, EventArgs e)
		{
			if (TokenChoices.ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated) {
				foreach (Obratia.Soa.Vocabulary.Tokens.Token token in TokenChoices.Items) {
					if (token != null) {
						var menuItem = TokenChoices.ItemContainerGenerator.ContainerFromItem (token) as MenuItem;
						menuItem.Click += menuItem_Click;
						// Items that already have a command binding are left alone, so later
						// generations keep the first binding. Its Source is the DataContext at the
						// time of binding, not any later one.
						if (menuItem.GetBindingExpression (MenuItem.CommandProperty) == null)
						{
							System.Windows.Data.Binding insertTokenBinding = new System.Windows.Data.Binding("InsertToken");
							insertTokenBinding.Source = this.DataContext;
							menuItem.SetBinding(MenuItem.CommandProperty, insertTokenBinding);
							menuItem.CommandParameter = token.GetType();
						}
					}
				}
			}
		}

		void menuItem_Click (object sender, RoutedEventArgs e)
		{
			performScroll = true;
		}
	}

	public class PrependStringConverter : System.Windows.Data.IValueConverter {
		public PrependStringConverter () {
		}

		public object Convert (object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// Concatenation treats null as empty: value "clip" with parameter "Name" gives "Name
			// clip", and a null value gives "Name ".
			string valueString = (value as string);
			string parameterString = (parameter as string);
			return  parameterString + " " + valueString;
		}

		public object ConvertBack (object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// Only the display direction is supported; a binding that writes back throws.
			throw new NotSupportedException ();
		}
	}
}
