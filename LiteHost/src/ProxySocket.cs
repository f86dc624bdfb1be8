/*
 * Opens a TCP connection to a target host, either directly or by tunnelling hop by hop through a
 * single Proxy and/or a ProxyChain list. Connect reaches the first proxy with a plain socket
 * connect. It then asks the last connected hop, through its Command method, to reach the next
 * proxy or the target. GetNextProxy picks each candidate by the list's Next, Random or Speed mode.
 * Both methods share successChain, the hops of the current attempt in order, and failChain, the
 * proxies ruled out for the whole Connect call, which lets a restart skip proxies that already
 * failed.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace LiteHost
{
    public class ProxySocket
    {
        /// <summary>
        /// Connect closes and replaces this socket on every proxied pass, so a reference taken
        /// before Connect may point to a closed socket; only the direct path keeps the one made by
        /// the constructor.
        /// </summary>
        public Socket sock;

    /// <summary>
    /// Stores successful proxies.
    /// </summary>
    public ProxyList successChain;

        /// <summary>
    /// Stores failed proxies.
    /// </summary>
    public ProxyList failChain;
               
        /// <summary>
    /// Proxies that will be used for proxy chaining.
    /// </summary>
   private ProxyList proxyChain;
        /// <summary>
        /// Write-only; when it is null or empty and Proxy is also null, Connect skips proxies
        /// entirely.
        /// </summary>
        public ProxyList ProxyChain
        {
            set { proxyChain = value; }
        }
        
        private ProxyItem proxy;
        /// <summary>
        /// A single proxy used as the first hop ahead of any chain entries; with no chain, the
        /// target is reached through this proxy alone.
        /// </summary>
        public ProxyItem Proxy
        {
            get { return proxy; }
            set { proxy = value; }
        }

        /// <summary>
        /// The given family and types matter only for the direct path, since proxied connects swap
        /// in an IPv4 TCP socket.
        /// </summary>
        public ProxySocket(AddressFamily addressFamily, SocketType socketType, ProtocolType protocolType)
        {
            sock = new Socket(addressFamily, socketType, protocolType);
            successChain = new ProxyList();
            failChain = new ProxyList();
        }

        public void Connect(string strIP, int nPort, ref string strLog)
        {
            IPEndPoint ep;

            // The nested if means the direct path is taken only when there is no usable chain and
            // no Proxy; every other case falls through to proxying.
            if (proxyChain == null || proxyChain.Count == 0)
                if (Proxy == null)
                {
                    // Only the first resolved address is used.
                    ep = new IPEndPoint(DnsCache.Resolve(strIP).AddressList[0].Address, nPort);
                    sock.Connect(ep);
                    return;
                }

            // This prevents any changes to proxyChain while the socket is connecting
            if (proxyChain != null) 
                proxyChain.Modified = true;

            bool bTargetConnected = false;
            // failChain is reset once per call and then kept across restarts, so each restart
            // excludes every proxy already blamed.
            failChain.Clear();

            while (true)
            {
                // successChain starts empty on each pass because the new socket has no hops yet;
                // this also makes the stop test below count only failChain.
                successChain.Clear();
                // Each pass closes the old socket and starts a fresh IPv4 TCP socket, because a
                // failed hop leaves the old socket in an unknown tunnel state.
                sock.Close();
                sock = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

                // Stops retrying once every chain entry has failed; with 5 proxies, 5 failed ends
                // Connect without a connection.
                if (proxyChain != null && failChain.Count + successChain.Count >= proxyChain.Count)
                    return;

                bool bUseProxy = (Proxy != null);
                ProxyItem proxy = Proxy;
                bool bHTTPtunnel = false;
                bool bRestart = false;

                // The first hop is Proxy when one is set, and bUseProxy drops after that single
                // connect; later hops come from GetNextProxy, with i as its cursor. With no chain,
                // the loop ends right after Proxy.
                for (int i = 0; bUseProxy || proxyChain != null && (proxy = GetNextProxy(ref i)) != null; )
                {
                    try
                    {
                        // An unconnected socket means this candidate is the first hop; otherwise
                        // the hop is built through the tunnel already open.
                        if (!sock.Connected)
                        {
                            bUseProxy = false;

                            long address = DnsCache.Resolve(proxy.IP).AddressList[0].Address;

                            // Connect to first proxy proxy

                            IPEndPoint epProxy = new IPEndPoint(address, proxy.Port);
                            if (strLog != null)
                                strLog += "\t(Socket) Connecting to " + proxy.ToString() + "\r\n";

                            sock.Connect(epProxy);
                            if (sock.Connected)
                            {
                                if (strLog != null)
                                    strLog += "\t(Socket) Connected to " + proxy.ToString() + "\r\n";

                                successChain.Add(proxy);
                            }
                        }
                        else
                        {
                            // If this is the last in the list or enough proxies have been found
                            // Connect to the target computer
                            if (i >= proxyChain.Count - 1 || successChain.Count >= proxyChain.MaxSuccessProxies)
                            {
                                // i already points past the proxy just fetched, so in Next mode
                                // with 4 entries the target is requested once i reaches 3 or
                                // MaxSuccessProxies hops are up. In Random and Speed modes i stays
                                // 0, so the index test holds only for a one-entry chain. A failed
                                // target request blames the last hop and restarts.
                                if (!(successChain[successChain.Count - 1]).Command(1, ref bHTTPtunnel, this, strIP, nPort, ref strLog))
                                {
                                    failChain.Add(successChain[successChain.Count - 1]);
                                    bRestart = true;
                                    break;
                                }
                                bTargetConnected = true;
                                break;
                            }

                            // Asks the last connected hop to open a tunnel to the newly picked
                            // proxy.
                            if (!(successChain[successChain.Count - 1]).Command(1, ref bHTTPtunnel, this, proxy.IP, proxy.Port, ref strLog))
                            // Connect to a targeted proxy
                            {
                                // After an HTTP tunnel or a non-SOCKS5 hop fails, the picked proxy
                                // is blamed and, if the socket still stands, the next candidate is
                                // tried through the same hop; a failing SOCKS5 hop is blamed
                                // itself and the chain is rebuilt.
                                if (bHTTPtunnel || successChain[successChain.Count - 1].Type != ProxyItem.ProxyType.SOCKS5)
                                    failChain.Add(proxy);
                                else
                                {
                                    failChain.Add(successChain[successChain.Count - 1]);
                                    bRestart = true;
                                    break;
                                }

                                if (!sock.Connected)
                                {
                                    bRestart = true;
                                    break;
                                }

                                continue;
                            }
                            else
                            {
                                successChain.Add(proxy);
                                // Cleared so the tunnel flag from this hop is not carried into the
                                // next Command call.
                                bHTTPtunnel = false;
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        // Any exception here, whether from DNS, connect or a command, blames the
                        // current candidate and raises its FailCount. The loop then moves to the
                        // next candidate with the socket left as it is.
                        failChain.Add(proxy);

                        if (strLog != null)
                            strLog += "\t(Socket) " + ex.Message + "\r\n";

                        proxy.FailCount++;
                    }
                }

                // A restart rebuilds the whole chain on a new socket, skipping everything now in
                // failChain.
                if (bRestart)
                    continue;

                // Reached when candidates ran out before any target request (bTargetConnected is
                // false), so the last hop is asked for the target here.
                if (sock.Connected)
                {
                    // HTTP Tunnel
                    if (bTargetConnected == false)
                        if (!(successChain[successChain.Count - 1]).Command(1, ref bHTTPtunnel, this, strIP, nPort, ref strLog))
                        {
                            failChain.Add(successChain[successChain.Count - 1]);
                            // With only Proxy there is nothing to retry, so the socket is closed
                            // and Connect returns unconnected; with a chain the whole pass is
                            // retried.
                            if (proxyChain == null)
                                sock.Close();
                            else
                                continue;
                        }

                    // A chain with fewer than MinSuccessProxies hops is thrown away and rebuilt,
                    // even when the target was reached.
                    if (proxyChain != null && successChain.Count < proxyChain.MinSuccessProxies)
                        continue;
                }

                // Connect returns no result, so success shows only in sock.Connected.
                return;
            }
        }

        /// <summary>
        /// Returns a chain candidate not in failChain (Random and Speed also skip successChain)
        /// that passes the anonymity and IgnoreHTTP filters, or null when none is left; proxyChain
        /// must be non-null.
        /// </summary>
        public ProxyItem GetNextProxy(ref int nIndex)
        {

            if (proxyChain.nextProxy == ProxyList.NextProxy.Next)
            {
                // Skips failed, HTTP (if IgnoreHTTP) and wrongly anonymous proxies, up to the end
                // of the chain.
                while (nIndex < proxyChain.Count)
                {
                    ProxyItem proxy = proxyChain[nIndex];
                    if (!(failChain.IndexOf(proxy) != -1 ||
                        ((proxyChain.anonymousUse != ProxyList.AnonymousUse.No &&
                        (proxyChain.anonymousUse == ProxyList.AnonymousUse.AnonymousOnly && proxy.Anonymous == false ||
                         proxyChain.anonymousUse == ProxyList.AnonymousUse.NonanonymousOnly && proxy.Anonymous == true)) ||
                         (proxyChain.IgnoreHTTP == true && proxy.Type == ProxyItem.ProxyType.HTTP))))
                        break;
                    nIndex++;
                }

                // The post-increment leaves nIndex just past the returned entry, so the next call
                // resumes after it.
                if (nIndex < proxyChain.Count)
                    return proxyChain[nIndex++];

            }
            else if (proxyChain.nextProxy == ProxyList.NextProxy.Random)
            {
                // A fresh Random and a local filtered list per call, so rejected picks are
                // remembered only within this call.
                Random rand = new Random();
                ProxyItem proxy;
                ProxyList filtered = new ProxyList();

                do
                {
                    // Random mode returns null once every entry is in successChain or failChain,
                    // or fails the filters.
                    if (failChain.Count + successChain.Count + filtered.Count == proxyChain.Count)
                        return null;

                    // Draws with replacement; the do-while repeats until a pick is in none of the
                    // three lists. The count test above relies on chain entries being distinct.
                    proxy = proxyChain[rand.Next(proxyChain.Count)];
                    // A proxy that fails the filters is set aside and another one is picked.
                    if ((proxyChain.anonymousUse == ProxyList.AnonymousUse.AnonymousOnly && proxy.Anonymous == false) ||
                         (proxyChain.anonymousUse == ProxyList.AnonymousUse.NonanonymousOnly && proxy.Anonymous == true) ||
                         (proxyChain.IgnoreHTTP == true && proxy.Type == ProxyItem.ProxyType.HTTP))
                    {
                        if (successChain.IndexOf(proxy) == -1 && failChain.IndexOf(proxy) == -1 && filtered.IndexOf(proxy) == -1)
                            filtered.Add(proxy);
                        continue;
                    }
                } while (successChain.IndexOf(proxy) != -1 || failChain.IndexOf(proxy) != -1 || filtered.IndexOf(proxy) != -1);
                return proxy;
            }
            else if (proxyChain.nextProxy == ProxyList.NextProxy.Speed)
            {
                int nLeastTime = int.MaxValue;
                ProxyItem fastProxy = null;

                foreach (ProxyItem proxy in proxyChain)
                {
                    if (successChain.IndexOf(proxy) != -1 || failChain.IndexOf(proxy) != -1)
                        continue;

                    if ((proxyChain.anonymousUse == ProxyList.AnonymousUse.AnonymousOnly && proxy.Anonymous == false) ||
                         (proxyChain.anonymousUse == ProxyList.AnonymousUse.NonanonymousOnly && proxy.Anonymous == true) ||
                         (proxyChain.IgnoreHTTP == true && proxy.Type == ProxyItem.ProxyType.HTTP))
                        continue;

                    if (fastProxy == null)
                        fastProxy = proxy;

                    // Keeps the smallest positive Speed; an eligible proxy with Speed 0 or below
                    // is returned only when none has a positive value. With speeds 0, 300 and 120
                    // the result is the 120 one; with all 0 it is the first eligible.
                    if (proxy.Speed > 0 && proxy.Speed < nLeastTime)
                    {
                        nLeastTime = proxy.Speed;
                        fastProxy = proxy;
                    }
                }

                return fastProxy;
            }

            // An unrecognised mode yields null, which ends Connect's candidate loop.
            return null;
        }
    }
}
