using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using LiteHost;
using ProxyAnalyzer;
using SLibrary;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Answers the program's modal dialogs as a user would, and reaches its private members.
static class Ui
{
    public static List<string> Messages = new List<string>();
    const BindingFlags All = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;

    public static T Field<T>(object o, string strName)
    {
        return (T)o.GetType().GetField(strName, All).GetValue(o);
    }

    public static object Call(object o, string strName, params object[] args)
    {
        return o.GetType().GetMethod(strName, All).Invoke(o, args);
    }

    public static void Click(Form form, string strButton)
    {
        Field<Button>(form, strButton).PerformClick();
    }

    /// <summary>
    /// Runs action while every modal dialog that opens is answered once: a message box is
    /// recorded and answered Yes or OK, a file dialog gets strFile, other dialogs go to answer.
    /// </summary>
    public static void Run(Action action, Action<Form> answer = null, string strFile = null)
    {
        HashSet<Form> handled = new HashSet<Form>();
        System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
        timer.Tick += delegate
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
            {
                if (!form.Modal || form is SplashScreen || !handled.Add(form))
                    continue;
                string strType = form.GetType().Name;
                if (strType == "MessageBoxForm")
                {
                    Messages.Add(Field<string>(form, "msgbox_text"));
                    form.DialogResult = Field<MessageBoxButtons>(form, "msgbox_buttons") == MessageBoxButtons.YesNo ? DialogResult.Yes : DialogResult.OK;
                }
                else if (strType == "DialogForm")
                {
                    form.Controls.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = strFile;
                    form.BeginInvoke((Action)(() => form.Controls.OfType<Button>().First(b => b.Text == "Open" || b.Text == "Save").PerformClick()));
                }
                else
                    form.BeginInvoke((Action)(() => answer(form)));
            }
        };
        timer.Start();
        try
        {
            action();
        }
        finally
        {
            timer.Dispose();
            // Takes up what a dialog left queued, such as the quit message of Application.Exit.
            Application.DoEvents();
        }
    }

    public static void WaitFor(Func<bool> condition, int nSeconds = 60)
    {
        DateTime end = DateTime.Now.AddSeconds(nSeconds);
        while (!condition() && DateTime.Now < end)
        {
            Application.DoEvents();
            Thread.Sleep(20);
        }
        Assert.True(condition());
    }

    public static string ListFile
    {
        get { return Application.StartupPath + "\\ProxyList.xml"; }
    }

    /// <summary>
    /// Starts ProxiesForm as Main does, with ProxyList.xml holding the given "address:port:type"
    /// proxies, and answers the licence check with Trial.
    /// </summary>
    public static ProxiesForm Start(params string[] proxies)
    {
        ProxyList list = new ProxyList();
        foreach (string strProxy in proxies)
        {
            string[] parts = strProxy.Split(':');
            list.Add(new ProxyItem { IP = parts[0], Port = int.Parse(parts[1]), TypeString = parts[2] });
        }
        list.Save(ListFile);
        ProxiesForm form = new ProxiesForm();
        Run(() => form.Show(), f => Click(f, "Trialbttn"));
        return form;
    }

    public static ListView Rows(ProxiesForm form)
    {
        return Field<ListView>(form, "listViewProxies");
    }

    public static string[] Column(ProxiesForm form, int nColumn)
    {
        return Rows(form).Items.Cast<ListViewItem>().Select(i => i.SubItems[nColumn].Text).ToArray();
    }

    /// <summary>
    /// Run analysis (the toolbar's Continue), waiting until no row is queued.
    /// </summary>
    public static void Analyze(ProxiesForm form)
    {
        Call(form, "Continue");
        WaitFor(() => Rows(form).Items.Cast<ListViewItem>().All(i => i.ImageIndex != 2) && Field<ToolBarButton>(form, "toolBarButtonContinue").Enabled);
    }
}
