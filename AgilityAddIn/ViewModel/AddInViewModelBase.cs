/*
 * Keeps the Publish settings and an Agility SDK client that derived view models share. It adds a
 * change-notifying Message property and turns exceptions into user-facing text through
 * SdkErrorTable.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Obratia.Soa.Application.Pipeline.Plugins.AgilitySdk;
using Obratia.Soa.Application.Pipeline.ViewModel;
using Obratia.Soa.Application.Pipeline.Vocabulary;

namespace Obratia.Soa.Application.Pipeline.Plugins.ViewModel
{
	/// <summary>
	/// AddInViewModelBase
	/// </summary>
	public abstract class AddInViewModelBase : BackgroundTaskViewModel
	{
        private readonly Publish settings;
		private readonly IAgilitySdkClient sdkClient;

        private string message = string.Empty;

		internal AddInViewModelBase(Publish settings, IAgilitySdkClient sdkClient)
		{
            this.settings = settings;

			// A null client falls back to the shared WcfAgilitySdkClient.Instance, so callers that
			// pass null, as AgilityAddInViewModel does, still get a client.
			sdkClient = sdkClient ?? WcfAgilitySdkClient.Instance;

			this.sdkClient = sdkClient;
		}

		public string Message
		{
			get
			{
				return this.message;
			}
			protected set
			{
				if (this.message != value)
				{
					this.message = value;
					this.OnPropertyChanged("Message");
				}
			}
		}

		internal IAgilitySdkClient Sdk
		{
			get
			{
				return this.sdkClient;
			}
		}

        protected Publish Settings
	    {
            get
            {
                return this.settings;
            }
	    }

        protected string ErrorToUserMessage(Exception error)
        {
            string errorMessage = string.Empty;
            // A null error gives an empty string, so a finished task's Error can be passed
            // straight in to clear Message after a success.
            if (error != null)
            {
                errorMessage = SdkErrorTable.GetErrorMessage(error);
            }
            return errorMessage;
        }
	}
}
