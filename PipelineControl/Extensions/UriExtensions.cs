using System;
using System.IO;

namespace Obratia.Soa.Application.Pipeline.Extensions
{
    /// <summary>
    /// URI extension methods.
    /// </summary>
    public static class UriExtensions
    {
        /// <summary>
        /// Returns the string representation of the URI in Windows format.
        /// </summary>
        /// <param name="uri">The uri to convert to Windows path format.</param>
        /// <returns>The corresponding Windows path.</returns>
        public static string ToWindowsPath(this Uri uri)
        {
            // The URI must be absolute, or LocalPath throws. Only the loopback UNC case whose path
            // starts with a drive differs from LocalPath. Note the helper names: IsLoopback here
            // means loopback and UNC, and IsLocalPath means loopback and not UNC.
            string windowsPath = uri.LocalPath;

            if (IsLoopback(uri))
            {
                // A path that starts with a drive, as in file://localhost/C:/a.txt, becomes C:\a.txt.
                // A share keeps its host, so \\localhost\share\a.txt stays as it is.
                string path = uri.GetComponents(UriComponents.Path, UriFormat.SafeUnescaped);
                windowsPath = Path.IsPathRooted(path) ? path : uri.LocalPath;
                windowsPath = windowsPath.Replace('/', '\\');
            }
            else if (IsLocalPath(uri))
            {
                // This gives the same result as the starting value. The branch and the network one
                // change nothing.
                windowsPath = uri.LocalPath;
            }
            else if (IsNetworkPath(uri))
            {
                windowsPath = uri.LocalPath;
            }

            return windowsPath;
        }

        /// <summary>
        /// Returns true if the URI is local.
        /// </summary>
        /// <param name="uri">The URI.</param>
        /// <returns>If the URI is local.</returns>
        private static bool IsLocalPath(Uri uri)
        {
            return uri.IsLoopback && !uri.IsUnc;
        }

        /// <summary>
        /// Returns true if the URI is a loopback.
        /// </summary>
        /// <param name="uri">The URI.</param>
        /// <returns>If the URI is a loopback.</returns>
        private static bool IsLoopback(Uri uri)
        {
            return uri.IsLoopback && uri.IsUnc;
        }

        /// <summary>
        /// Returns true if the URI is a network path.
        /// </summary>
        /// <param name="uri">The URI.</param>
        /// <returns>If the URI is a network path.</returns>
        private static bool IsNetworkPath(Uri uri)
        {
            return !uri.IsLoopback && uri.IsUnc;
        }
    }
}
