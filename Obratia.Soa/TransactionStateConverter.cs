/*
 * Converts TransactionState values to and from strings, and BaseEnumConverter does the mapping
 * once the enum type is passed to it.
 */
using Obratia.Soa.ComponentModel;

namespace Obratia.Soa {
	public class TransactionStateConverter : BaseEnumConverter {

		public TransactionStateConverter()
			: base( typeof(TransactionState) ) { }

		public static TransactionState Parse(string text) {
			TransactionStateConverter converter = new TransactionStateConverter();
			// The converter's result is cast back to TransactionState here.
			return (TransactionState)converter.ConvertFromInvariantString(text);
		}

		public static string ToString(TransactionState value) {
			TransactionStateConverter converter = new TransactionStateConverter();
			return converter.ConvertToInvariantString(value);
		}

	}
}
