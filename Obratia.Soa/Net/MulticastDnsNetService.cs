using System;
using System.Net;
using System.Threading;

namespace Obratia.Soa.Net
{
    /// <summary>
    /// A service found by the multicast DNS browser or the HTTP polling browser. Address, host,
    /// port and text record come from the answers; a new text record is reported as a change.
    /// </summary>
    public class MulticastDnsNetService : NetService
    {
        private IPAddress address;

        /// <summary>
        /// When the multicast DNS browser drops the service unless it is announced again.
        /// </summary>
        internal DateTime Expiry { get; set; }

        public MulticastDnsNetService(NetServiceBrowser browser, string name, string type, string domain, IPAddress address, int port, string host, int interfaceIndex)
            : base(browser, name, type, domain)
        {
            this.address = address;
            this.port = port;
            this.host = host;
            this.interfaceIndex = interfaceIndex;
            this.full = name + "." + type + "." + domain;
        }

        public override IPAddress IPAddress
        {
            get { return address; }
        }

        /// <summary>
        /// Takes a text record in wire format (length-prefixed strings) and raises ServiceChanged.
        /// </summary>
        public void UpdateTextRecord(byte[] txtWire)
        {
            this.record = txtWire;
            browser.OnServiceChanged(new NetServiceEventArgs(this));
        }

        /// <summary>
        /// Raises ServiceResolved on a pool thread when the address is known; otherwise asks the
        /// multicast DNS browser for the host's address (or for the service's host), whose answer
        /// raises ServiceResolved.
        /// </summary>
        public override void ResolveIPAddressAsynchronously()
        {
            MulticastDnsNetServiceBrowser multicast = browser as MulticastDnsNetServiceBrowser;

            if (address != null)
            {
                ThreadPool.QueueUserWorkItem(state => browser.OnServiceResolved(new NetServiceEventArgs(this)));
            }
            else if (multicast != null)
            {
                multicast.Query(host != null ? host : full, host != null ? MulticastDnsNetServiceBrowser.AddressRecord : MulticastDnsNetServiceBrowser.ServiceRecord);
            }
        }

        internal void SetHost(string host, int port)
        {
            this.host = host;
            this.port = port;
        }

        internal void SetAddress(IPAddress address)
        {
            this.address = address;
        }

        public override void Dispose()
        {
        }
    }
}
