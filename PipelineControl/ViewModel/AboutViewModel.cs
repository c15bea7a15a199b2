using System.Reflection;

namespace Obratia.Soa.Application.Pipeline.ViewModel
{
    /// <summary>
    /// The ViewModel for the Application About dialog.
    /// </summary>
    public class AboutViewModel : BaseViewModel
    {
        #region Private members

        // Get the current executing assembly
        private readonly Assembly appAssembly = Assembly.GetExecutingAssembly();
        #endregion

        #region Constructor

        /// <summary>
        /// constructor
        /// </summary>
        public AboutViewModel()
        {
        }

        #endregion

        #region Public Members

        /// <summary>
        /// Gets the application name from the executing assembly.
        /// </summary>
        /// <value>Application Name as a string.</value>
        public string ApplicationName
        {
            get
            {
                // Fallback title, shown only when the assembly carries no AssemblyTitleAttribute.
                string result = "Pipeline Control";

                object[] attributes = appAssembly.GetCustomAttributes(typeof(AssemblyTitleAttribute), false);
                if (attributes != null && attributes.Length > 0)
                {
                    result = ((AssemblyTitleAttribute)attributes[0]).Title;
                }

                return result;
            }
        }

        /// <summary>
        /// Gets the version from the executing assembly.
        /// </summary>
        /// <value>Version as string.</value>
        public string Version
        {
            get
            {
                string result = appAssembly.GetName().Version.ToString(4);

                object[] attributes = appAssembly.GetCustomAttributes(typeof(AssemblyInformationalVersionAttribute), false);
                if (attributes != null && attributes.Length > 0)
                {
                    // The informational version takes precedence over the numeric assembly
                    // version.
                    result = ((AssemblyInformationalVersionAttribute)attributes[0]).InformationalVersion;
                }

                // Without a file version attribute the text in brackets repeats the first part.
                string fileVersion = result;

                attributes = appAssembly.GetCustomAttributes(typeof(AssemblyFileVersionAttribute), false);
                if (attributes != null && attributes.Length > 0)
                {
                    fileVersion = ((AssemblyFileVersionAttribute)attributes[0]).Version;
                }

                string versionString = result + " (" + fileVersion + ")";

                return versionString;
            }
        }

        /// <summary>
        /// Read-only property for the copyright notice embedded in executing assembly.
        /// </summary>
        /// <value>Copyright as string.</value>
        public string Copyright
        {
            get
            {
                string result = string.Empty;

                object[] attributes = appAssembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
                if (attributes != null && attributes.Length > 0)
                {
                    result = ((AssemblyCopyrightAttribute)attributes[0]).Copyright;
                }

                return result;
            }

        }

        #endregion
    }
}
