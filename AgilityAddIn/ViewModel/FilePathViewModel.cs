using System;
using Obratia.Soa.Application.Pipeline.Plugins.AgilitySdk;
using Obratia.Soa.Application.Pipeline.Plugins.Properties;
using Obratia.Soa.Application.Pipeline.Vocabulary;

namespace Obratia.Soa.Application.Pipeline.Plugins.ViewModel
{
	/// <summary>
	/// FilePathViewModel
	/// </summary>
    public class FilePathViewModel : AddInViewModelBase
	{
		#region Fields

		/// <summary>
		/// FilePathViewModel Constructor
		/// </summary>
        public FilePathViewModel(Publish settings)
            : base(settings, WcfAgilitySdkClient.Instance)
		{
		}

		#endregion

		#region Properties

        /// <summary>
        /// The file path where the agility xml file will be published
        /// </summary>
        public string FilePath
        {
            get
            {
                string filePath = Settings.GetParameter(ParameterIDs.JobFilePath).ValueString;
                return filePath;
            }
            set
            {
                string filePath = Settings.GetParameter(ParameterIDs.JobFilePath).ValueString;
                if (filePath != value)
                {
                    Settings.SetParameter(ParameterIDs.JobFilePath, value);
                    this.OnPropertyChanged("FilePath");
                    // ShowWarningMessage is computed from FilePath, so both notifications must
                    // fire together.
                    this.OnPropertyChanged("ShowWarningMessage");
                }
            }
        }

        /// <summary>
        /// Whether or not to show the warning message; true when the current file path is a well-formed path that is not a UNC path
        /// </summary>
        public bool ShowWarningMessage
        {
            get
            {
                bool showWarning = false;

                try
                {
                    // "C:\jobs" parses as a file URI with IsUnc false, so the warning shows.
                    // "\\server\share" has IsUnc true, so it does not. A relative path or null
                    // throws.
                    Uri filePath = new Uri(this.FilePath);
                    showWarning = !filePath.IsUnc;
                }
                catch (Exception)
                {
                    // If the URI is formed poorly, the exception will be thrown
                }

                // This stays false whenever the path could not be parsed, so bad paths show no
                // warning.
                return showWarning;
            }
        }

        /// <summary>
        /// Warning message shown when the current file path is not a UNC path
        /// </summary>
        public string WarningMessage
        {
            get { return Resources.NotUncPath; }
        }

		#endregion
	}
}
