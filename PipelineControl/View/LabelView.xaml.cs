/*
 * Sets up a label editor view in code. The Add button runs the data context's AddParameter command
 * and takes its enabled state from the view's own DataContext through a NullToBoolConverter. The
 * Parameters list shows each Parameter through the LabelTypeParameterView template. When the data
 * context becomes a LabelViewModel, the DeleteParameter routed command is bound to handlers that
 * pass the command parameter on to that view model.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Obratia.Soa.Vocabulary;

namespace Obratia.Soa.Application.Pipeline.View
{
	/// <summary>
	/// Interaction logic for LabelView.xaml
	/// </summary>
	public partial class LabelView
	{
		public LabelView()
		{
			InitializeComponent();

			Add.SetBinding(Button.CommandProperty, new System.Windows.Data.Binding("AddParameter"));
			// Source is the view itself, so the path "DataContext" reads this view's DataContext
			// rather than a property inside the context.
			var enabled = new System.Windows.Data.Binding("DataContext")
			{
				Source = this,
				Converter = new NullToBoolConverter(),
				Mode = System.Windows.Data.BindingMode.OneWay
			};
			
			Add.SetBinding(IsEnabledProperty, enabled);
			Add.ToolTip = Properties.Resources.AddLabelParameterToolTip;

			Parameters.SetBinding(ItemsControl.ItemsSourceProperty, new System.Windows.Data.Binding("Parameters"));
			Parameters.ItemTemplate = BaseView.GetDataTemplate(typeof(LabelTypeParameterView), typeof(Parameter));
		}

		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			if (e.Property.Name == "DataContext")
			{
				var viewModel = DataContext as ViewModel.LabelViewModel;
				if (viewModel != null)
				{
					// Clearing first leaves a single DeleteParameter binding, however many times
					// the data context changes.
					CommandBindings.Clear();
					var deleteParameter = new CommandBinding(RoutedCommands.LabelCommands.DeleteParameter);
					deleteParameter.CanExecute += OnCanDeleteParameter;
					deleteParameter.Executed += OnDeleteParameter;
					CommandBindings.Add(deleteParameter);
				}
			}
			
			base.OnPropertyChanged(e);
		}

		private void OnCanDeleteParameter(object sender, CanExecuteRoutedEventArgs e)
		{
			var viewModel = DataContext as ViewModel.LabelViewModel;
			if (viewModel != null)
			{
				// A command parameter that is not a Parameter reaches the view model as null.
				// Marking the event handled stops the query from routing further up the tree,
				// which happens only when a LabelViewModel is present.
				e.CanExecute = viewModel.OnCanDeleteParameter(e.Parameter as Parameter);
				e.Handled = true;
			}
		}

		private void OnDeleteParameter(object sender, ExecutedRoutedEventArgs e)
		{
			var viewModel = DataContext as ViewModel.LabelViewModel;
			if (viewModel != null)
			{
				// Like the CanExecute handler, this leaves the event unhandled when the context is
				// not a LabelViewModel, so it keeps routing.
				viewModel.OnDeleteParameter(e.Parameter as Parameter);
				e.Handled = true;
			}
		}
	}
}
