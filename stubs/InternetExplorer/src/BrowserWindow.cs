// Stands in for an Internet Explorer window: an address box, File > New Window (another window
// of this process, with its own bars and helper objects), a View menu of the explorer bars
// beside this program, the browser helper objects beside it sited at start, and the bars docked
// (vertical ones left, horizontal ones bottom). The page area shows the page's title and URL.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using GalvoTor;
using LoadSTClientsBHO;
using SHDocVw;

namespace IExplore
{
    public class BrowserWindow : Form
    {
        private const uint DBIF_VIEWMODE_VERTICAL = 1;
        // OLECMDIDF_WINDOWSTATE_USERVISIBLE | OLECMDIDF_WINDOWSTATE_ENABLED
        private const uint VisibleEnabled = 3;

        private static readonly Lazy<List<Type>> comTypes = new Lazy<List<Type>>(FindComTypes);

        private readonly FrameBrowser browser;
        private readonly string startUrl;
        private readonly TextBox address = new TextBox();
        private readonly Label page = new Label();
        private readonly Panel content = new Panel();
        private readonly ToolStripMenuItem barsMenu = new ToolStripMenuItem("E&xplorer Bar");
        private readonly Dictionary<Guid, Control> bars = new Dictionary<Guid, Control>();
        private readonly List<IObjectWithSite> helpers = new List<IObjectWithSite>();
        private uint nextBandId;

        public BrowserWindow(string url)
        {
            startUrl = url;
            browser = new FrameBrowser(this);
            Text = "Internet Explorer";
            Size = new Size(1100, 760);

            MenuStrip menu = new MenuStrip();
            ToolStripMenuItem file = new ToolStripMenuItem("&File");
            // Mono takes the shortcut from the property, not from the constructor.
            file.DropDownItems.Add(new ToolStripMenuItem("&New Window", null, delegate { OpenWindow(browser.LocationURL, false); }) { ShortcutKeys = Keys.Control | Keys.N });
            menu.Items.Add(file);
            ToolStripMenuItem view = new ToolStripMenuItem("&View");
            view.DropDownItems.Add(barsMenu);
            menu.Items.Add(view);
            foreach (Type type in BarTypes.Where(t => t.IsDefined(typeof(DORROVIKExplorerBarAttribute), false)))
            {
                DORROVIKExplorerBarAttribute attr = (DORROVIKExplorerBarAttribute)type.GetCustomAttributes(typeof(DORROVIKExplorerBarAttribute), false)[0];
                ToolStripMenuItem item = new ToolStripMenuItem(attr.Name ?? type.Name) { Tag = type.GUID, ToolTipText = attr.HelpText };
                item.Click += delegate { ShowBar((Guid)item.Tag, !item.Checked); };
                barsMenu.DropDownItems.Add(item);
            }
            barsMenu.DropDownOpening += delegate
            {
                foreach (ToolStripMenuItem item in barsMenu.DropDownItems)
                    item.Checked = bars.TryGetValue((Guid)item.Tag, out Control bar) && bar.Visible;
            };

            Panel addressBar = new Panel { Dock = DockStyle.Top, Height = address.PreferredHeight + 10, Padding = new Padding(4, 3, 4, 3) };
            Button go = new Button { Text = "Go", Dock = DockStyle.Right, Width = 50 };
            address.Dock = DockStyle.Fill;
            address.KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Enter)
                {
                    e.SuppressKeyPress = true;
                    Navigate(address.Text);
                }
            };
            go.Click += delegate { Navigate(address.Text); };
            addressBar.Controls.Add(address);
            addressBar.Controls.Add(go);

            page.Dock = DockStyle.Fill;
            page.UseMnemonic = false;
            page.BackColor = Color.White;
            page.TextAlign = ContentAlignment.MiddleCenter;
            content.Dock = DockStyle.Fill;
            content.Controls.Add(page);

            Controls.Add(content);
            Controls.Add(addressBar);
            Controls.Add(menu);
            MainMenuStrip = menu;

            browser.NavigateComplete2 += (object pDisp, ref object URL) => address.Text = Convert.ToString(URL);
            browser.TitleChange += text => Text = text + " - Internet Explorer";
            browser.DocumentComplete += (object pDisp, ref object URL) => page.Text = browser.LocationName + "\n\n" + browser.LocationURL;
        }

        public WebBrowserClass Browser
        {
            get { return browser; }
        }

        /// <summary>
        /// Public classes with a Guid in the assemblies beside this program that take a site: the
        /// helper objects and the bars.
        /// </summary>
        private static List<Type> FindComTypes()
        {
            // Internet Explorer finds its helper objects and bars through the registry. Here a
            // type counts if it is an exported, non-abstract class that implements IObjectWithSite
            // and has a GuidAttribute, in a DLL that is, or references, GalvoTor or
            // LoadSTClientsBHO, whether or not it is registered.
            List<Type> types = new List<Type>();
            foreach (string file in Directory.GetFiles(Path.GetDirectoryName(typeof(BrowserWindow).Assembly.Location), "*.dll"))
            {
                try
                {
                    Assembly assembly = Assembly.LoadFrom(file);
                    if (!assembly.GetReferencedAssemblies().Append(assembly.GetName()).Any(n => n.Name == "GalvoTor" || n.Name == "LoadSTClientsBHO"))
                        continue;
                    types.AddRange(assembly.GetExportedTypes().Where(t => t.IsClass && !t.IsAbstract
                        && typeof(IObjectWithSite).IsAssignableFrom(t) && t.IsDefined(typeof(GuidAttribute), false)));
                }
                catch (Exception)
                {
                    // not an assembly, or one that does not load here
                }
            }
            return types;
        }

        private static IEnumerable<Type> BarTypes
        {
            get { return comTypes.Value.Where(t => typeof(IDeskBand).IsAssignableFrom(t) && typeof(Control).IsAssignableFrom(t)); }
        }

        public void Navigate(string url)
        {
            object URL = url, flags = null, frame = null, postData = null, headers = null;
            browser.Navigate2(ref URL, ref flags, ref frame, ref postData, ref headers);
        }

        /// <summary>
        /// Creates, sites and docks the bar of that CLSID the first time it is shown; an unknown
        /// CLSID is ignored.
        /// </summary>
        internal void ShowBar(Guid clsid, bool show)
        {
            if (!bars.TryGetValue(clsid, out Control bar))
            {
                Type type = BarTypes.FirstOrDefault(t => t.GUID == clsid);
                if (type == null || !show)
                    return;
                bar = (Control)Activator.CreateInstance(type);
                bars[clsid] = bar;
                ((IObjectWithSite)bar).SetSite(new BandSite(browser));

                DORROVIKExplorerBarAttribute[] attr = (DORROVIKExplorerBarAttribute[])type.GetCustomAttributes(typeof(DORROVIKExplorerBarAttribute), false);
                bool horizontal = attr.Length > 0 && (attr[0].Style & ExplorerBarStyle.Horizontal) != 0;
                DESKBANDINFO info = new DESKBANDINFO();
                info.dwMask = (uint)(BandProp.BP_MINSIZE | BandProp.BP_ACTUAL | BandProp.BP_TITLE | BandProp.BP_MODEFLAGS);
                ((IDeskBand)bar).GetBandInfo(nextBandId++, horizontal ? 0 : DBIF_VIEWMODE_VERTICAL, ref info);
                bar.Dock = horizontal ? DockStyle.Bottom : DockStyle.Left;
                if (horizontal)
                    bar.Height = Math.Max(info.ptActual.Y, info.ptMinSize.Y);
                else
                    bar.Width = Math.Max(info.ptActual.X, info.ptMinSize.X);
                content.Controls.Add(bar);
                page.BringToFront();
            }
            // As in Internet Explorer, one vertical and one horizontal bar show at a time.
            if (show)
                foreach (Control other in bars.Values.Where(b => b != bar && b.Dock == bar.Dock && b.Visible).ToList())
                    ((IDeskBand)other).ShowDW(false);
            ((IDeskBand)bar).ShowDW(show);
        }

        internal void OpenWindow(string url, bool background)
        {
            Program.Open(url);
            if (background)
                Activate();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            foreach (Type type in comTypes.Value.Where(t => !typeof(Control).IsAssignableFrom(t)))
            {
                IObjectWithSite helper = (IObjectWithSite)Activator.CreateInstance(type);
                helpers.Add(helper);
                helper.SetSite(browser);
            }
            Navigate(startUrl);
        }

        /// <summary>
        /// Without a window manager (as under Xvfb) no activation is reported, so a window is
        /// visible and enabled from when it is first shown.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            browser.FireWindowStateChanged(VisibleEnabled, VisibleEnabled);
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            browser.FireWindowActivate();
            browser.FireWindowStateChanged(VisibleEnabled, VisibleEnabled);
        }

        protected override void OnDeactivate(EventArgs e)
        {
            base.OnDeactivate(e);
            browser.FireWindowStateChanged(0, VisibleEnabled);
        }

        protected override void OnMove(EventArgs e)
        {
            base.OnMove(e);
            browser.FireWindowMove();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            browser?.FireWindowResize();
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            browser.FireOnVisible(Visible);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            // In Internet Explorer, WindowClosing comes only when a script closes the window. Here
            // every closing of the form raises it, and a handler that sets Cancel keeps the window
            // open.
            if (e.Cancel || browser.FireWindowClosing())
            {
                e.Cancel = true;
                return;
            }
            browser.FireOnQuit();
            foreach (IObjectWithSite helper in helpers)
                helper.SetSite(null);
            foreach (Control bar in bars.Values)
                ((IObjectWithSite)bar).SetSite(null);
        }

        /// <summary>
        /// The window's browser: it shows bars in this window and opens new tabs as new windows.
        /// </summary>
        private class FrameBrowser : WebBrowserClass
        {
            private const int NewWindowOrTab = (int)(BrowserNavConstants.navOpenInNewWindow | BrowserNavConstants.navOpenInNewTab | BrowserNavConstants.navOpenInBackgroundTab);

            private readonly BrowserWindow window;

            public FrameBrowser(BrowserWindow window)
            {
                this.window = window;
            }

            public override void Navigate2(ref object URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers)
            {
                int flags = Flags is IConvertible ? Convert.ToInt32(Flags) : 0;
                // A new tab, even a background one, becomes a separate window; for a background
                // tab this window then takes activation back, where Internet Explorer would open a
                // tab and keep showing the current page.
                if ((flags & NewWindowOrTab) != 0)
                    window.OpenWindow(Convert.ToString(URL), (flags & (int)BrowserNavConstants.navOpenInBackgroundTab) != 0);
                else
                    base.Navigate2(ref URL, ref Flags, ref TargetFrameName, ref PostData, ref Headers);
            }

            public override void ShowBrowserBar(ref object pvaClsid, ref object pvarShow, ref object pvarSize)
            {
                window.ShowBar(new Guid(Convert.ToString(pvaClsid)), (bool)pvarShow);
            }
        }
    }
}
