/*
 * Showing the bar attaches it to the global active client, subscribing to that client's
 * SessionChanged and then to ListChanged on both search lists of the client's session. Each change
 * is marshalled with InvokeAsync to this control's thread, where both combos are rebuilt. While
 * they are rebuilt the _filling flag makes the selection handlers return, so a refill never opens
 * a page by itself. A real choice builds a URL, from the user's own split query or from the search
 * engine's base URL, and hands it to Navigate. UnRegister detaches the client, which unhooks every
 * handler and empties the combos.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Web;
using System.Windows.Forms;
using STClient;
using STUtils;

namespace STAuxClient {
	/// <summary>
	/// Horizontal bar below the page that lists the active client's session's split and
	/// multi-engine searches; choosing one opens its result in the browser. The sidebar shows it
	/// while in a session.
	/// </summary>
	[Guid("176FC6D8-3912-4577-B5F2-9A83B5BAA7CB"), GalvoTor.DORROVIKExplorerBarAttribute("Searches", GalvoTor.ExplorerBarStyle.Horizontal, HelpText = "The session's split and multi-engine searches")]
	public class STAuxClientControl : GalvoTor.DORROVIKExplorerBar {
		private Label _splitLabel = new Label();
		private ComboBox _splitCombo = new ComboBox();
		private Label _meLabel = new Label();
		private ComboBox _meCombo = new ComboBox();

		/// <summary>
		/// The client and session whose events are currently hooked; they are kept so the same
		/// handlers can later be removed from exactly these objects.
		/// </summary>
		private ISTClient _client;
		private Session _session;
		/// <summary>
		/// True only inside FillLists; both selection handlers check it because clearing and
		/// reselecting items raises SelectedIndexChanged.
		/// </summary>
		private bool _filling;

		/// <summary>
		/// DisplayMember "Query" makes each combo show the Query property of the STSearchData items
		/// Fill adds.
		/// </summary>
		public STAuxClientControl()
			: base() {
			SuspendLayout();
			_splitLabel.AutoSize = true;
			_splitLabel.Location = new Point(8, 8);
			_splitLabel.Text = "Split searches:";
			_splitCombo.DropDownStyle = ComboBoxStyle.DropDownList;
			_splitCombo.DisplayMember = "Query";
			_splitCombo.Location = new Point(110, 4);
			_splitCombo.Size = new Size(260, 21);
			_splitCombo.SelectedIndexChanged += new EventHandler(_splitCombo_SelectedIndexChanged);
			_meLabel.AutoSize = true;
			_meLabel.Location = new Point(390, 8);
			_meLabel.Text = "Multi-engine searches:";
			_meCombo.DropDownStyle = ComboBoxStyle.DropDownList;
			_meCombo.DisplayMember = "Query";
			_meCombo.Location = new Point(540, 4);
			_meCombo.Size = new Size(260, 21);
			_meCombo.SelectedIndexChanged += new EventHandler(_meCombo_SelectedIndexChanged);
			Controls.Add(_splitLabel);
			Controls.Add(_splitCombo);
			Controls.Add(_meLabel);
			Controls.Add(_meCombo);
			BackColor = Color.WhiteSmoke;
			Size = new Size(820, 30);
			Title = Globals.kAppName;
			ResumeLayout(false);
		}

		/// <summary>
		/// Attaching happens only on show; hiding leaves the subscriptions in place until the next
		/// show or UnRegister.
		/// </summary>
		public override void ShowDW(bool fShow) {
			base.ShowDW(fShow);
			if (fShow) {
				AttachClient(Globals.g_oActiveClient);
			}
		}

		/// <summary>
		/// Detaching first removes the handlers from the client and session and clears both combos
		/// before the base class tears the bar down.
		/// </summary>
		public override void UnRegister() {
			AttachClient(null);
			base.UnRegister();
		}

		private void AttachClient(ISTClient client) {
			// Handlers are moved only when the client actually changes, so repeated ShowDW calls
			// with the same client never subscribe twice; a new delegate built from the same
			// method still unsubscribes because delegates compare by target and method.
			if (_client != client) {
				if (_client != null) {
					_client.SessionChanged -= new EventHandler(Client_SessionChanged);
				}
				_client = client;
				if (_client != null) {
					_client.SessionChanged += new EventHandler(Client_SessionChanged);
				}
			}
			// Runs even when the client is unchanged, so the bar always picks up the client's
			// current session.
			AttachSession(_client == null ? null : _client.Session);
		}

		/// <summary>
		/// SessionChanged can arrive on another thread, so the reattach is queued onto this
		/// control's thread.
		/// </summary>
		void Client_SessionChanged(object sender, EventArgs e) {
			InvokeAsync(delegate {
				AttachSession(_client == null ? null : _client.Session);
			});
		}

		private void AttachSession(Session session) {
			// Unhooking before hooking means a call with the same session removes and re-adds the
			// handler, which leaves exactly one subscription.
			if (_session != null) {
				_session.SearchData.ListSTSSData.ListChanged -= new ListChangedEventHandler(SearchData_ListChanged);
				_session.SearchData.ListSTMESData.ListChanged -= new ListChangedEventHandler(SearchData_ListChanged);
			}
			_session = session;
			if (_session != null) {
				_session.SearchData.ListSTSSData.ListChanged += new ListChangedEventHandler(SearchData_ListChanged);
				_session.SearchData.ListSTMESData.ListChanged += new ListChangedEventHandler(SearchData_ListChanged);
			}
			// With a null session both combos end up empty.
			FillLists();
		}

		// The lists grow on the sidebar's update thread, so the combos are refilled on this one.
		void SearchData_ListChanged(object sender, ListChangedEventArgs e) {
			InvokeAsync(FillLists);
		}

		private void FillLists() {
			_filling = true;
			try {
				Fill(_splitCombo, _session == null ? null : _session.SearchData.ListSTSSData);
				Fill(_meCombo, _session == null ? null : _session.SearchData.ListSTMESData);
			} finally {
				_filling = false;
			}
		}

		/// <summary>
		/// Keeps the selection; the first entry is the list's "Choose ..." prompt.
		/// </summary>
		private static void Fill(ComboBox combo, BindingList<STSearchData> list) {
			// The index is read before the clear, because Items.Clear resets it to -1.
			int selected = combo.SelectedIndex;
			combo.BeginUpdate();
			combo.Items.Clear();
			if (list != null) {
				// Items are added from a copy, so the loop walks a snapshot rather than the live
				// list that the update thread appends to.
				foreach (STSearchData sd in new List<STSearchData>(list)) {
					combo.Items.Add(sd);
				}
			}
			if (combo.Items.Count > 0) {
				// The old index is kept if it still fits and otherwise falls back to the first
				// entry: with 3 selected and the list now 2 long, index 0 is chosen. An empty list
				// is left with no selection.
				combo.SelectedIndex = selected >= 0 && selected < combo.Items.Count ? selected : 0;
			}
			combo.EndUpdate();
		}

		void _splitCombo_SelectedIndexChanged(object sender, EventArgs e) {
			STSearchData sd = _splitCombo.SelectedItem as STSearchData;
			// Entries with QueryId 0 open nothing, and neither does any selection made by
			// FillLists itself.
			if (_filling || _session == null || sd == null || sd.QueryId == 0) {
				return;
			}
			// The user's own copy of the split query carries the user's rank and the skip count.
			SessionContact self = _session.Contacts.FindById(Globals.g_oSTLogin.STUserInfo.Id);
			// If the user is not among the session's contacts or holds no query with this QueryId,
			// the choice does nothing.
			if (self != null) {
				foreach (SearchQueryInfo sqi in self.SearchQueries) {
					if (sqi.QueryId == sd.QueryId) {
						OpenUrl(_session.SearchData.FetchSplitSearchResultPage(sqi, Globals.g_oSTLogin.STUserInfo));
						break;
					}
				}
			}
		}

		void _meCombo_SelectedIndexChanged(object sender, EventArgs e) {
			STSearchData sd = _meCombo.SelectedItem as STSearchData;
			if (_filling || _session == null || sd == null || sd.QueryId == 0) {
				return;
			}
			// An unknown engine id yields null and nothing is opened.
			SearchEngineInfo engine = Globals.GetSearchEngine(sd.SeacrhEngineId);
			if (engine != null) {
				// The query is URL-encoded before being appended to the engine's URL, so "red car"
				// is added as "red+car".
				OpenUrl(engine.Url + HttpUtility.UrlEncode(sd.Query));
			}
		}

		/// <summary>
		/// Null or empty URLs are ignored; the flag is set before Navigate so it is already in
		/// place when the navigation begins.
		/// </summary>
		private void OpenUrl(string url) {
			if (!string.IsNullOrEmpty(url)) {
				// Marks the navigation as the program's own, so it is not read as a typed query.
				Globals.g_fFormEventTriggered = true;
				Navigate(url);
			}
		}
	}
}
