/*
 * Exercises the proxy library end to end: type detection with ResolveType, chained tunnels through
 * ProxySocket, the selection modes of GetNextProxy, text and XML persistence of ProxyList with its
 * trial limit, DnsCache and Countries lookups, and Settings storage. The first two tests need the
 * local peers named in the header comment, listening on 127.0.0.1.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using Xunit;
using LiteHost;
using LiteLib;

// The local peers of ../shared/JOBS.md: tinyproxy on 3128, danted on 1080, the web server on 8080.
public class LiteHostTests
{
    /// <summary>
    /// Builds a loopback proxy whose anonymity check targets the local web server on 8080, with 5
    /// as both timeouts; the tests use "-" as the type string for an undefined type.
    /// </summary>
    static ProxyItem Proxy(int nPort, string strType)
    {
        ProxyItem item = new ProxyItem { IP = "127.0.0.1", Port = nPort, TypeString = strType };
        item.CheckNonAnonymousAddress = "127.0.0.1";
        item.CheckNonAnonymousPort = 8080;
        item.CheckSendTimeOut = item.CheckReceiveTimeOut = 5;
        return item;
    }

    [Fact]
    public void ResolveTypeFindsEachProxyTypeAndCountsOneResultACheck()
    {
        // Each case is a port, a starting type and an expected type: an undefined type is detected
        // as HTTP on 3128 and as SOCKS5 on 1080, while S4 given up front on 1080 is kept.
        string[][] cases = { new[] { "3128", "-", "H" }, new[] { "1080", "-", "S5" }, new[] { "1080", "S4", "S4" } };
        foreach (string[] c in cases)
        {
            ProxyItem item = Proxy(int.Parse(c[0]), c[1]);
            string strLog = "";
            Assert.True(item.ResolveType(false, ref strLog), strLog);
            Assert.Equal(c[2], item.TypeString);
            Assert.True(item.Speed > 0);
            Assert.Equal(1, item.SuccessCount);
            Assert.Equal(0, item.FailCount);
        }

        // Port 1 has no listener, so the check fails at the socket stage: FailCount goes from 2 to
        // 3 and the log tags the failure (Socket).
        ProxyItem closed = Proxy(1, "H");
        closed.FailCount = 2;
        string strClosedLog = "";
        Assert.False(closed.ResolveType(false, ref strClosedLog));
        Assert.Equal(3, closed.FailCount);
        Assert.Equal(0, closed.SuccessCount);
        Assert.Contains("(Socket)", strClosedLog);

        // A failed check on an undefined proxy leaves its type at "-".
        ProxyItem undefined = Proxy(1, "-");
        Assert.False(undefined.ResolveType(false, ref strClosedLog));
        Assert.Equal("-", undefined.TypeString);
        Assert.Equal(1, undefined.FailCount);
    }

    [Fact]
    public void ReadmeExampleCarriesBytesThroughAChain()
    {
        ProxyList chain = new ProxyList();
        chain.Add(new ProxyItem { IP = "127.0.0.1", Port = 3128, Type = ProxyItem.ProxyType.HTTP });
        chain.Add(new ProxyItem { IP = "127.0.0.1", Port = 1080, Type = ProxyItem.ProxyType.SOCKS5 });

        ProxySocket socket = new ProxySocket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        socket.ProxyChain = chain;
        string log = "";
        socket.Connect("127.0.0.1", 8080, ref log);
        Assert.True(socket.sock.Connected, log);
        Assert.Contains("CONNECT 127.0.0.1:8080", log);

        // socket.sock now carries bytes through both proxies to the web server, so a plain HTTP
        // request sent on it returns the check page.
        socket.sock.Send(Encoding.ASCII.GetBytes("GET / HTTP/1.0\r\n\r\n"));
        string reply = new StreamReader(new NetworkStream(socket.sock)).ReadToEnd();
        Assert.Contains("ProxyWizard check page", reply);

        // A chain of one proxy dials it.
        ProxySocket single = new ProxySocket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        single.ProxyChain = new ProxyList { chain[1] };
        log = "";
        single.Connect("127.0.0.1", 8080, ref log);
        Assert.True(single.sock.Connected, log);
    }

    [Fact]
    public void NextProxyModesKeepToTheirFilters()
    {
        ProxyList chain = new ProxyList();
        chain.Add(new ProxyItem { IP = "a", Port = 1, Type = ProxyItem.ProxyType.HTTP, Speed = 5 });
        chain.Add(new ProxyItem { IP = "b", Port = 2, Type = ProxyItem.ProxyType.SOCKS5, Speed = 90, Anonymous = true });
        chain.Add(new ProxyItem { IP = "c", Port = 3, Type = ProxyItem.ProxyType.SOCKS4, Speed = 40, Anonymous = true });
        ProxySocket socket = new ProxySocket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        socket.ProxyChain = chain;
        int i = 0;

        // Speed mode picks the lowest Speed among the allowed entries: first a at 5, then c at 40
        // rather than b at 90 once HTTP is ignored.
        chain.nextProxy = ProxyList.NextProxy.Speed;
        Assert.Equal("a", socket.GetNextProxy(ref i).IP);
        chain.IgnoreHTTP = true;
        Assert.Equal("c", socket.GetNextProxy(ref i).IP);

        chain.nextProxy = ProxyList.NextProxy.Next;
        chain.IgnoreHTTP = false;
        chain.anonymousUse = ProxyList.AnonymousUse.AnonymousOnly;
        // Next mode skips the non-anonymous a, returns b and leaves i at 2, one past b's index.
        Assert.Equal("b", socket.GetNextProxy(ref i).IP);
        Assert.Equal(2, i);

        chain.nextProxy = ProxyList.NextProxy.Random;
        // Random mode draws only from entries in neither failChain nor successChain, so c is the
        // only candidate. Under NonanonymousOnly only a qualifies, but it has failed, so null
        // comes back, and null still comes back after c is used.
        socket.failChain.Add(chain[0]);
        socket.successChain.Add(chain[1]);
        Assert.Equal("c", socket.GetNextProxy(ref i).IP);
        chain.anonymousUse = ProxyList.AnonymousUse.NonanonymousOnly;
        Assert.Null(socket.GetNextProxy(ref i));
        socket.successChain.Add(chain[2]);
        Assert.Null(socket.GetNextProxy(ref i));
    }

    [Fact]
    public void ListsRoundTripAsTextAndXmlAndTrialStopsAtTheMaximum()
    {
        string strText = Path.GetTempFileName(), strXml = Path.GetTempFileName();
        // Import keeps lines that have a host and a numeric port and drops the other three; Export
        // writes the same host:port form back.
        File.WriteAllLines(strText, new[] { "10.1.1.1:80", "not a proxy", "host.example:3128", ":1", "10.2.2.2:x" });
        ProxyList list = new ProxyList();
        list.Import(strText, false, 0);
        Assert.Equal(new[] { "10.1.1.1:80", "host.example:3128" }, list.ConvertAll(p => p.ToString()).ToArray());
        list.Export(strText);
        Assert.Equal(new[] { "10.1.1.1:80", "host.example:3128" }, File.ReadAllLines(strText));

        list[1].TypeString = "S5";
        list[1].Anonymous = true;
        list[1].Speed = 120;
        list[1].SuccessCount = 4;
        list[1].FailCount = 1;
        list.Save(strXml);
        ProxyList loaded = new ProxyList();
        loaded.Load(strXml, false, 0);
        // Equal ToXML strings show that Save and Load keep the type, anonymity, speed and both
        // counts.
        Assert.Equal(list.ConvertAll(p => p.ToXML()), loaded.ConvertAll(p => p.ToXML()));
        Assert.Equal(1, loaded.Find(new ProxyItem { IP = "host.example", Port = 3128 }));
        Assert.Equal(-1, loaded.Find(new ProxyItem { IP = "host.example", Port = 80 }));

        // Missing files leave the loaded list untouched instead of throwing.
        loaded.Load(strXml + ".missing", false, 0);
        loaded.Import(strText + ".missing", false, 0);
        Assert.Equal(2, loaded.Count);

        string[] many = new string[ProxyList.TrialMaximum + 5];
        for (int i = 0; i < many.Length; ++i)
            many[i] = "10.0.0." + i + ":80";
        File.WriteAllLines(strText, many);
        ProxyList trial = new ProxyList();
        // The trial argument counts proxies already held: with 3 held, TrialMaximum + 5 lines
        // yield TrialMaximum - 3 entries, and with TrialMaximum - 1 held, loading yields one.
        trial.Import(strText, true, 3);
        Assert.Equal(ProxyList.TrialMaximum - 3, trial.Count);
        trial.Save(strXml);
        trial.Clear();
        trial.Load(strXml, true, ProxyList.TrialMaximum - 1);
        Assert.Single(trial);
    }

    [Fact]
    public void NamesAndCountriesResolveWithoutThrowing()
    {
        Assert.Equal("localhost", DnsCache.Resolve("127.0.0.1").HostName);
        Assert.Equal("127.0.0.1", DnsCache.Resolve("localhost").AddressList[0].ToString());
        // An unresolvable name comes back as its own HostName with no addresses, rather than as an
        // exception.
        Assert.Equal("no-such-host.invalid", DnsCache.Resolve("no-such-host.invalid").HostName);
        Assert.Empty(DnsCache.Resolve("no-such-host.invalid").AddressList);

        Assert.Equal("Germany", Countries.GetCountry("de"));
        // Unknown codes and plain host names map to an empty string.
        Assert.Equal("", Countries.GetCountry("zz"));
        Assert.Equal("", Countries.GetCountry("localhost"));
    }

    [Fact]
    public void SettingsKeepValuesAndWindowPlacement()
    {
        // GetValue returns the stored value typed like its default argument, and returns that
        // default for a missing key.
        Settings.SetValue("Test threads", 7);
        Settings.SetValue("Test flag", true);
        Assert.Equal(7, Settings.GetValue("Test threads", 20));
        Assert.True(Settings.GetValue("Test flag", false));
        Assert.Equal("x", Settings.GetValue("Test missing", "x"));

        Form form = new Form { Name = "PlacementTest", StartPosition = FormStartPosition.Manual, Bounds = new System.Drawing.Rectangle(40, 50, 300, 200) };
        // Placement is keyed by the form's Name, so a new form with that Name gets the saved
        // bounds and a Normal window state.
        Settings.SetValue(form);
        Form restored = new Form { Name = "PlacementTest" };
        Settings.GetValue(restored);
        Assert.Equal(form.Bounds, restored.Bounds);
        Assert.Equal(FormWindowState.Normal, restored.WindowState);
    }
}
