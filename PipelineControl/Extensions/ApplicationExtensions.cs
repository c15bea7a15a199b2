using System.Linq;
using System.Windows;

namespace Obratia.Soa.Application.Pipeline.Extensions
{
    /// <summary>
    /// An application class extensions class.
    /// </summary>
    public static class ApplicationExtensions
    {
        /// <summary>
        /// Returns the window that has the focus in the application.
        /// </summary>
        /// <param name="application">The application.</param>
        /// <returns>The current window with focus or null if the application does not have focus.</returns>
        public static Window ActiveWindow(this System.Windows.Application application)
        {
            // This returns null when no window is active. SingleOrDefault throws if more than one
            // window reports IsActive. Application.Windows must be read on the UI thread.
            Window activeWindow = application.Windows.Cast<Window>().SingleOrDefault(window => window.IsActive);
            return activeWindow;
        }
    }
}
