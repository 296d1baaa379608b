/*
 * Process-wide static state and helpers for the search client: the web-service proxy, the
 * signed-in identity and login record, the search-engine list and its searchers, the session list,
 * contacts and app-data paths. The static constructor resolves the per-user application data
 * folder and the per-process marker file path. InitGlobals then runs once under g_oThreadSafe to
 * create the service proxy, check the version, load the search providers and possibly attempt a
 * silent sign-in. LogInOrOutOfLiveNetwork drives sign-in: cached credentials first, then the login
 * dialog, then the service credentials, the user id and the profile through GetUser. The remaining
 * members find windows by walking up parent windows, parse and hash URLs, convert images, dump
 * error responses and build mailto strings.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Net;
using System.Web.Services;
using System.Diagnostics;
using System.Windows.Forms;
using System.Drawing;
using System.Resources;
using System.Reflection;
using System.Collections.Generic;
using System.IO;
using System.Configuration;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Data;
using System.Xml;
using Microsoft.Win32;

using Wlid;

using STUtils;
using STUtils.STService;
using SearchUtils;
using Win32Imports;

namespace STClient
{
    /// <summary>
    /// Every member is static except GetSearcher, which is an instance method and so needs a
    /// Globals object to be called.
    /// </summary>
    public class Globals
    {
        private const string c_STServiceUrl = "https://service.example/STService.asmx";

        private const int CSIDL_FLAG_CREATE = 0x8000;

        public static readonly Guid kAppId = new Guid("00000000-0000-0000-0000-000000000000");
        public static readonly string kAppName = "SearchTogether";

        /// <summary>
        /// Created in InitGlobals; if IdentityManager.CreateInstance throws, the error is ignored
        /// and this stays null.
        /// </summary>
        public static IdentityManager g_oIDMgr = null;

        public static Identity _oID = null;
        /// <summary>
        /// Current identity. IsAuthenticated, Authenticate and UpdateServiceCredentials read it,
        /// and the cached, interactive and silent sign-in paths replace it.
        /// </summary>
        public static Identity g_oID
        {
            get { return _oID; }
            set
            {
                // Save to globals
                _oID = value;
            }
        }

        public static string g_CID = "";
        public static string g_AuthToken = "";

        // For outputting error responses to
        public static string g_strSampleErrorDataFile = @"c:\ErrorResponse.xml";

        /// <summary>
        /// Configuration of the running executable; TrySilentSignIn edits its appSettings and saves
        /// them.
        /// </summary>
        public static System.Configuration.Configuration g_config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

        // URLs from application settings
        public static string HelpUrl
        {
            get { return STUtils.Properties.Settings.Default.HelpUrl; }
        }

        public static string TutorialUrl
        {
            get { return STUtils.Properties.Settings.Default.TutorialUrl; }
        }

        // Resources (strings, etc) from resx
        public static ResourceManager g_ResMgr = new ResourceManager("STUtils.Properties.Resources", Assembly.GetExecutingAssembly());

        /// <summary>
        /// Created by InitGlobals. Several members here call it without a null check and so assume
        /// InitGlobals has already run.
        /// </summary>
        public static STService g_oSTService = null;

        /// <summary>
        /// Engines in the order the service returned them. LoadSearchProviders fills it once, and
        /// both GetSearchEngine overloads search it linearly.
        /// </summary>
        public static List<SearchEngineInfo> g_rgSearchEngines = new List<SearchEngineInfo>();
        /// <summary>
        /// Backing field for SearchEngine. InitGlobals writes it directly, so setting the default
        /// engine there raises no SearchEngineChanged.
        /// </summary>
        private static SearchEngineInfo g_searchEngine = null;

        // ST client, referenced by browser helper objects
        public static ISTClient g_oActiveClient = null;
        public static List<ISTClient> g_oSTClients = new List<ISTClient>();

        // Event allows STClient to react when SearchEngine is updated using the
        // explorer bar selector; The assumption is that only one search engine
        // selector will exist at any single point.
        public static event EventHandler SearchEngineChanged;

        public static SearchEngineInfo SearchEngine
        {
            get
            {
                return g_searchEngine;
            }
            set
            {
                // Compares references. Assigning the engine already held raises nothing; a
                // different instance, including null, is stored and subscribers are notified with
                // a null sender.
                if (g_searchEngine != value)
                {
                    g_searchEngine = value;
                    // raise event to sync with client
                    if (SearchEngineChanged != null)
                    {
                        SearchEngineChanged(null, EventArgs.Empty);
                    }
                }
            }
        }

        // Contacts invited/pending
        public static Contacts g_Contacts = new Contacts();

        public static System.Collections.Hashtable g_htSrchResultsPageNameCache = new System.Collections.Hashtable();

        public static string g_PathToAppData = "";

        /// <summary>
        /// Throws KeyNotFoundException for any id that LoadSearchProviders did not map, which
        /// includes engines whose name is not LIVE, GOOGLE or YAHOO.
        /// </summary>
        public SearchUtils.GenericSearcher GetSearcher(int nSearchEngineId)
        {
            return g_htSearchers[nSearchEngineId];
        }


        /// <summary>
        /// Climbs three parents from hWnd and looks there for the BaseBar child titled "Vertical
        /// Explorer Bar". It takes a related window of that bar through GetWindow and returns the
        /// first entry of its child list, or IntPtr.Zero when the list is empty.
        /// </summary>
        public static IntPtr GetSTVerticalExpBarHwnd(IntPtr hWnd)
        {
            IntPtr hParent = Win32API.GetParent(hWnd);
            IntPtr hParent2 = Win32API.GetParent(hParent);
            IntPtr hParent3 = Win32API.GetParent(hParent2);
            IntPtr hBaseBar = Win32API.FindWindowEx(hParent3, IntPtr.Zero, "BaseBar", "Vertical Explorer Bar");
            IntPtr hBaseBar1 = Win32API.GetWindow(hBaseBar, 5);
            List<WindowInfo> winInfo = Win32API.GetChildWindows(hBaseBar1);
            if (winInfo.Count > 0)
            {
                WindowInfo win = winInfo[0];
                return win.hWnd;
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// ASCIIEncoding turns every non-ASCII character into '?', so URLs that differ only in such
        /// characters give the same bytes and the same hash.
        /// </summary>
        public static byte[] ConvertStrToByteArray(string s)
        {
            ASCIIEncoding enc = new ASCIIEncoding();
            return enc.GetBytes(s);
        }

        /// <summary>
        /// Hashes the URL's ASCII bytes with MD5 and returns an 8-byte array taken from the end of
        /// the digest, not the full hash.
        /// </summary>
        public static byte[] GetUrlHash(string url)
        {
            byte[] bytes = ConvertStrToByteArray(url);
            // Return the MD5 sum of the byte array
            byte[] cryptobytes = g_MD5CryptoProv.ComputeHash(bytes);
            byte[] b = new byte[8];
            for (int dest = 0, src = cryptobytes.Length - 8 + 1; dest < 8 && src < cryptobytes.Length; dest++, src++)
            {
                b[dest] = cryptobytes[src];
            }
            return b;
        }

        public static string ExtractUrlField(string fieldName, string url)
        {
            string retVal = "";
            fieldName = fieldName + "=";
            int ixStart = url.IndexOf("&" + fieldName);
            if (ixStart < 0)
            {
                ixStart = url.IndexOf("?" + fieldName);
            }
            if (ixStart >= 0)
            {
                ixStart += fieldName.Length + 1;
                //find end of value ('&', ',' or tab).
                int ixEnd = url.IndexOf('&', ixStart);
                int ixEnd2 = url.IndexOf(',', ixStart);
                int ixEnd3 = url.IndexOf('\t', ixStart);
                // The value ends at the earliest of '&', ',' or tab that occurs. Each step keeps
                // the smaller index that was found and ignores -1; if none occurs, the value runs
                // to the end of the string.
                if (ixEnd < 0) ixEnd = ixEnd2;
                else if (ixEnd2 >= 0) ixEnd = Math.Min(ixEnd, ixEnd2);

                if (ixEnd < 0) ixEnd = ixEnd3;
                else if (ixEnd3 >= 0) ixEnd = Math.Min(ixEnd, ixEnd3);

                if (ixEnd < 0) ixEnd = url.Length;

                // An empty value, as in "q=&", leaves ixStart equal to ixEnd, so retVal stays "".
                if (ixStart < ixEnd)
                {
                    retVal = url.Substring(ixStart, ixEnd - ixStart);
                }
            }
            return retVal;
        }

        public static string GetUri(string url)
        {
            return url.Substring(0, url.LastIndexOf("/"));
        }

        /// <summary>
        /// MainWindowHandle is IntPtr.Zero when the process has no main window.
        /// </summary>
        public static IntPtr GetParentHWnd()
        {
            Process currentProcess = Process.GetCurrentProcess();
            return currentProcess.MainWindowHandle;
        }

        public static int GetCurrentProcessId()
        {
            Process currentProcess = Process.GetCurrentProcess();
            return currentProcess.Id;
        }

        /// <summary>
        /// Process 4312 gives "STSession_Sync_4312". The field initializer already sets
        /// g_curProcId, so the zero check reloads it only if it was reset to 0.
        /// </summary>
        public static string GetSTSyncEventName()
        {
            if (g_curProcId == 0) g_curProcId = GetCurrentProcessId();
            return "STSession_Sync_" + g_curProcId;
        }

        /// <summary>
        /// Same walk as GetSTVerticalExpBarHwnd, but four parents up. It looks for the
        /// InternetToolbarHost child titled "ITBarHost" and applies GetWindow twice. It returns
        /// IntPtr.Zero if the second result is zero or has no child windows.
        /// </summary>
        public static IntPtr GetSTToolbarWnd(IntPtr hWnd)
        {
            IntPtr hParent = Win32API.GetParent(hWnd);
            IntPtr hParent2 = Win32API.GetParent(hParent);
            IntPtr hParent3 = Win32API.GetParent(hParent2);
            IntPtr hParent4 = Win32API.GetParent(hParent3);
            IntPtr hInternetToolbar = Win32API.FindWindowEx(hParent4, IntPtr.Zero, "InternetToolbarHost", "ITBarHost");
            IntPtr hInternetToolbar1 = Win32API.GetWindow(hInternetToolbar, 5);
            IntPtr hInternetToolbar2 = Win32API.GetWindow(hInternetToolbar1, 5);
            if (hInternetToolbar2 != IntPtr.Zero)
            {
                List<WindowInfo> winInfo = Win32API.GetChildWindows(hInternetToolbar2);
                if (winInfo.Count > 0)
                {
                    WindowInfo win = winInfo[0];
                    return win.hWnd;
                }
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Identical to GetSTVerticalExpBarHwnd except that it looks for the "Horizontal Explorer
        /// Bar" title.
        /// </summary>
        public static IntPtr GetSTHorizontalExpBarHwnd(IntPtr hWnd)
        {
            IntPtr hParent = Win32API.GetParent(hWnd);
            IntPtr hParent2 = Win32API.GetParent(hParent);
            IntPtr hParent3 = Win32API.GetParent(hParent2);
            IntPtr hBaseBar = Win32API.FindWindowEx(hParent3, IntPtr.Zero, "BaseBar", "Horizontal Explorer Bar");
            IntPtr hBaseBar1 = Win32API.GetWindow(hBaseBar, 5);
            List<WindowInfo> winInfo = Win32API.GetChildWindows(hBaseBar1);
            if (winInfo.Count > 0)
            {
                WindowInfo win = winInfo[0];
                return win.hWnd;
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Per-process marker path that the static constructor sets to a file named &lt;process
        /// id&gt;_NOSTClient.txt inside g_PathToAppData.
        /// </summary>
        public static string g_PathToNoSTClientsFile = "";

        /// <summary>
        /// Reports whether this process's marker file exists; any error counts as absent.
        /// </summary>
        public static bool FExistsSTClientsFile()
        {
            try
            {
                return File.Exists(g_PathToNoSTClientsFile);
            }
            catch { }
            return false;
        }

        /// <summary>
        /// With true, it creates the marker only if it was absent, and only in that case tells the
        /// service asynchronously that the current user's login status in the active session is
        /// false. With false, it deletes the marker. All file and service errors are swallowed, so
        /// callers never learn of a failure.
        /// </summary>
        public static void CreateNoSTClientsFile(bool fCreate)
        {
            if (fCreate)
            {
                try
                {
                    if (!File.Exists(g_PathToNoSTClientsFile))
                    {
                        // Close releases the handle that File.Create returns, so the empty file is
                        // not left open and can be deleted later.
                        File.Create(g_PathToNoSTClientsFile).Close();
                        if (g_oSTSession.ActiveSession != null)
                        {
                            g_oSTService.ST_UpdateLoginStatusAsync(g_oSTSession.ActiveSession.Id, g_oSTLogin.STUserInfo.Id, false);
                        }
                    }
                }
                catch { }
            }
            else
            if (!fCreate)
            {
                try
                {
                    File.Delete(g_PathToNoSTClientsFile);
                }
                catch { }
            }
        }

        /// <summary>
        /// An already valid login record returns true at once. Otherwise a non-empty STToken
        /// registry value gates reading the stored auth string through GalraVia.Trustee, and that
        /// string becomes the new g_oID. The result is the identity's IsAuthenticated. A missing
        /// token, an empty secret or any exception from the identity manager gives false.
        /// </summary>
        public static bool LogInFromCachedCrendentials()
        {
            if (User.IsValid(g_oSTLogin.STUserInfo))
            {
                return true;
            }

            // Registry.GetValue returns null when the key is absent and the "" default when only
            // the value is absent. Convert.ToString turns null into an empty string, so both cases
            // fall through to false.
            string stToken = Convert.ToString(Registry.GetValue(@"HKEY_CURRENT_USER\Software\DORROVIK\SearchTogether", "STToken", ""));
            if (stToken.Length > 0)
            {
                // we're already logged into ST; try to sign into passport, etc
                string authString = GalraVia.Trustee.GetUserSecret(g_strSTToken);
                if (authString != null && authString.Length > 0)
                {
                    try
                    {
                        g_oID = g_oIDMgr.CreateIdentityFromAuthString(authString);
                        if (g_oID.IsAuthenticated)
                        {
                            g_oSTLogin.UserName = g_oID.UserName;
                        }
                        return g_oID.IsAuthenticated;
                    }
                    catch
                    {
                        return false;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// True only when an identity exists and reports itself authenticated; it makes no service
        /// call.
        /// </summary>
        internal static bool IsAuthenticated
        {
            get
            {
                return (g_oID != null && g_oID.IsAuthenticated);
            }
        }

        /// <summary>
        /// An identity that is already authenticated returns true without showing UI. Otherwise the
        /// modal login dialog opens with the current identity manager and identity. Only OK
        /// together with an authenticated identity from the dialog gives true; any other result
        /// leaves g_oID unchanged.
        /// </summary>
        internal static bool Authenticate()
        {
            bool userAuthenticated = false;
            if (g_oID == null || !g_oID.IsAuthenticated)
            {
                if (!userAuthenticated)
                {
                    // Show authentication dialog to user
                    LoginDialog ld = new LoginDialog();
                    ld.PrivacyLinkClicked += new EventHandler(
                        delegate
                        {
                            // Mono does not shell-execute a URL: the desktop's opener is started with it.
                            Process.Start("xdg-open", "http://privacy.example/");
                        }
                    );

                    ld.IdentityManager = Globals.g_oIDMgr;
                    ld.Identity = g_oID;
                    if (ld.ShowDialog() == DialogResult.OK)
                    {
                        g_oID = ld.Identity;
                        userAuthenticated = (g_oID != null && g_oID.IsAuthenticated);
                    }
                    // Under Mono, finalizing the error box it owned would lay out a half-finalized
                    // dialog and end the process.
                    ld.Dispose();
                }
            }
            else
            {
                userAuthenticated = true;
            }
            return userAuthenticated;
        }

        /// <summary>
        /// When fLogIn is true, it tries cached credentials and then the login dialog. When fLogIn
        /// is false, it closes the identity handle and returns false. Only after a successful
        /// sign-in do the later steps run: service credentials first, so the following service
        /// calls carry the new security header, then the contacts file path, the user id lookup and
        /// GetUser.
        /// </summary>
        public static bool LogInOrOutOfLiveNetwork(bool fLogIn, IntPtr hWnd)
        {
            bool ok = false;
            if (fLogIn)
            {
                ok = LogInFromCachedCrendentials();
            }

            if (!ok && fLogIn == true)
            {
                try
                {
                    // A failed authentication shows a warning box and leaves ok false. Exceptions
                    // raised during the dialog are caught and reported with a similar warning.
                    if (Authenticate())
                    {
                        g_oSTLogin.UserName = Globals.g_oID.UserName;
                        ok = true;
                    }
                    else
                        MessageBox.Show("User was not authenticated.",
                            "SearchTogether", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                catch (System.Exception)
                {
                    ok = false;
                    MessageBox.Show("User could not be authenticated by Windows Live ID",
                        "SearchTogether", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                // Runs only in the interactive branch. It stores the identity's exported auth
                // string under g_strSTToken for the next cached sign-in, and seeds email and
                // nickname from the user name. GetUser may replace the nickname later.
                if (g_oID != null && g_oID.IsAuthenticated)
                {
                    g_oSTLogin.UserName = g_oID.UserName;
                    GalraVia.Trustee.SetUserSecret(g_strSTToken, g_oID.ExportAuthString());

                    g_oSTLogin.STUserInfo.EmailAddress = g_oID.UserName;
                    g_oSTLogin.STUserInfo.NickName = g_oSTLogin.STUserInfo.EmailAddress;
                    ok = true;
                }
            }
            else if (fLogIn == false)
            {
                try
                {
                    // Errors while closing the handle are ignored, and g_oID keeps its reference.
                    if (g_oID != null)
                    {
                        g_oID.CloseIdentityHandle();
                    }
                }
                catch (System.Exception)
                {
                }
                ok = false;
            }

            // Set service creds
            if (ok) // do login after user is authenticated or logged in from cached credentials.
            {
                UpdateServiceCredentials();
                // For the user name "ann", the contacts file is "annContacts.xml" inside
                // g_PathToAppData.
                g_Contacts.ContactsDataFile = Path.Combine(g_PathToAppData, g_oSTLogin.UserName + "Contacts.xml");
                // Try to get user id from email address (logged in through passport)
                if (g_oSTService != null)
                {
                    int iId;
                    // If the lookup fails, the previous Id is kept and GetUser runs anyway.
                    bool bRet = g_oSTService.ST_GetUserId(g_oSTLogin.UserName, out iId);
                    if (bRet)
                    {
                        g_oSTLogin.STUserInfo.Id = iId;
                    }
                    GetUser();
                }
            }
            return ok;
        }

        /// <summary>
        /// On success it copies nickname, id, contact flag, picture (only for a non-empty byte
        /// array) and default engine into the login record. Assigning SearchEngine may raise
        /// SearchEngineChanged, and an id that is not among the loaded engines sets null. On
        /// failure the profile form opens as a modal dialog, already marked dirty, and is disposed
        /// after it closes.
        /// </summary>
        private static void GetUser()
        {
            string nickName;
            int id;
            bool enableClient;
            byte[] imageBytes;
            ushort searchEngineId;
            bool enableContact;
            bool bRet = g_oSTService.ST_GetUser(g_oSTLogin.UserName, out id, out nickName, out enableClient, out imageBytes, out searchEngineId, out enableContact);
            if (bRet)
            {
                // Read user name
                g_oSTLogin.STUserInfo.NickName = nickName;
                g_oSTLogin.STUserInfo.Id = id;
                g_oSTLogin.STUserInfo.AllowContact = enableContact;
                if (imageBytes.Length > 0)
                {
                    g_oSTLogin.STUserInfo.Image = GetImageFromBytes(imageBytes);
                }
                SearchEngine = g_oSTLogin.STUserInfo.DefaultSearchEngine = GetSearchEngine(searchEngineId);
            }
            else
            {
                // Show disclaimer and ask user for nick name and picture.
                // Disclaimer will be shown only one time no matter how many times
                // user creates new sessions.
                // Nickname will be added to the user database automatically at this time.
                // Picture will be updated in the db only when user modifies the ST profile.
                FormUserProfile f = new FormUserProfile();
                f.SetDirty(true);
                f.ShowDialog();
                f.Dispose();
            }
        }

        /// <summary>
        /// Linear scan that returns the first engine with a matching id, or null. The list stays
        /// empty until LoadSearchProviders has run.
        /// </summary>
        public static SearchEngineInfo GetSearchEngine(ushort nId)
        {
            for (int i = 0; i < g_rgSearchEngines.Count; i++)
            {
                if (nId == g_rgSearchEngines[i].EngineId)
                {
                    return g_rgSearchEngines[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Same scan by name, ignoring case, so "google" matches "Google"; returns null when no
        /// engine matches.
        /// </summary>
        public static SearchEngineInfo GetSearchEngine(string name)
        {
            for (int i = 0; i < g_rgSearchEngines.Count; i++)
            {
                if (String.Compare (name, g_rgSearchEngines[i].Name, true) == 0)
                {
                    return g_rgSearchEngines[i];
                }
            }
            return null;
        }


        /// <summary>
        /// BindingList of sessions that keeps a dictionary from Id to session in step with every
        /// insert, remove and clear, so FindById needs no scan. Ids must be unique, because
        /// Dictionary.Add throws ArgumentException on a repeated id.
        /// </summary>
        public class SessionsCollection : BindingList<Session>
        {
            private Dictionary<int, Session> _sessionIndexById = new Dictionary<int, Session>();
            /// <summary>
            /// Static, so every instance serializes its loads on this one lock.
            /// </summary>
            private static object _sessionLoadLock = new object();

            /// <summary>
            /// The base insert runs first, then the index is updated. Calling Add on the
            /// BindingList also comes through here.
            /// </summary>
            protected override void InsertItem(int index, Session item)
            {
                base.InsertItem(index, item);
                _sessionIndexById.Add(item.Id, item);
            }

            /// <summary>
            /// Reads the item before the base removal shifts the list, then drops its id from the
            /// index.
            /// </summary>
            protected override void RemoveItem(int index)
            {
                Session item = this[index];
                if (item != null)
                {
                    _sessionIndexById.Remove(item.Id);
                }
                base.RemoveItem(index);
            }

            public Session FindById(int sessionId)
            {
                Session session = null;
                _sessionIndexById.TryGetValue(sessionId, out session);
                return session;
            }

            /// <summary>
            /// Fetches sessions newer than the stored maximum id; it discards the new maximum and
            /// the update flag that Load reports.
            /// </summary>
            public void Refresh()
            {
                int maxSessionId = 0;
                bool updated = false;
                Load(out maxSessionId, ref updated);
            }

            protected override void ClearItems()
            {
                _sessionIndexById.Clear();
                base.ClearItems();
            }

            /// <summary>
            /// Under _sessionLoadLock, it first makes sure the global g_sessions list starts with
            /// the id-0 placeholder. Then, for a valid user, it asks the service for sessions above
            /// g_oSTSession.MaxSessionId. Rows are appended only if the result has rows and a
            /// higher maximum: a stored 5 and a returned 8 appends every row and stores 8, while a
            /// returned 5 appends nothing. g_oThreadSafe is taken inside _sessionLoadLock, so no
            /// code should take the two locks in the opposite order.
            /// </summary>
            private void Load(out int nNewMaxSessionId, ref bool fUpdated)
            {
                lock (_sessionLoadLock)
                {
                    if (Globals.g_sessions.Count == 0)
                    {
                        // The placeholder uses id 0, so a real session with id 0 would collide
                        // with it in the index.
                        Session session = new Session("< Join a search session >", 0);
                        Globals.g_sessions.Add(session);
                    }
                    fUpdated = false;
                    nNewMaxSessionId = 0;
                    if (User.IsValid(Globals.g_oSTLogin.STUserInfo))
                    {
                        DataSet result = Globals.g_oSTService.ST_GetUserSearchSessionsEx(Globals.g_oSTLogin.STUserInfo.Id, Globals.g_oSTSession.MaxSessionId, out nNewMaxSessionId);
                        if (result != null &&
                            result.Tables[0].Rows.Count > 0 &&
                            nNewMaxSessionId > Globals.g_oSTSession.MaxSessionId)
                        {
                            lock (Globals.g_oThreadSafe)
                            {
                                Globals.g_oSTSession.MaxSessionId = nNewMaxSessionId;
                                foreach (DataRow row in result.Tables[0].Rows)
                                {
                                    // Column order is fixed: 0 is the name, 1 the id, and 2
                                    // whether the user can add to the session.
                                    string sessionName = Convert.ToString(row[0]);
                                    int sessionId = Convert.ToInt32(row[1]);
                                    bool bCanAddToSession = Convert.ToBoolean(row[2]);
                                    Session session = new Session(sessionName, sessionId, bCanAddToSession);

                                    this.Add(session);
                                }
                                fUpdated = true;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// The single shared session list; Load adds its placeholder to this instance.
        /// </summary>
        public static SessionsCollection g_sessions = new SessionsCollection();
        public static bool g_fInited = false;

        /// <summary>
        /// Maps an engine id to a shared searcher. LoadSearchProviders fills it, and only LIVE,
        /// GOOGLE and YAHOO names get an entry.
        /// </summary>
        public static Dictionary<int, GenericSearcher> g_htSearchers = new Dictionary<int, GenericSearcher>();
        public static LiveSearcher g_live = null;
        public static YahooSearcher g_yahoo = null;
        public static GoogleSearcher g_google = null;

        /// <summary>
        /// One provider shared by every GetUrlHash call.
        /// </summary>
        public static System.Security.Cryptography.MD5CryptoServiceProvider g_MD5CryptoProv = new System.Security.Cryptography.MD5CryptoServiceProvider();

        /// <summary>
        /// Field initializers run in textual order, before the static constructor body.
        /// </summary>
        public static int g_curProcId = GetCurrentProcessId();
        public static string g_prevUrl = "";
        public static string g_prevTitle = "";

        // Client state
        public static string g_strSTToken = @"Software\DORROVIK\SearchTogether\STToken";

        public static STSession g_oSTSession = new STSession();

        /// <summary>
        /// Login record whose STUserInfo the sign-in steps and GetUser fill in.
        /// </summary>
        public static STLogin g_oSTLogin = new STLogin();

        public static bool g_fFormEventTriggered = false;

        public static bool g_fSignedOut = true;

        /// <summary>
        /// Guards InitGlobals and the MaxSessionId update in SessionsCollection.Load.
        /// </summary>
        public static object g_oThreadSafe = new Object();
        public static object g_oThrdSafeSrchResultPage = new Object();

        /// <summary>
        /// Runs once, before first use of Globals and after the field initializers. It resolves the
        /// roaming application data folder (CSIDL_FLAG_CREATE asks the shell to create it if
        /// missing), makes sure the app's subfolder exists and sets the marker path; process 4312,
        /// for example, gives 4312_NOSTClient.txt.
        /// </summary>
        static Globals()
        {
            StringBuilder sb = new StringBuilder(260);
            Win32API.SHGetFolderPath(IntPtr.Zero, (int)CSIDL.APPDATA | CSIDL_FLAG_CREATE, IntPtr.Zero, 0, sb);
            g_PathToAppData = System.IO.Path.Combine(sb.ToString(), "SearchTogether");

            // CreateDirectory also succeeds when the folder already exists; the check only skips
            // the call.
            if (!System.IO.Directory.Exists(g_PathToAppData))
            {
                System.IO.Directory.CreateDirectory(g_PathToAppData);
            }

            g_PathToNoSTClientsFile = System.IO.Path.Combine(g_PathToAppData, GetCurrentProcessId().ToString() + "_NOSTClient.txt");
        }

        public static string kSTClientGuid = "{54DD2F34-192B-4333-9C81-2E982FA567F5}";
        public static string kSTAuxClientGuid = "{176fc6d8-3912-4577-b5f2-9a83b5baa7cb}";

        /// <summary>
        /// Only the first call that finishes does the work. g_fInited is set last, so an exception
        /// from LoadSearchProviders leaves it false and a later call retries. Order matters: the
        /// proxy must exist before CheckVersion and LoadSearchProviders, and the engines must be
        /// loaded before the default-engine lookup, which would otherwise return null.
        /// </summary>
        public static void InitGlobals()
        {
            lock (g_oThreadSafe)
            {
                if (!g_fInited)
                {
                    g_oSTService = new STService();
                    g_oSTService.Url = STServiceUrl;
                    CheckVersion();

                    // Get the search providers
                    LoadSearchProviders();
                    // set default to live
                    g_searchEngine = GetSearchEngine((ushort)SEARCH_ENGINE_IDS.LIVE_SE_ID);

                    // LoadSearchProviders may already have created these searchers; the null
                    // checks keep one instance of each.
                    if (g_live == null)
                    {
                        g_live = new LiveSearcher(null);
                    }
                    if (g_google == null)
                    {
                        g_google = new GoogleSearcher(null);
                    }
                    if (g_yahoo == null)
                    {
                        g_yahoo = new YahooSearcher(null);
                    }
                    try
                    {
                        g_oIDMgr = IdentityManager.CreateInstance(kAppId, kAppName);
                    }
                    catch (System.Exception)
                    { }
                    try
                    {
                        // A missing defaultUserName setting yields null, which skips the silent
                        // sign-in below.
                        g_oSTLogin.UserName = System.Configuration.ConfigurationManager.AppSettings["defaultUserName"];
                    }
                    catch (Exception)
                    { }
                    if (!String.IsNullOrEmpty(g_oSTLogin.UserName))
                    {
                        TrySilentSignIn();
                    }
                    g_fInited = true;
                }
            }
        }

        /// <summary>
        /// When the service's latest version differs from the running assembly's, it opens the
        /// download URL in a new tab of the active client and shows a notice. Every exception is
        /// swallowed, including one from a null or non-STClientControl active client or an
        /// unparsable version string.
        /// </summary>
        private static void CheckVersion()
        {
            if (g_oSTService != null)
            {
                try
                {
                    Version currentVersion = Assembly.GetExecutingAssembly().GetName().Version;
                    STUtils.STService.UpdateInformation updateInfo = g_oSTService.ST_CheckVersion(currentVersion.ToString());
                    if (updateInfo != null)
                    {
                        Version latestVersion = new Version(updateInfo.LatestVersion);
                        if (currentVersion != latestVersion)
                        {
                            // Open a browser window so user can download the new setup
                            ((STClientControl)g_oActiveClient).NavigateInNewTab(updateInfo.DownloadUrl, false);
                            MessageBox.Show("A new version of SearchTogether is available.",
                                "SearchTogether", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        }
                    }
                }
                catch (System.Exception)
                { }
            }
        }

        /// <summary>
        /// Builds the security header once; each sign-in puts its own ticket and user name in it.
        /// </summary>
        public static void UpdateServiceCredentials()
        {
            if (g_oSTService != null)
            {
                // Reuses the proxy's existing header object when there is one. g_oID must be
                // non-null, because its UserName is read.
                Microsoft.WindowsLive.Id.WlidSecurityHeader wlidSecurityHeader = g_oSTService.WlidSecurityHeaderValue;
                if (wlidSecurityHeader == null)
                {
                    g_oSTService.WlidSecurityHeaderValue = wlidSecurityHeader = new Microsoft.WindowsLive.Id.WlidSecurityHeader();
                }
                wlidSecurityHeader.Authorization = Microsoft.WindowsLive.Id.WlidUtility.CreateTicket(g_oID);
                wlidSecurityHeader.Id = g_oID.UserName;
            }
        }

        /// <summary>
        /// Runs only while the list is empty. Each row gives the id (column 0, as UInt16), the name
        /// (column 1) and a third text field (column 2). Every engine is listed, but only names
        /// matching LIVE, GOOGLE or YAHOO, in any case, get the shared searcher in g_htSearchers. A
        /// repeated id among those engines makes Dictionary.Add throw.
        /// </summary>
        private static void LoadSearchProviders()
        {
            // Get the search providers
            if (g_rgSearchEngines.Count <= 0)
            {
                DataSet result = null;
                try
                {
                    result = g_oSTService.ST_GetSearchEngineNames();
                }
                catch (System.Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    // Init is not marked done, so the next sign-in loads them again.
                    throw;
                }
                if (result != null)
                {
                    foreach (DataRow row in result.Tables[0].Rows)
                    {
                        SearchEngineInfo searchEngine = new SearchEngineInfo(
                                                                Convert.ToUInt16(row[0]),
                                                                Convert.ToString(row[1]),
                                                                Convert.ToString(row[2]));
                        g_rgSearchEngines.Add(searchEngine);
                        switch (searchEngine.Name.ToUpper())
                        {
                            case "LIVE":
                                if (g_live == null)
                                {
                                    g_live = new LiveSearcher(null);
                                }
                                g_htSearchers.Add(searchEngine.EngineId, g_live);
                                break;
                            case "GOOGLE":
                                if (g_google == null)
                                {
                                    g_google = new GoogleSearcher(null);
                                }
                                g_htSearchers.Add(searchEngine.EngineId, g_google);
                                break;
                            case "YAHOO":
                                if (g_yahoo == null)
                                {
                                    g_yahoo = new YahooSearcher(null);
                                }
                                g_htSearchers.Add(searchEngine.EngineId, g_yahoo);
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Empty input gives null. The MemoryStream stays open because Image.FromStream needs its
        /// stream for as long as the image is in use.
        /// </summary>
        public static Image GetImageFromBytes(Byte[] bImg)
        {
            if (bImg.Length > 0)
            {
                MemoryStream memstrm = new MemoryStream(bImg);
                
                return Image.FromStream(memstrm);
            }
            return null;
        }

        /// <summary>
        /// Always re-encodes as JPEG, whatever the source format. It rewinds to position 0, reads
        /// the whole stream back, and returns null for a null image.
        /// </summary>
        public static Byte[] GetImageBytes(System.Drawing.Image img)
        {
            if (img != null)
            {
                MemoryStream mem = new MemoryStream();
                img.Save(mem, System.Drawing.Imaging.ImageFormat.Jpeg);
                Byte[] imgBytes = new Byte[mem.Length];
                mem.Position = 0;
                mem.Read(imgBytes, 0, (int)mem.Length);
                return imgBytes;
            }
            return null;
        }
        /// <summary>
        /// Creates an identity for the configured user name and tries silent authentication,
        /// ignoring any errors. If no identity could be created, it removes the defaultUserName
        /// setting, saves the file and reloads the section, so the next InitGlobals does not retry
        /// that name.
        /// </summary>
        private static void TrySilentSignIn()
        {
            try
            {
                g_oID = g_oIDMgr.CreateIdentity(g_oSTLogin.UserName);
            }
            catch (System.Exception)
            {
            }

            if (g_oID != null)
            {
                try
                {

                    g_oID.Authenticate(AuthenticationType.Silent);
                }
                catch (System.Exception)
                {
                }
            }
            else
            {
                try
                {
                    g_config.AppSettings.Settings.Remove("defaultUserName");
                    g_config.Save(ConfigurationSaveMode.Modified);
                    ConfigurationManager.RefreshSection("appSettings");
                }
                catch (System.Exception)
                {
                }
            }
        }

        // URL for the STService
        internal static string STServiceUrl
        {
            get
            {
                return STUtils.Properties.Settings.Default.STUtils_ralriro_STService;
            }
        }

        /// <summary>
        /// wex.Response is null when no response arrived, and the callee skips that case; the cast
        /// assumes any response that did arrive is HTTP.
        /// </summary>
        internal static void OutputException(WebException wex)
        {
            Console.WriteLine(wex.ToString());
            OutputUnexpectedResponse((HttpWebResponse)wex.Response);
        }

        private static void OutputUnexpectedResponse(HttpWebResponse response)
        {
            if (response != null)
            {
                Console.WriteLine("Received an unexpected HTTP response");
                Console.WriteLine("StatusCode: " + response.StatusCode.ToString());
                // Output Response to file
                OutputResponse(response, g_strSampleErrorDataFile);
                Console.WriteLine("OutputFile: " + g_strSampleErrorDataFile);
            }
        }

        /// <summary>
        /// ContentLength is -1 when the length is unknown, so only a body declared empty is
        /// skipped. The body is parsed as XML and rewritten indented with four spaces, replacing
        /// any earlier file; a body that is not XML makes XPathDocument throw.
        /// </summary>
        private static void OutputResponse(HttpWebResponse response, string outputFileName)
        {
            // Output the requested test case - do not use a status code 
            // check as there are negative test cases that are allowed to
            // return and empty response body.

            if (response.ContentLength != 0)
            {
                FileStream fs = File.Create(outputFileName);
                XmlTextWriter xtw = new XmlTextWriter(fs, System.Text.Encoding.UTF8);
                xtw.Formatting = Formatting.Indented;
                xtw.Indentation = 4;
                xtw.IndentChar = ' ';
                System.Xml.XPath.XPathDocument xpath = new System.Xml.XPath.XPathDocument(response.GetResponseStream());
                System.Xml.XPath.XPathNavigator nav = xpath.CreateNavigator();
                nav.WriteSubtree(xtw);
                xtw.Flush();
                // Closing the writer also closes the FileStream it wraps.
                xtw.Close();
            }
        }

        /// <summary>
        /// Builds mailto:"to?subject=...&amp;body=..." with the whole target in double quotes; each
        /// part goes through MailToEncode.
        /// </summary>
        public static string CreateMailToCommand(string to, string subject, string body)
        {
            MailToEncode(to);
            MailToEncode(subject);
            MailToEncode(body);
            string mailto = string.Format("mailto:\"{0}?subject={1}&body={2}\"",
                MailToEncode(to), MailToEncode(subject), MailToEncode(body));
            return mailto;
        }

        /// <summary>
        /// Splits the trimmed text on single spaces, URL-encodes each word and appends %20 after
        /// each one. This keeps spaces as %20, which UrlEncode on the whole text would turn into
        /// '+'. Null text throws on text.Length.
        /// </summary>
        public static string MailToEncode(string text)
        {
            StringBuilder stb = new StringBuilder(text.Length * 2);
            string[] words = text.Trim().Split(' ');
            foreach (string word in words)
            {
                stb.Append(System.Web.HttpUtility.UrlEncode(word));
                stb.Append("%20");
            }
            return stb.ToString();
        }
    }
}
