/*
 * Base view model for the add-in settings views. It holds the Publish settings object subclasses
 * read and write, an SDK client, and a Message for user feedback. It also maps exceptions to user
 * text through SdkErrorTable.
 */
namespace Obratia.Soa.Application.Pipeline.Plugins.ViewModel
{
    using System;
    using Obratia.Soa.Application.Pipeline.Plugins.Model;
    using Obratia.Soa.Application.Pipeline.Plugins.VantageSdkClient;
    using Obratia.Soa.Application.Pipeline.ViewModel;
    using Obratia.Soa.Application.Pipeline.Vocabulary;

    public abstract class AddInViewModelBase : BackgroundTaskViewModel
    {
        private readonly IVantageSdkClient sdkClient;
        private readonly Publish settings;
        private String message = String.Empty;

        /// <summary>
        /// A null client falls back to the VantageWcfSdkClient singleton, so every subclass here
        /// passes null; settings are stored without a null check.
        /// </summary>
        internal AddInViewModelBase(Publish settings, IVantageSdkClient sdkClient)
        {
            this.settings = settings;
            this.sdkClient = sdkClient;
            if (this.sdkClient == null)
            {
                this.sdkClient = VantageWcfSdkClient.Instance;
            }
        }

        public String Message
        {
            get
            {
                return message;
            }
            // Change notification is raised only when the text actually differs.
            protected set
            {
                if (message != value)
                {
                    message = value;
                    OnPropertyChanged("Message");
                }
            }
        }

        internal IVantageSdkClient Sdk
        {
            get
            {
                return sdkClient;
            }
        }

        protected Publish Settings
        {
            get
            {
                return settings;
            }
        }
        /// <summary>
        /// Null yields an empty string; otherwise the message comes from SdkErrorTable's type-based
        /// prefixes.
        /// </summary>
        protected String ErrorToUserMessage(Exception error)
        {
            var message = String.Empty;
            if (error != null)
            {
                message = SdkErrorTable.GetErrorMessage(error);
            }
            return message;
        }
    }
}
