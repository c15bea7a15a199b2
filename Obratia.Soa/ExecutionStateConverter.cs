/*
 * Maps ExecutionState values to and from text through BaseEnumConverter, once it has been given
 * the enum type.
 */
using Obratia.Soa.ComponentModel;

namespace Obratia.Soa {
	public class ExecutionStateConverter : BaseEnumConverter {

		public ExecutionStateConverter()
			: base( typeof(ExecutionState) ) { }

		/// <summary>
		/// Each call builds its own converter, so no state is shared between calls.
		/// </summary>
		public static ExecutionState Parse(string text) {
			ExecutionStateConverter converter = new ExecutionStateConverter();
			return (ExecutionState)converter.ConvertFromInvariantString(text);
		}

		public static string ToString(ExecutionState value) {
			ExecutionStateConverter converter = new ExecutionStateConverter();
			return converter.ConvertToInvariantString(value);
		}

	}
}
