/*
 * Tracks one contact's membership in a session: presence, and the search queries the contact has
 * run there. LoadSearchQueries fetches queries from the service above the last seen query id, puts
 * each at the front of SearchQueries, and raises NewSearchQuery with IsNew false during the first
 * load. PeekUrl asks the service for the page this contact is viewing, on behalf of the logged-in
 * user.
 */
using System;
using System.ComponentModel;
using System.Data;
using STClient;

namespace STUtils
{
    #region Events
    
    public class SearchQueryEventArgs : EventArgs
    {
        public readonly SearchQueryInfo SearchQuery;
        public readonly bool IsNew;

        internal SearchQueryEventArgs(SearchQueryInfo searchQuery, bool isNew)
        {
            SearchQuery = searchQuery;
            IsNew = isNew;
        }
    }
    #endregion

    public sealed class SessionContact
    {
        public readonly Session Session;
        public readonly IUserInfo Contact;
        /// <summary>
        /// IsOnline compares this time with the clock, so it has to be refreshed at least once a
        /// minute for the contact to stay online.
        /// </summary>
        public DateTime LastUpdate = DateTime.MinValue;
        public bool IsLoggedIn;
        #region Private member variables

        private BindingList<SearchQueryInfo> _listSearchQueryInfo = new BindingList<SearchQueryInfo>();
        private bool _isLoaded;
        /// <summary>
        /// The highest query id loaded so far, passed to the service by ref so that the value the
        /// service returns is kept for the next call.
        /// </summary>
        private int _nMaxQueryId;
        #endregion

        #region Public Events

        public event EventHandler<SearchQueryEventArgs> NewSearchQuery;
        #endregion

        #region Constructors

        public SessionContact(Session session, IUserInfo contact)
        {
            Session = session;
            Contact = contact;
        }

        #endregion

        #region public methods
        /// <summary>
        /// Two instances are equal when they hold the same contact and the same session; for any
        /// other object type the base comparison is used.
        /// </summary>
        public override bool Equals(object obj)
        {
            SessionContact objContact = obj as SessionContact;

            if (objContact != null)
            {
                return objContact.Contact == this.Contact && objContact.Session == Session;
            }
            else
                return base.Equals(obj);
        }
        #endregion

        #region Public methods

        public bool IsOnline
        {
            get
            {
                // The local user always counts as online. Anyone else counts as online only when
                // logged in and updated within the last minute.
                if (!Globals.g_Contacts.IsSelf(Contact))
                {
                    if (IsLoggedIn)
                        return LastUpdate > DateTime.Now.AddMinutes(-1);
                    else
                        return false;
                }
                else
                    return true;
            }
        }
        public BindingList<SearchQueryInfo> SearchQueries
        {
            get { return _listSearchQueryInfo; }
        }

        public void LoadSearchQueries()
        {
            DataSet ds = Globals.g_oSTService.ST_GetUserQueriesForSessionEx(Contact.Id, Session.Id, ref this._nMaxQueryId);
            if (ds != null)
            {                
                SearchQueryInfo searchQuery;
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    searchQuery = new SearchQueryInfo(
                        Convert.ToInt32(dr[0]), Convert.ToInt32(dr[1]), Convert.ToUInt16(dr[2]),
                        Convert.ToUInt16(dr[3]), Convert.ToString(dr[4]), Convert.ToInt32(dr[6]),
                        Convert.ToInt32(dr[8]), Convert.ToInt32(dr[7]));

                    // Each row is inserted at index 0, so the list ends in the reverse of the
                    // order in which the rows arrived.
                    _listSearchQueryInfo.Insert(0, searchQuery);
                    

                    if (this.NewSearchQuery != null)
                    {
                        // IsNew is false for queries from the first load and true for later ones.
                        NewSearchQuery(this, new SearchQueryEventArgs(searchQuery, _isLoaded));
                    }                    
                }
                ds = null;
            }
            _isLoaded = true;
        }

        public string PeekUrl(out bool hasPermission)
        {
            string savedUrl = null;
            hasPermission = false;

            // With an invalid session or no contact the service is not called, and the result is
            // null with hasPermission false.
            if (Session.IsValid(Session) && Contact != null)
            {
                savedUrl = Globals.g_oSTService.ST_PeekUrl(Session.Id, Contact.Id,Globals.g_oSTLogin.STUserInfo.Id, out hasPermission);
            }

            return savedUrl;
        }

        #endregion
    }
}
