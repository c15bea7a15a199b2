/*
 * Base for SDK-backed model objects: holds a required SDK client for subclasses and raises
 * PropertyChanged for bindings. A debug-only helper checks property names against the runtime
 * type.
 */
namespace Obratia.Soa.Application.Pipeline.Plugins.Model
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using Obratia.Soa.Application.Pipeline.Plugins.VantageSdkClient;

    public abstract class SdkModelBase : INotifyPropertyChanged
    {
        private readonly IVantageSdkClient sdkClient;

        /// <summary>
        /// Rejects a null client, so SdkClient is never null in subclasses.
        /// </summary>
        internal SdkModelBase(IVantageSdkClient sdkClient)
        {
            if (sdkClient == null)
            {
                throw new ArgumentNullException("sdkClient");
            }
            this.sdkClient = sdkClient;
        }

        protected IVantageSdkClient SdkClient
        {
            get
            {
                return sdkClient;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnInvokePropertyChanged(String propertyName)
        {
            // The handler is copied to a local first so an unsubscribe between the null check and
            // the call cannot leave a null delegate to invoke.
            var handler = this.PropertyChanged;
            if (handler != null)
            {

                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }


        /// <summary>
        /// Calls to this method are compiled only in DEBUG builds; it throws when a public type has
        /// no public property of the given non-empty name.
        /// </summary>
        [Conditional("DEBUG")]
        [DebuggerStepThrough]
        private void VerifyPropertyName(String propertyName)
        {
            if (GetType().IsVisible && !String.IsNullOrEmpty(propertyName) && GetType().GetProperty(propertyName) == null)
            {
                throw new ArgumentException("Property name does not exists on target object.", "propertyName");
            }
        }
    }
}
