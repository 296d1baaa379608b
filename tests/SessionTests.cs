using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using STClient;
using STUtils;
using Xunit;

// Sessions, members, contacts, peek and follow: Ann's sidebar, with Bob acting on the service.
[Collection("Test collection for BrowserTests")]
public class SessionTests : SidebarTest
{
    const string Warning = "Warning: enabling \"peek\" and \"follow\"";

    public SessionTests()
    {
        SignInWithTrip();
    }

    static Action<Form> Press(string button)
    {
        // Answers a dialog by pressing the button with this text.
        return f => All(f).OfType<Button>().First(b => b.Text == button).PerformClick();
    }

    static Action<Form> Invite(string session, params int[] contacts)
    {
        return f => {
            // A null name leaves the name box as it is.
            if (session != null)
                Named(f, "tbSessionName").Text = session;
            // Contacts are checked by their index in the offered list.
            foreach (int i in contacts)
                ((CheckedListBox)Named(f, "clbContacts")).SetItemChecked(i, true);
            Click(f, "btnSave");
        };
    }

    static string[] Names(Control list)
    {
        return ((ListBox)list).Items.Cast<IUserInfo>().Select(u => u.EmailAddress).ToArray();
    }

    static T Part<T>(ContactControl panel, string name) where T : Control
    {
        return (T)Named(panel, name);
    }

    string Mail()
    {
        // Single throws unless the spool holds exactly one mail.
        return File.ReadAllText(Directory.GetFiles(Path.Combine(Data, "spool")).Single());
    }

    bool Allowed(int granter, int grantee)
    {
        bool allowed;
        // Only the permission flag is used; the returned URL is discarded.
        Service.ST_PeekUrl(Trip, granter, grantee, out allowed);
        return allowed;
    }

    /// <summary>In the session, Bob is on the page and allows peek and follow: his button in Ann's panel, once enabled.</summary>
    Button BobsButtonOnceAllowed(string button, string page)
    {
        Join("trip");
        // The page is recorded before permission is given, so the button has somewhere to go once
        // enabled.
        Service.ST_AddHistoryItem(Trip, Bob, page);
        Service.ST_SetPermission(Trip, Bob, null, 1, true);
        Button pressed = Part<Button>(Member(Bob), button);
        Until(() => pressed.Enabled);
        return pressed;
    }

    [Fact]
    public async Task RefreshContactsFetchesTheAddressBookAgain()
    {
        WriteBook("bob@example.org", "cal@example.org", "dan@example.org");
        Assert.False(Globals.g_Contacts.Contains("dan@example.org"));
        MenuItem("Refresh Contacts").PerformClick();
        Assert.True(Globals.g_Contacts.Contains("dan@example.org"));
        Assert.Contains("dan@example.org", File.ReadAllText(Globals.g_Contacts.ContactsDataFile));

        // A kept address book that cannot be read is fetched again at the next sign-in.
        MenuItem("Sign Out").PerformClick();
        // A truncated XML file makes the kept address book unreadable.
        File.WriteAllText(Globals.g_Contacts.ContactsDataFile, "<AddressBook");
        Known("ann@example.org", "Ann", null, 1);
        MenuItem("Sign In").PerformClick();
        Until(() => Globals.g_Contacts.Contains("dan@example.org"));
    }

    [Fact]
    public async Task NewSessionIsCreatedSelectedShownAndInvitesByMail()
    {
        string[] listed = null;
        Form dialog = null;
        Expect("NewSession", f => {
            dialog = f;
            listed = Names(Named(f, "clbContacts"));
            // Saving with no name first raises the "Enter a name" message; the dialog then stays
            // open to be filled in and saved.
            Click(f, "btnSave");
            Invite("books", 1)(f);
        });
        Expect("Enter a name for the search session.");
        MenuItem("Create New Search Session").PerformClick();

        Assert.Equal(Expected, Shown);
        // Under Mono, finalizing a dialog that owned a message box ends the process.
        Assert.True(dialog.IsDisposed);
        // Ann is not offered as a contact for her own session.
        Assert.Equal(new[] { "bob@example.org", "cal@example.org" }, listed);
        Assert.Equal("books", Bar.LocalSession.Name);
        Assert.True(Bar.LocalSession.IsOwner);
        Assert.Same(Bar.LocalSession, Sessions.SelectedItem);
        Until(() => Panels.Length == 2);
        // Only Ann and Cal are members; Bob was not invited.
        Assert.Equal(new[] { "ann@example.org", "cal@example.org" }, Panels.Select(p => p.User.EmailAddress));
        Assert.Contains("To: cal@example.org", Mail());
        Assert.Contains("Subject: Invitation to the " + Globals.kAppName + " session books", Mail());
    }

    [Fact]
    public async Task JoinedSessionsShowWhoIsOnlineAndSwitchingSwapsTheMembers()
    {
        // Members shown while the summary tab is selected are still updated by the browser's thread.
        All(Bar).OfType<TabControl>().Single().SelectedIndex = 1;
        var threads = new List<int>();
        // Records the thread that changes each new panel's name label.
        Named(Bar, "flpSTContactData").ControlAdded += (s, e) => Named(e.Control, "_nameLabel").TextChanged += delegate { threads.Add(System.Threading.Thread.CurrentThread.ManagedThreadId); };
        Join("trip");
        Until(() => Online(Bob) && Part<Label>(Member(Bob), "_nameLabel").Text == "Bob");
        // Every update ran on the test's own thread.
        Assert.Equal(new[] { System.Threading.Thread.CurrentThread.ManagedThreadId }, threads.Distinct());
        Assert.Equal(new[] { Ann, Bob }, Panels.Select(p => p.User.Id));
        Service.ST_UpdateLoginStatus(Trip, Bob, false);
        Until(() => !Online(Bob));

        // A session that Bob adds Ann to appears within the refresh.
        int books = Service.ST_AddSession("books", Bob);
        Service.ST_AddUserToSession(books, "ann@example.org");
        int cal = Service.ST_AddUserToSession(books, "cal@example.org");
        // The refresh adds "books" but keeps "trip" selected.
        Until(() => Sessions.Items.Count == 3 && Sessions.Text == "trip");
        Join("books");
        Until(() => Member(cal) != null);
        Assert.Equal(new[] { Ann, Bob, cal }, Panels.Select(p => p.User.Id));
        Assert.False(Online(cal));
        // Ann is not the owner of "books", so she may neither add users nor delete it.
        Assert.False(MenuItem("Add Users to Session").Enabled);
        Assert.False(MenuItem("Delete Session").Enabled);
    }

    [Fact]
    public async Task AddUsersOffersTheContactsNotYetMembersAndNeedsContacts()
    {
        Join("trip");
        string[] members = null, offered = null;
        Expect("UpdateSession", f => {
            members = Names(Named(f, "lbExisitngContacts"));
            offered = Names(Named(f, "clbContacts"));
            // Cal is the only contact offered, at index 0.
            Invite(null, 0)(f);
        });
        MenuItem("Add Users to Session").PerformClick();
        Assert.Equal(new[] { "bob@example.org", "ann@example.org" }, members);
        Assert.Equal(new[] { "cal@example.org" }, offered);
        // Three members: Bob, Ann and Cal.
        Assert.Equal(3, Service.ST_GetUserSearchSessionMap(Ann, Trip).Tables[0].Rows.Count);
        Assert.Contains("To: cal@example.org", Mail());

        Globals.g_Contacts.Clear();
        Expect("You do not have any contacts in Windows Live Messenger. Please add new contacts through Live Messenger and then Refresh the contacts list by clicking Action / Refresh contacts in " + Globals.kAppName + ".");
        MenuItem("Add Users to Session").PerformClick();
        Assert.Equal(Expected, Shown);
        // With no contacts only the message is shown, and the dialog never opens.
        Assert.False(Application.OpenForms.OfType<UpdateSession>().Any());
    }

    [Fact]
    public async Task DeleteSessionAsksAndRemovesItFromTheOwnersList()
    {
        Join("trip");
        // A later session in the list, which Mono's drop-down loses its selection over.
        Service.ST_AddSession("books", Ann);
        Until(() => Sessions.Items.Count == 3 && Sessions.Text == "trip");
        Expect("Are you sure you want do delete the current search session?", Press("No"));
        MenuItem("Delete Session").PerformClick();
        // Answering No keeps the session.
        Assert.Contains(Sessions.Items.Cast<Session>(), s => s.Name == "trip");
        Expect("Are you sure you want do delete the current search session?", Press("Yes"));
        MenuItem("Delete Session").PerformClick();

        Assert.Equal(Expected, Shown);
        Assert.DoesNotContain(Sessions.Items.Cast<Session>(), s => s.Name == "trip");
        // After deletion the list shows its placeholder.
        Assert.Equal("< Join a search session >", Sessions.Text);
        int max;
        // Only Ann's "books" session remains.
        Assert.Equal(1, Service.ST_GetUserSearchSessionsEx(Ann, 0, out max).Tables[0].Rows.Count);
    }

    [Fact]
    public async Task AllowingPeekAsksFirstAndTheMembersButtonsFollowWhatTheyAllow()
    {
        Join("trip");
        var allow = (ToolStripMenuItem)MenuItem("Allow Peek / Follow");
        Expect(Warning, Press("Yes"));
        allow.PerformClick();
        Assert.True(allow.Checked);
        // The permission reaches the service asynchronously.
        Until(() => Allowed(Ann, Bob));
        allow.PerformClick();
        Assert.False(allow.Checked);
        Until(() => !Allowed(Ann, Bob));
        Assert.Equal(Expected, Shown);

        Button peek = Part<Button>(Member(Bob), "_peekButton");
        Assert.False(peek.Enabled);
        Service.ST_SetPermission(Trip, Bob, null, 1, true);
        Until(() => peek.Enabled && Part<Button>(Member(Bob), "_followButton").Enabled);
        Service.ST_SetPermission(Trip, Bob, null, 1, false);
        Until(() => !peek.Enabled);
    }

    [Fact]
    public async Task PeekGoesToTheMembersPageOnlyWithPermission()
    {
        Button peek = BobsButtonOnceAllowed("_peekButton", "http://example.org/bob");
        peek.PerformClick();
        Assert.Equal("http://example.org/bob", Window.Browser.LocationURL);

        // Taken back before Ann's sidebar has heard of it.
        Service.ST_SetPermission(Trip, Bob, null, 1, false);
        Expect("You do not have permission peek or follow from the user.");
        peek.PerformClick();
        Assert.Equal(Expected, Shown);
    }

    [Fact]
    public async Task FollowKeepsUpWithTheMemberUntilStoppedOrNavigatingAway()
    {
        Button follow = BobsButtonOnceAllowed("_followButton", "http://example.org/1");
        Label name = Part<Label>(Member(Bob), "_nameLabel");
        // The follow button's image must not be transparent at its corner.
        Assert.NotEqual(0, ((System.Drawing.Bitmap)follow.Image).GetPixel(0, 0).A);
        follow.PerformClick();
        Assert.Equal("http://example.org/1", Window.Browser.LocationURL);
        Assert.Equal(Member(Bob).User.DisplayName + " - ( Following )", name.Text);
        Service.ST_AddHistoryItem(Trip, Bob, "http://example.org/2");
        // Following moves the browser only on a poll, so the wait is longer.
        Until(() => Window.Browser.LocationURL == "http://example.org/2", 15);

        follow.PerformClick();
        Assert.Equal(Member(Bob).User.DisplayName, name.Text);
        follow.PerformClick();
        Window.Navigate("http://example.org/own");
        Assert.Equal(Member(Bob).User.DisplayName, name.Text);
        Service.ST_AddHistoryItem(Trip, Bob, "http://example.org/3");
        // Waits a fixed 7 seconds, during which a follow poll must not move the browser.
        DateTime end = DateTime.Now.AddSeconds(7);
        Until(() => DateTime.Now > end);
        Assert.Equal("http://example.org/own", Window.Browser.LocationURL);
        // Navigating away stopped following: the next press follows again.
        follow.PerformClick();
        Assert.Equal("http://example.org/3", Window.Browser.LocationURL);
    }

    [Fact]
    public async Task WithTwoWindowsOnlyTheActiveSidebarPolls()
    {
        Join("trip");
        STClientControl other = NewWindow();
        // Reads the private timer to tell which sidebar polls.
        Func<STClientControl, bool> polls = bar => ((Timer)typeof(STClientControl).GetField("_formUpdateTimer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(bar)).Enabled;
        // A new sidebar takes the active slot once it has registered, a second after it opens.
        Until(() => Globals.g_oSTClients.Contains(other) && Globals.g_oActiveClient == other && polls(other) && !polls(Bar));
        // Clicking the first window activates it (Xvfb has no window manager to do that).
        Raise(Window, "OnActivated", EventArgs.Empty);
        Until(() => Globals.g_oActiveClient == Bar && polls(Bar) && !polls(other));
        // Closing the other window ends its sidebar's polling thread, which had suspended itself.
        var state = (System.Threading.Thread)typeof(STClientControl).GetField("_thrdState", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(other);
        Assert.True(state.IsAlive);
        other.FindForm().Close();
        // Closing the form ends the polling thread before Close returns.
        Assert.False(state.IsAlive);
    }
}
