using System.Collections.Generic;
using System.IO;

namespace Obratia.Soa.Application.Pipeline.ViewModel
{
    /// <summary>
    /// One page of the support information window; found by reflection and made with its
    /// parameterless constructor. Its files go into the exported zip.
    /// </summary>
    public abstract class MainSupportInfoProfileViewModel : DispatchedViewModel
    {
        public abstract string Header { get; }

        /// <summary>
        /// Gives the files of this profile by entry name.
        /// </summary>
        public abstract void GetOutputFiles(out Dictionary<string, Stream> outputFiles);
    }
}
