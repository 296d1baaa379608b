/*
 * Tests Ann's sidebar, driving its private controls through reflection and feeding data to the
 * service as Bob or Ann, then polling with Until until the sidebar has picked the data up before
 * asserting. Field reads a private field of STClientControl from Bar. ClickedUrls reads back what
 * the service stored for Trip, and UrlLine finds the plain label of a summary item.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Win32;
using STClient;
using STUtils;
using Xunit;

// Ratings, comments, the summary and mailing it, help and the auxiliary bar: Ann's sidebar
// in the session "trip", with Bob acting on the service.
[Collection("Test collection for BrowserTests")]
public class SummaryTests : SidebarTest
{
    /// <summary>
    /// Private instance fields are reached with these flags, both by Field and by the panel lookup
    /// inside STItem.
    /// </summary>
    const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
    /// <summary>
    /// The URL is longer than 50 characters, so the summary's truncation of page lines shows up.
    /// </summary>
    const string Page = "http://www.example.org/foxes/red-fox-habitat-and-diet-in-the-northern-hemisphere.html";

    public SummaryTests()
    {
        // xUnit builds a new instance for each fact, so every test starts from this sign-in.
        SignInWithTrip("trip");
    }

    T Field<T>(string name)
    {
        // A misspelled name makes GetField return null, and the GetValue call then throws, so the
        // test fails at once.
        return (T)typeof(STClientControl).GetField(name, Private).GetValue(Bar);
    }

    DataRow[] ClickedUrls()
    {
        int max;
        // The out count is discarded, and only the first table's rows are returned, in the order
        // the service gives them.
        return Service.ST_GetClickedUrlsForSession(Trip, 0, out max).Tables[0].Rows.Cast<DataRow>().ToArray();
    }

    static Label UrlLine(Control item)
    {
        // LinkLabel derives from Label, so it is excluded explicitly; Single throws if an item has
        // no plain label or more than one.
        return item.Controls.OfType<Label>().Single(l => !(l is LinkLabel));
    }

    [Fact]
    public async Task RatingsAndCommentsOfTheCurrentPageAreStored()
    {
        Window.Navigate(Page);
        TextBox box = Field<TextBox>("tbCommentOnUrl");
        // Opening the comment box and then giving a thumbs up stores one row, and pressing Enter
        // in the box stores a second row.
        Raise(Field<Button>("btnComment"), "OnClick", EventArgs.Empty);
        Raise(Field<Button>("btnThumbsUp"), "OnClick", EventArgs.Empty);
        box.Text = "good map";
        Raise(box, "OnKeyUp", new KeyEventArgs(Keys.Return));

        // Rows reach the service in the background, so the test polls until both exist.
        Until(() => ClickedUrls().Length == 2);
        // The thumbs up is stored as type 2 with an empty comment, giving "2 ", and the comment
        // typed before Enter is type 1.
        Assert.Equal(new[] { "2 ", "1 good map" }, ClickedUrls().Select(r => r["RecTypeId"] + " " + r["Comment"]));
        Assert.All(ClickedUrls(), r => Assert.Equal(new object[] { Ann, Page, Page }, new[] { r["UserId"], r["Url"], r["Title"] }));
        // Sending a comment clears the box.
        Assert.Equal("", box.Text);
    }

    [Fact]
    public async Task SummaryShowsEachPageOnceWithEveryMembersRatingsAndComments()
    {
        // Bob's type 2 row shows as thumbs up, and Ann's type 1 row shows with no image but with
        // her text.
        Service.ST_AddClickedUrl(Bob, Trip, 1, 2, Page, "Red fox", "", "", new byte[8], new byte[1]);
        Service.ST_AddClickedUrl(Ann, Trip, 1, 1, Page, "Red fox", "", "where they live and what they eat", new byte[8], new byte[1]);
        STList list = Field<STList>("_summaryList");
        // Both rows are for one page, so they become two user entries under a single item.
        Until(() => All(list).OfType<STUserItem>().Count() == 2);
        // A comment that comes while the summary tab is hidden is still shown by the browser's thread.
        var threads = new List<int>();
        ((Control)typeof(STItem).GetField("_userItemsFlowPanel", Private).GetValue(list.Controls[0])).ControlAdded += delegate { threads.Add(Thread.CurrentThread.ManagedThreadId); };
        // A type 3 row shows as thumbs down.
        Service.ST_AddClickedUrl(Bob, Trip, 1, 3, Page, "Red fox", "", "too long", new byte[8], new byte[1]);
        Until(() => All(list).OfType<STUserItem>().Count() == 3);
        // Every entry was added on the test's own UI thread, even while the summary tab was not
        // selected.
        Assert.Equal(new[] { Thread.CurrentThread.ManagedThreadId }, threads.Distinct());
        All(Bar).OfType<TabControl>().Single().SelectedIndex = 1;

        STItem item = list.Controls.Cast<STItem>().Single();
        // Page lines keep the first 50 characters and append "...".
        Assert.Equal(Page.Substring(0, 50) + "...", UrlLine(item).Text);
        STUserItem[] users = All(item).OfType<STUserItem>().ToArray();
        // Entries follow arrival order and are not grouped by member.
        Assert.Equal(new[] { "Bob", "Ann", "Bob" }, users.Select(u => u.DisplayName));
        Assert.Equal(new[] { STItem.ThumbsUpImage, null, STItem.ThumbsDownImage }, users.Select(u => u.ActionImage));
        Assert.Equal(new[] { "", "where they live and what they eat", "too long" }, users.Select(u => u.Text));
        // Each comment shows under its member's name, and the item is tall enough for the last one.
        Assert.All(users, u => Assert.True(u.Controls[1].Top >= u.Controls[0].Bottom));
        Assert.True(item.Height >= users.Last().Parent.Bottom);

        // Another session has a summary of its own.
        int books = Service.ST_AddSession("books", Ann);
        Until(() => Sessions.Items.Cast<Session>().Any(s => s.Name == "books"));
        Sessions.SelectedItem = Sessions.Items.Cast<Session>().First(s => s.Name == "books");
        // The list is polled until the local session's id is the new one and its summary is empty.
        Until(() => Session.GetId(Bar.LocalSession) == books && list.Count == 0);

        // A page new to the summary that comes in one load with a known page's comment is kept.
        const string Wolf = "http://www.example.org/animals/grey-wolf.htm";
        Service.ST_AddClickedUrl(Bob, books, 1, 2, Wolf, "Grey wolf", "", "", new byte[8], new byte[1]);
        Until(() => list.Count == 1);
        // Holding this lock while both rows are added makes them arrive in one load. TryEnter is
        // polled because a background load may hold the lock at that moment.
        object load = Field<object>("_localSessionLock");
        Until(() => Monitor.TryEnter(load));
        try {
            Service.ST_AddClickedUrl(Bob, books, 1, 1, Page, "Red fox", "", "den", new byte[8], new byte[1]);
            Service.ST_AddClickedUrl(Ann, books, 1, 2, Wolf, "Grey wolf", "", "", new byte[8], new byte[1]);
        } finally {
            Monitor.Exit(load);
        }
        // Wolf came first, so index 0 is its entry, which then holds Bob's rating and Ann's
        // rating, while the fox page is a second entry.
        Until(() => Bar.LocalSession.SearchSummary.GetNthClickedUrl(0).GetCountOfComments() == 2);
        Assert.Equal(2, Bar.LocalSession.SearchSummary.GetCountOfClickedUrls());
    }

    [Fact]
    public async Task ClickingASummaryEntryOpensItsPageAndSkipsOneThatIsNoUrl()
    {
        STList list = Field<STList>("_summaryList");
        list.AddItem(new STItem(new ClickedUrl(1, "Red fox", Page)));
        // "fox notes" is not a URL, so clicking this entry must leave the browser where it was.
        list.AddItem(new STItem(new ClickedUrl(2, "Notes", "fox notes")));

        Raise(UrlLine(list.Controls[1]), "OnClick", EventArgs.Empty);
        Assert.Equal("about:blank", Window.Browser.LocationURL);
        Raise(UrlLine(list.Controls[0]), "OnClick", EventArgs.Empty);
        Assert.Equal(Page, Window.Browser.LocationURL);
    }

    [Fact]
    public async Task TheSummaryIsMailedThroughMapiOrElseHandedOnAsMailtoLink()
    {
        Service.ST_AddClickedUrl(Bob, Trip, 1, 2, Page, "Red fox", "", "see the map", new byte[8], new byte[1]);
        // Markup in the title and the comment checks that the mail escapes them, as asserted
        // further down.
        Service.ST_AddClickedUrl(Ann, Trip, 1, 1, "http://www.example.org/animals/grey-wolf.htm", "<i>Wolf</i>", "", "<b>big</b> & bad", new byte[8], new byte[1]);
        // Refresh(true) reloads the summary now instead of waiting for the next poll.
        Bar.LocalSession.SearchSummary.Refresh(true);
        Until(() => Bar.LocalSession.SearchSummary.GetCountOfClickedUrls() == 2);
        // The send dialog handler unchecks Ann, so the first mail is addressed only to Bob.
        Action<Form> send = f => {
            var members = (CheckedListBox)Named(f, "clbMembers");
            members.SetItemChecked(members.Items.IndexOf("ann@example.org"), false);
            Click(f, "btnSend");
        };
        Expect("SendSummary", send);
        Expect("Your session summary has been sent.");
        MenuItem("Email Session Summary").PerformClick();

        Assert.Equal(Expected, Shown);
        // The mail is written as exactly one file in the spool folder under Data.
        string mail = File.ReadAllText(Directory.GetFiles(Path.Combine(Data, "spool")).Single());
        Assert.Contains("\nTo: bob@example.org\n", mail.Replace("\r", ""));
        Assert.Contains("<b>Red fox</b></a>", mail);
        Assert.Contains(">bob</a></td><td align=\"left\">Thumbs Up</td><td align=\"left\">see the map</td>", mail);
        Assert.Contains("<b>&lt;i&gt;Wolf&lt;/i&gt;</b></a>", mail);
        Assert.Contains("<td align=\"left\">&lt;b&gt;big&lt;/b&gt; &amp; bad</td>", mail);

        // Without a mail profile the summary goes as a mailto link to the desktop's opener.
        string opened = Path.Combine(Data, "opened"), opener = Path.Combine(Data, "xdg-open");
        // The script writes its arguments to a file. Putting Data first on PATH makes it run in
        // place of the desktop's opener.
        File.WriteAllText(opener, "#!/bin/sh\necho \"$@\" > '" + opened + "'\n");
        Process.Start("chmod", "+x " + opener).WaitForExit();
        string path = Environment.GetEnvironmentVariable("PATH");
        Environment.SetEnvironmentVariable("PATH", Data + ":" + path);
        using (RegistryKey key = Registry.CurrentUser.CreateSubKey(DotMAPITests.ProfilesKey))
            key.SetValue("DefaultProfile", "No Such Profile");
        try {
            Expect("SendSummary", send);
            MenuItem("Email Session Summary").PerformClick();
            Until(() => File.Exists(opened));
        } finally {
            // PATH is restored even when the wait fails.
            Environment.SetEnvironmentVariable("PATH", path);
        }
        // The link is URL-encoded: %40 for the at sign, %3b between recipients, and the session
        // name in the subject.
        Assert.StartsWith("mailto:ann%40example.org%3bbob%40example.org%3b%20?subject=trip%20Session%20search%20summary", File.ReadAllText(opened));
    }

    [Fact]
    public async Task HelpOpensTheHelpAndTutorialPagesAndThePrivacyStatement()
    {
        MenuItem("About").PerformClick();
        // About and Tutorial both open their pages in the sidebar's browser.
        Assert.Equal(Globals.HelpUrl, Window.Browser.LocationURL);
        MenuItem("Tutorial").PerformClick();
        Assert.Equal(Globals.TutorialUrl, Window.Browser.LocationURL);
        Expect("PrivacyDialog");
        MenuItem("View Privacy Statement").PerformClick();
        Assert.Equal(Expected, Shown);
    }

    [Fact]
    public async Task AuxiliaryBarListsTheSessionsSearchesOpensTheChosenOneAndLeavesWithTheSession()
    {
        // Bob adds one multi-engine search with Ann on engine 2, and the query holds an ampersand
        // to check the encoding.
        Service.ST_AddMESearchQuery(3, 1, Trip, Bob, new[] {
            new SearchUtils.MEContactSearchEngInfo { _contactId = Ann, _searchEngineId = 2 } }, "fox & hound");
        ComboBox[] combos = All(Window).OfType<STAuxClient.STAuxClientControl>().Single().Controls.OfType<ComboBox>().ToArray();
        // Each combo starts with a placeholder entry, so two items mean the query has arrived.
        Until(() => combos[1].Items.Count == 2);
        Assert.Equal(new[] { "Choose split search result" }, combos[0].Items.Cast<STSearchData>().Select(d => d.Query));
        Assert.Equal(new[] { "Choose multi-engine search result", "fox & hound" }, combos[1].Items.Cast<STSearchData>().Select(d => d.Query));
        combos[1].SelectedIndex = 1;
        // Choosing the query navigates to it, with the ampersand encoded as %26 and the spaces as
        // plus signs.
        Assert.Equal("http://www.google.com/search?q=fox+%26+hound", Window.Browser.LocationURL);

        MenuItem("Sign Out").PerformClick();
        // Signing out hides every auxiliary bar.
        Assert.All(All(Window).OfType<STAuxClient.STAuxClientControl>(), c => Assert.False(c.Visible));
    }
}
