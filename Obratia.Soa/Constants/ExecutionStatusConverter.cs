/*
 * Converts ExecutionStatus values to and from text by handing the enum type to BaseEnumConverter,
 * with static helpers for one-off conversions.
 */
using System.ComponentModel;
using Obratia.Soa.ComponentModel;

namespace Obratia.Soa.Constants
{
	///<remarks>
	/// TypeConverter for the ExecutionStatus enumeration.
	///</remarks>
	
	public class ExecutionStatusConverter : BaseEnumConverter
	{
		public ExecutionStatusConverter() : base( typeof( ExecutionStatus ))
		{
		}
		
		/// <summary>
		/// Builds a new converter on each call and parses with the invariant culture, so the
		/// current culture does not affect the result.
		/// </summary>
		public static object Parse( string text ) 
		{
			ExecutionStatusConverter converter = new ExecutionStatusConverter();
			return converter.ConvertFromInvariantString( text );
		}
		
		public static string ToString( object value ) 
		{
			ExecutionStatusConverter converter = new ExecutionStatusConverter();
			return converter.ConvertToInvariantString( value );
		}
	}
}
