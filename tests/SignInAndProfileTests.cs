/*
 * Covers signing in and out, the profile dialog, the version notice and hiding the sidebar, each
 * test starting the servers itself with Open. A test first queues the dialogs it expects and their
 * answers with Expect, in the order they will appear, then clicks a menu item. The base class's
 * timer answers those dialogs while the click waits, and Expected equal to Shown proves every one
 * appeared in order and none went unanswered. Login builds the answer that fills in and submits
 * the login dialog; SignInOrOut and Nick read what the sidebar shows. Reads on the service confirm
 * what was saved.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using IExplore;
using Microsoft.Win32;
using STClient;
using Xunit;

// Signing in, out and the profile.
[Collection("Test collection for BrowserTests")]
public class SignInAndProfileTests : SidebarTest
{
    /// <summary>
    /// The answer fills in both login fields and clicks sign in; an empty password makes the
    /// sign-in fail.
    /// </summary>
    static Action<Form> Login(string user, string password)
    {
        return f => {
            Named(f, "_usernameComboBox").Text = user;
            Named(f, "_passwordMaskedTextBox").Text = password;
            Click(f, "_signInButton");
        };
    }

    string SignInOrOut
    {
        // The first item of the first menu reads "Sign In" or "Sign Out", depending on the state.
        get { return All(Bar).OfType<MenuStrip>().Single().Items.OfType<ToolStripMenuItem>().First().DropDownItems[0].Text; }
    }

    string Nick
    {
        get { return Named(Bar, "lblNickName").Text; }
    }

    [Fact]
    public async Task FirstSignInAddsTheUserFromTheProfileDialog()
    {
        Open(null);
        // With the stored secret emptied, signing in asks through the login dialog.
        GalraVia.Trustee.SetUserSecret(Globals.g_strSTToken, "");
        string email = null;
        Expect("LoginDialog", Login("ann@example.org", "pw"));
        // The service does not know Ann yet, so the profile dialog opens with her login name as
        // e-mail; choosing GOOGLE saves engine 2.
        Expect("FormUserProfile", f => {
            email = Named(f, "tbPrimaryEmail").Text;
            Named(f, "tbNickName").Text = "Ann";
            ((ComboBox)Named(f, "ddlSearchEngines")).SelectedItem = Globals.GetSearchEngine("GOOGLE");
            Click(f, "btnSave");
        });
        MenuItem("Sign In").PerformClick();

        Assert.Equal(Expected, Shown);
        Assert.Equal("ann@example.org", email);
        Assert.Equal("Ann (Online)", Nick);
        Assert.Equal("< Join a search session >", Named(Bar, "ddlExistingSessions").Text);
        IEnumerable<MenuItem> menu = ((ActionCombo)Named(Bar, "_searchActionCombo")).ActionMenu.MenuItems.Cast<MenuItem>();
        // Entries are joined with spaces, and "*" follows each checked one.
        Assert.Equal("LIVE GOOGLE* YAHOO WIKIPEDIA - Standard* Split Multi-Engine", string.Join(" ", menu.Select(m => m.Text + (m.Checked ? "*" : ""))));
        int id; string nick; bool enable, allow; byte[] image; ushort engine;
        Assert.True(Service.ST_GetUser("ann@example.org", out id, out nick, out enable, out image, out engine, out allow));
        Assert.Equal(new object[] { "Ann", (ushort)2 }, new object[] { nick, engine });
    }

    [Fact]
    public async Task SignInAgainUsesTheStoredAuthStringAndTheProfile()
    {
        Open(null);
        // Known keeps Bob's auth string, so he signs in without a dialog, with an 8-pixel picture
        // and engine 3, YAHOO.
        Known("bob@example.org", "Bob", Globals.GetImageBytes(new Bitmap(8, 8)), 3);
        // The service is out of reach at the process's first sign-in: the next one loads the engines.
        Settings["STUtils_ralriro_STService"] = "http://127.0.0.1:1/STService.asmx";
        Globals.g_rgSearchEngines.Clear();
        Globals.g_htSearchers.Clear();
        Expect("Error initializing application.");
        Expect("Unable to sign in.");
        MenuItem("Sign In").PerformClick();
        Settings["STUtils_ralriro_STService"] = Service.Url;
        MenuItem("Sign In").PerformClick();

        Assert.Equal(Expected, Shown);
        Assert.Equal("Bob (Online)", Nick);
        Assert.Equal(8, ((PictureBox)Named(Bar, "pbUserPhoto")).Image.Width);
        Assert.Equal("YAHOO", Globals.SearchEngine.Name);

        // A service that no longer knows the user refuses an edit, which the profile keeps.
        Globals.g_oSTService.Url = "http://127.0.0.1:" + Start("STService.exe", null, new System.Text.StringBuilder()) + "/STService.asmx";
        Expect("FormUserProfile", f => {
            Named(f, "tbNickName").Text = "Robert";
            Click(f, "btnSave");
        });
        Expect("Unable to update profile.");
        Expect("FormUserProfile", f => Click(f, "btnCancel"));
        MenuItem("Edit Profile").PerformClick();
        Assert.Equal(Expected, Shown);
        Assert.Equal("Bob (Online)", Nick);
    }

    [Fact]
    public async Task AFailedSignInKeepsTheDialogThenCancelLeavesTheSidebarSignedOut()
    {
        Open(null);
        GalraVia.Trustee.SetUserSecret(Globals.g_strSTToken, "");
        Expect("LoginDialog", Login("ann@example.org", ""));
        // The empty password fails and the login dialog opens again; closing it gives "User was
        // not authenticated." and leaves the sidebar signed out.
        Expect("Error signing into windows live.", f => f.Close());
        Expect("LoginDialog", f => Click(f, "_closeButton"));
        Expect("User was not authenticated.", f => f.Close());
        MenuItem("Sign In").PerformClick();

        Assert.Equal(Expected, Shown);
        Assert.True(Globals.g_fSignedOut);
        Assert.Equal("Sign In", SignInOrOut);
    }

    [Fact]
    public async Task SignOutClearsTheSidebarAndTheStoredSecret()
    {
        Open(null);
        Known("ann@example.org", "Ann", null, 1);
        MenuItem("Sign In").PerformClick();
        // Signing out empties the nickname, the stored secret and the session list.
        MenuItem("Sign Out").PerformClick();

        Assert.Equal("", Nick);
        Assert.Equal("", GalraVia.Trustee.GetUserSecret(Globals.g_strSTToken));
        Assert.Equal(0, ((ComboBox)Named(Bar, "ddlExistingSessions")).Items.Count);
        Assert.Equal("Sign In", SignInOrOut);

        // The service calls name whoever signs in next.
        Known("bob@example.org", "Bob", null, 1);
        MenuItem("Sign In").PerformClick();
        Assert.Equal("bob@example.org", Globals.g_oSTService.WlidSecurityHeaderValue.Id);
    }

    [Fact]
    public async Task EditedProfileIsSavedAndAnUnreadablePictureIsRefused()
    {
        Open(null);
        Known("ann@example.org", "Ann", null, 1);
        MenuItem("Sign In").PerformClick();
        string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
        string bad = Path.Combine(folder, "bad.png"), good = Path.Combine(folder, "good.png");
        File.WriteAllText(bad, "not a picture");
        new Bitmap(20, 20).Save(good);
        // Sets the profile dialog's private file dialog to the file, then clicks browse, which
        // opens that file dialog as a DialogForm.
        Func<string, Action<Form>> browse = file => f => {
            ((FileDialog)f.GetType().GetField("openFileDialog1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f)).FileName = file;
            Click(f, "btnBrowseImages");
        };
        // Mono's file dialog makes thumbnails in a thread that fails if the dialog closes first.
        Action<Form> open = f => {
            // Messages are pumped for two seconds before Open is clicked.
            for (DateTime end = DateTime.Now.AddSeconds(2); DateTime.Now < end; Thread.Sleep(20))
                Application.DoEvents();
            ((Button)All(f).First(c => c.Text == "Open")).PerformClick();
        };
        // An unreadable picture gives an error and brings back the profile dialog; a good picture
        // is then chosen and saved, giving engine 3 and a stored image.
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

        Assert.Equal(Expected, Shown);
        Assert.Equal("Annie (Online)", Nick);
        int id; string nick; bool enable, allow; byte[] image; ushort engine;
        Service.ST_GetUser("ann@example.org", out id, out nick, out enable, out image, out engine, out allow);
        Assert.Equal(new object[] { "Annie", (ushort)3, true }, new object[] { nick, engine, image.Length > 0 });
    }

    [Fact]
    public async Task ANewerVersionOpensTheDownloadPageAndTheNotice()
    {
        // Given this latest version, the service reports an update: sign-in shows the notice and a
        // browser window opens at the service's download page.
        Open("0.0.0.1");
        Known("ann@example.org", "Ann", null, 1);
        Expect("A new version of " + Globals.kAppName + " is available.", f => f.Close());
        MenuItem("Sign In").PerformClick();

        Assert.Equal(Expected, Shown);
        Until(() => Application.OpenForms.OfType<BrowserWindow>().Any(w => w.Browser.LocationURL == Service.Url.Replace("STService.asmx", "download")));
    }

    [Fact]
    public async Task HidingTheSidebarSignsOut()
    {
        Open(null);
        Known("ann@example.org", "Ann", null, 1);
        MenuItem("Sign In").PerformClick();
        object clsid = Globals.kSTClientGuid, show = false, size = null;
        BrowserWindow window = (BrowserWindow)Bar.FindForm();
        // Hiding the bar signs out, clears the secret and stores "False" as the visibility; shown
        // again, the sidebar offers Sign In.
        window.Browser.ShowBrowserBar(ref clsid, ref show, ref size);

        Assert.True(Globals.g_fSignedOut);
        Assert.Equal("", GalraVia.Trustee.GetUserSecret(Globals.g_strSTToken));
        // Read as Globals and the secret store open the key: Mono keeps one copy of a key per spelling of its path.
        Assert.Equal("False", Registry.GetValue(@"HKEY_CURRENT_USER\Software\DORROVIK\" + Globals.kAppName, "LoadSTClient", null));
        show = true;
        window.Browser.ShowBrowserBar(ref clsid, ref show, ref size);
        Assert.Equal("Sign In", SignInOrOut);
    }
}
