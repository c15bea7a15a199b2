/*
 * Converts MethodControlListViewMode values to and from text by handing the enum type to the
 * BaseEnumConverter base, and the static Parse and ToString helpers wrap that for callers who have
 * no converter instance.
 */
using Obratia.Soa.ComponentModel;

namespace Obratia.Soa.Constants {
	public class MethodControlListViewModeConverter : BaseEnumConverter {

		public MethodControlListViewModeConverter()
			: base( typeof(MethodControlListViewMode) ) { }

		public static MethodControlListViewMode Parse(string text) {
			MethodControlListViewModeConverter converter = new MethodControlListViewModeConverter();
			return (MethodControlListViewMode)converter.ConvertFromInvariantString(text);
		}

		public static string ToString(MethodControlListViewMode value) {
			MethodControlListViewModeConverter converter = new MethodControlListViewModeConverter();
			return converter.ConvertToInvariantString(value);
		}

	}
}
