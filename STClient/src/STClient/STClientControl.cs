/*
 * Runs a browser sidebar that joins the signed-in user to a shared search session. It shows the
 * user's sessions, contacts, a clicked-url summary and a comment box, and turns typed or peeked
 * pages into navigations that are logged through Globals.g_oSTService. Several instances share
 * state through Globals, and the one held in Globals.g_oActiveClient runs the one-second
 * _formUpdateTimer. Each tick of that timer queues UpdateThread on the thread pool to poll login
 * status, permissions, contacts, queries, the summary and the session list. _thrdState watches the
 * active-client slot and suspends itself once another bar takes over;
 * Handle_Browser_WindowStateChanged resumes it when this bar is activated again. _localSession is
 * swapped only through ChangeLocalSession, so its event subscriptions move with it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
using System.Web;
using System.Windows.Forms;
using GalvoTor;
using STClient.Properties;
using STUtils;

namespace STClient {
	[Guid("54DD2F34-192B-4333-9C81-2E982FA567F5"), GalvoTor.DORROVIKExplorerBarAttribute("SearchTogether", GalvoTor.ExplorerBarStyle.Vertical, HelpText = "SearchTogether tool")]
	public partial class STClientControl : GalvoTor.DORROVIKExplorerBar, ISTClient {
#region Window Message Ids
		/// <summary>
		/// The two custom ids are offsets from WM_USER: 0x0400 + 102 = 0x0466 and 0x0400 + 103 =
		/// 0x0467.
		/// </summary>
		public const int WM_USER = 0x0400;
		public const int WM_STTabLostFocus = WM_USER + 102;
		public const int WM_STClientUnRegister = WM_USER + 103;
		public const int WM_CLOSE = 0x0010;
		public const int WM_QUIT = 0x0012;
		public const int WM_DESTROY = 0x0002;
		public const int WM_SHOWWINDOW = 0x0018;
#endregion Window Message Ids

		#region Private Vars
		/// <summary>
		/// Set just before PeekUser navigates. BeforeNavigate2 then keeps the follow, and
		/// DocumentComplete does not read the page as a typed query. DocumentComplete clears it
		/// again after a new URL completes.
		/// </summary>
		bool _fFollowEventTriggered = false;
		/// <summary>
		/// Session this bar displays. It can differ for a moment from
		/// Globals.g_oSTSession.ActiveSession, which every bar shares. Replace it only through
		/// ChangeLocalSession, so that the summary and permission handlers move to the new object.
		/// </summary>
		Session _localSession;
		/// <summary>
		/// Held while _localSession is swapped, while contact controls are rebuilt, and while
		/// UpdateThread refreshes the summary and search data, so those steps never see half a
		/// switch.
		/// </summary>
		Object _localSessionLock = new Object();
		/// <summary>
		/// Runs TabStatChanged. _formMiscThread starts it once; it suspends itself when the bar
		/// loses activity, and it is resumed on activation or at UnRegister.
		/// </summary>
		Thread _thrdState;
		/// <summary>
		/// Counts UpdateThread passes, about one per second. The remainders by 5, 10 and 100
		/// schedule the slower work, and the counter is set back to 0 when it reaches 5000.
		/// </summary>
		ushort _nUpdateCounter = 0;
		/// <summary>
		/// Engine of the last DoSearch(string). Together with SessionQuery it lets an identical
		/// repeat search be skipped.
		/// </summary>
		SearchEngineInfo _nPrevSearchEngine;
		/// <summary>
		/// Contact whose page this bar follows. PeekUser with follow=true sets it, UpdateThread
		/// re-peeks it every fifth pass, and any other navigation clears it.
		/// </summary>
		SessionContact _followUser = null;
		/// <summary>
		/// True for the length of DoSignIn. While it is set, Handle_Browser_WindowStateChanged does
		/// not sign the bar out in the middle of signing in.
		/// </summary>
		bool _signingIn = false;
		/// <summary>
		/// Whether contact controls have been built for the current session. It is reset only when
		/// the session id changes.
		/// </summary>
		bool _contactsUILoaded = false;
		/// <summary>
		/// Suppresses ddlExistingSessions_SelectedIndexChanged while the drop-down is rebound. It
		/// starts true so that binding during construction does not switch sessions.
		/// </summary>
		bool _ddlExistingSessionsLoading = true;
		bool _searchEnginesLoading = false;
		/// <summary>
		/// Guarded by _updateLock. It is true from the tick that queues UpdateThread until that
		/// pass ends, so a second pass is never queued on top of a running one.
		/// </summary>
		bool _updating = false;
		/// <summary>
		/// Other bars read this in the hand-off spin loop of Handle_Browser_WindowStateChanged.
		/// Only Activate and Deactivate write it.
		/// </summary>
		bool _active = false;
		/// <summary>
		/// Set under Globals.g_oThreadSafe by UnRegister. It ends the TabStatChanged loop and keeps
		/// a late _formMiscThread from registering the bar.
		/// </summary>
		bool _unregistered = false;
		/// <summary>
		/// Backing delegate for the SessionChanged event. ChangeLocalSession raises it only when
		/// the session id actually differs.
		/// </summary>
		EventHandler _sessionChanged;
		#endregion

		#region Constructor and Form Handlers

		/// <summary>
		/// The order matters. Controls must exist before FormLoad sets their images, and the timer
		/// is left disabled until activation or a session change starts it. Registration in
		/// Globals.g_oSTClients happens one second later on a pool thread, and RefreshUI runs a
		/// second time once the drop-down style is set.
		/// </summary>
		public STClientControl()
			: base() {
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			FormLoad();

			// Do a refreshUI to update our controls
			RefreshUI();

			// UnRegister removes this handler with a new delegate of the same target and method,
			// which delegate equality treats as the same handler.
			Globals.SearchEngineChanged += new EventHandler(Globals_SearchEngineChanged);
			_searchActionCombo.SelectedSearchEngine = Globals.SearchEngine;

			// Create a thread to update the tabState.
			_thrdState = new Thread(new ThreadStart(TabStatChanged));

			// Set up the status update timer
			_formUpdateTimer.Interval = 1000;
			// A 1000 ms interval gives roughly one UpdateThread pass per second. The counter
			// schedule in UpdateThread is counted in those passes.
			_formUpdateTimer.Enabled = false;

			// Delays registration and activation by one second, and then starts _thrdState.
			ThreadPool.QueueUserWorkItem(new WaitCallback(_formMiscThread));

			// DropDownList lets the user pick only existing sessions; free text cannot be typed.
			ddlExistingSessions.DropDownStyle = ComboBoxStyle.DropDownList;

			// Reading Handle here creates the window handle if it does not exist yet, so the key
			// is fixed from construction on.
			SetISTClientObject();

			RefreshUI();
		}

		/// <summary>
		/// Marshals RefreshUI onto the UI thread, since the event may be raised from any thread.
		/// </summary>
		void Globals_UserInformationChanged(object sender, EventArgs e) {
			InvokeAsync(new VoidDelagate(RefreshUI));
		}

		/// <summary>
		/// The global engine can change on another bar's thread. This copies it into this bar's
		/// combo on its own UI thread.
		/// </summary>
		void Globals_SearchEngineChanged(object sender, EventArgs e) {
			InvokeAsync(new VoidDelagate(delegate {
				_searchActionCombo.SelectedSearchEngine = Globals.SearchEngine;
			}));
		}

		/// <summary>
		/// Turning the GetUrl permission on requires confirmation, while turning it off does not.
		/// Either way the change goes to the service asynchronously and is mirrored at once in the
		/// local permission table and in the check mark. The item is enabled only InSession, so
		/// _localSession is set when this runs.
		/// </summary>
		private void allowPeekFollowToolStripMenuItem_Click(object sender, EventArgs e) {
			if (!allowPeekFollowToolStripMenuItem.Checked) {
				if (MessageBox.Show("Warning: enabling \"peek\" and \"follow\" will allow the other " +
					"members of this search session to view the current webpage that is active in your browser. " +
					"Continue?", "SearchTogether Permissions", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes) {
					Globals.g_oSTService.ST_SetPermissionAsync(_localSession.Id, Globals.g_oSTLogin.STUserInfo.Id, null, (Byte)PermissionType.GetUrl, true);
					_localSession.ApplicantPermissions[Globals.g_oSTLogin.STUserInfo, PermissionType.GetUrl] = true;
					allowPeekFollowToolStripMenuItem.Checked = true;
				}
			}
			else {
				Globals.g_oSTService.ST_SetPermissionAsync(_localSession.Id, Globals.g_oSTLogin.STUserInfo.Id, null, (Byte)PermissionType.GetUrl, false);
				_localSession.ApplicantPermissions[Globals.g_oSTLogin.STUserInfo, PermissionType.GetUrl] = false;
				allowPeekFollowToolStripMenuItem.Checked = false;
			}
		}

		/// <summary>
		/// Calls PeekUrl on the caller's thread, which is often UpdateThread, and then does all UI
		/// work synchronously through the private Invoke. Returns whether permission was granted.
		/// It also returns false for a null or invalid contact, since hasPermission then keeps its
		/// initial false.
		/// </summary>
		internal bool PeekUser(SessionContact sessionContact, bool follow) {
			bool hasPermission = false;
			string url = null;
			if (sessionContact != null && User.IsValid(sessionContact.Contact)) {
				url = sessionContact.PeekUrl(out hasPermission);
			}
			Invoke(delegate {
				if (sessionContact != null && User.IsValid(sessionContact.Contact)) {
					if (hasPermission) {
						if (follow) {
							// Switching the follow to another contact first clears the previous
							// contact's follow UI, so only one control shows following.
							if (_followUser != null && _followUser != sessionContact) {
								SetFollowUI(_followUser, false);
							}
							_followUser = sessionContact;
						}
						// Navigation happens only when the url differs from the current location.
						// The five-second follow poll therefore does not reload a page that is
						// already shown.
						if (!string.IsNullOrEmpty(url) && m_WebBrowser.LocationURL != url) {
							Globals.g_fFormEventTriggered = true;
							_fFollowEventTriggered = true;
							Navigate(url);
						}
					} else {
						// A refused peek also ends any follow. The next follow poll then no longer
						// runs, so the warning is not repeated.
						_followUser = null;
						MessageBox.Show(this, "You do not have permission peek or follow from the user.", "SearchTogether Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					}
				}
				// Reapplies the follow UI on every call, so the followed contact's control stays
				// marked after its controls are refreshed.
				if (_followUser != null) {
					SetFollowUI(_followUser, true);
				}
			});
			return hasPermission;
		}

		/// <summary>
		/// Looks up the contact's control by reference among flpSTContactData's children.
		/// </summary>
		internal void SetFollowUI(SessionContact sessionContact, bool follow) {
			GetContactControl(sessionContact).SetFollowUI(follow);
		}

		[STAThread]
		private void TabStatChanged() {
			while (!_unregistered) {
				// This polls ten times a second until UnRegister. When another client takes over,
				// it stops this client's timer and then suspends its own thread. It resumes from
				// the activation path in Handle_Browser_WindowStateChanged, or to end at UnRegister.
				if (Globals.g_oActiveClient != this) {
					_formUpdateTimer.Enabled = false;
					_formUpdateTimer.Stop();
					Deactivate();
					// Suspend on the running thread blocks right here. The loop goes on only after
					// Handle_Browser_WindowStateChanged or UnRegister calls Resume.
					_thrdState.Suspend();
				}
				Thread.Sleep(100);
			}
		}

		/// <summary>
		/// Saves the current selection, refills the combo from Globals.g_rgSearchEngines, and
		/// restores the selection, so a refresh keeps the user's engine.
		/// </summary>
		void RefreshSearchComboSearchEngines() {
			SearchEngineInfo eng = _searchActionCombo.SelectedSearchEngine;

			// Refilling selects the first engine, then this box's own one: neither is a choice
			// that the other windows should follow.
			_searchEnginesLoading = true;
			_searchActionCombo.ClearSearchEngines();
			foreach (SearchEngineInfo sei in Globals.g_rgSearchEngines) {
				_searchActionCombo.AddSearchEngine(sei);
			}

			_searchActionCombo.SelectedSearchEngine = eng;
			_searchEnginesLoading = false;
		}

		/// <summary>
		/// Scales each icon to a 16x16 thumbnail to fit the 28x24 buttons. It shows the shared
		/// login's photo and blanks the designer's placeholder nickname until UpdateUserInfo fills
		/// it.
		/// </summary>
		private void FormLoad() {
			btnThumbsUp.Image = ((Icon)Globals.g_ResMgr.GetObject("ThumbsU")).ToBitmap().GetThumbnailImage(16, 16, null, IntPtr.Zero);
			btnThumbsDown.Image = ((Icon)Globals.g_ResMgr.GetObject("ThumbsD")).ToBitmap().GetThumbnailImage(16, 16, null, IntPtr.Zero);
			btnComment.Image = ((Icon)Globals.g_ResMgr.GetObject("Recommend")).ToBitmap().GetThumbnailImage(16, 16, null, IntPtr.Zero);

			pbUserPhoto.SizeMode = PictureBoxSizeMode.StretchImage;
			pbUserPhoto.Image = Globals.g_oSTLogin.STUserInfo.Image;

			lblNickName.Text = "";
		}
		#endregion

		/// <summary>
		/// Comes from one global flag, so a sign-out in any bar counts as signed out here too.
		/// </summary>
		bool IsSignedIn {
			get {
				return !Globals.g_fSignedOut;
			}
		}

		/// <summary>
		/// Drives most enabling in RefreshUIVisibility. It needs both a sign-in and a valid local
		/// session.
		/// </summary>
		bool InSession {
			get {
				return IsSignedIn && Session.IsValid(_localSession);
			}
		}

		//
		// Browser event handlers here.
		//

		public override void Handle_Browser_BeforeNavigate2(object pDisp, ref object URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers, ref bool Cancel) {
			//
			// Fix the follow user's UI
			//
			if (!_fFollowEventTriggered && _followUser != null) {
				// Any navigation not started by PeekUser ends the follow. The contact's follow UI
				// is cleared only while a session still holds contact controls.
				if (Session.IsValid(_localSession)) {
					SetFollowUI(_followUser, false);
				}
				_followUser = null;
				_fFollowEventTriggered = false;
			}
			// The base handler always runs, whether or not a follow was dropped.
			base.Handle_Browser_BeforeNavigate2(pDisp, ref URL, ref Flags, ref TargetFrameName, ref PostData, ref Headers, ref Cancel);
		}


		/// <summary>
		/// SignalDeactivate has an empty body. Only _active changes here.
		/// </summary>
		private void Deactivate() {
			_active = false;
			SignalDeactivate();
		}

		/// <summary>
		/// SignalActivate has an empty body. Only _active changes here.
		/// </summary>
		private void Activate() {
			_active = true;
			SignalActivate();
		}

		private bool FTabStateVAlid() {
			return true;
		}

		/// <summary>
		/// When the windowed bit is clear, the bar stops polling and goes inactive. When it is set,
		/// visibility follows the registry value, a pending global sign-out is applied, and the bar
		/// takes over as the active client if it is not already polling.
		/// </summary>
		public override void Handle_Browser_WindowStateChanged(UInt32 dwWindowStateFlags, UInt32 dwValidFlagsMask) {
			//Show/Hide the vertical bar based on whether it is shown on the MSE Vert bar or not
			//MSE_WINDOWSTATE_WINDOWED = 1,
			//MSE_WINDOWSTATE_MAXIMIZED = 2,
			//MSE_WINDOWSTATE_MINIMIZED = 4

			if ((dwWindowStateFlags & 1) == 0) {
				StopUpdateTimer();
				Deactivate();
			} else if ((dwWindowStateFlags & 1) != 0) {
				// The LoadSTClient registry value decides whether the bar should show. ShowDW and
				// the sign-in menu write that value.
				if (!this.Visible && GetVisibilityRegistryKey()) {
					//Show the window
					this.ShowBrowser(Globals.kSTClientGuid, true);
				} else if (this.Visible && !GetVisibilityRegistryKey()) {
					//Hide the window
					this.ShowBrowser(Globals.kSTClientGuid, false);
				}

				// Claims the active slot only when this bar is idle and its user panel shows.
				// _thrdState on the other bars then sees the change.
				if (!_formUpdateTimer.Enabled && gbUserPanel.Visible) {
					Globals.g_oActiveClient = this;
				}

				// The spin below waits while this lock is held. UpdateThread on other bars takes
				// this lock, so those bars go inactive through their TabStatChanged loop, which
				// reads Globals.g_oActiveClient without locking.
				lock (Globals.g_oThreadSafe) {
					// Another bar signed out while this identity is still authenticated. Unless a
					// sign-in is in progress, this bar signs out too and returns before the base
					// handler runs.
					if (Globals.g_fSignedOut && Globals.g_oID != null && Globals.g_oID.IsAuthenticated && !_signingIn) {
						DoSignOut();
						return;
					}

					if (!_formUpdateTimer.Enabled) {
						if (gbUserPanel.Visible || !this.Visible) {
							//SearchTogether vertical bar is being shown
							//Now we need to do some operations to make sure that
							//all other vertical bars/windows sync fine
							Globals.g_oActiveClient = this;
							// The counter counts this bar plus every other bar whose _active is
							// false, and the loop ends once it equals the list count. Example:
							// with three bars where one other bar is still active, the count is 2
							// against 3, so the loop spins 256 iterations and counts again.
							STClientControl sc = null;
							int nOppositionCounter;
							while (true) {
								nOppositionCounter = 0;
								for (int nIt = 0; nIt < Globals.g_oSTClients.Count; nIt++) {
									if (Globals.g_oSTClients[nIt] == this) {
										++nOppositionCounter;
										continue;
									}
									sc = (STClientControl)Globals.g_oSTClients[nIt];
									if (!sc._active) {
										++nOppositionCounter;
										continue;
									}
								}

								if (nOppositionCounter == Globals.g_oSTClients.Count) {
									break;
								}

								Thread.SpinWait(256);
							}

							// Wakes the state thread that TabStatChanged suspended when this bar
							// last lost activity.
							if (_thrdState.ThreadState == System.Threading.ThreadState.Suspended) {
								_thrdState.Resume();
							}


							Activate();

							// Picks up an engine or session that another bar chose while this one
							// was inactive.
							_searchActionCombo.SelectedSearchEngine = Globals.SearchEngine;

							if (Globals.g_oSTSession.ActiveSession != _localSession) {
								ChangeActiveSession(Globals.g_oSTSession.ActiveSession);
							}
							RefreshUI();
							StartUpdateTimer();
						}
					}
				}
			}

			base.Handle_Browser_WindowStateChanged(dwWindowStateFlags, dwValidFlagsMask);
		}

		/// <summary>
		/// Whether the session "changed" is judged by id. A different object with the same id is
		/// rewired but counts as no change. UpdateSessionRelatedData runs every time, and the
		/// status update, log entry and SessionChanged event follow only on a real id change.
		/// </summary>
		private void ChangeLocalSession(Session newSession) {
			bool changed = false;
			lock (_localSessionLock) {
				changed = Session.GetId(_localSession) != Session.GetId(newSession);
				// Handlers move only when the reference differs. Unsubscribing first keeps an old
				// session from still adding summary items or permission updates here.
				if (_localSession != newSession) {
					if (_localSession != null) {
						_localSession.SearchSummary.NewClickedUrl -= SearchSummary_NewClickedUrl;
						_localSession.ApplicantPermissions.Changed -= new EventHandler<PermissionsEventArgs>(ApplicantPermissions_Changed);
						_localSession.OwnerPermissions.Changed -= new EventHandler<PermissionsEventArgs>(OwnerPermissions_Changed);
					}
					_localSession = newSession;
					if (_localSession != null) {
						_localSession.SearchSummary.NewClickedUrl += SearchSummary_NewClickedUrl;
						_localSession.ApplicantPermissions.Changed += new EventHandler<PermissionsEventArgs>(ApplicantPermissions_Changed);
						_localSession.OwnerPermissions.Changed += new EventHandler<PermissionsEventArgs>(OwnerPermissions_Changed);
					}
				}
				// Runs under the session lock, so the contact rebuild it may start sees the new
				// _localSession.
				UpdateSessionRelatedData(changed);
			}
			if (changed) {
				Globals.g_oSTService.ST_UpdateLoginStatusAsync(Session.GetId(_localSession), Globals.g_oSTLogin.STUserInfo.Id, true);
				Globals.g_oSTService.ST_AddLogItem(STUtils.STService.LogItemType.SessionChanged, Globals.g_oSTLogin.STUserInfo.Id, null, Session.GetId(_localSession), null);
				if (_sessionChanged != null) {
					_sessionChanged(this, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Reads the owner-level GetUrl entry, keyed with a null user, into the Peek/Follow check
		/// mark on the UI thread.
		/// </summary>
		void OwnerPermissions_Changed(object sender, PermissionsEventArgs e) {
			InvokeAsync(delegate {
				allowPeekFollowToolStripMenuItem.Checked = _localSession.OwnerPermissions[null, PermissionType.GetUrl];
			});
		}

		/// <summary>
		/// Refreshes only the control of the user whose permission changed. If that user has no
		/// control yet, nothing is updated.
		/// </summary>
		void ApplicantPermissions_Changed(object sender, PermissionsEventArgs e) {
			InvokeAsync(delegate {
				if (e.User != null) {
					ContactControl cc = GetContactControl(_localSession.Contacts.FindById(e.User.Id));
					if (cc != null) {
						InvokeAsync(cc.RefreshPermissions);
					}
				}
			});
		}

		/// <summary>
		/// Summary items may arrive from UpdateThread's Refresh. Marshaling keeps _summaryList
		/// changes on the UI thread.
		/// </summary>
		void SearchSummary_NewClickedUrl(object sender, SearchSummaryEventArgs e) {
			InvokeAsync(delegate {
				AddSummaryItem(e.ClickedUrl, false);
			});
		}

		/// <summary>
		/// Called when a new window (tab) is about to be opened.
		/// </summary>
		/// <param name="ppDisp"></param>
		/// <param name="Cancel"></param>
		/// <param name="dwFlags"></param>
		/// <param name="bstrUrlContext"></param>
		/// <param name="bstrUrl"></param>
		/// <returns></returns>
		/// <remarks>
		/// URL: http://msdn.microsoft.com/workshop/browser/clientbuilding/interfaces/DWebBrowserEvents2/NewWindow3.asp
		/// </remarks>
		public override void Handle_Browser_NewWindow3(ref object ppDisp, ref bool Cancel, uint dwFlags, string bstrUrlContext, string bstrUrl) {
			// Stop updating while doing split searches (we don't want to break the reference to our webbrowser that Picker will use)
			if ((uint)NWMF.NWMF_FORCETAB == dwFlags) {
				// The timer stops only when dwFlags equals NWMF_FORCETAB exactly; a flags value
				// that has other bits set as well leaves it running.
				_formUpdateTimer.Stop();
			}

			base.Handle_Browser_NewWindow3(ref ppDisp, ref Cancel, dwFlags, bstrUrlContext, bstrUrl);
		}

		protected override void OnGotFocus(EventArgs e) {
			base.OnGotFocus(e);
		}

		protected override void OnLostFocus(EventArgs e) {
			base.OnLostFocus(e);
		}

		/// <summary>
		/// Acts only when this bar is active, in a session, and the browser reports
		/// READYSTATE_COMPLETE. Each URL is handled once, compared without regard to case against
		/// the last URL in Globals.g_prevUrl, which all bars share.
		/// </summary>
		public override void Handle_Browser_DocumentComplete(object pDisp, ref object URL) {
			base.Handle_Browser_DocumentComplete(pDisp, ref URL);

			//Ignore any events if the user does not have/or logged into an active session
			if (!_active || !Session.IsValid(_localSession)) {
				return;
			}

			string strURL = (String)URL;

			if (this.GetBrowserReadyState() == DOCREADYSTATE.READYSTATE_COMPLETE) {
				// NOTE: It's possible that this will get called multiple times for the same URL (after a 302 redirect, for instance)
				// In tht case, we only want to handle this event ONCE, else we'll confuse the session
				if (String.Compare(Globals.g_prevUrl, strURL, true) != 0) {
					Globals.g_prevUrl = strURL;

					SHDocVw.IWebBrowser2 objWebBrowser = pDisp as SHDocVw.IWebBrowser2;
					mshtml.IHTMLDocument2 objDocument = objWebBrowser.Document as mshtml.IHTMLDocument2;
					String strTitle = objDocument.title;
					Globals.g_prevTitle = strTitle;

					// Only navigations the user started are mined for a search query. Searches,
					// query clicks and peeks set one of the two flags first.
					if (!Globals.g_fFormEventTriggered && !_fFollowEventTriggered) {
						AddSearchQueryFromUrl(strURL);
					}

					// Always add HistoryItem for every document complete.  If the user manually
					// navigates, that's well and fine. If we messed it up and it was a peek, well,
					// it removes ambiguity
					if (User.IsValid(Globals.g_oSTLogin.STUserInfo)) {
						// Every newly completed URL is recorded as session history, whether or not
						// it came from a search.
						Globals.g_oSTService.ST_AddHistoryItemAsync(_localSession.Id, Globals.g_oSTLogin.STUserInfo.Id, (String)URL);
					}

					// Both flags are cleared only after a new URL completes. A repeated URL leaves
					// them set for the next page.
					Globals.g_fFormEventTriggered = false;
					_fFollowEventTriggered = false;
				}
			}
		}

		/// <summary>
		/// Recognises one of four search hosts by a substring of the URL and reads that engine's
		/// query field. Example: if the "q" field yields "red+shoes", UrlDecode gives "red shoes".
		/// That text then replaces the combo text and is logged, unless it matches the current text
		/// apart from case and surrounding spaces.
		/// </summary>
		private void AddSearchQueryFromUrl(string url) {
			string query = "";
			SearchEngineInfo sei = null;
			
			if (url.Contains("live.com/")) {			// Live
				query = Globals.ExtractUrlField("q", url);
				sei = Globals.GetSearchEngine("LIVE");
			} else if (url.Contains("google.com/")) {  // Google
				query = Globals.ExtractUrlField("q", url);
				sei = Globals.GetSearchEngine("GOOGLE");
			} else if (url.Contains("yahoo.com/")) {   // Yahoo
				query = Globals.ExtractUrlField("p", url);
				sei = Globals.GetSearchEngine("YAHOO");
			} else if (url.Contains("wikipedia.org/")) { // Wikipedia
				query = Globals.ExtractUrlField("search", url);
				sei = Globals.GetSearchEngine("WIKIPEDIA");
			}//else ignore

			// An unrecognised host or a missing field leaves query empty, so nothing is shown or
			// logged.
			if (query.Length > 0) {
				//replace + with ' ' - (This should only apply to the short .htm version of google)
				query.Replace('+', ' ');

				if (query.Length > 0) {
					query = HttpUtility.UrlDecode(query);
				}

				//Update the combo box only if the search is different
				if (String.Compare(query, _searchActionCombo.Text.Trim(), true) != 0) {
					_searchActionCombo.Text = query;
					// sei is set whenever query is non-empty, because only the four matched
					// branches assign a query.
					Globals.g_oSTService.ST_AddSearchQueryAsync((Byte)STSearchType.eStdSearch, sei.EngineId, _localSession.Id, Globals.g_oSTLogin.STUserInfo.Id, query);
				}
			}
		}

		//////////////////////////////////////////////////////////////////////                

		#region Unregister

		public override void UnRegister() {
			// Takes the bar out of polling and out of the shared client list before waiting on
			// _thrdState. The loop there can only end once _unregistered is set.
			base.UnRegister();

			Globals.CreateNoSTClientsFile(false);

			// Stop this thread
			StopUpdateTimer();
			Deactivate();

			// Remove this instance from the global client list
			lock (Globals.g_oThreadSafe) {
				// Setting _unregistered under the same lock that _formMiscThread uses means a bar
				// closed within its first second is never added to the list afterwards.
				Globals.g_oSTClients.Remove(this);
				_unregistered = true;
			}
			Globals.SearchEngineChanged -= new EventHandler(Globals_SearchEngineChanged);

			// The state thread ends at its next turn; one that has suspended itself is woken for it.
			while (_thrdState.IsAlive && !_thrdState.Join(100)) {
				// Tests the Suspended bit, because ThreadState is a flags value that can combine
				// it with others such as WaitSleepJoin.
				if ((_thrdState.ThreadState & System.Threading.ThreadState.Suspended) != 0) {
					_thrdState.Resume();
				}
			}

			// Signal all instances
			SignalClientUnRegistered();

			// Clear out the SearchTogether ChildBar
			this.ShowBrowser(Globals.kSTAuxClientGuid, false);
		}
		#endregion

		/// <summary>
		/// Order: user info, control enabling, then the session drop-down and the engine list.
		/// Binding the drop-down can fire its SelectedIndexChanged handler, which can reach
		/// RefreshUI again through ChangeLocalSession and UpdateSessionRelatedData.
		/// </summary>
		private void RefreshUI() {

			UpdateUserInfo();
			RefreshUIVisibility();
			RefreshDDLUserSessions();
			RefreshSearchComboSearchEngines();
		}

		private void RefreshUIVisibility() {
			_sessionPanel.Visible = InSession;

			allowPeekFollowToolStripMenuItem.Enabled = InSession;
			emailSummaryToolStripMenuItem.Enabled = InSession;
			// && stops before IsOwner when not InSession, so a null _localSession is never
			// dereferenced.
			addUsersToSessionToolStripMenuItem.Enabled = InSession && _localSession.IsOwner;
			_deleteSessionToolStripMenuItem.Enabled = InSession && _localSession.IsOwner;

			// The auxiliary bar shows only while this bar is visible and in a session.
			this.ShowBrowser(Globals.kSTAuxClientGuid, Visible && InSession);

			ddlExistingSessions.Enabled = IsSignedIn;
			_searchActionCombo.Enabled = IsSignedIn;
			actionToolStripMenuItem.Enabled = IsSignedIn;

			// The menu text doubles as state: signInOrOutMIConnect_Click compares it with "Sign
			// In" to choose the action.
			signInOrOutMIConnect.Text = IsSignedIn ? "Sign Out" : "Sign In";
		}

		/// <summary>
		/// Shows "nickname (Online)" or "nickname (Offline)" from the shared login. An empty
		/// nickname clears the label.
		/// </summary>
		public void UpdateUserInfo() {
			pbUserPhoto.Image = Globals.g_oSTLogin.STUserInfo.Image;

			if (string.IsNullOrEmpty(Globals.g_oSTLogin.STUserInfo.NickName)) {
				lblNickName.Text = null;
			} else {
				lblNickName.Text = string.Format("{0} ({1})",
					Globals.g_oSTLogin.STUserInfo.NickName,
					IsSignedIn ? "Online" : "Offline");
			}
		}

		/// <summary>
		/// Runs on the STA thread started in SignInOrOut, so the contact load does not block the
		/// UI.
		/// </summary>
		public void OnGetContactList() {
			Globals.g_Contacts.Load();
		}

		#region menuConnect

		private void signInOrOutMIConnect_Click(object sender, System.EventArgs e) {
			// Force visibility back on, so users always see STClient when they
			// log in. If the panel was necaently turned off and there is no way
			// to see it, the user would think there was a bug.
			UpdateVisibilityRegistryKey(true);

			// The exact text "Sign In" selects sign-in; any other text signs out.
			if (signInOrOutMIConnect.Text.CompareTo("Sign In") == 0) {
				DoSignIn();
			} else {
				DoSignOut();
			}
		}
		#endregion menuConnect

		#region menuProfile

		private void profileMIView_Click(object sender, System.EventArgs e) {
			FormUserProfile formUserProfile = new FormUserProfile();
			formUserProfile.ShowDialog();
			formUserProfile.Dispose();
		}

		/// <summary>
		/// The timer is stopped while the dialog is open and is not restarted here. A later session
		/// change, activation or selection starts it again.
		/// </summary>
		private void newSessMIAction_Click(object sender, System.EventArgs e) {
			//Stop updation of state during sessions
			StopUpdateTimer();

			NewSession frmNewSession = new NewSession(this);
			frmNewSession.ShowDialog(this);
			frmNewSession.Dispose();
		}
		#endregion menuProfile

		#region IThread
		/// <summary>
		/// These three signal hooks have empty bodies, so calling them has no effect.
		/// </summary>
		protected void SignalClientUnRegistered() {
		}

		protected void SignalDeactivate() {
		}

		protected void SignalActivate() {
		}
		#endregion

		/// <summary>
		/// Stores this bar in AppDomain data keyed by its window handle as a decimal string.
		/// Example: handle 0x1A2B gives key "6699", so code in the same AppDomain that knows the
		/// handle can fetch it with GetData.
		/// </summary>
		private void SetISTClientObject() {
			AppDomain.CurrentDomain.SetData(Handle.ToInt64().ToString(), this);
		}

		#region UI Updation & Refreshing

		/// <summary>
		/// Rebinds under the loading flag so the bind itself switches no session. It then selects
		/// the shared active session, or else the first session. With no sessions the index is -1,
		/// SelectedItem is null, and the global active session becomes null.
		/// </summary>
		public void RefreshDDLUserSessions() {
			_ddlExistingSessionsLoading = true;
			ddlExistingSessions.BeginUpdate();
			ddlExistingSessions.DisplayMember = "Name";
			ddlExistingSessions.DataSource = Globals.g_sessions;
			ddlExistingSessions.EndUpdate();
			_ddlExistingSessionsLoading = false;

			ddlExistingSessions.Visible = true;

			if (Session.IsValid(Globals.g_oSTSession.ActiveSession)) {
				ddlExistingSessions.SelectedItem = Globals.g_oSTSession.ActiveSession;
			} else {
				ddlExistingSessions.SelectedIndex = Globals.g_sessions.Count > 0 ? 0 : -1;
				Globals.g_oSTSession.ActiveSession = (Session)ddlExistingSessions.SelectedItem;
			}
		}

		public void ResetSessionRelatedData() {
			_followUser = null;
		}

		/// <summary>
		/// Always empties the summary; the next UpdateThread pass refills it through NewClickedUrl
		/// events. Contact controls and the peek check are reset only on an id change. Contacts are
		/// rebuilt once per session, and every call ends by restarting the timer.
		/// </summary>
		public void UpdateSessionRelatedData(bool fSessionChanged) {
			// Restore/Clear searches(and query files) as per the new/same session
			_summaryList.SuspendLayout();
			_summaryList.ClearItems();
			_summaryList.ResumeLayout();

			//Clear the contact data stuff
			if (fSessionChanged) {
				flpSTContactData.Controls.Clear();
				_contactsUILoaded = false;
				allowPeekFollowToolStripMenuItem.Checked = false;
			}

			if (Session.IsValid(_localSession)) {
				if (!_contactsUILoaded) {
					RefreshContactControls();
					_contactsUILoaded = true;
				}
				_localSession.LoadPermissionsAsync(Globals.g_oSTLogin.STUserInfo);
			}
			RefreshUI();
			StartUpdateTimer();
		}

		/// <summary>
		/// Hides Control.Invoke for MethodInvoker. It runs the delegate synchronously on the UI
		/// thread, or directly when already on it. Any exception from the delegate or from
		/// marshaling is discarded, so callers cannot tell whether it ran.
		/// </summary>
		private void Invoke(MethodInvoker method) {
			try {
				if (this.InvokeRequired) {
					base.Invoke(method);
				} else {
					method();
				}
			} catch (System.Exception) {
			}
		}

		/// <summary>
		/// Loads contacts on the calling thread and then builds controls on the UI thread. If
		/// _localSession was switched meanwhile, the loaded list is dropped. The user's own control
		/// is placed first, and existing controls are updated in place rather than added again.
		/// </summary>
		void RefreshContactControls() {
			Session session = _localSession;
			if (Session.IsValid(session)) {
				session.Contacts.Load();

				Invoke((MethodInvoker)delegate {
					lock (_localSessionLock) {
						if (_localSession == session) {
							SessionContact self = session.Contacts.FindById(Globals.g_oSTLogin.STUserInfo.Id);
							UpdateOrCreateContactControl(self);
							foreach (SessionContact sContact in session.Contacts) {
								if (sContact != self) {
									UpdateOrCreateContactControl(sContact);
								}
							}
						}

					}
				});
			}
		}

		void UpdateOrCreateContactControl(SessionContact nSessionContact) {
			ContactControl cc = FindOrCreateContactControl(nSessionContact);

			if (cc != null) {
				cc.UpdateLoginStatus();
				cc.RefreshUserInfo();
				cc.RefreshQueries();
			}
		}

		/// <summary>
		/// Creates a control only when no control holds this SessionContact reference, so repeated
		/// refreshes never duplicate a contact.
		/// </summary>
		ContactControl FindOrCreateContactControl(SessionContact sessionContact) {
			ContactControl cc = GetContactControl(sessionContact);

			if (cc == null) {
				cc = AddContactControl(sessionContact);
			}

			return cc;
		}

		/// <summary>
		/// Called when new sessions is created
		/// </summary>
		/// <param name="newSession"></param>
		public void OnNewSessionCreated(Session newSession) {
			ChangeActiveSession(newSession);
		}

		/// <summary>
		/// Called when the user changes the active session.
		/// </summary>
		/// <param name="session"></param>
		public void ChangeActiveSession(Session session) {
			ResetSessionRelatedData();
			Globals.g_oSTSession.ActiveSession = session;
			ddlExistingSessions.SelectedItem = session;
			ChangeLocalSession(session);
		}

		#region Private UI Controls access
		
		public Session LocalSession {
			get {
				return _localSession;
			}
		}

		internal SessionContact FollowUser {
			get {
				return _followUser;
			}
			set {
				_followUser = value;
			}
		}

		/// <summary>
		/// Matches by reference; a SessionContact object reloaded for the same user finds no
		/// control.
		/// </summary>
		ContactControl GetContactControl(SessionContact sessionContact) {
			foreach (ContactControl cc in flpSTContactData.Controls) {
				if (cc.SessionContact == sessionContact) {
					return cc;
				}
			}
			return null;
		}

		/// <summary>
		/// Enumerated lazily, so each enumeration reads flpSTContactData's controls at that moment
		/// and must happen on the UI thread.
		/// </summary>
		internal IEnumerable<SessionContact> OnlineContacts {
			get {
				foreach (ContactControl cc in flpSTContactData.Controls) {
					if (cc.LoggedInUIShowing) {
						yield return cc.SessionContact;
					}
				}
			}
		}

		/// <summary>
		/// Matches by user id, so it also finds a control whose SessionContact object was replaced.
		/// </summary>
		ContactControl GetContactControl(User user) {
			foreach (ContactControl cc in flpSTContactData.Controls) {
				if (cc.SessionContact.Contact.Id == user.Id) {
					return cc;
				}
			}
			return null;
		}

		/// <summary>
		/// Dynamically adds a ContactControl and registers its events.
		/// </summary>
		public ContactControl AddContactControl(SessionContact sessionContact) {
			ContactControl cc = new ContactControl();
			cc.Width = flpSTContactData.Width - SystemInformation.VerticalScrollBarWidth;
			cc.UserClient = new UserClient(sessionContact, this);
			flpSTContactData.Controls.Add(cc);
			return cc;
		}
		#endregion

		#endregion

		#region Session Related events and event handlers
		internal void NavigateToQuery(IUserInfo userInfo, SearchQueryInfo sqi) {
			NavigateToQuery(userInfo, sqi, false);
		}

		/// <summary>
		/// Split-search queries get their page from the session's search data. Other queries append
		/// the URL-encoded text to the engine's base URL, so "red shoes" becomes "red+shoes".
		/// g_fFormEventTriggered stops DocumentComplete from logging the page again as a typed
		/// query.
		/// </summary>
		internal void NavigateToQuery(IUserInfo userInfo, SearchQueryInfo sqi, bool inBackgroundTab) {
			//Stop the timer while we're navigating
			StopUpdateTimer();

			//Navigate to whatever link is selected
			if (sqi != null && Session.IsValid(_localSession)) {
				//Navigate to the query
				string url = null;
				if (sqi.SearchTypeId == (byte)STSearchType.eSplitSearch) { // Split Search
					url = _localSession.SearchData.FetchSplitSearchResultPage(sqi, userInfo);
				} else {
					// The query is appended to the engine's base URL as a query value.
					url = Globals.GetSearchEngine(sqi.SearchEngineId).Url + HttpUtility.UrlEncode(sqi.SearchQuery);
				}

				if (!string.IsNullOrEmpty(url)) {
					Globals.g_fFormEventTriggered = true;
					if (!inBackgroundTab) {
						Navigate(url);
					} else {
						NavigateInNewTab(url, true);
					}
					Globals.g_oSTService.ST_AddLogItemAsync(STUtils.STService.LogItemType.QueryItemClicked, Globals.g_oSTLogin.STUserInfo.Id, null, _localSession.Id, sqi.QueryId);
				}
			}

			StartUpdateTimer();
		}
		#endregion

		/// <summary>
		/// Only focus in the search combo counts as child focus.
		/// </summary>
		protected override bool FChildControlsInFocus() {
			if (_searchActionCombo.Focused || _searchActionCombo.ContainsFocus) {
				return true;
			}
			return false;
		}

		#region Action menu handling

		private void ddlSearchEngine_SelectedIndexChanged(object sender, EventArgs e) {
			Globals.SearchEngine = _searchActionCombo.SelectedSearchEngine;
		}

		/// <summary>
		/// Sends the online contacts' ids with the query. The service returns the page number and
		/// group through the ref arguments, and they pick this user's share of the results. The
		/// combo is cleared only when the call succeeds.
		/// </summary>
		private void DoSplitSearch() {
			SearchEngineInfo eng = _searchActionCombo.SelectedSearchEngine;
			if (Session.IsValid(_localSession) && eng != null) {
				string query = _searchActionCombo.Text.Trim();
				if (query.Length == 0) {
					return; // Empty search string, so bail early
				}
				_localSession.SessionQuery = query;

				int splitPageNum = 0;
				int splitGroup = 0;

				List<Int32> idList = new List<int>();
				foreach (SessionContact sc in _localSession.Contacts.OnlineContacts) {
					idList.Add(sc.Contact.Id);
				}

				bool fSuccess = Globals.g_oSTService.ST_AddSSearchQuery((Byte)STSearchType.eSplitSearch, eng.EngineId, _localSession.Id, Globals.g_oSTLogin.STUserInfo.Id, idList.ToArray(), query, ref splitPageNum, ref splitGroup);
				if (fSuccess) {
					_searchActionCombo.Text = "";

					string url;
					_localSession.SearchData.FetchSSearchResultPage(query, splitPageNum, splitGroup, out url);

					if (url != null) {		// Navigate to Split Search Page
						Navigate(url);
					}
				}
			} else {
				MessageBox.Show("You must join a Search Session first to do a Split Search.", "SearchTogether", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}

		/// <summary>
		/// The picker dialog builds the URL; the bar navigates only when the picker set one.
		/// </summary>
		private void DoMultiEngineSearch() {
			if (Session.IsValid(_localSession)) {
				string query = _searchActionCombo.Text.Trim();
				if (query.Length == 0) {
					return; // Empty search string, so bail early
				}
				_localSession.SessionQuery = query;

				MESearchPicker mesp = new MESearchPicker(this);
				mesp.ShowDialog(this);

				if (mesp.SearchUrl != null) {
					Navigate(mesp.SearchUrl);
				}
				mesp.Dispose();
			} else {
				MessageBox.Show("You must join a Search Session first to do a Multi-Engine Search.", "SearchTogether", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}

		private void DoSearch(string query) {
			SearchEngineInfo sei = _searchActionCombo.SelectedSearchEngine;
			if (Session.IsValid(_localSession) && sei != null) {
				// A search is skipped when both the query and the engine match the last one. The
				// first search, or a change to either, records them and navigates.
				if (_localSession.SessionQuery != query || _nPrevSearchEngine != sei) {
					_nPrevSearchEngine = sei;
					_localSession.SessionQuery = query;
					if (query.Length > 0) {
						Globals.g_oSTService.ST_AddSearchQueryAsync((Byte)STSearchType.eStdSearch, sei.EngineId, Globals.g_oSTSession.ActiveSession.Id, Globals.g_oSTLogin.STUserInfo.Id, query);
						Globals.g_fFormEventTriggered = true;
						Navigate(sei.Url + HttpUtility.UrlEncode(query));
					}
				}
			}
		}

		/// <summary>
		/// The timer is paused around the search and always restarted afterwards.
		/// </summary>
		private void DoStandardSearch(bool dontCare) {
			StopUpdateTimer();

			// If we don't care, or we're in a session, do standard search stuff
			if (dontCare || Session.IsValid(_localSession)) {
				string query = _searchActionCombo.Text.Trim();
				if (query.Length > 0) {
					DoSearch(query);
				}
			}

			StartUpdateTimer();
		}

		private void btnSearch_Click(object sender, System.EventArgs e) {
			DoSearch(true);
		}

		/// <summary>
		/// Needs a session. With no engine chosen, it takes the global engine, or else the first
		/// listed one, and stores it globally. The SearchEngineChanged handler then copies it into
		/// the combo. Any SearchType other than the three known values throws.
		/// </summary>
		private void DoSearch(bool dontCare) {
			// Require joined session for Split Search and Multi-Engine Search
			if (!Session.IsValid(_localSession)) {
				MessageBox.Show("You must create or join a search session before searching with SearchTogether.", "SearchTogether", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}

			// Set the combo selection after a switch to a new session
			SearchEngineInfo eng = _searchActionCombo.SelectedSearchEngine;
			if (eng == null) {
				eng = Globals.SearchEngine;
				if (eng == null && Globals.g_rgSearchEngines.Count > 0)
					eng = Globals.g_rgSearchEngines[0];
				Globals.SearchEngine = eng;
			}

			if (_searchActionCombo.SearchType == SearchType.Standard) {
				DoStandardSearch(dontCare);
			} else if (_searchActionCombo.SearchType == SearchType.Split) {
				DoSplitSearch();
			} else if (_searchActionCombo.SearchType == SearchType.MulitEngine) {
				DoMultiEngineSearch();
			} else {
				throw new ApplicationException("Invalid Search Style Selection");
			}
		}
		#endregion

		#region Global events and event handler

		/// <summary>
		/// A signed-out state stops polling, while a missing session just lets the timer keep
		/// ticking idly. Otherwise the pass is marked under _updateLock, the timer is stopped so no
		/// ticks pile up, and UpdateThread restarts the timer when it is done.
		/// </summary>
		private void _formUpdateTimer_Tick(object sender, EventArgs e) {
			if (Globals.g_fSignedOut) {
				lock (_updateLock) {
					StopUpdateTimer();
				}
				return;
			} else if (!Session.IsValid(_localSession)) {
				return;
			}

			lock (_updateLock) {
				if (!_updating) {
					SetUpdating(true);
					StopUpdateTimer();
					if (CheckIfActiveClient()) {
						SetUpdating(false);
						return;
					}
					ThreadPool.QueueUserWorkItem(new WaitCallback(UpdateThread));
				}
			}
		}

		Object _updateLock = new object();

		/// <summary>
		/// Schedule by counter: status, permissions and contacts when the counter is a multiple of
		/// 10; user infos when it is a multiple of 100; a peek when it is a multiple of 5. Queries,
		/// the summary and search data are refreshed on every pass. Sessions refresh after the
		/// increment, so counter 9 becomes 10 and UpdateSessions runs, while counter 0 runs the
		/// first blocks.
		/// </summary>
		[STAThread]
		private void UpdateThread(Object state) {
			try {
				try {
					lock (Globals.g_oThreadSafe) {
						//Activate if created latest or else deactivate
						if (Globals.g_oActiveClient != this) {
							_formUpdateTimer.Enabled = false;
							_formUpdateTimer.Stop();
							Deactivate();
							SetUpdating(false);
							return;
						}
					}

					Session nSession = _localSession;

					// Update login state only every 10 seconds
					if (Session.IsValid(nSession) && User.IsValid(Globals.g_oSTLogin.STUserInfo)) {
						if (_nUpdateCounter % 10 == 0) {
							Globals.g_oSTService.ST_UpdateLoginStatusAsync(nSession.Id, Globals.g_oSTLogin.STUserInfo.Id, true);
							nSession.LoadPermissionsAsync(Globals.g_oSTLogin.STUserInfo);
							RefreshContactControls();
						}


						// Update other SessionUsers only every 100 seconds
						if (_nUpdateCounter % 100 == 0) {
							UpdateInSessionUserInfos();

							// Reset after 5000 seconds
							if (_nUpdateCounter == 5000) {
								_nUpdateCounter = 0;
							}
						}
					}

					// If we're following someone check every 5 seconds for url changes
					if (_nUpdateCounter % 5 == 0 && _followUser != null) {
						PeekUser(_followUser, true);
					}

					// Increment the update counter
					_nUpdateCounter++;

					UpdateInSessionQueries();

					//Session summary
					lock (_localSessionLock) {
						// Passes true exactly when the summary list is empty, as it is right after
						// UpdateSessionRelatedData cleared it.
						_localSession.SearchSummary.Refresh(0 == _summaryList.Count);
						_localSession.SearchData.Refresh();
					}

					// Update my search sessions
					if (_nUpdateCounter % 10 == 0) {
						UpdateSessions();
					}

					//Reclaim unused memory
					GC.Collect();

					if (CheckIfActiveClient()) {
						SetUpdating(false);
						return;
					}
				} catch (Exception) {
				}
			} finally {
				SetUpdating(false);
				StartUpdateTimer();
			}
		}

		private void SetUpdating(bool isUpdating) {
			lock (_updateLock) {
				_updating = isUpdating;
			}
		}

		/// <summary>
		/// Counts sessions before refreshing and then adjusts the drop-down on the UI thread.
		/// Example: 3 sessions before and 4 after rebinds the list and reselects the local session
		/// under the loading flag, so no session switch fires. A shrink in count does not rebind
		/// here.
		/// </summary>
		private void UpdateSessions() {
			int nSessions = Globals.g_sessions.Count;
			Globals.g_sessions.Refresh();
			Invoke(delegate {
				// The drop-down is fully rebound only when it is empty while sessions exist. When
				// the count grew, the data source is reassigned and the local session, whose
				// selection Mono drops when the bound list grows, is selected again.
				if (nSessions > 0 && ddlExistingSessions.Items.Count == 0) {
					RefreshDDLUserSessions();
				} else if (nSessions < Globals.g_sessions.Count) {
					// The list of sessions was updated
					ddlExistingSessions.DataSource = Globals.g_sessions;
					_ddlExistingSessionsLoading = true;
					ddlExistingSessions.SelectedItem = _localSession;
					_ddlExistingSessionsLoading = false;
				}

				ddlExistingSessions.Update();
			});
		}

		/// <summary>
		/// Reads columns by position: id, email, logged-in flag, nickname and image bytes. Only
		/// contacts already in the local session are updated. An image of one byte or none keeps
		/// the existing picture.
		/// </summary>
		private void UpdateInSessionUserInfos() {
			Session nLocSession = _localSession;
			if (Session.IsValid(nLocSession) && Globals.g_oSTSession.ActiveSession.Contacts.IsReady && User.IsValid(Globals.g_oSTLogin.STUserInfo)) {
				System.Data.DataSet ds = Globals.g_oSTService.ST_GetSessionsUsersUpdate(nLocSession.Id, Globals.g_oSTLogin.STUserInfo.Id);
				if (ds != null) {
					foreach (System.Data.DataRow dr in ds.Tables[0].Rows) {
						int id = Convert.ToInt32(dr[0]);
						string emailAddr = Convert.ToString(dr[1]);
						bool isLoggedIn = Convert.ToBoolean(dr[2]);
						string nickname = Convert.ToString(dr[3]);
						byte[] imgBytes = ((byte[])dr[4]);
						//get the session contact by the user id
						SessionContact sessionContact = null;
						bool userExistsInSession = nLocSession.Contacts.TryGetSessionContact(id, out sessionContact);
						if (userExistsInSession && sessionContact != null) {
							sessionContact.Contact.EmailAddress = emailAddr;
							sessionContact.Contact.NickName = nickname;
							sessionContact.IsLoggedIn = isLoggedIn;
							if (imgBytes.Length > 1) {
								sessionContact.Contact.Image = Globals.GetImageFromBytes(imgBytes);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Waits for the global contact list first, then refreshes queries for each active-session
		/// contact that has a control, under the session lock.
		/// </summary>
		private void UpdateInSessionQueries() {
			if (Globals.g_Contacts.WaitUntilReady()) {
				ContactControl cc;
				lock (_localSessionLock) {
					foreach (SessionContact sessionContact in Globals.g_oSTSession.ActiveSession.Contacts) {
						if ((cc = GetContactControl(sessionContact)) != null) {
							cc.RefreshQueries();
						}
					}
				}
			}
		}

		/// <summary>
		/// Adds an item to the search summary.
		/// </summary>
		/// <param name="oCUrl"></param>
		/// <param name="show"></param>
		private void AddSummaryItem(ClickedUrl oCUrl, bool show) {
			STItem item = new STItem(oCUrl);
			_summaryList.AddItem(item);
		}

		/// <summary>
		/// Checks if the current client (form) is the active client or not.
		/// If not active, then it disables the timer and deactivates itself.
		/// </summary>
		private bool CheckIfActiveClient() {
			if (Globals.g_oActiveClient != this) {
				_formUpdateTimer.Enabled = false;
				_formUpdateTimer.Stop();
				Deactivate();
				return true;
			}
			return false;
		}
		#endregion

		/// <summary>
		/// Hiding the bar signs out, and that sign-out sets the global flag for every bar. Showing
		/// it refreshes the UI and reports the user as logged in to the current session; errors
		/// there are swallowed.
		/// </summary>
		private void STClient_VisibleChanged(object sender, EventArgs e) {
			if (!this.Visible) {
				DoSignOut();
				return;
			}

			Globals.CreateNoSTClientsFile(false);

			try {
				RefreshUI();

				if (Session.IsValid(_localSession)) {
					Globals.g_oSTService.ST_UpdateLoginStatusAsync(_localSession.Id, Globals.g_oSTLogin.STUserInfo.Id, true);
				}
			} catch (System.Exception) {
			}
		}

		protected override void OnHandleDestroyed(EventArgs e) {
			base.OnHandleDestroyed(e);
		}

		/// <summary>
		/// The result sets Globals.g_fSignedOut, so a failed sign-in leaves every bar signed out. A
		/// user id of 0 opens the profile dialog marked dirty before sessions are loaded.
		/// </summary>
		private bool SignInOrOut(bool fSignIn) {
			bool retVal = false;

			Globals.LogInOrOutOfLiveNetwork(fSignIn, this.Handle);
			if (User.IsValid(Globals.g_oSTLogin.STUserInfo)) {
				// Kick off a thread to get the user's contact list.
				Thread thrdGetContacts = new Thread(new ThreadStart(OnGetContactList));
				thrdGetContacts.SetApartmentState(ApartmentState.STA);
				thrdGetContacts.Start();

				// Display the ST tab
				if (fSignIn) {
					if (Globals.g_oSTLogin.STUserInfo.Id == 0) {
						FormUserProfile ofrmUserProfile = new FormUserProfile();
						ofrmUserProfile.SetDirty(true);
						ofrmUserProfile.ShowDialog();
						ofrmUserProfile.Dispose();

						// In the case the user sign-ups and enter the default search engine
						_searchActionCombo.SelectedSearchEngine = Globals.SearchEngine;
					}
					Globals.g_sessions.Refresh();
				}
				_tabSTWorkSpace.SelectedTab = tabPgUserContacts;
				retVal = true;
			}
			Globals.g_fSignedOut = !retVal;

			return retVal;
		}

		/// <summary>
		/// Marshals through InvokeAsync, so pool threads such as UpdateThread can restart the
		/// timer.
		/// </summary>
		public void StartUpdateTimer() {
			InvokeAsync(delegate {
				_formUpdateTimer.Start();
				_formUpdateTimer.Enabled = true;
			});
		}

		/// <summary>
		/// Marshals through InvokeAsync, so it can be called from any thread.
		/// </summary>
		public void StopUpdateTimer() {
			InvokeAsync(delegate {
				_formUpdateTimer.Stop();
				_formUpdateTimer.Enabled = false;
			});
		}
		/// <summary>
		/// An InitGlobals failure shows its own message and is rethrown, so the outer catch then
		/// adds the sign-in warning. The finally always clears _signingIn, restores the cursor and
		/// refreshes the UI.
		/// </summary>
		private void DoSignIn() {
			_signingIn = true;
			try {
				try {
					Cursor = Cursors.WaitCursor;

					// Initialize the global vars
					try {
						Globals.InitGlobals();
					} catch {
						MessageBox.Show("Error initializing application.", "SearchTogether", MessageBoxButtons.OK, MessageBoxIcon.Error);
						throw;
					}

					bool fSignedIn = SignInOrOut(true);
					if (fSignedIn) {
						Globals.g_oSTService.ST_AddLogItem(STUtils.STService.LogItemType.LoggedIn, Globals.g_oSTLogin.STUserInfo.Id, null, null, null);
						SignInMisc();
					}
				} catch (Exception) {
					MessageBox.Show("Unable to sign in. Please ensure that your username and password are correct and that a network connection is available.", "SearchTogether", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			} finally {
				_signingIn = false;
				Cursor = Cursors.Default;
				RefreshUI();
			}
		}

		/// <summary>
		/// The first bar to sign out sets the global flag, clears the shared active session and
		/// logs it. Later bars only drop their local session. The log call runs before
		/// STUserInfo.Clear so it still has the user's id.
		/// </summary>
		private void DoSignOut() {
			try {
				Cursor = Cursors.WaitCursor;

				// Clear Trustee cache, and eventually the browser cache
				GalraVia.Trustee.SetUserSecret(Globals.g_strSTToken, "");

				Globals.LogInOrOutOfLiveNetwork(false, this.Handle);

				if (!Globals.g_fSignedOut) {
					Globals.g_fSignedOut = true;
					ChangeActiveSession(null);
					Globals.g_oSTService.ST_AddLogItemAsync(STUtils.STService.LogItemType.LoggedOut, Globals.g_oSTLogin.STUserInfo.Id, null, null, null);
				} else {
					ChangeLocalSession(null);
				}

				StopUpdateTimer();

				Globals.CreateNoSTClientsFile(true);
				SignalClientUnRegistered();

				Globals.g_oSTLogin.STUserInfo.Clear();
				Globals.g_sessions.Clear();
				Globals.g_Contacts.Clear();
				Globals.g_oSTSession.ActiveSession = null;
				Globals.g_oSTSession.MaxSessionId = 0;

				_searchActionCombo.Text = null;
				ddlExistingSessions.DataSource = null;
			} finally {
				Cursor = Cursors.Default;
				RefreshUI();
			}
		}

		/// <summary>
		/// Binds the shared active session. If the combo has no engine, it uses the global engine,
		/// or else sets the global engine from the user's default, which SearchEngineChanged then
		/// copies into the combo.
		/// </summary>
		private void SignInMisc() {
			ChangeLocalSession(Globals.g_oSTSession.ActiveSession);

			if (!string.IsNullOrEmpty(Globals.g_oSTLogin.UserName)) {
				Globals.g_oSTLogin.STUserInfo.Updated += new EventHandler(STUserInfo_Updated);
				if (_searchActionCombo.SelectedSearchEngine == null) {
					if (Globals.SearchEngine == null) {
						Globals.SearchEngine = Globals.g_oSTLogin.STUserInfo.DefaultSearchEngine;
					} else {
						_searchActionCombo.SelectedSearchEngine = Globals.SearchEngine;
					}
				}
			}

			RefreshUI();
		}

		void STUserInfo_Updated(object sender, EventArgs e) {
			InvokeAsync(RefreshUI);
		}

		/// <summary>
		/// Used initially to put this form in "slave mode"
		/// </summary>
		/// <param name="o"></param>
		private void _formMiscThread(Object o) {
			Thread.Sleep(1000);

			lock (Globals.g_oThreadSafe) {
				// A sidebar closed within that second stays out of the list.
				if (_unregistered) {
					return;
				}
				Globals.g_oSTClients.Add(this);
				Globals.g_oActiveClient = this;
				Activate();
			}

			if (_thrdState.ThreadState == System.Threading.ThreadState.Unstarted) {
				_thrdState.Start();
			}
		}
		/// <summary>
		/// Only the owner of a valid session can open the dialog, and the timer stays stopped while
		/// it is open.
		/// </summary>
		private void updSessMIAction_Click(object sender, System.EventArgs e) {
			if (Session.IsValid(_localSession) && _localSession.IsOwner) {
				//Stop updation of state during sessions
				StopUpdateTimer();

				UpdateSession frmUpdateSession = new UpdateSession(this);
				frmUpdateSession.ShowDialog(this);
				frmUpdateSession.Dispose();
			}
		}

		/// <summary>
		/// Ignored while the list is being rebound, and DataRowView items are skipped. A selection
		/// other than the shared active session switches all session state; the same one only
		/// rebinds this bar's local session.
		/// </summary>
		private void ddlExistingSessions_SelectedIndexChanged(object sender, EventArgs e) {
			if (!_ddlExistingSessionsLoading) {
				//Stop updation of state during sessions
				StopUpdateTimer();

				if (ddlExistingSessions.SelectedItem != null && ddlExistingSessions.SelectedItem.GetType() != typeof(System.Data.DataRowView)) {
					Session selSession = (ddlExistingSessions.SelectedItem) as Session;
					if (selSession != Globals.g_oSTSession.ActiveSession) {
						ChangeActiveSession(selSession);
					} else {
						ChangeLocalSession(selSession);
					}
				}

				if (CheckIfActiveClient()) {
					return;
				}

				StartUpdateTimer();
			}
		}

		/// <summary>
		/// Refreshes contacts synchronously on the UI thread under a wait cursor, with polling
		/// paused.
		/// </summary>
		private void refreshContactsToolStripMenuItem_Click(object sender, EventArgs e) {
			// Get the newest contact list.
			StopUpdateTimer();

			Cursor = Cursors.WaitCursor;
			Globals.g_Contacts.Refresh();
			Cursor = Cursors.Default;

			StartUpdateTimer();
		}
		#region menuUseSearchTogether
		private void emailSummaryToolStripMenuItem_Click(object sender, EventArgs e) {
			if (Session.IsValid(_localSession)) {
				SendSummary frmSendSummary = new SendSummary();
				frmSendSummary.ShowDialog(this);
				frmSendSummary.Dispose();
			}
		}
		#endregion menuUseSearchTogether

		#region Summary events

		#region Event handlers

		/// <summary>
		/// Handles the users item selection on the history univiseral list.
		/// </summary>
		/// <remarks>
		/// Does not navigate to url objects which are directories.  This is a workaround for an MSE bug which
		/// incorrectly fails to navigate to these urls.  Recent searches are always directories, therefore this
		/// bug becomes visible with recent searches.
		/// </remarks>
		private void _summaryList_SelectedItemChanged(object sender, EventArgs e) {
			StopUpdateTimer();
			try {
				STItem item = _summaryList.SelectedItem;

				if (item != null && item.Url != null && !string.IsNullOrEmpty(item.Url.Url)) {
					Uri uriItem = new Uri(item.Url.Url);
					if (!uriItem.IsFile) {
						Navigate(item.Url.Url);
						Globals.g_oSTService.ST_AddLogItemAsync(STUtils.STService.LogItemType.SummaryItemClicked, Globals.g_oSTLogin.STUserInfo.Id, null, _localSession.Id, item.Url.UrlId);
					}
				}
			} catch (Exception) {
			}

			StartUpdateTimer();
		}
		#endregion
		#region Recommnder Toolbar events and event handlers
		/// <summary>
		/// Create and submit the recommendation url object
		/// </summary>
		/// <param name="commentType"></param>

		private void SubmitComment(RECOMMEND_TYPES commentType) {
			if (User.IsValid(Globals.g_oSTLogin.STUserInfo) && Session.IsValid(_localSession) && Document != null) {
				const string sUrlToAnnotate = "UNKNOWN";

				string strCurrentUrl = Document.url;
				string strTitle = Document.title;

				if (!string.IsNullOrEmpty(strCurrentUrl)) {
					byte[] urlHash = Globals.GetUrlHash(strCurrentUrl);
					byte[] titleHash = new byte[1];
					titleHash.Initialize();

					string comment = tbCommentOnUrl.Text.Trim();
					int commentId = 0;
					if (!string.IsNullOrEmpty(comment) || commentType != RECOMMEND_TYPES.rtNONE) {
						commentId = Globals.g_oSTService.ST_AddClickedUrl(Globals.g_oSTLogin.STUserInfo.Id, _localSession.Id, (byte)STUtils.STService.CUrlFlags.SentUsingAnnotator, (Int16)commentType, strCurrentUrl, strTitle, sUrlToAnnotate, comment, urlHash, titleHash);
					}

					if (commentId > 0 || string.IsNullOrEmpty(comment)) {
						tbCommentOnUrl.Text = "";
					}
				}
			}
		}

		internal string CommentText {
			get {
				return tbCommentOnUrl.Text;
			}
		}

		/// <summary>
		/// Returns null until a browser is attached, or when the document is not an IHTMLDocument2.
		/// </summary>
		internal mshtml.IHTMLDocument2 Document {
			get {
				if (m_WebBrowser == null) {
					return null;
				}

				return m_WebBrowser.Document as mshtml.IHTMLDocument2;
			}
		}

		private void btnThumbsUp_Click(object sender, EventArgs e) {
			SubmitComment(RECOMMEND_TYPES.rtTHUMBSUP);
		}

		private void btnThumbsDown_Click(object sender, EventArgs e) {
			SubmitComment(RECOMMEND_TYPES.rtTHUMBSDOWN);
		}

		/// <summary>
		/// KeyUp fires after the multiline box takes the Return key. Trim in SubmitComment removes
		/// the line break that the key adds at the end.
		/// </summary>
		private void tbCommentOnUrl_KeyUp(object sender, KeyEventArgs e) {
			if (e.KeyCode == Keys.Return) {
				SubmitComment(RECOMMEND_TYPES.rtNONE);
			}
		}

		private void btnComment_Click(object sender, EventArgs e) {
			SubmitComment(RECOMMEND_TYPES.rtNONE);
		}
		#endregion
		#endregion
		/// <summary>
		/// Skips the refill that RefreshSearchComboSearchEngines performs, so only a user's choice
		/// changes the global engine.
		/// </summary>
		private void _searchActionCombo_SelectedItemChanged(object sender, EventArgs e) {
			if (!_searchEnginesLoading)
				Globals.SearchEngine = _searchActionCombo.SelectedSearchEngine;
		}
		/// <summary>
		/// Keeps every contact control as wide as the panel minus a scroll bar, matching
		/// AddContactControl.
		/// </summary>
		private void flpSTContactData_Resize(object sender, System.EventArgs e) {
			//Resize the contact info control
			foreach (ContactControl cc in flpSTContactData.Controls) {
				cc.Width = flpSTContactData.Width - SystemInformation.VerticalScrollBarWidth;
			}
		}
		private void helpToolStripMenuItem_Click(object sender, EventArgs e) {
			this.Navigate(Globals.TutorialUrl);
		}

		private void viewPrivacyStatmentToolStripMenuItem_Click(object sender, EventArgs e) {
			PrivacyDialog dlg = new PrivacyDialog();
			dlg.ShowDialog();
			dlg.Dispose();
		}

		private void aboutToolStripMenuItem_Click(object sender, EventArgs e) {
			this.Navigate(Globals.HelpUrl);
		}

		/// <summary>
		/// Needs ownership and confirmation. It deletes only when the selected index is above 0,
		/// removes that entry from the shared list, and selects the first session.
		/// </summary>
		private void deleteSessionToolStripMenuItem_Click(object sender, EventArgs e) {
			if (Session.IsValid(_localSession) && _localSession.IsOwner && MessageBox.Show("Are you sure you want do delete the current search session?", "SearchTogether", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes) {
				int selectedSessionIndex = ddlExistingSessions.SelectedIndex;

				if (selectedSessionIndex > 0) {
					//Delete the session
					Globals.g_oSTService.ST_DeleteSession(_localSession.Id, Globals.g_oSTLogin.STUserInfo.Id);
					Globals.g_sessions.RemoveAt(selectedSessionIndex);
					ddlExistingSessions.SelectedIndex = 0;
				}
			}

		}

		#region ISTClient Members

		Session ISTClient.Session {
			get { return _localSession; }
		}

		/// <summary>
		/// Exposes _sessionChanged, which ChangeLocalSession raises on an id change.
		/// </summary>
		public event EventHandler SessionChanged {
			add { _sessionChanged += value; }
			remove { _sessionChanged -= value; }
		}

		#endregion

		public override void CloseDW(uint dwReserved) {
			base.CloseDW(dwReserved);
		}
	
		#region Visibility registry key

        /// <summary>
        /// Reads LoadSTClient under the current user's SearchTogether key. A missing key, a missing
        /// value or any error yields false.
        /// </summary>
        static bool GetVisibilityRegistryKey() {
			try {
				using (Microsoft.Win32.RegistryKey k = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\DORROVIK\SearchTogether", true)) {
					if (k != null) {
						return Convert.ToBoolean(k.GetValue("LoadSTClient", false));
					}
				}
			} catch (Exception) {
			}
			return false;
		}

		/// <summary>
		/// Writes nothing when the key does not exist, because OpenSubKey returns null and no key
		/// is created. Errors are swallowed.
		/// </summary>
		static void UpdateVisibilityRegistryKey(bool isVisible) {
			try {
				using (Microsoft.Win32.RegistryKey k = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\DORROVIK\SearchTogether", true)) {
					if (k != null) {
						k.SetValue("LoadSTClient", isVisible);
					}
				}
			} catch (Exception) {
			}
		}


		/// <summary>
		/// Records the shown state so that Handle_Browser_WindowStateChanged restores it later.
		/// </summary>
		public override void ShowDW(bool fShow) {
			UpdateVisibilityRegistryKey(fShow);
			base.ShowDW(fShow);	
		}
	#endregion
	}
}
