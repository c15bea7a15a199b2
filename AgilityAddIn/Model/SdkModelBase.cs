namespace Obratia.Soa.Application.Pipeline.Plugins.Model
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using Obratia.Soa.Application.Pipeline.Plugins.AgilitySdk;

    #region SdkModelBase

    /// <summary>
    /// Base class for all Sdk Model classes.
    /// </summary>
    /// <remarks>
    /// This class provides access to a <see cref="IAgilitySdkClient"/> instance
    /// and implements the basic functionality for <see cref="INotifyPropertyChanged"/>.
    /// </remarks>
    public abstract class SdkModelBase : INotifyPropertyChanged
    {
        private readonly IAgilitySdkClient sdkClient;

        /// <summary>
        /// Initializes a new instance of the <see cref="SdkModelBase" /> class.
        /// </summary>
        /// <param name="sdkClient">The sdk client.</param>
        internal SdkModelBase(IAgilitySdkClient sdkClient)
        {
            // Rejecting null here means SdkClient is never null in any derived model.
            if (sdkClient == null)
            {
                throw new ArgumentNullException("sdkClient");
            }

            this.sdkClient = sdkClient;
        }

        /// <summary>
        /// Gets the Sdk client.
        /// </summary>
        /// <value>The sdk client.</value>
        protected IAgilitySdkClient SdkClient
        {
            get
            {
                return this.sdkClient;
            }
        }

        /// <summary>
        /// Provides for the wrapping of the PropertyChanged event.
        /// </summary>
        /// <param name="propertyName">The name of the property change.</param>
        protected void OnInvokePropertyChanged(string propertyName)
        {
            // The handler is copied to a local first, so a subscriber that removes itself between
            // the null check and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Warns the developer if this object does not have a public property with
        /// the specified name. This method does not exist in a Release build.
        /// </summary>
        [Conditional("DEBUG")]
        [DebuggerStepThrough]
        private void VerifyPropertyName(string propertyName)
        {
            // Verify that the property name matches a real, public, instance property on this object.
            if (GetType().IsVisible && !String.IsNullOrEmpty(propertyName) && (GetType().GetProperty(propertyName) == null))
            {
                // Only publicly visible types are checked. A null or empty name passes, because by
                // convention it signals that every property changed. Calls to this method are
                // compiled out of Release builds.
                throw new ArgumentException("Property name does not exists on target object.", "propertyName");
            }
        }

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Property changed event.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
    #endregion
}
