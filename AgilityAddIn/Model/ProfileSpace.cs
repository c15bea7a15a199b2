namespace Obratia.Soa.Application.Pipeline.Plugins.Model
{
    using Obratia.Soa.Application.Pipeline.Plugins.AgilitySdk;

    /// <summary>
    /// Profile Space model.
    /// </summary>
    public class ProfileSpace : SdkModelBase
    {
        private readonly Obratia.Soa.Application.Pipeline.Plugins.AgilitySoapSdk.ProfileSpace profileSpace;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProfileSpace"/> class.
        /// </summary>
        /// <param name="profileSpace">The profile space.</param>
        internal ProfileSpace(Obratia.Soa.Application.Pipeline.Plugins.AgilitySoapSdk.ProfileSpace profileSpace)
            : base(WcfAgilitySdkClient.Instance)
        {
            // A null argument is accepted here, and Name then throws NullReferenceException.
            this.profileSpace = profileSpace;
        }

        /// <summary>
        /// Gets the profile space name.
        /// </summary>
        /// <value>The profile space name.</value>
        public string Name
        {
            get
            {
                return this.profileSpace.Name;
            }
        }
    }
}
