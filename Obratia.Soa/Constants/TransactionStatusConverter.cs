/*
 * Converts TransactionStatus values to and from text through BaseEnumConverter, with static Parse
 * and ToString helpers for one-off use.
 */
using System.ComponentModel;
using Obratia.Soa.ComponentModel;

namespace Obratia.Soa.Constants
{
	///<remarks>
	/// TypeConverter for the TransactionStatus enumeration.
	///</remarks>
	
	public class TransactionStatusConverter : BaseEnumConverter
	{
        public TransactionStatusConverter()
            : base(typeof(TransactionStatus))
		{
		}
		
		/// <summary>
		/// Returns object, so callers cast the result to TransactionStatus; each call uses a fresh
		/// converter and the invariant culture.
		/// </summary>
		public static object Parse( string text ) 
		{
			TransactionStatusConverter converter = new TransactionStatusConverter();
			return converter.ConvertFromInvariantString( text );
		}
		
		public static string ToString( object value ) 
		{
			TransactionStatusConverter converter = new TransactionStatusConverter();
			return converter.ConvertToInvariantString( value );
		}
	}
}
