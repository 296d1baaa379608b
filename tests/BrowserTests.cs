using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using GalvoTor;
using IExplore;
using LoadSTClientsBHO;
using Microsoft.Win32;
using SHDocVw;
using Xunit;

/// <summary>
/// A bar as the sidebar builds on the base: public with a Guid, so the browser stand-in finds it.
/// </summary>
[Guid("6A1C2E0B-9F1D-4C51-9E55-3B7F0B1D2C01")]
public class BrowserTestBar : DORROVIKExplorerBar
{
    /// <summary>
    /// Each entry is one event this bar received, kept in arrival order so a test can compare the
    /// whole sequence with Assert.Equal.
    /// </summary>
    public readonly List<string> Seen = new List<string>();

    /// <summary>
    /// Records the URL with the ready state read at the moment the document completes, for example
    /// "C:\Temp\tmp1.tmp READYSTATE_COMPLETE".
    /// </summary>
    public override void Handle_Browser_DocumentComplete(object pDisp, ref object URL)
    {
        Seen.Add(URL + " " + GetBrowserReadyState());
    }

    /// <summary>
    /// Records the call instead of running the base unregistration, so the test can see that
    /// closing the window reached the bar.
    /// </summary>
    public override void UnRegister()
    {
        Seen.Add("UnRegister");
    }
}

public class BrowserTests
{
    /// <summary>
    /// Kept in lower case because the test lowers every recorded call before comparing.
    /// </summary>
    const string STClsid = "{54dd2f34-192b-4333-9c81-2e982fa567f5}", AuxClsid = "{176fc6d8-3912-4577-b5f2-9a83b5baa7cb}";

    /// <summary>
    /// Records each ShowBrowserBar call as "clsid=show" and shows nothing, so the helper object's
    /// decisions can be checked in order.
    /// </summary>
    class RecordingBrowser : WebBrowserClass
    {
        public readonly List<string> Calls = new List<string>();

        public override void ShowBrowserBar(ref object pvaClsid, ref object pvarShow, ref object pvarSize)
        {
            Calls.Add(pvaClsid + "=" + pvarShow);
        }
    }

    /// <summary>
    /// Only its Guid is used, as the key name the helper-object registration writes.
    /// </summary>
    [Guid("0C3E7A51-58D2-4E0B-A0C4-6F2B9D1E7A33")]
    class TestHelperObject
    {
    }

    /// <summary>
    /// The attribute gives it the toolbar style, which the registration test uses to check that a
    /// toolbar, unlike a bar, gets no approval value.
    /// </summary>
    [Guid("3F4B8D27-1C6E-4A90-B2D5-7E0A9C3B5F18"), DORROVIKExplorerBar("Test toolbar", ExplorerBarStyle.ExplorerToolbar)]
    class TestToolbar : DORROVIKExplorerBar
    {
    }

    /// <summary>
    /// Reads the value, or sets it (null removes it), through a key opened only meanwhile: under Mono,
    /// closing one key of a path invalidates the others open on it, and the key is spelt as the code
    /// spells it, since Mono keeps a key opened under another spelling apart.
    /// </summary>
    static object LoadSTClient(object value, bool set)
    {
        // CreateSubKey also opens the key when it already exists, so reading works on a machine
        // where the setting was never written.
        using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\DORROVIK\" + STClient.Globals.kAppName))
        {
            object before = key.GetValue("LoadSTClient");
            // With set true, a null value deletes the setting. Passing false as the second
            // argument to DeleteValue means an absent value raises no error.
            if (set && value == null)
                key.DeleteValue("LoadSTClient", false);
            else if (set)
                key.SetValue("LoadSTClient", value);
            // The value from before any change is returned, which lets a caller restore it later.
            return before;
        }
    }

    [Fact]
    public void HelperObjectShowsTheSidebarOnlyWhenTurnedOnAndNotMarkedForThisProcess()
    {
        var path = new StringBuilder(256);
        // Fills path with the folder the per-process marker file is looked for in.
        CLoadSTClientsBHO.SHGetFolderPath(IntPtr.Zero, 0x801A, IntPtr.Zero, 0, path);
        var bho = new CLoadSTClientsBHO();
        // The marker name carries this process's id, for example "4321_NOSTClient.txt", so it
        // affects only this test process.
        string marker = Path.Combine(path.ToString(), STClient.Globals.kAppName, Process.GetCurrentProcess().Id + "_NOSTClient.txt");
        var browser = new RecordingBrowser();
        // Reads without changing, so the finally block can restore the machine's own setting.
        object before = LoadSTClient(null, false);
        try
        {
            // With the setting at 1 and no marker, the expected first pair is the auxiliary bar
            // hidden and the main bar shown.
            LoadSTClient(1, true);
            bho.SetSite(browser);
            File.WriteAllText(marker, "");
            // The marker for this process makes the helper object hide both bars, even though the
            // setting is still 1.
            bho.SetSite(browser);
            File.Delete(marker);
            LoadSTClient(0, true);
            // With the marker gone but the setting at 0, both bars are hidden again.
            bho.SetSite(browser);
            // Clearing the site is expected to add no call, since the expected list has only the
            // six entries from the three sites above.
            bho.SetSite(null);
        }
        finally
        {
            File.Delete(marker);
            LoadSTClient(before, true);
        }
        // Calls are lowered because the recorded clsid may come in a different letter case than
        // the constants.
        Assert.Equal(new[] {
            AuxClsid + "=false", STClsid + "=true",
            STClsid + "=false", AuxClsid + "=false",
            STClsid + "=false", AuxClsid + "=false" }, browser.Calls.Select(c => c.ToLowerInvariant()));
    }

    [Fact]
    public void BarShownByTheBrowserGetsItsEventsAndIsUnregisteredOnClose()
    {
        string page = Path.GetTempFileName();
        var window = new BrowserWindow("about:blank");
        try
        {
            window.Show();
            // The "B" format gives the braced form, such as "{6a1c2e0b-...}", which is how
            // ShowBrowserBar takes the clsid.
            object clsid = typeof(BrowserTestBar).GUID.ToString("B"), show = true, size = null;
            window.Browser.ShowBrowserBar(ref clsid, ref show, ref size);
            // The window hosts the shown bar inside one of its panels. Single fails the test if
            // the bar is missing or shown twice.
            BrowserTestBar bar = window.Controls.OfType<Panel>().SelectMany(p => p.Controls.OfType<BrowserTestBar>()).Single();
            window.Navigate(page);
            // Closing must reach the bar after its document event, giving the two entries in that
            // order.
            window.Close();
            Assert.Equal(new[] { page + " READYSTATE_COMPLETE", "UnRegister" }, bar.Seen);
        }
        finally
        {
            window.Dispose();
            File.Delete(page);
        }
    }

    [Fact]
    public void BandInfoIsFilledAsItsMaskAsks()
    {
        // EBMaxSize is set on purpose: the mask leaves out the maximum size, so ptMaxSize must
        // stay empty.
        using (var bar = new BrowserTestBar { Title = "Bar", EBMinSize = new Point(20, 30), EBMaxSize = new Point(90, 90), Size = new Size(200, 300) })
        {
            // The mask asks for the minimum size, the actual size and the background colour.
            var info = new DESKBANDINFO { dwMask = (uint)(BandProp.BP_MINSIZE | BandProp.BP_ACTUAL | BandProp.BP_BKCOLOR) };
            bar.GetBandInfo(7, 1, ref info);
            Assert.Equal(new Point(20, 30), info.ptMinSize);
            // ptActual is expected to come from Size (200×300), not from EBMaxSize.
            Assert.Equal(Point.Empty, info.ptMaxSize);
            Assert.Equal(new Point(200, 300), info.ptActual);
            Assert.Equal("Bar", info.wszTitle);
            // The returned mask drops the background-colour bit, and the band ID is expected to be
            // the first argument, 7.
            Assert.Equal(0u, info.dwModeFlags);
            Assert.Equal((uint)(BandProp.BP_MINSIZE | BandProp.BP_ACTUAL), info.dwMask);
            Assert.Equal(7u, bar.BandID);
        }
    }

    [Fact]
    public void SideBarRegistrationWritesAndRemovesItsKeys()
    {
        // Spelt as the code spells it (see LoadSTClient).
        const string approvedPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Shell Extensions\Approved\";
        string clsid = typeof(BrowserTestBar).GUID.ToString("B");
        // Creates the Approved key up front so that the OpenSubKey calls below return a key rather
        // than null.
        Registry.LocalMachine.CreateSubKey(approvedPath).Close();

        DORROVIKExplorerBar.RegisterSideBar(typeof(BrowserTestBar));
        using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(@"CLSID\" + clsid))
        using (RegistryKey approved = Registry.LocalMachine.OpenSubKey(approvedPath))
        {
            // The class's default value is expected to be the type's name.
            Assert.Equal("BrowserTestBar", key.GetValue(null));
            Assert.NotNull(key.OpenSubKey(@"Implemented Categories\{00021493-0000-0000-C000-000000000046}"));
            Assert.Equal("{4D5C8C2A-D075-11d0-B416-00C04FB90376}", key.OpenSubKey("Instance").GetValue("CLSID"));
            Assert.Equal("BrowserTestBar", approved.GetValue(clsid));
        }

        DORROVIKExplorerBar.UnRegisterSideBar(typeof(BrowserTestBar));
        // Unregistering removes the whole CLSID key, so opening it yields null.
        Assert.Null(Registry.ClassesRoot.OpenSubKey(@"CLSID\" + clsid));
        using (RegistryKey approved = Registry.LocalMachine.OpenSubKey(approvedPath))
            Assert.Null(approved.GetValue(clsid));

        // A toolbar is not approved as a bar is, and unregisters all the same.
        string toolbar = typeof(TestToolbar).GUID.ToString("B");
        // A failure in either call fails the test before the assertion.
        DORROVIKExplorerBar.RegisterSideBar(typeof(TestToolbar));
        DORROVIKExplorerBar.UnRegisterSideBar(typeof(TestToolbar));
        Assert.Null(Registry.ClassesRoot.OpenSubKey(@"CLSID\" + toolbar));
    }

    [Fact]
    public void HelperObjectRegistrationWritesAndRemovesItsKey()
    {
        string path = @"Software\Microsoft\Windows\CurrentVersion\Explorer\Browser Helper Objects\" + typeof(TestHelperObject).GUID.ToString("B");

        CLoadSTClientsBHO.RegisterBHO(typeof(TestHelperObject));
        using (RegistryKey key = Registry.LocalMachine.OpenSubKey(path))
            Assert.Equal(1, key.GetValue("NoExplorer"));

        CLoadSTClientsBHO.UnregisterBHO(typeof(TestHelperObject));
        Assert.Null(Registry.LocalMachine.OpenSubKey(path));
    }
}
