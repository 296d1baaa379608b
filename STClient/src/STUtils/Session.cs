/*
 * Session holds a session's name, numeric id and owner flag, and builds a search summary, search
 * data and contact collection that each receive this session. IsValid treats null or an id of zero
 * or less as invalid, and GetId maps null to 0. Permissions load on a thread pool thread, with at
 * most one load running at a time. The nested contact collection keeps a dictionary keyed by
 * contact id alongside its list, kept in step by the InsertItem, RemoveItem and ClearItems
 * overrides, and Load fills it from the service's user-to-session map.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Threading;
using System.Windows.Forms;
using STClient;

namespace STUtils {
	public sealed class Session {

		public readonly SearchSummary SearchSummary;
		public readonly SearchData SearchData;
		public readonly SessionContactsCollection Contacts;

		private string _sessionName;
		private Int32 _sessionId;
		private Boolean _fIsOwner;

		/// <summary>
		/// The three child objects are built before the name and id fields are assigned.
		/// </summary>
		public Session(string sessionName, Int32 sessionId) {
			Contacts = new SessionContactsCollection(this);
			SearchSummary = new SearchSummary(this);
			SearchData = new SearchData(this);
			_sessionName = sessionName;
			_sessionId = sessionId;
		}

		public Session(string sessionName, Int32 sessionId, Boolean fIsOwner)
			: this(sessionName, sessionId) {
			_fIsOwner = fIsOwner;
		}

		public string Name {
			get {
				return _sessionName;
			}
			set {
				_sessionName = value;
			}
		}

		public Int32 Id {
			get {
				return _sessionId;
			}
			set {
				_sessionId = value;
			}
		}

		public Boolean IsOwner {
			get {
				return _fIsOwner;
			}
			set {
				_fIsOwner = value;
			}
		}

		public string SessionQuery {
			get {
				return _curSessionQuery;
			}
			set {
				_curSessionQuery = value;
			}
		}

		/// <summary>
		/// Example: a session with id 0 or -1 gives false, and one with id 5 gives true.
		/// </summary>
		public static Boolean IsValid(Session session) {
			if (session == null) {
				return false;
			}
			return session._sessionId > 0;
		}

		public static Int32 GetId(Session session) {
			if (session == null) {
				return 0;
			} else {
				return session._sessionId;
			}
		}

		public readonly Permissions OwnerPermissions = new Permissions();
		public readonly Permissions ApplicantPermissions = new Permissions();

		private string _curSessionQuery;
		private object _loadPermissionsLock = new object();
		private bool _loadingPermissions = false;

		/// <summary>
		/// The flag, read and set under the lock, means a call made while a load is running returns
		/// without queuing another; the finally block clears it so a later call can load again.
		/// </summary>
		public void LoadPermissionsAsync(IUserInfo user) {
			lock (_loadPermissionsLock) {
				if (!_loadingPermissions) {
					_loadingPermissions = true;
					ThreadPool.QueueUserWorkItem(LoadPermissionsThread, user);
				}
			}
		}

		[STAThread]
		private void LoadPermissionsThread(object user) {
			// Any exception is swallowed; if the owner load throws, the applicant load is skipped
			// for that run.
			try {
				OwnerPermissions.LoadOwnerPermissions(this, (IUserInfo)user);
				ApplicantPermissions.LoadApplicantPermissions(this, (IUserInfo)user);
			} catch (Exception) {
			} finally {
				lock (_loadPermissionsLock) {
					_loadingPermissions = false;
				}
			}
		}

		public sealed class SessionContactsCollection : BindingList<SessionContact> {
			public IEnumerable<SessionContact> OnlineContacts {
				get {
					foreach (SessionContact sc in this) {
						if (sc.IsOnline) {
							yield return sc;
						}
					}
				}
			}

			private Dictionary<Int32, SessionContact> _contactInfosInSession = new Dictionary<Int32, SessionContact>();
			private Session _session;
			private Boolean _contactListReady;

			internal SessionContactsCollection(Session session) {
				_session = session;
			}

			/// <summary>
			/// Rejects null items, items bound to another session, and items with no contact. The
			/// dictionary entry for a contact id is overwritten, so a second item with the same id
			/// replaces the lookup entry while both stay in the list.
			/// </summary>
			protected override void InsertItem(Int32 index, SessionContact item) {
				if (item == null || !ReferenceEquals(item.Session, _session) || item.Contact == null) {
					throw new ArgumentException();
				}
				_contactInfosInSession[item.Contact.Id] = item;
				base.InsertItem(index, item);
			}

			protected override void ClearItems() {
				base.ClearItems();
				_contactInfosInSession.Clear();
			}

			/// <summary>
			/// The id dictionary is checked first; base.Contains is only the fallback.
			/// </summary>
			public Boolean Contains(SessionContact item) {
				if (_contactInfosInSession.ContainsKey(item.Contact.Id)) {
					return true;
				}

				return base.Contains(item);
			}

			protected override void RemoveItem(Int32 index) {
				// The item is read before removal so its contact id can still be dropped from the
				// dictionary.
				SessionContact item = this[index];
				base.RemoveItem(index);
				if (item != null) {
					_contactInfosInSession.Remove(item.Contact.Id);
				}
			}

			public Boolean IsReady {
				get { return _contactListReady; }
			}

			public SessionContact FindById(Int32 contactId) {
				SessionContact sc;
				_contactInfosInSession.TryGetValue(contactId, out sc);
				return sc;
			}

			/// <summary>
			/// Compares without regard to case and returns the first match, or null when none is
			/// found.
			/// </summary>
			public SessionContact FindByEmailAlias(String emailAlias) {
				foreach (KeyValuePair<Int32, SessionContact> pair in _contactInfosInSession) {
					SessionContact sc = pair.Value;
					if (String.Compare(emailAlias, sc.Contact.EmailAddress, true) == 0) {
						return sc;
					}
				}
				return null;
			}

			public Boolean TryGetSessionContact(Int32 contactId, out SessionContact sessionContact) {
				return _contactInfosInSession.TryGetValue(contactId, out sessionContact);
			}

			/// <summary>
			/// Does nothing for an invalid session, leaving IsReady false. Otherwise it waits for
			/// the global contacts, makes sure the current user is in both the global list and this
			/// collection, then adds each mapped user that is missing and updates its last-update
			/// time and login state.
			/// </summary>
			public void Load() {
				if (Session.IsValid(_session)) {
					System.Data.DataSet ds = Globals.g_oSTService.ST_GetUserSearchSessionMap(Globals.g_oSTLogin.STUserInfo.Id, _session.Id);

					// Make sure the contact list is loaded...
					Globals.g_Contacts.WaitUntilReady();

					// make sure we have at least ourselfs in the contact list
					if (!Globals.g_Contacts.Contains(Globals.g_oSTLogin.STUserInfo.EmailAddress)) {
						Globals.g_Contacts.Add(Globals.g_oSTLogin.STUserInfo);
					}

					SessionContact sc;

					// let's make sure we are currently in the contact list, otherwise add ourselves
					sc = FindById(Globals.g_oSTLogin.STUserInfo.Id);
					if (sc == null) {
						sc = new SessionContact(_session, Globals.g_oSTLogin.STUserInfo);
						Add(sc);
					}

					if (ds != null) {
						foreach (DataRow row in ds.Tables[0].Rows) {
							Int32 userId = Convert.ToInt32(row[0]);
							String emailAlias = Convert.ToString(row[1]);
							DateTime lastUpdate = Convert.ToDateTime(row[2]);
							Boolean isLoggedIn = Convert.ToBoolean(row[3]);

							// find the contact in the list
							sc = FindById(userId);
							if (sc == null) {
								// contact is not in our contact info collection yet, so fetch it
								IUserInfo userInfo = Globals.g_Contacts.FindOrCreateContact(emailAlias, userId);
								sc = new SessionContact(_session, userInfo);
								Add(sc);
							}
							// update info
							sc.LastUpdate = lastUpdate;
							sc.IsLoggedIn = isLoggedIn;
						}
					}
					// Also reached when the dataset is null, so IsReady can be true with only the
					// current user listed.
					_contactListReady = true;
				}
			}
		}
	}
}
