using System;
using System.Text;

namespace Obratia.Soa.IO
{
	/// <summary>
	/// Common string utilties.
	/// </summary>
	public class StringUtilities
	{
		/// <summary>
		/// Replace all instances of the provided <c>pattern</c> using the <c>replacement</c>.
		/// </summary>
		/// <param name="original">Original string.</param>
		/// <param name="pattern">String containing the pattern to be replaced.</param>
		/// <param name="replacement">Replacement pattern.</param>
		/// <param name="comparisonType">The type of comparison to be made.</param>
		/// <returns>The string with every occurrence of the pattern replaced.</returns>
		public static string Replace( string original, string pattern, string replacement, StringComparison comparisonType )
		{
			if( original == null )
			{
				return null;
			}
			// A null or empty pattern returns the original untouched, avoiding an endless loop on
			// empty matches.
			if( String.IsNullOrEmpty( pattern ) )
			{
				return original;
			}
    
			int lenPattern = pattern.Length;
			int idxPattern = -1;
			int idxLast = 0;

			StringBuilder result = new StringBuilder( original.Length );
 
			while( true )
			{
				// Searching resumes after the last replacement, so replacement text is never
				// rescanned; replacing "a" with "aa" in "aa" gives "aaaa".
				idxPattern = original.IndexOf( pattern, idxLast, comparisonType );

				// if idxPattern < 0, pattern not found
				if( idxPattern < 0 ) 
				{
					break;
				}

				result.Append( original, idxLast, idxPattern - idxLast );
				result.Append( replacement );
 
				idxLast = idxPattern + lenPattern;
			}

			result.Append( original, idxLast, original.Length - idxLast );
 
			return result.ToString();
		}
	}
}
