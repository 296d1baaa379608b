/*
 * Plain data holders for search queries, the login, search requests and search engines, plus a
 * contact list that is kept in memory and cached as an XML file. Contacts is a binding list that
 * mirrors every added or removed user into a dictionary keyed by email address, so lookups by
 * address need no scan. Load parses the cached file when it exists and otherwise downloads the
 * list from the contacts service, saving the downloaded XML as the new cache. Both paths set a
 * ready flag that WaitUntilReady polls, so readers should call WaitUntilReady after Load has
 * started.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Xml;
using HWND = System.IntPtr;
using System.Net;
using System.Net.Security;
using System.Runtime.CompilerServices;
using System.Threading;
using System.IO;
using System.Security.Cryptography;
using System.Web.Services;

namespace STClient {
    /// <summary>
    /// Serializable holder whose constructor sets all eight fields; each property reads or writes
    /// one field with no checks.
    /// </summary>
    [Serializable]
    public class SearchQueryInfo{
        private int _queryId;
        private int _ssormeSearchId;
        private UInt16 _searchTypeId;
        private UInt16 _searchEngineId;
        private string _searchQuery;
        private int _searchRank;
        private int _skipCount;
        private int _ownerId;

        public SearchQueryInfo(int queryId, int ssormeSearchId, UInt16 searchTypeId, UInt16 searchEngineId, string searchQuery, int searchRank, int skipCount, int ownerId) {
            _queryId = queryId;
            _ssormeSearchId = ssormeSearchId;
            _searchTypeId = searchTypeId;
            _searchEngineId = searchEngineId;
            _searchQuery = searchQuery;
            _searchRank = searchRank;
            _skipCount = skipCount;
            _ownerId = ownerId;
        }

        public int QueryId {get{return _queryId;} set{_queryId=value;}}
        public int SSOrMESId {get{return _ssormeSearchId;} set{_ssormeSearchId=value;}}
        public string SearchQuery { get { return _searchQuery; } set { _searchQuery = value; } }
        public UInt16 SearchEngineId {get{return _searchEngineId;} set{_searchEngineId=value;}}
        public UInt16 SearchTypeId { get { return _searchTypeId; } set { _searchTypeId = value; } }
        public int OwnerId { get { return _ownerId; } set { _ownerId = value; } }
        public int SearchRank {get { return _searchRank; } set { _searchRank = value; }}
        public int SkipCount{get{return _skipCount;} set { _skipCount = value; }}
    }

    /// <summary>
    /// This structure contains all login information
    /// </summary>
    /////////////////////////////////////////////////////////////////////////

    // General interactions with data
    public class STLogin {
        /// <summary>
        /// Reads and writes the email address of g_objUserInfo, so assigning a new STUserInfo also
        /// changes what UserName returns.
        /// </summary>
        public string UserName {
            get {
                return g_objUserInfo.EmailAddress;
            }
            set {
                g_objUserInfo.EmailAddress = value;
            }
        }
        public UserInfo STUserInfo {
            get {
                return g_objUserInfo;
            }
            set {
                g_objUserInfo = value;
            }
        }

        /// <summary>
        /// Both conditions must hold: for example, a non-empty address with Id 0 still counts as
        /// logged out.
        /// </summary>
        public bool FLoggedIn() {
            return g_objUserInfo.EmailAddress.Length > 0 && g_objUserInfo.Id > 0;
        }
        /// <summary>
        /// Starts as an empty UserInfo so the properties above have an object to reach before any
        /// login fills it in.
        /// </summary>
        public UserInfo g_objUserInfo = new UserInfo();
    };

    /// <summary>
    /// Holder for one search request; the constructor takes the query before the engine id, unlike
    /// the field order.
    /// </summary>
    public class STSearchData {
        STSearchType _eSTSearchType;
        UInt16 _searchEngineId;
        int _queryId;
        int _ssId;
        int _userId;
        int _splitRankId;
        string _query;
        public STSearchData(STSearchType st, int queryId, int ssId, int userId, string query, UInt16 searchEngineId, int splitRankId) {
            _eSTSearchType = st;
            _queryId = queryId;
            _ssId = ssId;
            _userId = userId;
            _query = query;
            _searchEngineId = searchEngineId;
            _splitRankId = splitRankId;
        }
        public int SSId { get { return _ssId; } set { _ssId = value; } }
        public int QueryId { get { return _queryId; } set { _queryId = value; } }
        public STSearchType SearchType { get { return _eSTSearchType; } set { _eSTSearchType = value; } }
        public int SeacrhUserId { get { return _userId; } set { _userId = value; } }
        public UInt16 SeacrhEngineId { get { return _searchEngineId; } set { _searchEngineId = value; } }
        public int SplitRankId { get { return _splitRankId; } set { _splitRankId = value; } }
        public string Query { get { return _query; } set { _query = value; } }
    }

    /// <summary>
    /// Each insert and removal goes through the overrides below, which keep
    /// _contactInfosByEmailAlias in step with the list items.
    /// </summary>
    public class Contacts : BindingList<IUserInfo> {
        /// <summary>
        /// Stays false until ParseContactsXML or GetWLContactList finishes; ClearItems resets it,
        /// and WaitUntilReady spins on it.
        /// </summary>
        bool _listReady = false;
        public string _contactsDataFile = "";
        public string ContactsDataFile { get { return _contactsDataFile; } set { _contactsDataFile = value; } }
        Dictionary<string, IUserInfo> _contactInfosByEmailAlias = new Dictionary<string, IUserInfo>();
        public Contacts() {
        }

        /// <summary>
        /// Clearing resets the ready flag as well, so WaitUntilReady blocks again until the next
        /// Load completes.
        /// </summary>
        protected override void ClearItems() {
            // Bidirectional Lookup
            base.ClearItems();
            _contactInfosByEmailAlias.Clear();
            _listReady = false;
        }
        /// <summary>
        /// The contact is looked up by address, and if it is missing and the active session is the
        /// owner, the list is downloaded again and the lookup is retried. Whichever contact is
        /// found gets contactId; otherwise a new User with that id and address is added. For
        /// example, an unknown address in a non-owner session is appended straight away without any
        /// download.
        /// </summary>
        public IUserInfo FindOrCreateContact(string contactEmailAlias, int contactId) {
            IUserInfo luci = null;
            TryGetUserContactInfo(contactEmailAlias, out luci);
            if (luci == null) {
                if (Globals.g_oSTSession.ActiveSession.IsOwner) {
                    Refresh();
                    TryGetUserContactInfo(contactEmailAlias, out luci);
                }
                if (luci != null)
                    luci.Id = contactId;
                else {
                    luci = new User();
                    luci.Id = contactId;
                    luci.EmailAddress = contactEmailAlias;

                    this.Add(luci);
                }
            } else
                luci.Id = contactId;
            return luci;
        }
        /// <summary>
        /// The dictionary is updated first, so a duplicate or null address throws before the list
        /// changes and the two stay consistent.
        /// </summary>
        protected override void InsertItem(int index, IUserInfo item) {
            // Bidirectional Lookup
            _contactInfosByEmailAlias.Add(item.EmailAddress, item);


            base.InsertItem(index, item);
        }
        protected override void RemoveItem(int index) {
            // The item is captured before the base removal, because afterwards the index refers to
            // a different item.
            IUserInfo uci = this.Items[index];
            // Bidirectional Lookup
            base.RemoveItem(index);
            if (uci != null)
                _contactInfosByEmailAlias.Remove(uci.EmailAddress);
        }

        /// <summary>
        /// Throws KeyNotFoundException for an unknown address; TryGetUserContactInfo is the
        /// non-throwing form.
        /// </summary>
        public IUserInfo this[string emailAlias] {
            get {
                return _contactInfosByEmailAlias[emailAlias];
            }
        }
        /// <summary>
        /// On a miss, uci is set to null and the method returns false.
        /// </summary>
        public bool TryGetUserContactInfo(string emailAlias, out IUserInfo uci) {
            if (_contactInfosByEmailAlias.TryGetValue(emailAlias, out uci))
                return true;
            else
                return false;
        }
        public bool Contains(string emailAlias) {
            return this._contactInfosByEmailAlias.ContainsKey(emailAlias);

        }
        public bool IsSelf(string emailAddress) {
            // String equality here is ordinal and case-sensitive, so an address differing only in
            // case is not treated as self.
            return emailAddress == Globals.g_oSTLogin.UserName;
        }
        public bool IsSelf(int userId) {
            return userId == Globals.g_oSTLogin.STUserInfo.Id;
        }
        public bool IsSelf(IUserInfo userInfo) {
            return userInfo != null && userInfo.Id == Globals.g_oSTLogin.STUserInfo.Id;
        }
        /// <summary>
        /// The logged-in user is returned for its own id; otherwise contacts are scanned in
        /// dictionary order, and the first one with a matching Id wins, or null if none match.
        /// </summary>
        public IUserInfo GetUserInfo(int userId) {
            if (userId == Globals.g_oSTLogin.STUserInfo.Id)
                return Globals.g_oSTLogin.STUserInfo;
            else {
                foreach (IUserInfo uci in _contactInfosByEmailAlias.Values) {
                    if (uci.Id == userId)
                        return uci;
                }
            }
            return null;
        }

        /// <summary>
        /// Polls every 2 ms with no timeout and only ever returns true, so the calling thread
        /// blocks until some load path sets the flag.
        /// </summary>
        public bool WaitUntilReady() {
            while (!_listReady)
                System.Threading.Thread.Sleep(2);
            return true;
        }
        /// <summary>
        /// Only XmlException triggers the fallback; other errors while reading the file, such as
        /// I/O failures, reach the caller.
        /// </summary>
        public void Load() {
            // Read from file
            if (System.IO.File.Exists(this._contactsDataFile)) {
                try {
                    XmlDocument xmlOldContactsData = new XmlDocument();
                    xmlOldContactsData.Load(this._contactsDataFile);
                    ParseContactsXML(xmlOldContactsData);
                } catch (XmlException ex) {
                    Console.WriteLine("Exception reading contacts data;" + ex.Message);
                    // A cache that cannot be read is fetched again, which also replaces it.
                    GetWLContactList();
                }
            }
            else {
                GetWLContactList();
            }
        }
        /// <summary>
        /// Does nothing when no cache file exists. Items are not cleared, and ParseContactsXML
        /// skips known addresses, so a refresh can add contacts but never removes them. Any
        /// failure, including a failed delete, is swallowed.
        /// </summary>
        public void Refresh() {
            if (File.Exists(_contactsDataFile)) {
                try {
                    File.Delete(_contactsDataFile);
                    GetWLContactList();
                } catch (Exception) {
                }
            }
        }

        private void ParseContactsXML(XmlDocument doc) {
                // Matches Contact elements at any depth below the root that have a WindowsLiveID
                // child; other Contact elements are ignored.
                XmlNodeList contacts = doc.DocumentElement.SelectNodes("descendant::Contact[WindowsLiveID]");
                foreach (XmlNode contact in contacts) {
                    string email = contact["WindowsLiveID"].InnerText;
                    if (!this.Contains(email)) {
                        IUserInfo userinfo = new User();
                        userinfo.EmailAddress = email;
                        this.Add(userinfo);
                    }
                }
                // Set even when no contacts matched, so an empty file still unblocks
                // WaitUntilReady.
                _listReady = true;
        }

        private void GetWLContactList() {
                // Keeps the scheme, host and port of the configured URL and replaces its path with
                // one built from the login name.
                UriBuilder ub = new UriBuilder(STUtils.Properties.Settings.Default.LiveContactsUrl);
                ub.Path = "/" + Globals.g_oSTLogin.UserName + "/LiveContacts/Contacts";
                String strRequestUrl = ub.Uri.AbsoluteUri;

                //Make sure you have the latest ticket before making the call.
                if (!Globals.g_oID.IsAuthenticated) {
                    bool bTryAgain = true;
                    // Authentication is retried while the user answers Yes. Answering No leaves
                    // the session unauthenticated, which skips the request below, but the ready
                    // flag is still set at the end.
                    while (bTryAgain) {
                        bTryAgain = false;
                        if (!Globals.Authenticate()) {
                            bTryAgain = MessageBox.Show("You must log into your Windows Live ID acount to use SearchTogether. Try again?",
                                "SearchTogether Login Error",
                                MessageBoxButtons.YesNo,
                                MessageBoxIcon.Error) == DialogResult.Yes;
                        }
                    }
                }

                if (Globals.g_oID.IsAuthenticated) {
                    String strTicket;
                    // The ticket is kept in the global g_AuthToken and sent in the Authorization
                    // header of the request.
                    strTicket = Globals.g_oID.GetTicket("cumulus.services.live.com", "MBI", false);
                    Globals.g_AuthToken = strTicket;

                    // Add a certificate validation callback that accepts only certificates without policy errors
                    RemoteCertificateValidationCallback chainValidator = ServicePointManager.ServerCertificateValidationCallback;
                    // When a multicast delegate is invoked, the value returned is that of the last
                    // delegate in the chain, which is the one appended here.
                    ServicePointManager.ServerCertificateValidationCallback =
                        (RemoteCertificateValidationCallback)Delegate.Combine(chainValidator, new RemoteCertificateValidationCallback(
                        delegate(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, SslPolicyErrors sslPolicyErrors) {
                            //Return true if the server certificate is ok
                            bool acceptCertificate = sslPolicyErrors == SslPolicyErrors.None;
                            return acceptCertificate;
                        }));


                    // Set up the HTTP Request.
                    HttpWebRequest httpRequest = (HttpWebRequest)WebRequest.Create(strRequestUrl);
                    httpRequest.Headers.Add("Authorization", "WLID1.0 t=\"" + Globals.g_AuthToken + "\"");
                    httpRequest.CookieContainer = new CookieContainer();
                    httpRequest.Method = "GET";
                    // Any network, parsing or saving failure is swallowed. Because parsing happens
                    // before saving, contacts from a response that fails to save are still in the
                    // list.
                    try {
                        //Do the request to get the response
                        // Get the original response.
                        string strResponseText;
                        using (HttpWebResponse response = (HttpWebResponse)httpRequest.GetResponse())
                        using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                            // Read the content fully up to the end.
                            strResponseText = reader.ReadToEnd();

                        // XML Output
                        XmlDocument doc = new XmlDocument();
                        doc.LoadXml(strResponseText);
                        ParseContactsXML(doc);
                        doc.Save(_contactsDataFile);
                    } catch {
                    }
                }
                // Reached whether or not the request succeeded, so a failed download leaves an
                // empty or partial list that is still marked ready.
                _listReady = true;
        }
    }
    /// <summary>
    /// Fields are set only by the constructor and the properties have getters only, so an instance
    /// does not change after creation.
    /// </summary>
    public class SearchEngineInfo {
        ushort _nEngineId;
        string _Name;
        string _Url;
        public SearchEngineInfo(ushort nEngineId,string Name, string Url) {
            _nEngineId = nEngineId;
            _Name = Name;
            _Url = Url;
        }
        public ushort EngineId { get { return _nEngineId; } }
        public string Name { get { return _Name; } }
        public string Url { get { return _Url; } }
    }
}
