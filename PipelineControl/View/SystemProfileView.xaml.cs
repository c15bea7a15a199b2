/*
 * Loads the layout and shows the DataContext's SystemProfile in a text box. The binding is
 * one-way, so edits in the box never write back to the source.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Obratia.Soa.Application.Pipeline.ViewModel;
using System.ComponentModel.Composition;

namespace Obratia.Soa.Application.Pipeline.View
{
	public partial class SystemProfileView:UserControl
    {
        public SystemProfileView()
        {
            InitializeComponent();
            Binding binding = new Binding("SystemProfile") { Mode = BindingMode.OneWay };  
			SystemProfile.SetBinding(TextBox.TextProperty, binding);
        }
    }
}
