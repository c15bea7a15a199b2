using System;
using System.Net;

namespace Obratia.Soa.Net
{
    /// <summary>
    /// A service found by the Bonjour browser. Resolve asks dnssd for host, port and text record;
    /// each reply (also later ones, when the text record changes) raises ServiceResolved and
    /// ServiceChanged.
    /// </summary>
    [CLSCompliant(false)]
    public class BonjourNetService : NetService
    {
        private DnsService resolver;
        private DnsService query;
        private IPAddress address;

        public BonjourNetService(NetServiceBrowser browser, int interfaceIndex, string name, string type, string domain)
            : base(browser, name, type, domain)
        {
            this.interfaceIndex = interfaceIndex;
        }

        public override IPAddress IPAddress
        {
            get { return address; }
        }

        public void Resolve()
        {
            resolver = DnsService.Resolve(interfaceIndex, name, type, domain, this.ResolveReply);
        }

        /// <summary>
        /// Queries the A record of the resolved host; the reply raises ServiceResolved.
        /// </summary>
        public override void ResolveIPAddressAsynchronously()
        {
            if (host != null && query == null)
            {
                query = DnsService.QueryRecord(interfaceIndex, host, DnsServiceType.A, this.QueryRecordReply);
            }
        }

        private void ResolveReply(IntPtr instance, DnsServiceFlags flags, int index, DnsServiceError error, string full, string host, UInt16 port, UInt16 length, Byte[] record, IntPtr context)
        {
            if (error != DnsServiceError.NoError)
            {
                return;
            }

            this.full = full;
            this.host = host;
            // dnssd hands the port over in network byte order.
            this.port = (UInt16)IPAddress.NetworkToHostOrder((short)port);
            this.record = record;

            browser.OnServiceResolved(new NetServiceEventArgs(this));
            browser.OnServiceChanged(new NetServiceEventArgs(this));
        }

        private void QueryRecordReply(IntPtr instance, DnsServiceFlags flags, int index, DnsServiceError error, string full, DnsServiceType type, DnsServiceClass category, UInt16 length, Byte[] record, int ttl, IntPtr context)
        {
            if (error != DnsServiceError.NoError || (flags & DnsServiceFlags.Add) == 0 || length != 4)
            {
                return;
            }

            address = new IPAddress(record);
            browser.OnServiceResolved(new NetServiceEventArgs(this));
        }

        public override void Dispose()
        {
            if (resolver != null)
            {
                resolver.Dispose();
            }

            if (query != null)
            {
                query.Dispose();
            }

            resolver = null;
            query = null;
        }
    }
}
