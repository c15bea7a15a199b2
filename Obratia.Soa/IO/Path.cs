using System;
using System.IO;
using System.Diagnostics;
using System.Collections;

namespace Obratia.Soa.IO
{
	/// <summary>
	/// Provides cross-platform-like paths for internal system use. All paths use '/' and
	/// never '\\'. Paths terminate without separators, and there is no concept of a 
	/// current working directory.
	/// 
	/// This class has some inconsistancies with System.IO.Path. One of which is that
	/// GetParent() can return paths like "/foo/" or "/", but this class returns only
	/// "/foo" or "/". Another is that RelativeTo adds a leading separator and can 
	/// return a root path if the paths are equal. I'm sure there's more, so it is 
	/// recommended that accurate POSIX and general OS understanding be understood
	/// and used when using this facility.
	/// </summary>
	public class Path
	{
		/// <summary>
		/// The root path used in this implentation.
		/// </summary>
		public static string Separator = "/";

		/// <summary>
		/// The reserved volume seperator.
		/// </summary>
		public static char VolumeChar = ':';

		/// <summary>
		/// The directory separator used in this implementation.
		/// </summary>
		public static char SeparatorChar = '/';

		/// <summary>
		/// The alternate directory separator used in this implementation.
		/// </summary>
		public static char AltSeparatorChar = '\\';

		/// <summary>
		/// The first (and only) path separator used in this implementation.
		/// </summary>
		public static char ListChar = ';';

		/// <summary>
		/// The file extension separator. Could be used to identity the path or file.
		/// </summary>
		public static char ExtensionChar = '.';

		/// <summary>
		/// The list of characters invalid in any part of a path. 
		/// </summary>
		public static char[] InvalidPathChars;

		/// <summary>
		/// The list of characters invalid in a file or directory name. 
		/// </summary>
		public static char[] InvalidNameChars;

		/// <summary>
		/// The name table includes every invalid path character plus the separators, volume, list,
		/// wildcard and quote characters, so a valid name is always a valid path part.
		/// </summary>
		static Path()
		{
			InvalidPathChars = System.IO.Path.GetInvalidPathChars();
			InvalidNameChars = null;

			// Build the InvalidNameChars table.
			ArrayList temp = new ArrayList();
			temp.AddRange( new char[]{ '?', '*', '`', '\'' } );
			temp.Add( VolumeChar );
			temp.Add( SeparatorChar );
			temp.Add( AltSeparatorChar );
			temp.Add( ListChar );
			temp.AddRange( InvalidPathChars );
			InvalidNameChars = (char[]) temp.ToArray( typeof( char ) );
		}

		/// <summary>
		/// Compares path A to path B.
		/// </summary>
		/// <param name="pathA">A Path.</param>
		/// <param name="pathB">A second Path.</param>
		/// <returns>True if the two paths are equal.</returns>
		public static bool Equals( string pathA, string pathB )
		{
			// Both paths are normalized to forward slashes and lose one trailing separator, then
			// compared ignoring case; "/a/b/" equals "\\A\\b".
			pathA = pathA.Replace( AltSeparatorChar, SeparatorChar );

			// Only a single trailing separator is removed, so "/a//" does not equal "/a".
			if( pathA.EndsWith( Separator ) )
				pathA = pathA.Substring( 0, pathA.Length - 1 );

			pathB = pathB.Replace( AltSeparatorChar, SeparatorChar );
			if( pathB.EndsWith( Separator ) )
				pathB = pathB.Substring( 0, pathB.Length - 1 );

			return( String.Compare( pathA, pathB, true ) == 0 );
		}

		/// <summary>
		/// Determines if the path is a valid absolute unix style path.
		/// </summary>
		/// <param name="path">A Path.</param>
		/// <returns>True if the path is absolute.</returns>
		public static bool IsAbsolute( string path )
		{
			if( path == null )
				return( false );

			return( path.StartsWith( Separator ) );
		}

		/// <summary>
		/// Gets a text string containing all invalid characters for a name sans
		/// control characters which are not printable anyway.
		/// </summary>
		/// <returns>The invalid characters excluding control chacters.</returns>
		public static string GetInvalidNameChars()
		{
			string retval = string.Empty;
			foreach( char c in InvalidNameChars )
			{
				// Control characters are skipped so the result is printable; the rest are joined
				// with single spaces.
				if( char.IsControl( c ) )
					continue;
				if( retval.Length > 0 )
					retval += " ";
				retval += c;
			}
			return( retval );
		}

		/// <summary>
		/// Gets the filename portion of a path, including any extension.
		/// </summary>
		/// <param name="path">A path.</param>
		/// <returns>The filename from the path.</returns>
		public static string GetName( string path )
		{
			if( path == null )
				return( null );

			path = path.Replace( AltSeparatorChar, SeparatorChar );

			int i = path.LastIndexOf( SeparatorChar );
			if( i == -1 )
				return( path );
			else if( i == path.Length - 1 )
				return( null );
			else
				return( path.Substring( i + 1 ) );
		}

		/// <summary>
		/// Gets the base filename portion of a path, without the extension.
		/// </summary>
		/// <param name="path">A path.</param>
		/// <returns>The filename from the path.</returns>
		public static string GetBase( string path )
		{
			if( path == null )
				return( null );

			path = path.Replace( AltSeparatorChar, SeparatorChar );

			int dotIndex = -1;

			int separatorIndex = path.LastIndexOf( SeparatorChar );
			if( separatorIndex >= 0 )
				path = path.Substring( separatorIndex + 1 );

			// GetBase cuts at the last dot, so "a.tar.gz" gives "a.tar".
			dotIndex = path.LastIndexOf( ExtensionChar );
			if( dotIndex < 0 )
				return( path );
			else
				return( path.Substring( 0, dotIndex ) );
		}

		/// <summary>
		/// Gets the base root filename portion of a path, without any extension.
		/// </summary>
		/// <param name="path">A path.</param>
		/// <returns>The filename from the path.</returns>
		public static string GetRoot( string path )
		{
			if( path == null )
				return( null );

			path = path.Replace( AltSeparatorChar, SeparatorChar );

			int dotIndex = -1;

			int separatorIndex = path.LastIndexOf( SeparatorChar );
			if( separatorIndex >= 0 )
				path = path.Substring( separatorIndex + 1 );

			// GetRoot cuts at the first dot, so "a.tar.gz" gives "a".
			dotIndex = path.IndexOf( ExtensionChar );
			if( dotIndex < 0 )
				return( path );
			else
				return( path.Substring( 0, dotIndex ) );
		}

		/// <summary>
		/// Gets the filename extension portion of a path.
		/// </summary>
		/// <param name="path">A path.</param>
		/// <returns>The filename extension.</returns>
		public static string GetExtension( string path )
		{
			if( path == null )
				return( null );

			path = path.Replace( AltSeparatorChar, SeparatorChar );

			int y = path.LastIndexOf( SeparatorChar );
			if( y >= 0 )
				path = path.Substring( y + 1 );

			// The extension includes its dot, e.g. ".gz"; a name without a dot gives an empty
			// string, not null.
			int x = path.LastIndexOf( ExtensionChar );
			if( x < 0 )
				return( string.Empty );
			else
				return( path.Substring( x ) );
		}

		/// <summary>
		/// Gets the parent of the path. May be null if the path is the root.
		/// </summary>
		/// <param name="path">A path.</param>
		/// <returns>The parent path.</returns>
		[Obsolete( "use Soa.IO.Url.Parent" )]
		public static string GetParent( string path )
		{
			if( path == null )
				return( null );

			path = path.Replace( AltSeparatorChar, SeparatorChar );

			if( path.Equals( Separator ) )
				return( null );

			int i = path.LastIndexOf( Separator );

			if( i == -1 )
				return( null );
			else if( i == 0 )
				return( Separator );
			else
				return( path.Substring( 0, i ) );
		}

		/// <summary>
		/// Removes the parent portion from the path and gives back a relative path.
		/// </summary>
		/// <param name="path">A path.</param>
		/// <param name="parent">The parent path.</param>
		/// <returns>The relative path</returns>
		public static string RelativeTo( string path, string parent )
		{
			if( path == null )
				return( null );
			else if( parent == null )
				return( path );

			// The prefix match ignores case and does not check for a separator boundary, so
			// "/foobar" relative to "/foo" gives "bar".
			if( !path.ToLower().StartsWith( parent.ToLower() ) )
				return( path );

			path = path.Substring( parent.Length );

			// Only one leading separator is removed after cutting the parent.
			if( !path.StartsWith( Separator ) )
				return( path );
			else
				return( path.Substring( Separator.Length ) );
		}

		/// <summary>
		/// Creates the directory if needed, then the first free name among name.ext, name.1.ext,
		/// name.2.ext and so on, creating an empty file to claim it.
		/// </summary>
		public static FileInfo UniqueFile( string path, string name, string extension )
		{
			if( path == null )
				throw new ArgumentNullException( "path" );
			else if( name == null )
				throw new ArgumentNullException( "name" );

			path = path.Replace( AltSeparatorChar, SeparatorChar );

			DirectoryInfo dir = new DirectoryInfo( path );
			dir.Create();

			string finalpath = path;
			if( !finalpath.EndsWith( Separator ) )
				finalpath += Separator;

			finalpath += name;
			string ext = "";
			// An empty or null extension produces names with no trailing dot.
			if( extension != null && extension.Length > 0 )
				ext = ( "." + extension );

			FileInfo file = new FileInfo( finalpath + ext );
			int i = 1;
			while( file.Exists )
			{
				file = new FileInfo( finalpath + "." + i + ext );
				i++;
			}

			FileStream outf = file.Create();
			outf.Close();
			return( file );
		}

		/// <summary>
		/// Utility method to delete a text file and its associated folder (if it has no other
		/// files in it).
		/// </summary>
		/// <param name="fileAndPathName">File with complete path.</param>
		public static void DeleteFileAndFolderIfEmpty( string fileAndPathName )
		{
			if( System.IO.File.Exists( fileAndPathName ) )
			{
				FileInfo info = new FileInfo( fileAndPathName );
				string directoryContaining = info.DirectoryName;
				System.IO.File.Delete( fileAndPathName );
				// The folder is deleted only when it holds no files; an empty subfolder inside it
				// would make the delete throw.
				if( System.IO.Directory.Exists( directoryContaining ) )
				{
					string[] filesFound = System.IO.Directory.GetFiles( directoryContaining );
					if( filesFound.Length == 0 )
					{
						System.IO.Directory.Delete( directoryContaining );
						System.Diagnostics.Trace.WriteLineIf( Namespace.TraceInfo, System.String.Format( "Directory '{0}' successfully deleted.", directoryContaining ) );
					}
				}
				System.Diagnostics.Trace.WriteLineIf( Namespace.TraceInfo, System.String.Format( "Successfully deleted '{0}'.", fileAndPathName ) );
			}
			else
				System.Diagnostics.Trace.WriteLineIf( Namespace.TraceInfo, System.String.Format( "The file '{0}' does not exist.", fileAndPathName ) );
		}

		public static string StripInvalidFilenameChars( string filename )
		{
			if( filename == null )
				throw new ArgumentException( "filename cannot be null" );

			foreach( char c in InvalidNameChars )
			{
				string s = c.ToString();
				// Every invalid name character is removed, including separators, so a path
				// collapses into one name.
				filename = filename.Replace(s, "");
			}

			return filename;
		}

		public static string StripInvalidPathChars( string path )
		{
			if( path == null )
				throw new ArgumentException( "path cannot be null" );

			foreach( char c in InvalidPathChars )
			{
				string s = c.ToString();
				path = path.Replace(s, "");
			}

			return path;
		}

		public static bool IsValidFilename( string filename )
		{
			if( filename == null )
				return false;

			foreach( char c in InvalidNameChars )
			{
				string s = c.ToString();
				// Separators count as invalid, so any string containing a path is rejected.
				if( filename.Contains( s ) )
					return false;
			}

			return true;
		}
	}
}
