/*
 * Converts System.TypeCode values to and from text, with BaseEnumConverter doing the work for the
 * enum type.
 */
using System;
using Obratia.Soa.ComponentModel;

namespace Obratia.Soa.Vocabulary {
	public class TypeCodeConverter : BaseEnumConverter {

		public TypeCodeConverter()
			: base( typeof(TypeCode) ) { }

		public static TypeCode Parse(string text) {
			TypeCodeConverter converter = new TypeCodeConverter();
			return (TypeCode)converter.ConvertFromInvariantString(text);
		}

		/// <summary>
		/// A new converter is made on every call, and nothing is cached.
		/// </summary>
		public static string ToString(TypeCode value) {
			TypeCodeConverter converter = new TypeCodeConverter();
			return converter.ConvertToInvariantString(value);
		}

	}
}
