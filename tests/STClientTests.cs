using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using IExplore;
using Microsoft.Win32;
using STClient;
using STUtils;
using Xunit;

// The sidebar saves its visibility in the registry value that the browser tests set, so these run
// in their collection, one after the other.
[Collection("Test collection for BrowserTests")]
public class STClientTests
{
    static IEnumerable<Control> All(Control control)
    {
        return control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
    }

    [Fact]
    public void SidebarOpensInTheBrowserSignedOut()
    {
        object before;
        using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\DORROVIK\SearchTogether"))
            before = key.GetValue("LoadSTClient");
        var window = new BrowserWindow();
        try
        {
            window.Show();
            object clsid = Globals.kSTClientGuid, show = true, size = null;
            window.Browser.ShowBrowserBar(ref clsid, ref show, ref size);
            STClientControl bar = All(window).OfType<STClientControl>().Single();
            Application.DoEvents();

            Assert.True(bar.Visible);
            Assert.Equal(DockStyle.Left, bar.Dock);
            ToolStripMenuItem[] menus = All(bar).OfType<MenuStrip>().Single().Items.OfType<ToolStripMenuItem>().ToArray();
            Assert.Equal(new[] { "Connect", "Action", "Help" }, menus.Select(m => m.Text.Replace("&", "")));
            Assert.Equal("Sign In", menus[0].DropDownItems[0].Text);
            Assert.False(menus[1].Enabled);
            ComboBox sessions = All(bar).OfType<ComboBox>().Single();
            Assert.True(sessions.Visible);
            Assert.False(sessions.Enabled);
            Assert.True(All(bar).OfType<ActionCombo>().Single().Visible);
            Assert.Null(bar.LocalSession);
            window.Close();
        }
        finally
        {
            window.Dispose();
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\DORROVIK\SearchTogether"))
            {
                if (before == null)
                    key.DeleteValue("LoadSTClient", false);
                else
                    key.SetValue("LoadSTClient", before);
            }
        }
    }

    [Fact]
    public void PermissionsAreKeptPerMemberAndTypeAndReportOnlyChanges()
    {
        var permissions = new Permissions();
        var member = new User { Id = 7 };
        var changes = new List<IUserInfo>();
        permissions.Changed += (s, e) => changes.Add(e.User);

        Assert.False(permissions[member, PermissionType.GetUrl]);
        permissions[member, PermissionType.GetUrl] = true;
        permissions[member, PermissionType.GetUrl] = true;
        permissions[null, PermissionType.GetUrl] = false;

        Assert.True(permissions[new User { Id = 7 }, PermissionType.GetUrl]);
        Assert.False(permissions[null, PermissionType.GetUrl]);
        Assert.Equal(new IUserInfo[] { member }, changes);
    }

    [Fact]
    public void ClickingASummaryItemSelectsItAndRaisesTheEvent()
    {
        var list = new STList();
        var first = new STItem(new ClickedUrl(1, "Red fox", "http://example.org/fox"));
        var second = new STItem(new ClickedUrl(2, "Arctic fox", "http://example.org/arctic"));
        list.AddItem(first);
        list.AddItem(second);
        var selected = new List<STItem>();
        list.SelectedItemChanged += (s, e) => selected.Add(list.SelectedItem);

        // A click on the item's URL line, as the user does it.
        Label url = second.Controls.OfType<Label>().Single(l => !(l is LinkLabel));
        typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(url, new object[] { EventArgs.Empty });

        Assert.Equal(new[] { second }, selected);
        list.ClearItems();
        Assert.Equal(0, list.Count);
        Assert.Null(list.SelectedItem);
    }
}
