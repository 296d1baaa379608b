using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using IExplore;
using Microsoft.Win32;
using STClient;
using Xunit;
using Proxy = STUtils.STService.STService;

/// <summary>
/// The sidebar in the browser stand-in against the service and web stand-ins, each started as the
/// start command starts it. The other members act on the service through its proxy. The dialogs
/// that open are answered in turn by a timer, and recorded; one that no answer expects is closed
/// after 10 seconds. The tests return a Task: after a void test xunit waits for the asynchronous
/// calls that it started, whose completions are posted to this thread's message loop, which then
/// no longer runs.
/// </summary>
[Collection("Test collection for BrowserTests")]
public abstract class SidebarTest : IDisposable
{
    protected readonly Proxy Service = new Proxy();
    protected readonly string Data = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "sidebar-" + Guid.NewGuid().ToString("N"))).FullName;
    protected readonly List<string> Expected = new List<string>(), Shown = new List<string>();
    protected BrowserWindow Window;
    protected STClientControl Bar;
    protected int Ann, Bob, Trip;
    readonly Queue<Tuple<string, Action<Form>>> _answers = new Queue<Tuple<string, Action<Form>>>();
    readonly System.Windows.Forms.Timer _timer = new System.Windows.Forms.Timer { Interval = 100 };
    readonly List<Process> _servers = new List<Process>();
    // The servers of a test whose constructor failed, which xunit does not dispose.
    static readonly List<Process> Left = new List<Process>();
    readonly StringBuilder _serviceLog = new StringBuilder();
    Form _top, _answered;
    DateTime _since;

    static SidebarTest()
    {
        AppDomain.CurrentDomain.DomainUnload += delegate {
            foreach (Process server in Left)
                server.Kill();
        };
    }

    protected SidebarTest()
    {
        _timer.Tick += delegate { Answer(); };
    }

    protected static IEnumerable<Control> All(Control control)
    {
        return control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
    }

    protected static Control Named(Control root, string name)
    {
        return All(root).First(c => c.Name == name);
    }

    protected static void Until(Func<bool> done, int seconds = 30)
    {
        for (DateTime end = DateTime.Now.AddSeconds(seconds); !done(); Thread.Sleep(50)) {
            Assert.True(DateTime.Now < end, "timed out");
            Application.DoEvents();
        }
    }

    /// <summary>Shows the window, and the sidebar in it from View > Explorer Bar.</summary>
    protected static STClientControl ShowSidebar(BrowserWindow window)
    {
        window.Show();
        object clsid = Globals.kSTClientGuid, show = true, size = null;
        window.Browser.ShowBrowserBar(ref clsid, ref show, ref size);
        return All(window).OfType<STClientControl>().Single();
    }

    /// <summary>Opens another window of the browser from File > New Window, and the sidebar in it.</summary>
    protected STClientControl NewWindow()
    {
        Window.MainMenuStrip.Items.OfType<ToolStripMenuItem>().First(m => m.Text == "&File").DropDownItems[0].PerformClick();
        return ShowSidebar(Application.OpenForms.OfType<BrowserWindow>().Last());
    }

    /// <summary>Calls the control's protected On... method, as its event from the user does.</summary>
    protected static void Raise(Control control, string method, EventArgs e)
    {
        control.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { e.GetType() }, null).Invoke(control, new object[] { e });
    }

    protected static void Click(Form form, string button)
    {
        ((Button)Named(form, button)).PerformClick();
    }

    /// <summary>Gives the innermost dialog the next answer once it is the dialog that answer expects (a message box by its text's start).</summary>
    void Answer()
    {
        Form top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible && f.IsHandleCreated);
        if (top != _top) {
            _top = top;
            _since = DateTime.Now;
        }
        if (top == null)
            return;
        FieldInfo text = top.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
        string shown = text == null ? top.GetType().Name : (string)text.GetValue(top);
        bool expected = top != _answered && _answers.Count > 0 && shown.StartsWith(_answers.Peek().Item1);
        if (!expected && DateTime.Now < _since.AddSeconds(10))
            return;
        Shown.Add(expected ? _answers.Peek().Item1 : "unanswered " + shown);
        _answered = top;
        _since = DateTime.Now;
        Bar.BeginInvoke(expected ? _answers.Dequeue().Item2 : f => f.Close(), top);
    }

    protected void Expect(string shown, Action<Form> answer = null)
    {
        Expected.Add(shown);
        _answers.Enqueue(Tuple.Create(shown, answer ?? (f => f.Close())));
    }

    /// <summary>Starts a stand-in's exe on a free port, once it says that it listens; what it prints goes to the output.</summary>
    protected int Start(string exe, string argument, StringBuilder output)
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        Process server = Process.Start(new ProcessStartInfo("mono", exe + " " + port + " " + argument) {
            UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory });
        _servers.Add(server);
        Left.Add(server);
        var listening = new ManualResetEvent(false);
        DataReceivedEventHandler print = (s, e) => {
            lock (output)
                output.AppendLine(e.Data);
            listening.Set();
        };
        server.OutputDataReceived += print;
        server.ErrorDataReceived += print;
        server.BeginOutputReadLine();
        server.BeginErrorReadLine();
        listening.WaitOne(30000);
        return port;
    }

    /// <summary>What the service stand-in printed: a line for each item it logs.</summary>
    protected string ServiceLog
    {
        get { lock (_serviceLog) return _serviceLog.ToString(); }
    }

    /// <summary>
    /// Starts the servers, with Ann's address book (Bob and Cal), a mail profile whose mail goes to
    /// the spool folder under Data, and opens the browser with the sidebar, signed out.
    /// </summary>
    protected void Open(string latestVersion = null)
    {
        File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "corpus.txt"), Path.Combine(Data, "corpus.txt"));
        WriteBook("bob@example.org", "cal@example.org");
        int web = Start("web.exe", Data, new StringBuilder());
        Service.Url = "http://127.0.0.1:" + Start("STService.exe", latestVersion, _serviceLog) + "/STService.asmx";
        WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + web, true, new[] { @"127\.0\.0\.1" });
        // The connections per host that the browser's configuration gives the program.
        ServicePointManager.DefaultConnectionLimit = (int)XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "iexplore.exe.config"))
            .Descendants("connectionManagement").Elements("add").Attributes("maxconnection").Single();
        Settings["STUtils_ralriro_STService"] = Service.Url;
        Settings["LiveContactsUrl"] = "http://127.0.0.1:" + web;
        using (RegistryKey key = Registry.CurrentUser.CreateSubKey(DotMAPITests.ProfilesKey)) {
            key.CreateSubKey("Outlook").Close();
            key.SetValue("DefaultProfile", "Outlook");
        }
        Environment.SetEnvironmentVariable("FLATMAPI_SPOOL", Path.Combine(Data, "spool"));
        File.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Globals.kAppName, "ann@example.orgContacts.xml"));
        // The next sign-in makes the service proxy and checks the version again, for no user yet.
        Globals.g_fInited = false;
        Globals.g_oSTLogin.STUserInfo.Clear();
        Window = new BrowserWindow("about:blank");
        Bar = ShowSidebar(Window);
        Until(() => Globals.g_oActiveClient == Bar);
        _timer.Start();
    }

    /// <summary>The program's settings, as the browser's configuration gives them.</summary>
    protected static ApplicationSettingsBase Settings
    {
        get { return (ApplicationSettingsBase)typeof(Globals).Assembly.GetType("STUtils.Properties.Settings").GetProperty("Default").GetValue(null); }
    }

    protected void WriteBook(params string[] contacts)
    {
        File.WriteAllText(Path.Combine(Data, "contacts.xml"), "<AddressBooks><AddressBook Owner=\"ann@example.org\">"
            + string.Concat(contacts.Select(c => "<Contact><WindowsLiveID>" + c + "</WindowsLiveID></Contact>")) + "</AddressBook></AddressBooks>");
    }

    /// <summary>A user known to the service who signed in before: the auth string is kept.</summary>
    protected int Known(string user, string nickName, byte[] image, ushort engine)
    {
        int id = Service.ST_AddUser(user, nickName, true, image, engine, false);
        Wlid.Identity identity = Wlid.IdentityManager.CreateInstance(Guid.Empty, "tests").CreateIdentity();
        identity.Authenticate(user, "pw");
        GalraVia.Trustee.SetUserSecret(Globals.g_strSTToken, identity.ExportAuthString());
        return id;
    }

    /// <summary>Ann signs in, with the session "trip" that she owns and Bob is online in; then joins the session given.</summary>
    protected void SignInWithTrip(string join = null)
    {
        // A test whose constructor fails is not disposed.
        try {
            Open();
            Ann = Known("ann@example.org", "Ann", null, 1);
            Bob = Service.ST_AddUser("bob@example.org", "Bob", true, null, 2, true);
            Trip = Service.ST_AddSession("trip", Ann);
            Service.ST_AddUserToSession(Trip, "bob@example.org");
            Service.ST_UpdateLoginStatus(Trip, Bob, true);
            MenuItem("Sign In").PerformClick();
            Until(() => Globals.g_Contacts.Contains("cal@example.org"));
            if (join != null)
                Join(join);
        } catch {
            Dispose();
            throw;
        }
    }

    public void Dispose()
    {
        _timer.Stop();
        if (Bar != null && !Globals.g_fSignedOut)
            MenuItem("Sign Out").PerformClick();
        foreach (BrowserWindow window in Application.OpenForms.OfType<BrowserWindow>().ToList()) {
            // A sidebar registers a second after it opens and then takes the active slot: one
            // closed before that would take it from the next test's sidebar.
            foreach (STClientControl bar in All(window).OfType<STClientControl>())
                Until(() => { lock (Globals.g_oThreadSafe) return Globals.g_oSTClients.Contains(bar); });
            window.Close();
            window.Dispose();
        }
        foreach (Process server in _servers) {
            server.Kill();
            server.WaitForExit();
            server.Dispose();
            Left.Remove(server);
        }
        Directory.Delete(Data, true);
    }

    protected ToolStripItem MenuItem(string text)
    {
        return All(Bar).OfType<MenuStrip>().Single().Items.OfType<ToolStripMenuItem>().SelectMany(m => m.DropDownItems.Cast<ToolStripItem>()).First(i => i.Text == text);
    }

    protected ComboBox Sessions
    {
        get { return (ComboBox)Named(Bar, "ddlExistingSessions"); }
    }

    /// <summary>Selects the session once the drop-down has it, and waits for its members.</summary>
    protected void Join(string name)
    {
        Until(() => Sessions.Items.Cast<STUtils.Session>().Any(s => s.Name == name));
        Sessions.SelectedItem = Sessions.Items.Cast<STUtils.Session>().First(s => s.Name == name);
        Until(() => Bar.LocalSession.Name == name && Member(Bob) != null);
    }

    protected ContactControl[] Panels
    {
        get { return All(Bar).OfType<ContactControl>().ToArray(); }
    }

    protected ContactControl Member(int userId)
    {
        return Panels.FirstOrDefault(c => c.User.Id == userId);
    }

    protected bool Online(int userId)
    {
        return Named(Member(userId), "_headerPanel").BackColor == Color.YellowGreen;
    }
}
