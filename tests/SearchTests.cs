/*
 * Drives Ann's sidebar through its search box in the standard, split and multi-engine modes, and
 * checks where the browser goes, what the service stores and what the members' panels list. The
 * constructor signs Ann in and joins "trip", while Bob acts only through calls on the service
 * proxy. Search types into the action box and sends Return, Mode clicks an entry of the engine
 * menu, and OpenQuery waits for a query in a member's panel and activates it. Queries reads back,
 * as "query@engine id", what the service holds for a user in the session.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using STClient;
using STUtils;
using Xunit;

// Searching together: Ann's sidebar, in the session "trip" with Bob acting on the service.
[Collection("Test collection for BrowserTests")]
public class SearchTests : SidebarTest
{
    /// <summary>
    /// Result-page prefixes to which the query is appended form-encoded, so "c# &amp; c++" becomes
    /// "c%23+%26+c%2b%2b".
    /// </summary>
    const string Live = "http://search.live.com/results.aspx?q=", Google = "http://www.google.com/search?q=";
    readonly ActionCombo _box;

    public SearchTests()
    {
        SignInWithTrip("trip");
        _box = All(Bar).OfType<ActionCombo>().Single();
    }

    /// <summary>The queries list of the member's panel.</summary>
    ListView Panel(int userId)
    {
        // Null until the member's panel exists; once it exists, Single requires exactly one list
        // view in it.
        return Member(userId) == null ? null : All(Member(userId)).OfType<ListView>().Single();
    }

    string[] Queries(int userId)
    {
        // The service call takes max by reference; its value afterwards is not read.
        int max = 0;
        return Service.ST_GetUserQueriesForSessionEx(userId, Trip, ref max).Tables[0].Rows.Cast<DataRow>()
            .Select(r => r["Query"] + "@" + r["SearchEngineId"]).ToArray();
    }

    void Search(string query)
    {
        _box.Text = query;
        // Raising OnKeyDown with Return on the inner text box runs the search as a user's Enter
        // key does.
        Raise(All(_box).OfType<TextBox>().Single(), "OnKeyDown", new KeyEventArgs(Keys.Return));
    }

    void Mode(string name)
    {
        _box.ActionMenu.MenuItems.Cast<MenuItem>().First(m => m.Text == name).PerformClick();
    }

    void OpenQuery(int userId, string query)
    {
        // The panel fills as the service answers, so the item is waited for before it is selected
        // and activated.
        Until(() => Panel(userId).Items.Cast<ListViewItem>().Any(i => i.Text == query));
        ListViewItem item = Panel(userId).Items.Cast<ListViewItem>().First(i => i.Text == query);
        item.Selected = true;
        Raise(Panel(userId), "OnItemActivate", EventArgs.Empty);
    }

    [Fact]
    public async Task StandardSearchGoesToTheEngineAndIsStoredOnceForBothPanels()
    {
        Search("c# & c++");
        // In standard mode with the default LIVE engine, the browser goes straight to the engine's
        // result page.
        Assert.Equal(Live + "c%23+%26+c%2b%2b", Window.Browser.LocationURL);
        Until(() => Panel(Ann).Items.Count == 1 && Panel(Ann).Items[0].Text == "c# & c++");
        // Ann repeats her query and Bob adds one of his own; the final assert shows Ann has one
        // stored entry, with LIVE's engine id 1, and Bob's query stays out of her list.
        Search("c# & c++");
        Service.ST_AddSearchQuery(1, 2, Trip, Bob, "grey wolf");
        Until(() => Panel(Bob).Items.Count == 1 && Panel(Bob).Items[0].Text == "grey wolf");
        Assert.Equal(new[] { "c# & c++@1" }, Queries(Ann));
    }

    [Fact]
    public async Task EngineMenuListsEnginesAndModesAndKeepsTheChoice()
    {
        Func<string[]> menu = () => _box.ActionMenu.MenuItems.Cast<MenuItem>().Select(m => (m.Checked ? "*" : "") + m.Text).ToArray();
        // Engines come first, then "-", then the modes; "*" marks a checked item. Before any
        // choice, LIVE and Standard are checked and the text box shows the engine's name.
        Assert.Equal(new[] { "*LIVE", "GOOGLE", "YAHOO", "WIKIPEDIA", "-", "*Standard", "Split", "Multi-Engine" }, menu());
        Assert.Equal("LIVE", All(_box).OfType<TextBox>().Single().Text);
        // Redrawing the box keeps its font.
        System.Drawing.Font font = All(_box).OfType<TextBox>().Single().Font;
        _box.Invalidate();
        Assert.Same(font, All(_box).OfType<TextBox>().Single().Font);
        Mode("GOOGLE");
        Assert.Equal(new[] { "LIVE", "*GOOGLE", "YAHOO", "WIKIPEDIA", "-", "*Standard", "Split", "Multi-Engine" }, menu());
        Assert.Equal("GOOGLE", Globals.SearchEngine.Name);
        Assert.Equal("GOOGLE", All(_box).OfType<TextBox>().Single().Text);
        // A sidebar opening in another window takes the choice and changes nobody's.
        ActionCombo other = All(NewWindow()).OfType<ActionCombo>().Single();
        Application.DoEvents();
        Assert.Equal("GOOGLE", Globals.SearchEngine.Name);
        Assert.Contains(other.ActionMenu.MenuItems.Cast<MenuItem>(), m => m.Checked && m.Text == "GOOGLE");
        Assert.Equal("*GOOGLE", menu()[1]);
        Mode("Split");
        // Once Split is chosen, the menu lists only the three modes.
        Assert.Equal(new[] { "Standard", "*Split", "Multi-Engine" }, menu());
    }

    [Fact]
    public async Task SplitSearchGivesEachOnlineMemberEveryOtherResult()
    {
        // Split search divides results among the online members, so it waits for both to be
        // online.
        Until(() => Bar.LocalSession.Contacts.OnlineContacts.Count() == 2);
        Mode("Split");
        Search("fox");
        // The split page is a local file, so its location is read as a path.
        string page = File.ReadAllText(Window.Browser.LocationURL);
        Assert.Contains("Split search results for the query \"<b>fox</b>\"", page);
        // Ann's page holds every other result, red-fox and fox-diet; Bob's share, arctic-fox, is
        // built later when his query is opened. The query is stored under Bob with engine id 1.
        Assert.Equal(new[] { "red-fox", "fox-diet" }, page.Split('"').Where(s => s.EndsWith(".htm")).Select(Path.GetFileNameWithoutExtension).Distinct());
        Assert.Equal(new[] { "fox@1" }, Queries(Bob));

        // While the engine fails no page is shown, and the member's page is built when opened again.
        string corpus = Path.Combine(Data, "corpus.txt"), shown = Window.Browser.LocationURL;
        // With the corpus moved away the engine fails: neither the new search nor opening Bob's
        // query changes the page shown.
        File.Move(corpus, corpus + ".off");
        Search("wolf");
        OpenQuery(Bob, "fox");
        Assert.Equal(shown, Window.Browser.LocationURL);
        File.Move(corpus + ".off", corpus);

        // With the corpus back, opening the same query builds Bob's page.
        OpenQuery(Bob, "fox");
        page = File.ReadAllText(Window.Browser.LocationURL);
        Assert.Equal(new[] { "arctic-fox" }, page.Split('"').Where(s => s.EndsWith(".htm")).Select(Path.GetFileNameWithoutExtension).Distinct());

        // Markup in the query and the results shows as text.
        File.AppendAllText(corpus, "http://www.example.org/animals/vixen.htm?a=1&b=2\t<i>Vixen</i>\tA vixen & her <b>cubs</b>.\n");
        Search("vixen <u>");
        page = File.ReadAllText(Window.Browser.LocationURL);
        // The query and the result's fields come out HTML-encoded, and the link's & becomes &amp;.
        Assert.Contains("query \"<b>vixen &lt;u&gt;</b>\"", page);
        Assert.Contains("<a href=\"http://www.example.org/animals/vixen.htm?a=1&amp;b=2\">&lt;i&gt;Vixen&lt;/i&gt;</a><br/><span style=\"font-size:10pt\">A vixen &amp; her &lt;b&gt;cubs&lt;/b&gt;.", page);
    }

    [Fact]
    public async Task MultiEngineSearchSendsEachCheckedMemberTheirEngine()
    {
        Mode("Multi-Engine");
        // The picker lists the members whose panels show them online.
        Until(() => All(Member(Bob)).Any(c => c.BackColor == System.Drawing.Color.YellowGreen));
        // The picker opens while Search runs, so a timer finds it; once its Search button exists,
        // the timer stops, checks the first member, picks entry 2 of his engine list and clicks
        // Search.
        var pick = new System.Windows.Forms.Timer { Interval = 200 };
        pick.Tick += delegate {
            Form picker = Application.OpenForms.OfType<MESearchPicker>().FirstOrDefault();
            if (picker == null || picker.Controls["btnSearch"] == null)
                return;
            pick.Stop();
            ((CheckBox)picker.Controls["cbIsChecked1"]).Checked = true;
            ((ComboBox)picker.Controls["ddlSearchEngine1"]).SelectedIndex = 2;
            ((Button)picker.Controls["btnSearch"]).PerformClick();
        };
        pick.Start();
        Search("paris & rome");
        // Ann's own results still come from LIVE, while Bob's copy, opened below, goes to the
        // engine at index 2, Yahoo.
        Assert.Equal(Live + "paris+%26+rome", Window.Browser.LocationURL);

        OpenQuery(Bob, "paris & rome");
        Assert.Equal("http://search.yahoo.com/search?p=paris+%26+rome", Window.Browser.LocationURL);
        Assert.Equal(new[] { "paris & rome@1" }, Queries(Ann));
    }

    [Fact]
    public async Task OpeningAMembersQueryGoesThereAndIsLoggedButNotReadAsTyped()
    {
        // The id the service returns for Bob's query is matched in the service's log line. Opening
        // it uses Bob's engine, 2, Google, and Ann's stored list stays empty.
        int query = Service.ST_AddSearchQuery(1, 2, Trip, Bob, "kyoto & nara");
        OpenQuery(Bob, "kyoto & nara");
        Assert.Equal(Google + "kyoto+%26+nara", Window.Browser.LocationURL);
        Until(() => ServiceLog.Contains("QueryItemClicked user " + Ann + " contact  session " + Trip + " item " + query));
        Assert.Empty(Queries(Ann));
    }

    [Fact]
    public async Task VisitedEnginePageIsReadAsAQueryAndStoredAsTheCurrentPage()
    {
        // Visiting an engine's result page puts its query in the box. Once ST_SetPermission is
        // called, the query is stored for Ann with Google's id 2, and the service then gives her
        // URL to Bob.
        Window.Navigate(Google + "red+panda");
        Assert.Equal("red panda", _box.Text);
        Service.ST_SetPermission(Trip, Ann, null, 1, true);
        Until(() => Queries(Ann).Length == 1);
        Assert.Equal(new[] { "red panda@2" }, Queries(Ann));
        bool allowed;
        Until(() => Service.ST_PeekUrl(Trip, Ann, Bob, out allowed) == Google + "red+panda");
    }
}
