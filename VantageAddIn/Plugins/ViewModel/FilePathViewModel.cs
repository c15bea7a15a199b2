/*
 * View model for the job folder setting. FilePath reads and writes the JobFilePath parameter in
 * Settings. ShowWarningMessage is derived from that path, which is why setting the path raises
 * change notifications for both. The warning text comes from the resources and is shown when the
 * path parses as an absolute URI that is not UNC.
 */
namespace Obratia.Soa.Application.Pipeline.Plugins.ViewModel
{
    using System;
    using Obratia.Soa.Application.Pipeline.Properties;
    using Obratia.Soa.Application.Pipeline.Vocabulary;

    /// <summary>
    /// This view model is for the settings view. 
    /// Give it a place in memory for it to read from and write to properties in.
    /// Properties are indexed with a guid key.
    /// </summary>
    public class FilePathViewModel : AddInViewModelBase
    {
        public FilePathViewModel(Publish settings)
            : base(settings, null)
        {
        }

        public String FilePath
        {
            get
            {
                // GetParameter creates the parameter if missing, so reading alone can add
                // JobFilePath to the settings.
                return this.Settings.GetParameter(ParameterIDs.JobFilePath).ValueString;
            }
            set
            {
                var oldValue = this.Settings.GetParameter(ParameterIDs.JobFilePath).ValueString;
                // Only a real change is stored, and ShowWarningMessage is re-raised because it
                // depends on the path.
                if (oldValue != value)
                {
                    this.Settings.SetParameter(ParameterIDs.JobFilePath, value);
                    OnPropertyChanged("FilePath");
                    this.OnPropertyChanged("ShowWarningMessage");
                }
            }
        }
        public Boolean ShowWarningMessage
        {
            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "The file is just being checked for validity, so all paths are OK")]
            get
            {
                var show = false;
                try
                {
                    // The Uri constructor throws for a null, empty or relative path, and the catch
                    // leaves show false. "C:\Jobs" parses as a non-UNC file URI and gives true;
                    // "\\server\share" is UNC and gives false.
                    var uri = new Uri(this.FilePath);
                    if (!uri.IsUnc)
                    {
                        show = true;
                    }
                }
                catch (Exception)
                {
                }
                return show;
            }
        }
        public String WarningMessage
        {
            get
            {
                // Returned whether or not the warning is shown; visibility is governed by
                // ShowWarningMessage.
                return Resources.NotUncPath;
            }
        }
    }
}
