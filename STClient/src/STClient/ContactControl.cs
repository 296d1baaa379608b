using System;
using System.Windows.Forms;
using System.Drawing;

using STUtils;
using STClient.Properties;

namespace STClient
{
	
	public partial class ContactControl : UserControl
	{

		// -----------------------------------------
		private const int c_iconSize = 24;
		/// <summary>
		/// Icons are scaled to 24x24 once per process and shared by every ContactControl, so these
		/// images must never be disposed by one instance.
		/// </summary>
		private static readonly Image c_peekButtonImage = Resources.Peek.ToBitmap().GetThumbnailImage(c_iconSize, c_iconSize, null, IntPtr.Zero);
		private static readonly Image c_followButtonImageOn = Resources.Follow.ToBitmap().GetThumbnailImage(c_iconSize, c_iconSize, null, IntPtr.Zero);
		private static readonly Image c_followButtonImageOff = Resources.Cancel_Follow.ToBitmap().GetThumbnailImage(c_iconSize, c_iconSize, null, IntPtr.Zero);
		// -----------------------------------------

		private bool _listLoading = false;// true while the list is being loaded

		private object _refreshLock = new object();// used to guard _refreshing
		private UserClient _userclient;
		private bool _refreshing = false;// indicates that a refresh operation is in process

		//indicates follow button is turned on or off
		bool follow = false;

		public ContactControl() 
		{
			InitializeComponent();
			this._peekButton.Image = c_peekButtonImage;
			// Starts in the not-following state; SetFollowUI swaps this for the cancel image while
			// following.
			this._followButton.Image = c_followButtonImageOn;
		}

		private System.Windows.Forms.ListViewItem SelectedItem 
		{
			get 
			{
				return this._queriesListView.SelectedItems.Count > 0 ? this._queriesListView.SelectedItems[0] : null;
			}
		}

		private SearchQueryInfo SelectedQuery 
		{
			get 
			{
				System.Windows.Forms.ListViewItem item = SelectedItem;
				// Every list item's Tag is expected to be a SearchQueryInfo; any other Tag type
				// makes this cast throw.
				return item == null ? null : (SearchQueryInfo)item.Tag;
			}
		}

		public UserClient UserClient
		{
			get
			{
				return this._userclient;
			}
			set
			{
				// Handlers are detached from the old contact before the field changes, because
				// after assignment User and SessionContact resolve through the new value.
				if (this.User != null) 
				{
					this.User.Updated -= new EventHandler(User_Updated);
					SessionContact.NewSearchQuery -= new EventHandler<SearchQueryEventArgs>(SessionContact_NewSearchQuery);
				}

				this._userclient = value;

				if (this.User != null) 
				{
					this.User.Updated += new EventHandler(User_Updated);
					SessionContact.NewSearchQuery += new EventHandler<SearchQueryEventArgs>(SessionContact_NewSearchQuery);
				}

				// refresh the queries list
				if (SessionContact != null) 
				{
					try 
					{
						// Set while the list is rebuilt so ItemActivate ignores activations raised
						// during the reload.
						_listLoading = true;

						// the searchQueries list could have changed
						System.ComponentModel.BindingList<SearchQueryInfo> bl = SessionContact.SearchQueries;
						// make sure that we are getting updates if the the list is edited
						bl.RaiseListChangedEvents = true;
						AddSearchQueryListItems(bl);

					} 
					finally 
					{
						_listLoading = false;
					}
				} 
				else 
				{
					this._queriesListView.Items.Clear();
				}

				// Runs after the list is rebuilt; RefreshQueries then loads searches in the
				// background and new ones arrive through NewSearchQuery.
				RefreshUserInfo();
				RefreshQueries();
				RefreshPermissions();
			}
		}


		private void AddSearchQueryListItems (System.Collections.Generic.IEnumerable<SearchQueryInfo> list) 
		{
			this._queriesListView.BeginUpdate();
			this._queriesListView.Items.Clear();
			foreach (SearchQueryInfo qi in list) 
			{
				// Bulk loads keep list order and are never highlighted; only live queries use
				// highlight and insert-at-top.
				AddSearchQueryListItems(qi, false, false);
			}
			this._queriesListView.EndUpdate();
		}

		private void AddSearchQueryListItems(SearchQueryInfo nSearchQueryInfo, bool highlight, bool ins) 
		{

			// SearchTypeId is one-based while the image list is zero-based, so type 1 maps to
			// image 0 (Magnifier), 2 to Split and 3 to Multi.
			System.Windows.Forms.ListViewItem item = new System.Windows.Forms.ListViewItem(nSearchQueryInfo.SearchQuery, nSearchQueryInfo.SearchTypeId - 1);

			//if follow is on change color of the conacts queries.
			if ((!Globals.g_Contacts.IsSelf(nSearchQueryInfo.OwnerId)) && Globals.g_Contacts.IsSelf(this.User))
				if (highlight == true)
					item.BackColor = System.Drawing.Color.Orange;
			item.Tag = nSearchQueryInfo;

			//add the search to the list
			if (ins)
				this._queriesListView.Items.Insert(0, item);//if it should be inserted insert it at the top
			else
				this._queriesListView.Items.Add(item);

		}

		//listens for new search queries
		private void SessionContact_NewSearchQuery(object sender, STUtils.SearchQueryEventArgs e) 
		{
			// The event can fire off the UI thread, so the item is added through Invoke.
			this.Invoke(
				new System.Windows.Forms.MethodInvoker(
				delegate() {
					AddSearchQueryListItems(e.SearchQuery, e.IsNew, true);
				}));
		}

		private void User_Updated(object sender, EventArgs e) 
		{
			RefreshUserInfo();
		}

		public IUserInfo User
		{
			get 
			{
				return SessionContact == null ? null : SessionContact.Contact;
			}
		}

		public Session Session
		{
			get 
			{
				return SessionContact == null ? null : SessionContact.Session;
			}
		}

		public SessionContact SessionContact 
		{
			get 
			{
				return this._userclient == null ? null : this._userclient.SessionContact;
			}
		}

		public STClientControl Client 
		{
			get 
			{
				return _userclient == null ? null : _userclient.Client;
			}
		}

		internal void RefreshPermissions() 
		{
			// Every change runs on the UI thread through the local Invoke wrapper, which swallows
			// exceptions, so a failure here leaves the buttons unchanged.
			this.Invoke(new MethodInvoker(delegate() 
			{
				// no Peek or Follow one self
				if (Globals.g_Contacts.IsSelf(this.User)) 
				{
					this._peekButton.Visible = false;
					this._followButton.Visible = false;

					this._peekButton.Enabled = false;
					this._followButton.Enabled = false;
				} 
				else 
				{
					this._peekButton.Visible = true;
					this._followButton.Visible = true;

					bool permission = false;
					if (this.User != null && Client != null) 
					{
						// Session is derived from the same SessionContact as User, so it is
						// non-null here whenever User is.
						permission = Session.ApplicantPermissions[this.User, PermissionType.GetUrl];
					}

					// The following look is shown only when permission exists and the client is
					// already following this same contact.
					SetFollowUI(permission && Client != null && this.User != null && Client.FollowUser != null && Client.FollowUser.Contact == User);

					this._peekButton.Enabled = permission && SessionContact != null && SessionContact.IsOnline;
					this._followButton.Enabled = permission && SessionContact != null && SessionContact.IsOnline;
				}
			}));
		}

		internal void RefreshQueries() 
		{
			// The lock with the _refreshing flag allows at most one background load at a time; a
			// call made during a load is dropped rather than queued.
			lock (this._refreshLock) 
			{
				if (!this._refreshing) 
				{
					this._refreshing = true;
					// start a thread to get the searches from the service
					System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(RefreshQueriesThread));
				}
			}
		}

		[STAThread]
		private void RefreshQueriesThread(object state) 
		{
			try 
			{
				if (SessionContact != null) 
				{
					// Runs on a pool thread; any exception is swallowed and the finally clears the
					// flag so later refreshes can start.
					SessionContact.LoadSearchQueries();
				}
			} 
			catch (Exception) 
			{
			} 
			finally 
			{
				lock (this._refreshLock) 
				{
					_refreshing = false;
				}
			}
		}

		internal void Invoke(MethodInvoker method) 
		{
			try 
			{
				// Mono answers InvokeRequired from the control's own handle, which a contact on the
				// hidden tab does not have yet: its window answers for it.
				Control owner = FindForm() ?? (Control)this;
				// Control.Invoke is called through a Delegate cast so it is not resolved back to
				// this overload and recursing forever.
				if (owner.InvokeRequired)
					owner.Invoke((Delegate)method);
				else
					method();
			} 
			catch (Exception) 

			{ }
		}

		internal void RefreshUserInfo()
		{
			this.Invoke(new MethodInvoker(delegate()
			{
				if (this.User != null)
				{
					lock (this._pictureBox) 
					{
						this._pictureBox.Image = this.User.Thumbnail;
						this._nameLabel.Text = this.User.DisplayName;
					}
				} 
				else 
				{
					lock (this._pictureBox) 
					{
						this._pictureBox.Image = null;
						this._nameLabel.Text = null;
					}
				}
			}));
		}

		internal void SetFollowUI(bool follow)
		{
			this.follow = follow;
			this._followButton.Image = follow?c_followButtonImageOff:c_followButtonImageOn;
			// Overwrites the name label, so this should run on the UI thread. Without a User the
			// label stays as RefreshUserInfo left it.
			if (this.User != null)
				this._nameLabel.Text = this.User.DisplayName + (follow?" - ( Following )":"");
		}

		internal void UpdateLoginStatus()
		{
			this.Invoke(new MethodInvoker(delegate()
			{
				if (SessionContact != null && SessionContact.IsOnline)
				{
					this._headerPanel.BackColor = System.Drawing.Color.YellowGreen;
				}
				else
				{
					this._headerPanel.BackColor = System.Drawing.Color.LightGray;
				}

			}));
		}

		internal bool LoggedInUIShowing 
		{
			get 
			{
				// The header colour, set by UpdateLoginStatus, doubles as the record of the shown
				// online state.
				return this._headerPanel.BackColor == System.Drawing.Color.YellowGreen;
			}
		}

		private void _queriesListView_ItemActivate(object sender, EventArgs e)
		{

			if (!_listLoading && SelectedQuery != null)
			{
				//Turn text and tag to transparent
				SelectedItem.BackColor = Color.Transparent;
				if (User != null && Client != null && SelectedQuery != null)
				{
					Client.NavigateToQuery(User, SelectedQuery);
				}
			}
		}

		private void _followButton_Click(object sender, EventArgs e)
		{
			// follow the user
			if (User != null && Client != null)
			{
				if (follow == true)
				{
					//make sure to turn off the FollowUser
					SessionContact CurrentlyFollowed = Client.FollowUser;
					if ((CurrentlyFollowed != null) && (CurrentlyFollowed.Contact == User))
					{
						if (Client.FollowUser != null)
							Client.SetFollowUI(Client.FollowUser, false);
						//set FollowUser to null to remove LoggedIn and LoggedOut event for the peeked user
						Client.FollowUser = null;
					}
                    // Cleared even when the client follows someone else, so the button toggles
                    // back to follow.
                    follow = false;
					Globals.g_oSTService.ST_AddLogItemAsync(STUtils.STService.LogItemType.StopFollow, Globals.g_oSTLogin.STUserInfo.Id, User.Id, Session.Id, null);
				}
				else
				{
					// follow takes PeekUser's result, so a failed follow leaves the button in the
					// off state.
					follow = Client.PeekUser(SessionContact, true);
					Globals.g_oSTService.ST_AddLogItemAsync(STUtils.STService.LogItemType.StartFollow, Globals.g_oSTLogin.STUserInfo.Id, User.Id, Session.Id, null);
				}
			}
		}

		private void _peekButton_Click(object sender, EventArgs e)
		{
			// peek the user
			if (User != null && Client != null)
			{
				Client.PeekUser(SessionContact, false);
				Globals.g_oSTService.ST_AddLogItemAsync(STUtils.STService.LogItemType.Peek, Globals.g_oSTLogin.STUserInfo.Id, User.Id, Session.Id, null);
			}
		}

	}
}
