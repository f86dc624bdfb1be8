/*
 * Holds one proxy server's address, type, check results and check settings, saves them to and
 * reads them from an XML element, and speaks the HTTP CONNECT, SOCKS4 and SOCKS5 handshakes.
 * ResolveType drives a check: it sets Type and calls Check. Check connects a ProxySocket through
 * this item and then either asks a listener on this machine which address it saw or fetches a page
 * from the check address; ResolveType then updates Speed and the counters. Command is the
 * handshake step on a socket already connected to the proxy, and it sets the socket time-outs from
 * the check settings. Log, Send and Receive are helpers shared by these methods.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Xml;

namespace LiteHost
{
    public class ProxyItem
    {
        /// <summary>
        /// The numeric values index TypeCodes, so the two must keep the same order.
        /// </summary>
        public enum ProxyType { Undefined, HTTP, SOCKS4, SOCKS5 }

        // Type codes in ProxyType order, as ProxiesForm's dialogs use them.
        static readonly string[] TypeCodes = { "-", "H", "S4", "S5" };

        public string IP;
        public int Port;
        public ProxyType Type = ProxyType.Undefined;
        public bool Anonymous;
        /// <summary>
        /// Milliseconds of the last good check, 0 when unmeasured.
        /// </summary>
        public int Speed;
        /// <summary>
        /// Changed only by ResolveType, and one call adds exactly one to one of the two counters.
        /// </summary>
        public int SuccessCount;
        public int FailCount;
        public object Tag;

        // Check settings; the time-outs are in seconds.
        public int CheckAnonymousPort = 8888;
        /// <summary>
        /// Host name for the plain check, and also sent as the Host header of its GET request.
        /// </summary>
        public string CheckNonAnonymousAddress = "www.microsoft.com";
        public int CheckNonAnonymousPort = 80;
        public int CheckSendTimeOut = 20;
        public int CheckReceiveTimeOut = 20;

        /// <summary>
        /// The getter indexes TypeCodes by the enum value. The setter looks the code up and maps an
        /// unknown code to Undefined, because IndexOf gives -1 and Math.Max lifts it to 0. For
        /// example "S5" gives 3, SOCKS5, while "X" or an empty string gives Undefined.
        /// </summary>
        public string TypeString
        {
            get { return TypeCodes[(int)Type]; }
            set { Type = (ProxyType)Math.Max(0, Array.IndexOf(TypeCodes, value)); }
        }

        public override string ToString()
        {
            return IP + ":" + Port;
        }

        /// <summary>
        /// Writes every stored field but none of the check settings or Tag, under the same
        /// attribute names that FromXML reads. Anonymous is written as True or False.
        /// </summary>
        public string ToXML()
        {
            XmlElement element = new XmlDocument().CreateElement("Proxy");
            element.SetAttribute("IP", IP);
            element.SetAttribute("Port", Port.ToString());
            element.SetAttribute("Type", TypeString);
            element.SetAttribute("Anonymous", Anonymous.ToString());
            element.SetAttribute("Speed", Speed.ToString());
            element.SetAttribute("SuccessCount", SuccessCount.ToString());
            element.SetAttribute("FailCount", FailCount.ToString());
            return element.OuterXml;
        }

        /// <summary>
        /// A missing Port, Speed, SuccessCount or FailCount attribute reads as an empty string, so
        /// int.Parse throws. A missing or unknown Type gives Undefined, and Anonymous is true only
        /// for the exact text True. Check settings keep their defaults.
        /// </summary>
        internal static ProxyItem FromXML(XmlElement element)
        {
            ProxyItem item = new ProxyItem();
            item.IP = element.GetAttribute("IP");
            item.Port = int.Parse(element.GetAttribute("Port"));
            item.TypeString = element.GetAttribute("Type");
            item.Anonymous = element.GetAttribute("Anonymous") == true.ToString();
            item.Speed = int.Parse(element.GetAttribute("Speed"));
            item.SuccessCount = int.Parse(element.GetAttribute("SuccessCount"));
            item.FailCount = int.Parse(element.GetAttribute("FailCount"));
            return item;
        }

        /// <summary>
        /// Checks the proxy once. A known Type is checked as that type; Undefined tries HTTP,
        /// SOCKS5 and SOCKS4 and keeps the first that works. Adds one to SuccessCount or to
        /// FailCount and returns whether the proxy worked.
        /// </summary>
        public bool ResolveType(bool bTestAnonymous, ref string strLog)
        {
            // Saved so that any failures counted during this call can be replaced by the single
            // count set below.
            int nFailCount = FailCount;
            ProxyType[] types = (Type == ProxyType.Undefined) ?
                new ProxyType[] { ProxyType.HTTP, ProxyType.SOCKS5, ProxyType.SOCKS4 } : new ProxyType[] { Type };

            foreach (ProxyType type in types)
            {
                // Set before Check because Check logs it and Command picks the handshake by it.
                Type = type;
                DateTime start = DateTime.Now;
                if (Check(bTestAnonymous, ref strLog))
                {
                    // The time covers the whole check, connect included. It is at least 1 so a
                    // working proxy never shows the 0 of unmeasured; for example, a 0.4 ms check
                    // stores 1.
                    Speed = Math.Max(1, (int)(DateTime.Now - start).TotalMilliseconds);
                    // Drops failures counted while earlier types were tried in this call, so
                    // finding the type costs no failure.
                    FailCount = nFailCount;
                    SuccessCount++;
                    return true;
                }
            }

            // When several types were tried, none is kept, so the next call tries all three again.
            // A known type stays even after it fails.
            if (types.Length > 1)
                Type = ProxyType.Undefined;
            // ProxySocket counts a failed connect itself; one check counts one failure.
            FailCount = nFailCount + 1;
            return false;
        }

        /// <summary>
        /// Opens a fresh socket through this proxy on every call and closes it in finally. Any
        /// exception is logged and counts as a failed check.
        /// </summary>
        bool Check(bool bTestAnonymous, ref string strLog)
        {
            ProxySocket socket = new ProxySocket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            socket.Proxy = this;
            try
            {
                Log(ref strLog, "(Check) " + TypeString + " " + ToString());

                if (bTestAnonymous)
                {
                    // This machine's address as the route to the proxy gives it.
                    Socket route = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                    // A UDP connect sends nothing; it only makes the system choose the local
                    // address of the route to the proxy.
                    route.Connect(DnsCache.Resolve(IP).AddressList[0], Port);
                    string strLocal = ((IPEndPoint)route.LocalEndPoint).Address.ToString();
                    route.Close();

                    // Connects through the proxy back to this machine, so the check relies on a
                    // listener on CheckAnonymousPort here.
                    socket.Connect(strLocal, CheckAnonymousPort, ref strLog);
                    if (!socket.sock.Connected)
                        return false;
                    // The listener sends back the address that it saw; Command has set the time-outs.
                    byte[] buffer = new byte[64];
                    string strSeen = Encoding.ASCII.GetString(buffer, 0, socket.sock.Receive(buffer));
                    // A different address from the listener means the proxy hid this machine's
                    // address.
                    Anonymous = (strSeen != strLocal);
                    Log(ref strLog, "(Check) Seen as " + strSeen);
                    // An empty reply counts as a failed check, although Anonymous has already been
                    // set.
                    return strSeen.Length > 0;
                }

                socket.Connect(CheckNonAnonymousAddress, CheckNonAnonymousPort, ref strLog);
                if (!socket.sock.Connected)
                    return false;
                Send(socket.sock, "GET / HTTP/1.0\r\nHost: " + CheckNonAnonymousAddress + "\r\n\r\n");
                // Any reply bytes at all count as success; their content is not examined.
                int nReceived = socket.sock.Receive(new byte[1024]);
                Log(ref strLog, "(Check) Received " + nReceived + " bytes");
                return nReceived > 0;
            }
            catch (Exception ex)
            {
                Log(ref strLog, "(Check) " + ex.Message);
                return false;
            }
            finally
            {
                socket.sock.Close();
            }
        }

        /// <summary>
        /// On the socket already connected to this proxy, asks it to connect on to strIP:nPort.
        /// Command 1 is connect. Returns true when the proxy grants it.
        /// </summary>
        public bool Command(int nCommand, ref bool bHTTPtunnel, ProxySocket socket, string strIP, int nPort, ref string strLog)
        {
            // The time-outs come from this item's check settings, so a silent proxy makes a
            // receive throw, and the catch below returns false.
            Socket sock = socket.sock;
            SetTimeOuts(sock);
            string strName = "(" + TypeString + ") ";
            try
            {
                if (Type == ProxyType.HTTP)
                {
                    Log(ref strLog, strName + "CONNECT " + strIP + ":" + nPort);
                    Send(sock, "CONNECT " + strIP + ":" + nPort + " HTTP/1.0\r\nHost: " + strIP + ":" + nPort + "\r\n\r\n");
                    // The reply is read up to the end of its header, so no tunnelled byte is lost.
                    string strReply = "";
                    byte[] one = new byte[1];
                    // Reads one byte at a time until the blank line, or until the proxy closes the
                    // connection.
                    while (!strReply.EndsWith("\r\n\r\n") && sock.Receive(one) == 1)
                        strReply += (char)one[0];
                    string[] status = strReply.Split(' ');
                    Log(ref strLog, strName + strReply.Split('\r')[0]);
                    // The status code is the second space-separated word; for example, HTTP/1.0
                    // 200 Connection established gives 200. Any other code, or a reply with no
                    // space, leaves bHTTPtunnel false.
                    bHTTPtunnel = status.Length > 1 && status[1] == "200";
                    return bHTTPtunnel;
                }

                // Both SOCKS requests below copy four bytes of this address, the IPv4 layout.
                byte[] address = DnsCache.Resolve(strIP).AddressList[0].GetAddressBytes();
                // Network byte order, high byte first: 8080 gives 31 and 144.
                byte[] port = { (byte)(nPort >> 8), (byte)nPort };
                if (Type == ProxyType.SOCKS4)
                {
                    Log(ref strLog, strName + "Connect " + strIP + ":" + nPort);
                    // Version 4, the command, the port, the IPv4 address, and a 0 that ends an
                    // empty user ID.
                    Send(sock, new byte[] { 4, (byte)nCommand, port[0], port[1], address[0], address[1], address[2], address[3], 0 });
                    // The reply is 8 bytes; its second byte is the status, and 90 means granted.
                    byte[] reply = Receive(sock, 8);
                    Log(ref strLog, strName + "Reply " + reply[1]);
                    return reply[1] == 90;
                }

                if (Type == ProxyType.SOCKS5)
                {
                    Log(ref strLog, strName + "Greeting");
                    // Version 5, one method offered, and method 0 meaning no authentication.
                    Send(sock, new byte[] { 5, 1, 0 });
                    byte[] method = Receive(sock, 2);
                    if (method[1] != 0)
                    {
                        Log(ref strLog, strName + "No acceptable method");
                        return false;
                    }
                    Log(ref strLog, strName + "Connect " + strIP + ":" + nPort);
                    // Version 5, the command, a reserved 0, address type 1 for IPv4, then the
                    // address and port.
                    Send(sock, new byte[] { 5, (byte)nCommand, 0, 1, address[0], address[1], address[2], address[3], port[0], port[1] });
                    // Version, status, reserved byte and address type; status 0 means success.
                    byte[] reply = Receive(sock, 4);
                    // The bound address that follows: IPv4, a name or IPv6, then the port.
                    Receive(sock, reply[3] == 1 ? 6 : reply[3] == 4 ? 18 : Receive(sock, 1)[0] + 2);
                    Log(ref strLog, strName + "Reply " + reply[1]);
                    return reply[1] == 0;
                }

                Log(ref strLog, strName + "Unknown proxy type");
                return false;
            }
            catch (Exception ex)
            {
                Log(ref strLog, strName + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Socket time-outs are in milliseconds and the settings in seconds, so 20 gives 20000.
        /// </summary>
        void SetTimeOuts(Socket sock)
        {
            sock.SendTimeout = CheckSendTimeOut * 1000;
            sock.ReceiveTimeout = CheckReceiveTimeOut * 1000;
        }

        /// <summary>
        /// A null strLog turns logging off. Otherwise each entry becomes one tab-indented line
        /// ending in CRLF.
        /// </summary>
        static void Log(ref string strLog, string strText)
        {
            if (strLog != null)
                strLog += "\t" + strText + "\r\n";
        }

        static void Send(Socket sock, string strText)
        {
            Send(sock, Encoding.ASCII.GetBytes(strText));
        }

        static void Send(Socket sock, byte[] buffer)
        {
            sock.Send(buffer, 0, buffer.Length, SocketFlags.None);
        }

        /// <summary>
        /// Loops until exactly nCount bytes have arrived, since one Receive may return fewer. A 0
        /// means the peer closed and becomes a SocketException, so callers never get a short
        /// buffer.
        /// </summary>
        static byte[] Receive(Socket sock, int nCount)
        {
            byte[] buffer = new byte[nCount];
            for (int nRead = 0; nRead < nCount; )
            {
                int n = sock.Receive(buffer, nRead, nCount - nRead, SocketFlags.None);
                if (n == 0)
                    throw new SocketException((int)SocketError.ConnectionReset);
                nRead += n;
            }
            return buffer;
        }
    }
}
