/*
 * When the browser hands this object a site, it reads a per-user registry flag and checks for a
 * marker text file named after the current process ID, then shows or hides two browser bars by
 * CLSID. The constructor builds the marker path before any site call, and ShowSTClients depends on
 * _objIE, which SetSite assigns just before calling it. RegisterBHO and UnregisterBHO add and
 * remove the class's braced CLSID under the machine-wide helper-object key during COM
 * registration.
 */
using System;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Text;
using System.IO;
using System.Diagnostics;

namespace LoadSTClientsBHO
{
    /// <summary>
    /// The browser finds this interface by its IID, so the GUID must stay equal to the system's
    /// IObjectWithSite IID.
    /// </summary>
    [
        ComVisible(true),
        Guid("FC4801A3-2BA9-11CF-A229-00AA003D7352"),
        InterfaceType(ComInterfaceType.InterfaceIsIUnknown)
    ]
    public interface IObjectWithSite
    {
        [MethodImplAttribute(MethodImplOptions.PreserveSig)]
        void SetSite(
            [MarshalAs(UnmanagedType.IUnknown), In]
            object pUnkSite);

        [MethodImplAttribute(MethodImplOptions.PreserveSig)]
        void GetSite(
                ref Guid riid,
            [MarshalAs(UnmanagedType.IUnknown), Out]
            out object ppvSite);
    }

    [
        ComVisible(true),
        Guid("27FBE358-2EEA-45d8-8D2D-838F9667B2DE"),
        ClassInterface(ClassInterfaceType.None)
    ]
    public class CLoadSTClientsBHO : IObjectWithSite
    {
        /// <summary>
        /// Machine-wide key whose subkeys, each a braced CLSID, list the helper objects the browser
        /// loads.
        /// </summary>
        private const string BHOKey = @"Software\Microsoft\Windows\CurrentVersion\Explorer\Browser Helper Objects";
        /// <summary>
        /// Per-user key whose LoadSTClient value decides whether the bars may be shown at all.
        /// </summary>
        private const string CheckSTActive = @"Software\DORROVIK\SearchTogether";

        /// <summary>
        /// The two bars toggled by ShowSTClients; c_STAUXClsid is hidden before c_STClsid is shown.
        /// </summary>
        private static readonly Guid c_STClsid = new Guid("{54DD2F34-192B-4333-9C81-2E982FA567F5}");
        private static readonly Guid c_STAUXClsid = new Guid("{176FC6D8-3912-4577-B5F2-9A83B5BAA7CB}");

        /// <summary>
        /// Null until SetSite gets a non-null site and again after detach; ShowSTClients and
        /// GetSite use it without a null check.
        /// </summary>
        private SHDocVw.InternetExplorer _objIE;

        /// <summary>
        /// Fills pszPath with the requested shell folder; the return value is an HRESULT.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("shell32.dll", EntryPoint = "SHGetFolderPath")]
        public static extern int SHGetFolderPath(
            IntPtr hwndOwner,
            int nFolder,
            System.IntPtr hToken,
            uint dwFlags,
            [System.Runtime.InteropServices.Out] StringBuilder pszPath);

        private int GetCurrentProcessId()
        {
            return Process.GetCurrentProcess().Id;
        }

        /// <summary>
        /// A marker file for this process keeps both bars hidden even when the registry flag is on.
        /// </summary>
        private bool FExistsSTClientsFile()
        {
            return File.Exists(g_PathToNoSTClientsFile);
        }

        /// <summary>
        /// Set once in the constructor; holding the process ID in the name gives each browser
        /// process its own marker.
        /// </summary>
        private string g_PathToNoSTClientsFile = "";

        /// <summary>
        /// Both bars are hidden unless the key exists, LoadSTClient reads true and the marker file
        /// is absent.
        /// </summary>
        protected void ShowSTClients()
        {
            bool isSTActive = true;
            Microsoft.Win32.RegistryKey key = Registry.CurrentUser.OpenSubKey(CheckSTActive, true);
            if (key == null)
            {
                isSTActive = false;
            }
            else
            {
                // A missing value yields the default false; a DWORD 1 or the string "True" both
                // convert to true, while a string such as "yes" throws FormatException.
                isSTActive = Convert.ToBoolean(key.GetValue("LoadSTClient", false));
            }

            if (key != null)
            {
                key.Close();
                key = null;
            }

            if (isSTActive == true)
            {
                // See if TXT file exists
                if (FExistsSTClientsFile() == false)
                {
                    // TXT file does not exist, load STClients
                    // Format "B" produces the braced CLSID string that ShowBrowserBar takes to
                    // name a bar.
                    object strSTClsid = c_STClsid.ToString("B");
                    object strSTAUXClsid = c_STAUXClsid.ToString("B");
                    object varshow = false;
                    object varBarSize = null;

                    // The auxiliary bar is closed first, then varshow flips to true for the main
                    // bar.
                    _objIE.ShowBrowserBar(ref strSTAUXClsid, ref varshow, ref varBarSize);

                    varshow = true;
                    _objIE.ShowBrowserBar(ref strSTClsid, ref varshow, ref varBarSize);
                }
                else
                {
                    // DON'T Load STClients and Unload SearchTogether
                    object strSTClsid = c_STClsid.ToString("B");
                    object strSTAUXClsid = c_STAUXClsid.ToString("B");
                    object varshow = false;
                    object varBarSize = null;

                    // Both hide branches issue the same two calls, main bar first.
                    _objIE.ShowBrowserBar(ref strSTClsid, ref varshow, ref varBarSize);
                    _objIE.ShowBrowserBar(ref strSTAUXClsid, ref varshow, ref varBarSize);
                }
            }
            else
            {
                // DON'T Load STClients and Unload SearchTogether
                object strSTClsid = c_STClsid.ToString("B");
                object strSTAUXClsid = c_STAUXClsid.ToString("B");
                object varshow = false;
                object varBarSize = null;

                _objIE.ShowBrowserBar(ref strSTClsid, ref varshow, ref varBarSize);
                _objIE.ShowBrowserBar(ref strSTAUXClsid, ref varshow, ref varBarSize);
            }

        }

        public System.Guid IID_IWebBrowserApp = new Guid("{0002DF05-0000-0000-C000-000000000046}");
        public System.Guid IID_IWebBrowser2 = new Guid("{D30C1661-CDAF-11d0-8A3E-00C04FC9E26E}");
        public System.Guid IID_IServiceProvider = new Guid("{6d5140c1-7436-11ce-8034-00aa006009fa}");

        public CLoadSTClientsBHO()
        {
            _objIE = null;

            // The folder path is read into a MAX_PATH (260) character buffer.
            StringBuilder sbPersonal = new StringBuilder(260);
            // The folder named by this CSIDL value becomes the parent of the marker directory.
            CLoadSTClientsBHO.SHGetFolderPath(System.IntPtr.Zero, 0x801A, System.IntPtr.Zero, 0, sbPersonal);
            string pathSTClientsDir = Path.Combine(sbPersonal.ToString(), "SearchTogether");
            if (Directory.Exists(pathSTClientsDir) == false)
            {
                Directory.CreateDirectory(pathSTClientsDir);
            }
            // For process ID 4120 the marker becomes <folder>\SearchTogether\4120_NOSTClient.txt.
            g_PathToNoSTClientsFile = Path.Combine(pathSTClientsDir, GetCurrentProcessId().ToString() + "_NOSTClient.txt");
        }

        /// <summary>
        /// Queries the stored browser for riid; on success ppvSite wraps that interface, otherwise
        /// it stays a plain new object, and both raw pointers are released because
        /// GetIUnknownForObject and QueryInterface each add a reference.
        /// </summary>
        public virtual void GetSite(
                ref System.Guid riid,
            [MarshalAs(UnmanagedType.IUnknown), Out]
            out object ppvSite)
        {
            IntPtr pUnknowPtr = Marshal.GetIUnknownForObject(_objIE);

            ppvSite = new object();

            IntPtr pSitePtr;
            if (Marshal.QueryInterface(pUnknowPtr, ref riid, out pSitePtr) == 0)
            {
                ppvSite = Marshal.GetObjectForIUnknown(pSitePtr);
                Marshal.Release(pSitePtr);
            }
            Marshal.Release(pUnknowPtr);
        }

        public virtual void SetSite(
            [MarshalAs(UnmanagedType.IUnknown), In]
                object pUnkSite)
        {
            // A null site comes when the browser detaches the object, and the browser is let go.
            // Only a non-null site triggers the bar update.
            if (pUnkSite != null)
            {
                // Attach InternetExplorer object pUnkSite           
                _objIE = (SHDocVw.InternetExplorer)pUnkSite;
                // The bar update runs again on every attach.
                ShowSTClients();
            }
            else
            {
                _objIE = null;
            }
        }

        /// <summary>
        /// Called during COM registration; opens or creates the helper-object key and a subkey
        /// named by the class's braced GUID.
        /// </summary>
        [ComRegisterFunction]
        public static void RegisterBHO(Type t)
        {
            RegistryKey rk = Registry.LocalMachine.OpenSubKey(BHOKey, true);
            if (rk == null)
                rk = Registry.LocalMachine.CreateSubKey(BHOKey);
            string clsid = t.GUID.ToString("B");
            RegistryKey rkClsid = rk.OpenSubKey(clsid, true);
            if (rkClsid == null)
                rkClsid = rk.CreateSubKey(clsid);
            // NoExplorer set to 1 keeps Windows Explorer from loading the object, so only the
            // browser does.
            rkClsid.SetValue("NoExplorer", 1);
            rk.Close();
            rkClsid.Close();
        }

        /// <summary>
        /// Passing false to DeleteSubKey means an absent subkey raises no exception.
        /// </summary>
        [ComUnregisterFunction]
        public static void UnregisterBHO(Type t)
        {
            RegistryKey rk = Registry.LocalMachine.OpenSubKey(BHOKey, true);
            string clsid = t.GUID.ToString("B");
            if (rk != null)
                rk.DeleteSubKey(clsid, false);
        }
    }
}
