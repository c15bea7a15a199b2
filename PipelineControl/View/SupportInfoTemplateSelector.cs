/*
 * Picks a display template for each support-info item. At construction it pairs every concrete
 * DispatchedViewModel type in the SupportInfoWindow assembly with a FrameworkElement type in the
 * View namespace whose name is the view-model name without "Model". SelectTemplate looks up the
 * item's exact runtime type and falls back to a TextBlock template for unmapped types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using Obratia.Soa.Application.Pipeline.ViewModel;
using System.Windows.Controls;

namespace Obratia.Soa.Application.Pipeline.View
{
	internal class SupportInfoTemplateSelector : DataTemplateSelector
	{
		private readonly Dictionary<Type, Type> views;

		#region ctor

		public SupportInfoTemplateSelector()
		{
			Assembly asm = typeof(SupportInfoWindow).Assembly;
			var allTypes = asm.GetTypes();
			var dispatchedViewModelTypes =
				allTypes.Where(type => typeof(DispatchedViewModel).IsAssignableFrom(type) && !type.IsAbstract).ToList();
			views = new Dictionary<Type, Type>();
			// For example, FooViewModel maps to FooView. Replace strips every "Model" occurrence,
			// not just a suffix. When no type matches, FirstOrDefault stores null as the view.
			dispatchedViewModelTypes.ForEach(vm =>

				views.Add(vm, allTypes.Where(t =>
					t.Name == vm.Name.Replace("Model", string.Empty) &&
					t.Namespace == "Obratia.Soa.Application.Pipeline.View" &&
					typeof(FrameworkElement).IsAssignableFrom(t)).FirstOrDefault())
				);
		}
		#endregion

		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			DataTemplate dataTemplate = null;

			Type type = item.GetType();
			// The lookup uses the exact runtime type, so view models from other assemblies get the
			// TextBlock fallback.
			if (views.ContainsKey(type))
			{
				Type dataView = views[type];
				dataTemplate = BaseView.GetDataTemplate(dataView, type);
			}
			else
			{
				dataTemplate = BaseView.GetDataTemplate(typeof(TextBlock), type);
			}

			return dataTemplate;
		}
	}
}
