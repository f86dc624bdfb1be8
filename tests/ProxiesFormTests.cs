/*
 * Drives the proxy list window the way a user would and checks what it leaves behind: rows, list
 * items, messages, files, clipboard, registry and settings. Settings live in one shared store, so
 * the constructor rewrites every key these tests read, and a test that needs another value sets it
 * before its form starts. Each test starts the form with a list of "address:port:type" entries,
 * calls handlers and private methods by name, answers the dialogs they open, and asserts on the
 * outcome. Dispose closes every form that is still open, dialogs included, so no window carries
 * over into the next test.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;
using Xunit;
using LiteHost;
using LiteLib;
using ProxyAnalyzer;
using SLibrary;

// ProxiesForm as a user drives it, against the local peers of ../shared/JOBS.md.
public class ProxiesFormTests : IDisposable
{
    /// <summary>
    /// Tests that use this list expect the first three entries to end as working rows and the last
    /// two as failed ones (see the assertions after the run). Port 1080 appears twice with
    /// different type codes; after the run that row keeps "S4" while the "-" rows get a detected
    /// type.
    /// </summary>
    static readonly string[] Peers = { "127.0.0.1:3128:-", "127.0.0.1:1080:-", "127.0.0.1:1080:S4", "127.0.0.1:1:-", "proxy.example.com:3128:H" };
    /// <summary>
    /// Appending ".xml" makes a path that does not exist yet; the export test reads both files
    /// back.
    /// </summary>
    string strExport = Path.GetTempFileName(), strSuccessOnce = Path.GetTempFileName() + ".xml";

    public ProxiesFormTests()
    {
        // Later assertions index into the messages (Messages[1], Skip(1)), so they must count from
        // this test's start. Index 0 is always the trial notice that starting the form shows.
        Ui.Messages.Clear();
        Settings.SetValue("Check proxy address", "127.0.0.1");
        Settings.SetValue("Check proxy port", 8080);
        // Off by default. The settings test expects the dialog to turn it on, and the listener
        // test turns it on before starting the form.
        Settings.SetValue("Local address and port", false);
        Settings.SetValue("Proxy send time out", 5);
        Settings.SetValue("Proxy receive time out", 5);
        // The settings test reads this key back after the dialog changes it to 3.
        Settings.SetValue("Threads count", 5);
        Settings.SetValue("Reanalyze", false);
        Settings.SetValue("Export file", strExport);
        Settings.SetValue("Success once file", strSuccessOnce);
    }

    public void Dispose()
    {
        // ToArray takes a copy first, because closing a form removes it from OpenForms while the
        // loop is still running.
        foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
            form.Close();
    }

    [Fact]
    public void StartIsATrialThatLoadsTheListAndExitSavesIt()
    {
        // The trial notice must be the only message at start. The other tests depend on it sitting
        // at index 0.
        ProxiesForm form = Ui.Start("127.0.0.1:3128:H");
        Assert.Equal(new[] { "You are using a Trial Version of ProxyWizard" }, Ui.Messages);
        Assert.True(Ui.Field<bool>(form, "Trial"));
        Assert.Equal("ProxyWizard", form.Text);
        Assert.Equal(new[] { "127.0.0.1" }, Ui.Column(form, 0));

        // Exiting must save the list, so a changed count shows up in the list file as an
        // attribute. Exiting must also store the window bounds as a non-empty setting.
        form.ProxyList[0].SuccessCount = 5;
        Ui.Call(form, "menuItemExit_Click", null, EventArgs.Empty);
        Assert.Contains("SuccessCount=\"5\"", File.ReadAllText(Ui.ListFile));
        Assert.NotEqual("", Settings.GetValue("ProxiesForm bounds", ""));
    }

    [Fact]
    public void LicenceKeysAreCheckedAndTheServerRefusesThem()
    {
        // Without the repointing in ToStandIn, the web service would use the address it was built
        // with.
        Authenticate registering = ToStandIn(new Authenticate("ProxyWizardTest"));
        Ui.Run(registering.AuthenticateUser, f =>
        {
            if (f is TrialForm)
                Ui.Click(f, "RegistrationCode");
            // The lengths map in order to the three expected messages: 0 is refused as empty, 31
            // fails the 32-character rule, and 32 passes locally but the server refuses it. The
            // status stays -1 and no functions are unlocked.
            foreach (int nLength in new[] { 0, 31, 32 })
            {
                Ui.Field<TextBox>(f, "LicenseTxt").Text = new string('K', nLength);
                Ui.Click(f, "RegisterBttn");
            }
        });
        Assert.Equal(new[] { "Can not accept empty space ", "License Must be 32 Characters",
            "You are using an Invalid License, please check your License Key." }, Ui.Messages);
        Assert.Equal(-1, registering.status);
        Assert.Empty(Authenticate.FunctionList);

        Ui.Messages.Clear();
        // Writing under LocalMachine needs rights to that hive. A key that is already stored is
        // expected to lead straight to the register form.
        Registry.LocalMachine.CreateSubKey(@"SOFTWARE\ProxyWizardTest").SetValue("LIC", new string('L', 32));
        Authenticate stored = ToStandIn(new Authenticate("ProxyWizardTest"));
        bool bAsked = false;
        Ui.Run(stored.AuthenticateUser, f => { bAsked = f is RegisterForm; Ui.Click(f, "CancelBttn"); });
        // The key is deleted before the assertions, so a failing assertion cannot leave it behind
        // for the next run.
        Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\ProxyWizardTest");
        Assert.True(bAsked);
        Assert.Equal(-1, stored.status);
        Assert.Contains("You are using an Invalid License, please check your License Key.", Ui.Messages);
    }

    // The test host reads its own configuration, not the program's App.config; this points the
    // web service at the address that App.config gives it, the licence server stand-in.
    static Authenticate ToStandIn(Authenticate auth)
    {
        XmlDocument config = new XmlDocument();
        // Location plus ".config" is the configuration file that sits next to the program's
        // assembly.
        config.Load(typeof(ProxiesForm).Assembly.Location + ".config");
        object ws = Ui.Field<object>(auth, "ws");
        // SelectSingleNode returns null when no add element has that key, and then ".Value"
        // throws.
        ws.GetType().GetProperty("Url").SetValue(ws, config.SelectSingleNode("//add[@key='SLibrary.com.ixnonex.www.LMSAUTHWS']/@value").Value);
        return auth;
    }

    [Fact]
    public void OpenReadsAnXmlListThenAddsATextListUpToTheTrialMaximum()
    {
        ProxiesForm form = Ui.Start();
        // Each appended extension gives a new path, and Open is expected to read one file as XML
        // and the other as plain text.
        string strXml = Path.GetTempFileName() + ".xml", strList = Path.GetTempFileName() + ".txt";
        new ProxyList { new ProxyItem { IP = "10.0.1.1", Port = 80 }, new ProxyItem { IP = "10.0.1.2", Port = 81 } }.Save(strXml);
        // Twelve entries on top of the two already loaded go past the limit, so the count is
        // expected to stop at exactly ProxyList.TrialMaximum.
        File.WriteAllLines(strList, Enumerable.Range(1, 12).Select(i => "10.0.0." + i + ":80").ToArray());
        Ui.Run(() => Ui.Call(form, "Open"), null, strXml);
        Assert.Equal(new[] { "10.0.1.1", "10.0.1.2" }, Ui.Column(form, 0));

        Ui.Run(() => Ui.Call(form, "Open"), null, strList);
        Assert.Equal(ProxyList.TrialMaximum, form.ProxyList.Count);
        // The link runs both ways: each row's Tag is its ProxyItem, and each ProxyItem's Tag is
        // its row.
        Assert.Equal(form.ProxyList, Ui.Rows(form).Items.Cast<ListViewItem>().Select(i => (ProxyItem)i.Tag));
        Assert.All(form.ProxyList, p => Assert.Equal(p.IP, ((ListViewItem)p.Tag).Text));
    }

    [Fact]
    public void SaveAndCopyAreGatedAndWriteTheListBehindTheGate()
    {
        ProxiesForm form = Ui.Start("127.0.0.1:3128:H");
        Ui.Rows(form).Items[0].Selected = true;
        Ui.Run(() => { Ui.Call(form, "SaveAs"); Ui.Call(form, "ToClipboard", true); });
        // Skip(1) passes over the trial notice. Both gated actions must show the gate message
        // instead of acting.
        Assert.Equal(new[] { "This is a Trial Version", "This is a Trial Version" }, Ui.Messages.Skip(1));

        Ui.Call(form, "COPYSECURE", true);
        Assert.Equal("127.0.0.1:3128\r\n", Clipboard.GetText());
        Ui.Call(form, "COPYSECURE", false);
        Assert.Equal(form.ProxyList[0].ToXML() + "\r\n", Clipboard.GetText());

        string strSaved = Path.GetTempFileName() + ".xml";
        Ui.Run(() => form.SAVESECURE(), null, strSaved);
        Assert.Contains(form.ProxyList[0].ToXML(), File.ReadAllText(strSaved));
    }

    [Fact]
    public void AddEditAndDeleteKeepRowsAndListInStep()
    {
        ProxiesForm form = Ui.Start();
        // Fill takes a combo index for the type: index 1 shows as "H" in column 3, index 3 gives
        // SOCKS5, and index 0 is used in the export test.
        Ui.Run(() => Ui.Call(form, "Add"), f => Fill((ProxyForm)f, "127.0.0.1", "3128", 1));
        Assert.Equal("127.0.0.1:3128", form.ProxyList.Single().ToString());
        Assert.Equal(new[] { "H" }, Ui.Column(form, 3));

        Ui.Rows(form).Items[0].Selected = true;
        Ui.Run(() => Ui.Call(form, "Edit"), f => Fill((ProxyForm)f, "127.0.0.1", "1080", 3));
        Assert.Equal(ProxyItem.ProxyType.SOCKS5, form.ProxyList[0].Type);
        Assert.Equal(new[] { "1080" }, Ui.Column(form, 2));

        // The first Delete has nothing selected and must only warn. The second asks for
        // confirmation, and the list and rows are expected to end up empty.
        Ui.Rows(form).Items[0].Selected = false;
        Ui.Run(() => Ui.Call(form, "Delete"));
        Ui.Rows(form).Items[0].Selected = true;
        Ui.Run(() => Ui.Call(form, "Delete"));
        Assert.Equal("No items selected", Ui.Messages[1]);
        Assert.Equal("Are you sure you want to delete selected items", Ui.Messages[2]);
        Assert.Empty(form.ProxyList);
        Assert.Empty(Ui.Rows(form).Items);
    }

    static void Fill(ProxyForm dlg, string strAddress, string strPort, int nType)
    {
        dlg.textBoxAddress.Text = strAddress;
        dlg.comboBoxPort.Text = strPort;
        dlg.comboBoxType.SelectedIndex = nType;
        dlg.DialogResult = DialogResult.OK;
    }

    [Fact]
    public void SettingsOkStartsTheAnonymityTestAndCancelWritesNothing()
    {
        ProxiesForm form = Ui.Start("127.0.0.1:3128:-", "127.0.0.1:1080:-");
        // Choosing the anonymity test must turn "Local address and port" on when OK is pressed.
        // Cancel must keep the 3 saved earlier even though the dialog showed 9.
        Ui.Run(() => Ui.Call(form, "ShowSettings"), f =>
        {
            ((ProxyAnalysisSettingsForm)f).radioButtonTestAnonymous.Checked = true;
            Ui.Field<NumericUpDown>(f, "numericThreadsCount").Value = 3;
            Ui.Click(f, "buttonOK");
        });
        Assert.True(Settings.GetValue("Local address and port", false));
        Assert.Equal(3, Settings.GetValue("Threads count", 20));

        Ui.Run(() => Ui.Call(form, "ShowSettings"), f =>
        {
            Ui.Field<NumericUpDown>(f, "numericThreadsCount").Value = 9;
            Ui.Click(f, "buttonCancel");
        });
        Assert.Equal(3, Settings.GetValue("Threads count", 20));

        Ui.Analyze(form);
        // After the run, "-" entries get detected types, and column 4 reads "no" for 3128 and
        // "yes" for 1080.
        Assert.Equal(new[] { "H", "S5" }, Ui.Column(form, 3));
        Assert.Equal(new[] { "no", "yes" }, Ui.Column(form, 4));
    }

    [Fact]
    public void AnonymityCheckChosenBeforeTheStartListensFromTheStartAndRunAfterStopChecksAgain()
    {
        // Set before Start so the listener on port 8888 is open from the beginning, not only once
        // a run starts.
        Settings.SetValue("Local address and port", true);
        Settings.SetValue("Threads count", 1);
        ProxiesForm form = Ui.Start("127.0.0.1:3128:-", "127.0.0.1:1080:-");
        Ui.Analyze(form);
        Assert.Equal(new[] { "no", "yes" }, Ui.Column(form, 4));
        // The listener sends the caller's address and ends the connection.
        TcpClient client = new TcpClient("127.0.0.1", 8888) { ReceiveTimeout = 5000 };
        Assert.Equal("127.0.0.1", new StreamReader(client.GetStream()).ReadToEnd());
        Ui.Call(form, "Continue");
        // After Stop the listener is closed, so connecting is refused with a SocketException. A
        // second run must open it again and give the same results.
        Ui.Call(form, "Stop");
        Assert.Throws<SocketException>(() => new TcpClient("127.0.0.1", 8888));
        Ui.Analyze(form);
        Assert.Equal(new[] { "no", "yes" }, Ui.Column(form, 4));
    }

    [Fact]
    public void RunChecksEveryRowAndShowsTheSelectedLog()
    {
        ProxiesForm form = Ui.Start(Peers);
        Ui.Analyze(form);
        // Image 0 marks a working row and 1 a failed one. Column 7 counts successful checks, which
        // is why the reanalysis test waits for "2". Columns 8 and 9 are checked only against the
        // values shown.
        Assert.Equal(new[] { 0, 0, 0, 1, 1 }, Ui.Rows(form).Items.Cast<ListViewItem>().Select(i => i.ImageIndex));
        Assert.Equal(new[] { "H", "S5", "S4", "-", "H" }, Ui.Column(form, 3));
        Assert.Equal(new[] { "no", "no", "no", "-", "-" }, Ui.Column(form, 4));
        Assert.Equal(new[] { "1", "1", "1", "0", "0" }, Ui.Column(form, 7));
        Assert.Equal(new[] { "0", "0", "0", "1", "1" }, Ui.Column(form, 8));
        Assert.Equal(new[] { "101", "101", "101", "0", "0" }, Ui.Column(form, 9));
        Assert.All(Ui.Column(form, 5).Take(3), s => Assert.True(int.Parse(s) > 0));
        // The status panels must agree with the images: 3 working rows and 2 failed ones.
        Assert.Equal("3", Ui.Field<StatusBarPanel>(form, "statusBarPanelRunning").Text);
        Assert.Equal("2", Ui.Field<StatusBarPanel>(form, "statusBarPanelOff").Text);

        // Column 1 fills in after the run ends, so the test waits until the last row has text
        // before checking the names in columns 1 and 6.
        Ui.WaitFor(() => Ui.Column(form, 1)[4].Length > 0);
        Assert.Equal("localhost", Ui.Column(form, 1)[0]);
        Assert.Equal("Commercial", Ui.Column(form, 6)[4]);

        Ui.Rows(form).Items[3].Selected = true;
        // Selecting a row shows that row's log. The row for port 1 is expected to report
        // "(Socket)".
        Assert.Contains("(Socket)", Ui.Field<TextBox>(form, "textBoxProxyStatus").Text);
    }

    [Fact]
    public void PauseThenRunGoesOnAndStopEmptiesTheQueues()
    {
        ProxiesForm form = Ui.Start(Peers);
        Ui.Call(form, "Continue");
        // Pausing must enable Continue again and stop the export timer. Running afterwards must
        // still end with the same images as a plain run.
        Ui.Call(form, "Pause");
        Assert.True(Ui.Field<ToolBarButton>(form, "toolBarButtonContinue").Enabled);
        Assert.False(Ui.Field<Timer>(form, "timerExport").Enabled);
        Ui.Analyze(form);
        Assert.Equal(new[] { 0, 0, 0, 1, 1 }, Ui.Rows(form).Items.Cast<ListViewItem>().Select(i => i.ImageIndex));

        Ui.Call(form, "Continue");
        // Stop must empty both work queues and disable the Stop button.
        Ui.Call(form, "Stop");
        Assert.Empty(Ui.Field<System.Collections.Queue>(form, "VerifyQueue"));
        Assert.Empty(Ui.Field<System.Collections.Queue>(form, "NamingQueue"));
        Assert.False(Ui.Field<ToolBarButton>(form, "toolBarButtonStop").Enabled);
    }

    [Fact]
    public void ReanalyzeChecksTheListAgainOnTheTimer()
    {
        Settings.SetValue("Reanalyze", true);
        // One minute gives an interval of 1 × 60 × 1000 = 60000 ms. The tick is fired by hand
        // instead of waiting that long.
        Settings.SetValue("Analyze minute count", 1);
        ProxiesForm form = Ui.Start("127.0.0.1:3128:H");
        Ui.Analyze(form);
        Timer timer = Ui.Field<Timer>(form, "timerAnalyze");
        Assert.True(timer.Enabled);
        Assert.Equal(60000, timer.Interval);

        Ui.Call(form, "timerAnalyze_Tick", timer, EventArgs.Empty);
        // A second check of the working row raises its success count from 1 to 2.
        Ui.WaitFor(() => Ui.Column(form, 7)[0] == "2");
    }

    [Fact]
    public void ExportWritesTheBestWorkingProxiesAndTheSuccessOnceList()
    {
        ProxiesForm form = Ui.Start("127.0.0.1:1:H", "127.0.0.1:1080:S5", "127.0.0.1:3128:H");
        // The three earlier successes rank 3128 ahead of 1080 once both have passed. Port 1 fails
        // and is left out of the export.
        form.ProxyList[2].SuccessCount = 3;
        Ui.Analyze(form);
        // A row added by hand and not yet checked has the image of a working row and sorts by
        // its rank 0, after the checked working rows.
        Ui.Run(() => Ui.Call(form, "Add"), f => Fill((ProxyForm)f, "127.0.0.9", "7777", 0));
        Ui.Run(() => Ui.Call(form, "timerExport_Tick", null, EventArgs.Empty));
        Assert.Equal(new[] { "127.0.0.1:3128", "127.0.0.1:1080", "127.0.0.9:7777" }, File.ReadAllLines(strExport));
        ProxyList once = new ProxyList();
        once.Load(strSuccessOnce, false, 0);
        // Only the set of entries is checked, so they are sorted before comparing.
        Assert.Equal(new[] { "127.0.0.1:1080", "127.0.0.1:3128", "127.0.0.9:7777" }, once.ConvertAll(p => p.ToString()).OrderBy(s => s));
    }

    [Fact]
    public void ColumnClicksSortAndReverseAndRowsCanBeAddedAfterwards()
    {
        ProxiesForm form = Ui.Start("127.0.0.1:3128:H", "127.0.0.1:1:H", "127.0.0.1:1080:S5");
        // The first click on column 2 sorts ascending, and a second click on the same column
        // reverses the order.
        Ui.Call(form, "listViewProxies_ColumnClick", null, new ColumnClickEventArgs(2));
        Assert.Equal(new[] { "1", "1080", "3128" }, Ui.Column(form, 2));
        Ui.Call(form, "listViewProxies_ColumnClick", null, new ColumnClickEventArgs(2));
        Assert.Equal(new[] { "3128", "1080", "1" }, Ui.Column(form, 2));

        string strList = Path.GetTempFileName() + ".txt";
        File.WriteAllLines(strList, new[] { "10.0.0.1:80" });
        // Adding and opening must still work on a sorted list. Every one of the 5 rows must carry
        // all 12 subitems, and the form must stay open.
        Ui.Run(() => Ui.Call(form, "Add"), f => Fill((ProxyForm)f, "127.0.0.2", "8000", 1));
        Ui.Run(() => Ui.Call(form, "Open"), null, strList);
        Assert.Equal(5, Ui.Rows(form).Items.Count);
        Assert.All(Ui.Rows(form).Items.Cast<ListViewItem>(), i => Assert.Equal(12, i.SubItems.Count));
        Assert.False(form.IsDisposed);
    }

    [Fact]
    public void WhoIsAsksTheServerAboutTheSelectedHost()
    {
        ProxiesForm form = Ui.Start("127.0.0.1:3128:H");
        Ui.Rows(form).Items[0].Selected = true;
        string[] replies = new string[2];
        Ui.Run(() => Ui.Call(form, "WhoIs"), f =>
        {
            // Querying the local address must return a LOOPBACK net name. A host the server does
            // not know must return its "No match" line.
            Ui.Field<TextBox>(f, "textBoxServer").Text = "127.0.0.1";
            Ui.Click(f, "buttonQuery");
            replies[0] = Ui.Field<TextBox>(f, "textBoxReply").Text;
            ((WhoIsForm)f).HostName = "unknown.example";
            Ui.Click(f, "buttonQuery");
            replies[1] = Ui.Field<TextBox>(f, "textBoxReply").Text;
            // The dialog is closed inside the callback so the run can return.
            f.Close();
        });
        Assert.Contains("NetName:        LOOPBACK", replies[0]);
        Assert.Contains("No match for \"unknown.example\".", replies[1]);
    }

    [Fact]
    public void TracerouteReachesTheSelectedHost()
    {
        ProxiesForm form = Ui.Start("127.0.0.1:3128:H");
        Ui.Rows(form).Items[0].Selected = true;
        string[] hops = null;
        Ui.Run(() => Ui.Call(form, "Traceroute"), f =>
        {
            Ui.Click(f, "buttonTrace");
            hops = Ui.Field<ListView>(f, "listViewHops").Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text).ToArray();
            f.Close();
        });
        Assert.Equal(new[] { "127.0.0.1" }, hops);
    }

    [Fact]
    public void AboutSaysTrial()
    {
        ProxiesForm form = Ui.Start();
        string strLicense = null;
        Ui.Run(() => Ui.Call(form, "menuItemAbout_Click", null, EventArgs.Empty), f =>
        {
            strLicense = Ui.Field<Label>(f, "labelLicense").Text;
            f.Close();
        });
        // Without a license the About box must say "Trial version".
        Assert.Equal("Trial version", strLicense);
    }
}
