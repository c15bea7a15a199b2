/*
 * Describes one discovered network service for derived classes to fill in and resolve. The
 * constructor records the browser, name, type and domain, while host, port, interface index and
 * the record are left for subclasses to set, with port at -1 until then. GetValue reads key=value
 * entries out of that record, and the string overload decodes what the byte overload finds.
 * Equality and hashing use only the name, compared without case under the current culture, so a
 * service can also be matched against a plain string.
 */
using System;
using System.Net;
using System.Text;

namespace Obratia.Soa.Net
{
    public abstract class NetService : IDisposable
    {
        /// <summary>
        /// DNS-SD service type strings in the "_service._protocol" form used when browsing.
        /// </summary>
        public static readonly string ServiceTypeRtsp = "_rtsp._tcp";
        public static readonly string ServiceTypeHttp = "_http._tcp";
        public static readonly string ServiceTypeEpisodeXmlRpc = "_episode-xmlrpc._tcp";

        protected NetServiceBrowser browser;
        protected string name;
        protected string type;
        protected string domain;
        protected string full;
        protected string host;
        /// <summary>
        /// -1 marks a port that has not been resolved yet.
        /// </summary>
        protected int port = -1;
        protected int interfaceIndex;
        /// <summary>
        /// Raw record data that GetValue parses as a sequence of length-prefixed entries.
        /// </summary>
        protected byte [] record;

        #region Constructors

        public NetService(NetServiceBrowser browser, string name, string type, string domain)
        {
            this.browser = browser;
            this.name = name;
            this.type = type;
            this.domain = domain;
        }

        #endregion

        #region Public Properties

        public string Name { get { return name; } }

        public string Type { get { return type; } }

        public string Host { get { return host; } }

        public int Port { get { return port; } }

        public byte [] Record { get { return record; } }

        public byte [] GetValue(string key)
        {
            if (record == null)
            {
                return null;
            }

            int index = 0;

            // Any exception while walking the entries, such as a length byte that reaches past the
            // end, ends the lookup with null instead of propagating.
            try
            {
                // Each entry is one length byte followed by that many UTF-8 bytes of "key=value":
                // length 7 then "a=hello" yields "hello" for key "a". The loop stops one byte
                // short of the end, so a lone trailing length byte is not read.
                while(index < record.Length-1)
                {
                    int length = (int)record[index++];

                    string [] items = new UTF8Encoding().GetString(record, index, length).Split('=');

                    // Entries with no '=' or with more than one are skipped, and the key must
                    // match exactly, case included.
                    if (items.Length == 2 && items[0].Equals(key))
                    {
                        return new UTF8Encoding().GetBytes(items[1]);
                    }

                    index += length;
                }
            }
            catch (Exception)
            {
            }

            return null;
        }

        public string GetValue(string key, Encoding encoding)
        {
            if (record == null)
            {
                return null;
            }

            byte [] value = GetValue(key);

            // A missing key gives an empty string, while a missing record gives null above, so
            // callers can tell the two cases apart.
            if (value == null)
            {
                return "";
            }

            return encoding.GetString(value);
        }

        public override string ToString()
        {
            return name;
        }

        public abstract IPAddress IPAddress { get; }

        public abstract void ResolveIPAddressAsynchronously();

        #endregion

        #region IDisposable Members

        public abstract void Dispose();

        #endregion

        #region Public Properties

        public int InterfaceIndex { get { return interfaceIndex; } }

        #endregion

        #region Overrides

        public override int GetHashCode() 
        {
            // A null name hashes to 0; otherwise the case-insensitive, culture-aware comparer
            // computes the hash.
            return name == null ? 0 : StringComparer.CurrentCultureIgnoreCase.GetHashCode(name);
        }

        /// <summary>
        /// Compares by name, ignoring case under the current culture, against either a string or
        /// another service. GetHashCode uses the same comparison, so equal services hash alike.
        /// </summary>
        public override bool Equals(object obj) 
        {
            if (obj is string)
            {
                string target = obj as string;
                return name.Equals(target, StringComparison.CurrentCultureIgnoreCase);
            }

            if (obj is NetService)
            {
                NetService target = obj as NetService;
                return name.Equals(target.name, StringComparison.CurrentCultureIgnoreCase);
            }

            // Any other object falls back to reference equality.
            return base.Equals(obj);
        }

        #endregion
    }
}
