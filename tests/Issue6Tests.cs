using System;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using IExplore;
using STClient;
using Xunit;
using Proxy = STUtils.STService.STService;

// Signing in, out and the profile (issue 6): the sidebar in the browser stand-in against the service
// stand-in in this process. The dialogs that open are answered in turn by a timer, and recorded.
[Collection("Test collection for BrowserTests")]
public class Issue6Tests : IDisposable
{
    readonly Proxy _proxy = new Proxy();
    readonly Queue<Tuple<string, Action<Form>>> _answers = new Queue<Tuple<string, Action<Form>>>();
    readonly List<string> _expected = new List<string>(), _shown = new List<string>();
    readonly System.Windows.Forms.Timer _timer = new System.Windows.Forms.Timer { Interval = 100 };
    HttpListener _service;
    STClientControl _bar;
    Form _top, _answered;
    DateTime _since;

    public Issue6Tests()
    {
        _timer.Tick += delegate { Answer(); };
    }

    static IEnumerable<Control> All(Control control)
    {
        return control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
    }

    static Control Named(Control root, string name)
    {
        return All(root).First(c => c.Name == name);
    }

    static void Until(Func<bool> done)
    {
        for (DateTime end = DateTime.Now.AddSeconds(30); !done(); Thread.Sleep(50)) {
            Assert.True(DateTime.Now < end, "timed out");
            Application.DoEvents();
        }
    }

    /// <summary>
    /// Gives the innermost dialog the next answer once it is the dialog that answer expects (a
    /// message box by its text). A dialog left waiting for 20 seconds is recorded and closed.
    /// </summary>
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
        bool expected = top != _answered && _answers.Count > 0 && _answers.Peek().Item1 == shown;
        if (!expected && DateTime.Now < _since.AddSeconds(20))
            return;
        _shown.Add(expected ? shown : "unanswered " + shown);
        _answered = top;
        _since = DateTime.Now;
        _bar.BeginInvoke(expected ? _answers.Dequeue().Item2 : f => f.Close(), top);
    }

    void Expect(string shown, Action<Form> answer)
    {
        _expected.Add(shown);
        _answers.Enqueue(Tuple.Create(shown, answer));
    }

    void Open(string latestVersion)
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        _service = STServiceStandIn.Program.Start(port, new STServiceStandIn.Service(latestVersion));
        _proxy.Url = _service.Prefixes.Single() + "STService.asmx";
        var settings = (ApplicationSettingsBase)typeof(Globals).Assembly.GetType("STUtils.Properties.Settings").GetProperty("Default").GetValue(null);
        settings["STUtils_ralriro_STService"] = _proxy.Url;
        // The next sign-in makes the service proxy and checks the version again, for no user yet.
        Globals.g_fInited = false;
        Globals.g_oSTLogin.STUserInfo.Clear();
        var window = new BrowserWindow();
        window.Show();
        object clsid = Globals.kSTClientGuid, show = true, size = null;
        window.Browser.ShowBrowserBar(ref clsid, ref show, ref size);
        _bar = All(window).OfType<STClientControl>().Single();
        Until(() => Globals.g_oActiveClient == _bar);
        _timer.Start();
    }

    public void Dispose()
    {
        _timer.Stop();
        if (!Globals.g_fSignedOut)
            MenuItem("Sign Out").PerformClick();
        foreach (BrowserWindow window in Application.OpenForms.OfType<BrowserWindow>().ToList()) {
            window.Close();
            window.Dispose();
        }
        _service.Close();
    }

    ToolStripItem MenuItem(string text)
    {
        return All(_bar).OfType<MenuStrip>().Single().Items.OfType<ToolStripMenuItem>().SelectMany(m => m.DropDownItems.Cast<ToolStripItem>()).First(i => i.Text == text);
    }

    static void Click(Form form, string button)
    {
        ((Button)Named(form, button)).PerformClick();
    }

    static Action<Form> Login(string user, string password)
    {
        return f => {
            Named(f, "_usernameComboBox").Text = user;
            Named(f, "_passwordMaskedTextBox").Text = password;
            Click(f, "_signInButton");
        };
    }

    /// <summary>A user known to the service who signed in before: the auth string is kept.</summary>
    void Known(string user, string nickName, byte[] image, ushort engine)
    {
        _proxy.ST_AddUser(user, nickName, true, image, engine, false);
        Wlid.Identity identity = Wlid.IdentityManager.CreateInstance(Guid.Empty, "tests").CreateIdentity();
        identity.Authenticate(user, "pw");
        GalraVia.Trustee.SetUserSecret(Globals.g_strSTToken, identity.ExportAuthString());
    }

    string SignInOrOut
    {
        get { return All(_bar).OfType<MenuStrip>().Single().Items.OfType<ToolStripMenuItem>().First().DropDownItems[0].Text; }
    }

    string Nick
    {
        get { return Named(_bar, "lblNickName").Text; }
    }

    [Fact]
    public void FirstSignInAddsTheUserFromTheProfileDialog()
    {
        Open(null);
        GalraVia.Trustee.SetUserSecret(Globals.g_strSTToken, "");
        string email = null;
        Expect("LoginDialog", Login("ann@example.org", "pw"));
        Expect("FormUserProfile", f => {
            email = Named(f, "tbPrimaryEmail").Text;
            Named(f, "tbNickName").Text = "Ann";
            ((ComboBox)Named(f, "ddlSearchEngines")).SelectedItem = Globals.GetSearchEngine("GOOGLE");
            Click(f, "btnSave");
        });
        MenuItem("Sign In").PerformClick();

        Assert.Equal(_expected, _shown);
        Assert.Equal("ann@example.org", email);
        Assert.Equal("Ann (Online)", Nick);
        Assert.Equal("< Join a search session >", Named(_bar, "ddlExistingSessions").Text);
        IEnumerable<MenuItem> menu = ((ActionCombo)Named(_bar, "_searchActionCombo")).ActionMenu.MenuItems.Cast<MenuItem>();
        Assert.Equal("LIVE GOOGLE* YAHOO WIKIPEDIA - Standard* Split Multi-Engine", string.Join(" ", menu.Select(m => m.Text + (m.Checked ? "*" : ""))));
        int id; string nick; bool enable, allow; byte[] image; ushort engine;
        Assert.True(_proxy.ST_GetUser("ann@example.org", out id, out nick, out enable, out image, out engine, out allow));
        Assert.Equal(new object[] { "Ann", (ushort)2 }, new object[] { nick, engine });
    }

    [Fact]
    public void SignInAgainUsesTheStoredAuthStringAndTheProfile()
    {
        Open(null);
        Known("bob@example.org", "Bob", Globals.GetImageBytes(new Bitmap(8, 8)), 3);
        MenuItem("Sign In").PerformClick();

        Assert.Empty(_shown);
        Assert.Equal("Bob (Online)", Nick);
        Assert.Equal(8, ((PictureBox)Named(_bar, "pbUserPhoto")).Image.Width);
        Assert.Equal("YAHOO", Globals.SearchEngine.Name);
    }

    [Fact]
    public void AFailedSignInKeepsTheDialogThenCancelLeavesTheSidebarSignedOut()
    {
        Open(null);
        GalraVia.Trustee.SetUserSecret(Globals.g_strSTToken, "");
        Expect("LoginDialog", Login("ann@example.org", ""));
        Expect("Error signing into windows live.", f => f.Close());
        Expect("LoginDialog", f => Click(f, "_closeButton"));
        Expect("User was not authenticated.", f => f.Close());
        MenuItem("Sign In").PerformClick();

        Assert.Equal(_expected, _shown);
        Assert.True(Globals.g_fSignedOut);
        Assert.Equal("Sign In", SignInOrOut);
    }

    [Fact]
    public void SignOutClearsTheSidebarAndTheStoredSecret()
    {
        Open(null);
        Known("ann@example.org", "Ann", null, 1);
        MenuItem("Sign In").PerformClick();
        MenuItem("Sign Out").PerformClick();

        Assert.Equal("", Nick);
        Assert.Equal("", GalraVia.Trustee.GetUserSecret(Globals.g_strSTToken));
        Assert.Equal(0, ((ComboBox)Named(_bar, "ddlExistingSessions")).Items.Count);
        Assert.Equal("Sign In", SignInOrOut);
    }

    [Fact]
    public void EditedProfileIsSavedAndAnUnreadablePictureIsRefused()
    {
        Open(null);
        Known("ann@example.org", "Ann", null, 1);
        MenuItem("Sign In").PerformClick();
        string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
        string bad = Path.Combine(folder, "bad.png"), good = Path.Combine(folder, "good.png");
        File.WriteAllText(bad, "not a picture");
        new Bitmap(20, 20).Save(good);
        Func<string, Action<Form>> browse = file => f => {
            ((FileDialog)f.GetType().GetField("openFileDialog1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f)).FileName = file;
            Click(f, "btnBrowseImages");
        };
        // Mono's file dialog makes thumbnails in a thread that fails if the dialog closes first.
        Action<Form> open = f => {
            for (DateTime end = DateTime.Now.AddSeconds(2); DateTime.Now < end; Thread.Sleep(20))
                Application.DoEvents();
            ((Button)All(f).First(c => c.Text == "Open")).PerformClick();
        };
        Expect("FormUserProfile", f => {
            Named(f, "tbNickName").Text = "Annie";
            ((ComboBox)Named(f, "ddlSearchEngines")).SelectedItem = Globals.GetSearchEngine("YAHOO");
            browse(bad)(f);
        });
        Expect("DialogForm", open);
        Expect("Unable to read image.", f => f.Close());
        Expect("FormUserProfile", browse(good));
        Expect("DialogForm", open);
        Expect("FormUserProfile", f => Click(f, "btnSave"));
        MenuItem("Edit Profile").PerformClick();
        Directory.Delete(folder, true);

        Assert.Equal(_expected, _shown);
        Assert.Equal("Annie (Online)", Nick);
        int id; string nick; bool enable, allow; byte[] image; ushort engine;
        _proxy.ST_GetUser("ann@example.org", out id, out nick, out enable, out image, out engine, out allow);
        Assert.Equal(new object[] { "Annie", (ushort)3, true }, new object[] { nick, engine, image.Length > 0 });
    }

    [Fact]
    public void ANewerVersionOpensTheDownloadPageAndTheNotice()
    {
        Open("0.0.0.1");
        Known("ann@example.org", "Ann", null, 1);
        Expect("A new version of SearchTogether is available.", f => f.Close());
        MenuItem("Sign In").PerformClick();

        Assert.Equal(_expected, _shown);
        Until(() => Application.OpenForms.OfType<BrowserWindow>().Any(w => w.Browser.LocationURL == _service.Prefixes.Single() + "download"));
    }

    [Fact]
    public void HidingTheSidebarSignsOut()
    {
        Open(null);
        Known("ann@example.org", "Ann", null, 1);
        MenuItem("Sign In").PerformClick();
        object clsid = Globals.kSTClientGuid, show = false, size = null;
        BrowserWindow window = (BrowserWindow)_bar.FindForm();
        window.Browser.ShowBrowserBar(ref clsid, ref show, ref size);

        Assert.True(Globals.g_fSignedOut);
        Assert.Equal("", GalraVia.Trustee.GetUserSecret(Globals.g_strSTToken));
        show = true;
        window.Browser.ShowBrowserBar(ref clsid, ref show, ref size);
        Assert.Equal("Sign In", SignInOrOut);
    }
}
