/*
 * Serves as the base for WCF clients whose endpoint comes from a named configuration in a chosen
 * file. The constructor resolves the file path and builds a CustomChannelFactory, and the channel
 * is created only on the first read of Channel. Open, close and abort from CommunicationObject go
 * first to that channel, if it exists, and then to the factory. The asynchronous forms run the
 * synchronous ones through delegate BeginInvoke.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.ServiceModel;
using System.ServiceModel.Channels;
using NorsaRex.WCF.Configuration;

namespace Obratia.Soa.Application.Pipeline.Wcf
{
    public abstract class CustomClientBase<TChannel> : CommunicationObject, IDisposable where TChannel: class
    {
        /// <summary>
        /// Passes a null address and an empty path, so the address comes from the endpoint
        /// configuration and the file defaults to the one beside this assembly.
        /// </summary>
        public CustomClientBase(string endpointName) : this(endpointName, null, string.Empty) { }

        protected CustomClientBase(string endpointName, string endpointAddress, string configFilePath)
        { 
            if(string.IsNullOrEmpty(configFilePath))
            {
                // GetExecutingAssembly is the assembly holding this base class, not a derived
                // client's. C:\App\PipelineControl.exe gives C:\App\PipelineControl.dll.config.
                var assemblyLocation = Assembly.GetExecutingAssembly().Location;
                var context = Path.GetDirectoryName(assemblyLocation);
                var shortName = Path.GetFileNameWithoutExtension(assemblyLocation);
                configFilePath = Path.Combine(context, shortName) + ".dll.config";
            }

            this.configFilePath = configFilePath;
            channel = null;
            channelFactory = new CustomChannelFactory<TChannel>(endpointName, endpointAddress, configFilePath);
        }
        
        /// <summary>
        /// The first read creates a channel from the factory and caches it, and later reads return
        /// that same instance.
        /// </summary>
        protected TChannel Channel
        {
            get
            {
                if (channel == null)
                {
                    channel = this.channelFactory.CreateChannel();
                }
                return channel;
            }
        }

        /// <summary>
        /// This is null until Channel is first read, or when the channel doesn't implement
        /// IChannel. In those cases the lifecycle overrides below act on the factory alone.
        /// </summary>
        private IChannel InnerChannel
        {
            get
            {
                return channel as IChannel;
            }
        }

        protected override void OnAbort()
        {
            if (this.InnerChannel != null)
            {
                this.InnerChannel.Abort();
            }
            this.channelFactory.Abort();
        }

        protected override void OnClose(TimeSpan timeout)
        {
            if (this.InnerChannel != null)
            {
                this.InnerChannel.Close(timeout);
            }
            this.channelFactory.Close(timeout);
        }

        protected override void OnOpen(TimeSpan timeout)
        {
            if (this.InnerChannel != null)
            {
                this.InnerChannel.Open(timeout);
            }
            this.channelFactory.Open(timeout);
        }

        /// <summary>
        /// The asynchronous forms run OnOpen and OnClose on a pool thread.
        /// </summary>
        protected override IAsyncResult OnBeginOpen(TimeSpan timeout, AsyncCallback callback, object state)
        {
            return new Action<TimeSpan>(OnOpen).BeginInvoke(timeout, callback, state);
        }

        /// <summary>
        /// Needs the IAsyncResult returned by OnBeginOpen, whose AsyncDelegate is the Action that
        /// wraps OnOpen. EndInvoke waits for it and rethrows any exception OnOpen raised.
        /// </summary>
        protected override void OnEndOpen(IAsyncResult result)
        {
            ((Action<TimeSpan>)((AsyncResult)result).AsyncDelegate).EndInvoke(result);
        }

        protected override IAsyncResult OnBeginClose(TimeSpan timeout, AsyncCallback callback, object state)
        {
            return new Action<TimeSpan>(OnClose).BeginInvoke(timeout, callback, state);
        }

        protected override void OnEndClose(IAsyncResult result)
        {
            ((Action<TimeSpan>)((AsyncResult)result).AsyncDelegate).EndInvoke(result);
        }

        /// <summary>
        /// Both default timeouts are one minute.
        /// </summary>
        protected override TimeSpan DefaultCloseTimeout
        {
            get { return new TimeSpan(0, 1, 0); }
        }

        protected override TimeSpan DefaultOpenTimeout
        {
            get { return new TimeSpan(0, 1, 0); }
        }

        #region IDisposable Members

        public void Dispose()
        {
            // Close runs OnClose with the default one-minute close timeout.
            this.Close();
            GC.SuppressFinalize(this);
        }

        #endregion

        TChannel channel;
        string configFilePath;
        CustomChannelFactory<TChannel> channelFactory;
    }
}
