using System;
using System.Text;
using System.Globalization;
using System.Reflection;
using Obratia.Soa.Vocabulary;
using Obratia.Soa.Vocabulary.Tokens;

namespace Obratia.Soa.IO
{
	#region SoaTokenParserError

	/// <summary>
	/// An exception class wrapping error conditions arising from using SoaTokenParser.
	/// </summary>
	[Serializable]
	public class SoaTokenParserError : ApplicationException
	{
		public SoaTokenParserError()
		{
		}

		public SoaTokenParserError( string message ) : base ( message )
		{
		}
	}

	#endregion

	/// <summary>
	/// A singleton class capable of parsing a token document using a context and a base name. The context
	/// is a runtime mapping of token names to specific strings resolved at runtime. The base name is passed
	/// separately. Both are usually part of a job.
	/// </summary>
	public class SoaTokenParser
	{
		private static SoaTokenParser instance = null;

		/// <summary>
		/// The singleton access method.
		/// </summary>
		public static SoaTokenParser Instance
		{
			get
			{
				// The lazy creation is not locked; concurrent first calls may build more than one
				// instance, which is harmless since the constructor holds no state.
				if( instance != null )
					return instance;

				instance = new SoaTokenParser();
				return instance;
			}
		}

		private SoaTokenParser()
		{
		}

		private string GetFormatSpecifierString( Token token )
		{
			string formatString = string.Empty;

			if( token.SelectedFormat != null )
			{
				TokenFormat selectedTokenFormat = token.SelectedFormat.Format;
				// The format string comes from a TokenFormatStringAttribute on the enum member; a
				// member without it yields an empty string, which formats dates in the general
				// format.
				FieldInfo fi = selectedTokenFormat.GetType().GetField( Enum.GetName( selectedTokenFormat.GetType(), selectedTokenFormat ) );
				object[] attr = fi.GetCustomAttributes( typeof( TokenFormatStringAttribute ), false );
				if( attr != null && attr.Length > 0 )
				{
					TokenFormatStringAttribute a = attr[ 0 ] as TokenFormatStringAttribute;
					formatString = a.FormatString;
				}
			}

			return formatString;
		}

		/// <summary>
		/// The method to parse the token document while using the context to lookup the variable mappings.
		/// </summary>
		/// <param name="baseName">The base name.</param>
		/// <param name="document">The token document.</param>
		/// <param name="context">The context mapping entire Soa token names to their resolved values.</param>
		/// <returns>A replaced token document which is the resulting string minus any tags.</returns>
		public string Parse( string baseName, TokensDocument document, Context context )
		{
			StringBuilder sb = new StringBuilder();
			string result = string.Empty;

			try
			{
				// Parse the incoming document specifier.
				foreach( Token item in document.Tokens )
				{
					string formatSpecifierString = GetFormatSpecifierString( item );

					if( item is FilenameBase )
					{
						sb.Append( baseName );
					}
					else if( item is Literal )
					{
						sb.Append( item.Value );
					}
					else if( item is Date )
					{
						// Date tokens use today's date at midnight while Time tokens use the
						// current moment, both formatted with invariant culture.
						sb.Append( DateTime.Today.ToString( formatSpecifierString, DateTimeFormatInfo.InvariantInfo ) );
					}
					else if( item is Time )
                    {
                        sb.Append( DateTime.Now.ToString( formatSpecifierString, DateTimeFormatInfo.InvariantInfo ) );
					}
					else if( item is Variable )
					{
						// A variable is an object which exposes a BindableValue even if that value is empty.
						IBindableValue variable = item as IBindableValue;
						if( variable != null )
						{
							string candidateValue = item.Value;
							// Get the condition; it contains a value for the variable.
							// It is okay for the condition not to exist, in which case
							// the token's own value is used.
							Condition _cond = context.Conditions[ variable.Condition.Value ];
							if( _cond != null)
							{
								candidateValue = _cond.ValueString;
							}

							sb.Append( candidateValue );
						}
					}
				}
			}
			catch( Exception )
			{
				throw new SoaTokenParserError( "A problem occurred during the processing of the tokens document associated with the input: " + baseName );
			}

            result = sb.ToString();

            // The whole result must be a single valid file name, so a base name or value
            // containing a separator is rejected.
            bool pathCharsFound = Path.IsValidFilename(result);
            if( ! pathCharsFound )
			{
                throw new SoaTokenParserError( "The contents of the token replacement process has yielded the string: " + result + " ; this string contains one or more characters that are not valid for a filename." );
			}

            return result;
		}
	}
}
