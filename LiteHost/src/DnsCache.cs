using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;

namespace LiteHost
{
    /// <summary>
    /// Looks each text up once, then answers from the cache.
    /// </summary>
    public class DnsCache
    {
        static Hashtable cache = new Hashtable();

        /// <summary>
        /// An entry whose AddressList holds IPv4 addresses only; a text that does not resolve
        /// comes back with the text as HostName and no address.
        /// </summary>
        public static IPHostEntry Resolve(string strHost)
        {
            lock (cache)
            {
                if (cache.Contains(strHost))
                    return (IPHostEntry)cache[strHost];
            }

            IPHostEntry entry = new IPHostEntry();
            entry.HostName = strHost;
            entry.AddressList = new IPAddress[0];
            IPAddress address;
            bool bAddress = IPAddress.TryParse(strHost, out address);
            if (bAddress)
                entry.AddressList = new IPAddress[] { address };
            try
            {
                IPHostEntry found = bAddress ? Dns.GetHostEntry(address) : Dns.GetHostEntry(strHost);
                entry.HostName = found.HostName;
                if (!bAddress)
                    entry.AddressList = Array.FindAll(found.AddressList,
                        delegate(IPAddress a) { return a.AddressFamily == AddressFamily.InterNetwork; });
            }
            catch (Exception)
            {
            }

            lock (cache)
            {
                cache[strHost] = entry;
            }
            return entry;
        }
    }
}
