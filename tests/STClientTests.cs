/*
 * Opens the sidebar in a fresh browser window without signing in and checks the signed-out state
 * it shows: the three menus with Action disabled, a visible but disabled session list, the search
 * box, and no local session. The sidebar's visibility value in the registry is saved first and put
 * back in finally, so the test leaves it as it found it.
 */
using System.Linq;
using System.Windows.Forms;
using IExplore;
using Microsoft.Win32;
using STClient;
using Xunit;

// The sidebar saves its visibility in the registry value that the browser tests set, so these run
// in their collection, one after the other.
[Collection("Test collection for BrowserTests")]
public class STClientTests : SidebarTest
{
    [Fact]
    public void SidebarOpensInTheBrowserSignedOut()
    {
        object before;
        // The sidebar writes this value when it is shown, so it is read before the sidebar opens;
        // null means the value was absent.
        using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\DORROVIK\" + Globals.kAppName))
            before = key.GetValue("LoadSTClient");
        try
        {
            STClientControl bar = ShowSidebar(new BrowserWindow("about:blank"));
            Application.DoEvents();

            Assert.True(bar.Visible);
            ToolStripMenuItem[] menus = All(bar).OfType<MenuStrip>().Single().Items.OfType<ToolStripMenuItem>().ToArray();
            // The ampersands that mark the menus' access keys are stripped before the texts are
            // compared.
            Assert.Equal(new[] { "Connect", "Action", "Help" }, menus.Select(m => m.Text.Replace("&", "")));
            Assert.Equal("Sign In", menus[0].DropDownItems[0].Text);
            Assert.False(menus[1].Enabled);
            ComboBox sessions = All(bar).OfType<ComboBox>().Single();
            Assert.True(sessions.Visible);
            Assert.False(sessions.Enabled);
            Assert.True(All(bar).OfType<ActionCombo>().Single().Visible);
            Assert.Null(bar.LocalSession);
        }
        finally
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\DORROVIK\" + Globals.kAppName))
            {
                // An absent value is deleted rather than set; the false argument stops DeleteValue
                // from throwing when the value is already gone.
                if (before == null)
                    key.DeleteValue("LoadSTClient", false);
                else
                    key.SetValue("LoadSTClient", before);
            }
        }
    }
}
