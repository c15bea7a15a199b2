namespace Obratia.Soa.Application.Pipeline.Plugins.Model
{
    using System;
    using Obratia.Soa.Application.Pipeline.Plugins.AgilitySdk;
    using Obratia.Soa.Application.Pipeline.Plugins.AgilitySoapSdk;

    #region Profile
    /// <summary>
    /// Profile Summary model.
    /// </summary>
    public class Profile : SdkModelBase
    {
        private readonly ProfileSummary profileSummary;

        /// <summary>
        /// Initializes a new instance of the <see cref="Profile"/> class.
        /// </summary>
        /// <param name="profileSummary">The profile summary.</param>
        internal Profile(ProfileSummary profileSummary)
            : base(WcfAgilitySdkClient.Instance)
        {
            // Rejecting null keeps Name, JobName and Type from throwing later.
            if (profileSummary == null)
            {
                throw new ArgumentNullException("profileSummary");
            }

            this.profileSummary = profileSummary;
        }

        /// <summary>
        /// Gets the Name.
        /// </summary>
        /// <value>The Name.</value>
        public string Name
        {
            get
            {
                return this.profileSummary.Name;
            }
        }

        /// <summary>
        /// Gets the JobName.
        /// </summary>
        /// <value>The JobName.</value>
        public string JobName
        {
            get
            {
                // A profile named "HD 1080" gives "HD 1080.job.awp". PublishEvent sends this value
                // as the job profile.
                return this.profileSummary.Name + ".job.awp";
            }
        }

        /// <summary>
        /// Gets the type.
        /// </summary>
        /// <value>The type.</value>
        public string Type
        {
            get
            {
                return this.profileSummary.Type;
            }
        }
    }
    #endregion
}
