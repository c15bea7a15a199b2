#pragma warning disable CS1591

using Obratia.Soa.Application.Pipeline.Plugins.AgilitySoapSdk;

namespace Obratia.Soa.Application.Pipeline.Plugins.AgilitySdk
{
    /// <summary>
    /// Client for the transcoding server's SOAP SDK; Initialize has to be called with the host and
    /// port before the list calls.
    /// </summary>
    public interface IAgilitySdkClient
    {
        string SdkUrl { get; }

        void Initialize(string host);

        void Initialize(string host, uint port);

        //
        // The following correspond to the Soap methods of the same name as documented in the Agility SDK documentation.
        //

        ProfileSummary[] GetProfileSummaryListByType(string profileType);

        JobSubmitStatus[] SubmitBasicJob(BasicJob job);

        ProfileSpace[] GetProfileSpaceList();

        /// <summary>
        /// The type argument filters by profile kind; this view model always passes "job".
        /// </summary>
        ProfileSummary[] GetProfileSummaryListBySpace(string type, string profileSpace);

    }
}
#pragma warning restore CS1591
