using System;
using System.IO;

namespace Obratia.Soa.IO
{
	/// <summary>
	/// Define a URL that invokes only the Uri constructors allowed over SOAP in .NET.
	/// Additionally contains extensions for common values.
	/// </summary>
	public class Url : Uri
	{
		/// <summary>
		/// Create a new URL.
		/// </summary>
		/// <param name="url">An encoded URL.</param>
		public Url( string url ) : base( url )
		{
		}

		/// <summary>
		/// Create a new URL based on an existing URL. This
		/// constructor supports serialization.
		/// </summary>
		/// <param name="uri">An underlying Uri.</param>
		public Url( Uri uri ) : base( uri.ToString() )
		{
		}

		/// <summary>
		/// Build a URL based on a UriBuilder.
		/// </summary>
		/// <param name="uriBuilder">A UriBuilder.</param>
		public Url( UriBuilder uriBuilder ) : base( uriBuilder.Uri.ToString() )
		{
		}

		/// <summary>
		/// Build a URL.
		/// </summary>
		/// <param name="urlString">A URL.</param>
		/// <param name="urlKind">The UriKind.</param>
		public Url( string urlString, UriKind urlKind ) : base( Url.Encode( urlString, urlKind ), urlKind )
		{
		}

		/// <summary>
		/// Build a URL based on a base Url and a relative URL.
		/// </summary>
		/// <param name="baseUrl">The base URL.</param>
		/// <param name="relativeUrl">The relative URL.</param>
		public Url( Url baseUrl, string relativeUrl ) : base( baseUrl, Url.Encode( relativeUrl ).Replace( "%2f", Sep ) )
		{	
		}

		/// <summary>
		/// Build a URL based on a base Url and a relative URL.
		/// </summary>
		/// <param name="baseUrl">The base URL.</param>
		/// <param name="relativeUrl">The relative URL.</param>
		public Url( Url baseUrl, Url relativeUrl ) : base( baseUrl, relativeUrl )
		{	
		}

		/// <summary>
		/// Gets the name of the Url.
		/// </summary>
		public string Name
		{
			get
			{
				// Path is the decoded form, so an encoded slash in a segment is treated as a
				// separator here.
				string temp = Path;

				// All trailing separators are dropped first, so "/a/b/" gives the name "b".
				while( temp.EndsWith( Sep ) )
					temp = temp.Substring( 0, temp.Length - 1 );

				int i = temp.LastIndexOf( Sep );
				if( i > -1 )
					return temp.Substring( i + 1 );
				else
					return temp;
			}
		}

		/// <summary>
		/// Gets the UrlDecoded path from a Url.
		/// </summary>
		public string Path
		{
			get
			{
				return System.Web.HttpUtility.UrlDecode( AbsolutePath );
			}
		}

		/// <summary>
		/// Gets the UrlEncoded path from a Url.
		/// </summary>
		public string UrlEncodedPath
		{
			get
			{
				return AbsolutePath;
			}
		}

		/// <summary>
		/// Gets the parent of this Url. Will be null if the Url
		/// is a root path. Unlike Path.GetParent, the returned
		/// parent keeps its trailing separator.
		/// </summary>
		public Url Parent
		{
			get
			{
				string path = Path;

				// The root path has no parent and returns null.
				if( path == null || path.Equals( Sep ) )
					return null;

				while( path.EndsWith( Sep ) )
					path = path.Substring( 0, path.Length - 1 );

				int i = path.LastIndexOf( Sep );

				if( i == -1 )
					return null;

				// The parent keeps its trailing separator, e.g. "/a/b/c" gives "/a/b/", so
				// relative URLs resolve against it as a directory.
				path = path.Substring( 0, i + 1 );
				return new Url( new UriBuilder( this ){ Path = path } );
			}
		}

		/// <summary>
		/// Gets the non-parameterized version of the Url.
		/// </summary>
		/// <returns>The Url as a string without parameters.</returns>
		public string StrippedDisplayableUrlString
		{
			get
			{
				if( IsFile )
					return LocalPath;
				else
					return GetComponents( UriComponents.Scheme | UriComponents.Host | UriComponents.Port | UriComponents.Path, UriFormat.SafeUnescaped );
			}
		}

		/// <summary>
		/// Gets the non-parameterized but still escaped version of the Url.
		/// </summary>
		/// <returns>The Url as a string without parameters.</returns>
		public string DisplayableUrlString
		{
			get
			{
				if( IsFile )
					return LocalPath;
				else
					return ToString();
			}
		}

		/// <summary>
		/// Encode a string according to URI rules.
		/// </summary>
		/// <param name="s">The string to be encoded.</param>
		/// <returns>The encoded string.</returns>
		public static string Encode( string s )
		{
			string encoded = System.Web.HttpUtility.UrlEncode( s );
			// HttpUtility encodes spaces as "+", which URI paths would read literally, so they
			// become "%20".
			encoded = encoded.Replace( "+", "%20" );
			return encoded;
		}

		/// <summary>
		/// Encode an absolute or relative URL based on the URL kind.
		/// </summary>
		/// <param name="urlString">The URL string.</param>
		/// <param name="urlKind">The UriKind.</param>
		/// <returns>The encoded URL.</returns>
		public static string Encode( string urlString, UriKind urlKind )
		{
			// Absolute URLs are passed through unchanged; only relative strings are encoded.
			Uri absolute;
			if( urlKind == UriKind.Absolute || ( urlKind == UriKind.RelativeOrAbsolute && Uri.TryCreate( urlString, UriKind.Absolute, out absolute ) ) )
				return urlString;
			else
				return Encode( urlString );
		}

		/// <summary>
		/// The reserved seperator character for max.
		/// </summary>
		public static string Sep = "/";
	}
}
