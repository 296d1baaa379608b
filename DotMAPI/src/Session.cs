using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace DotMAPI
{
	/// <summary>
	/// The Session object represents the session and encompasses a user's mailbox and address book.
	/// The object is the root parent of all MAPI objects, including tables and rows.
	/// </summary>
	/// <remarks>
	/// Typically you then call the LogOn method to get connected to the exchange server.
	///
	/// All MAPI objects should be disposed, explicitly (with ref.Dispose()) or else implicitly (when using the C# "using" statement). 
	///
	/// To cause all objects to be properly disposed, please call the final session.Dispose(). This can be explicit or implicit. 
	///
	/// For instance, you could use code that looks something like this:
	///			using (Session session = new Session()) 
	///			{
	///				session.LogOn();
	///				Folder inbox = session.GetInbox();
	///				foreach (Item item in inbox.Items)
	///				{
	///					FindOutlookItemType(item);
	///				}
	///			}
	///
	///	Or, you could do this:
	///
	///			Session session = new Session();
	///			try 
	///			{
	///				session.LogOn();
	///				Folder inbox = session.GetInbox();
	///				foreach (Item item in inbox.Items)
	///				{
	///					FindOutlookItemType(item);
	///				}
	///			}
	///			finally
	///			{
	///				session.Dispose();
	///			}
	///
	/// Note that CleanUpOnExit ensures that calling Session.Terminate() is always called on Application Exit. This helps ensure that all Exchange Outlook messaging resources
	/// are freed in cases when the application is exiting.
	/// </remarks>
	public class Session : IDisposable
	{
		/// <summary>
		/// This session's ApplicationExit handler, so Terminate runs at exit once for each session
		/// that was not disposed.
		/// </summary>
		protected CleanUpOnExit cleanupOnExit;
		
		/// <summary>
		/// Null until LogOn succeeds. Every folder, GetFolder and GetPropId shortcut below
		/// dereferences it, so calling them before LogOn throws NullReferenceException.
		/// </summary>
		protected Store				defaultStore;
		protected static string		installedPath;

		/// <value>
		/// the path where DotMAPI is installed
		/// </value>
		public static string InstalledPath
		{
			get { return installedPath; }
			set { installedPath = value; }
		}

		/// <value>
		/// the default store of this session
		/// </value>
		public Store DefaultStore
		{
			get { return defaultStore; }
		}

		/// <summary>
		/// session handle
		/// </summary>
		/// <remarks>
		/// There should probably be one session per application on each machine (rather than per user)
		/// </remarks>
		public IntPtr hSession;

		/// <summary>
		/// Creates a new MAPI session. 
		/// </summary>
		/// <remarks>
		/// The hSession session handle is immutable. To set it, you must call LogOn.
		/// To end the MAPI session, you must call the Logoff method.
		/// </remarks>
		public Session() : this(false, true)
		{
			//calculate the path where DotMAPI is installed
			string fullpath = typeof(Utils).Module.FullyQualifiedName;
			// A static field: each new Session made with the default constructor overwrites the
			// value for all sessions. It comes from the module that holds Utils.
			installedPath = System.IO.Path.GetDirectoryName(fullpath);
		}

		/// <summary>
		/// Creates a new MAPI session
		/// </summary>
		/// <param name="initMTA">Set us to True to use the multi-threaded model, False for the single-threaded model.</param>
		/// <param name="autoCleanupOnExit">Set to True if you want to automatically call Session.Terminate() on Application Exit</param>
		/// <remarks>
		/// The single-threaded model is easier for programming. </remarks>
		public Session(bool initMTA, bool autoCleanupOnExit)
		{
			// InitMAPI must succeed before any other FlatMAPI call. The default constructor chains
			// here, so initialisation happens before installedPath is computed.
			int hr = FlatMAPI.InitMAPI(initMTA);
			// HrCheck turns a failing HRESULT into an exception, so a constructor that returns
			// means MAPI was initialised.
			PropertyBag.HrCheck(hr, "Initializing MAPI");

			//CleanUp MAPI when the app terminates itself, notifying the garbage collector (if necessary) that it doesn't need to do take
			//care of it.
			if (autoCleanupOnExit) { cleanupOnExit = new CleanUpOnExit(); }
		}

		/// <value>
		/// a StoreCollection of available Stores for the currently loggedin user
		/// </value>
		public StoreCollection Stores
		{
			get { return GetStores();  }
		}

		/// <value>
		/// the Addresslists for the current session
		/// </value>
		public AddressListCollection AddressLists
		{
			get { return GetAddressLists(); }
		}

		/// <summary>
		/// Returns an addresslistCollection for this session 
		/// </summary>
		/// <returns>a collection of AddressList objects</returns>
		public AddressListCollection GetAddressLists()
		{
			return GetRootAddressList().AddressLists;
		}

		/// <summary>
		/// Returns a StoreCollection of Stores which the currently loggedin user is associated with.
		/// </summary>
		/// <returns>a list of store objects</returns>
		StoreCollection GetStores()
		{
			StoreCollection stores = null;
			IntPtr hStores         = IntPtr.Zero;

			// IntPtr.Zero as the filter means no restriction, so every store of the session is
			// returned.
			int hr = FlatMAPI.GetStores(hSession, IntPtr.Zero, out hStores);
			PropertyBag.HrCheck(hr, "Getting stores");

			stores = new StoreCollection(this, hStores);
			return stores;
		}

		/// <summary>
		/// Returns the Stores of the currently loggedin user that match the given filter.
		/// </summary>
		/// <param name="filter">the filter the stores must match</param>
		/// <returns>a filtered list of store objects</returns>
		public FilteredStoreCollection GetStores(Filter filter)
		{
			FilteredStoreCollection stores = null;
			IntPtr hStores	 = IntPtr.Zero;
			// The marshalled filter is passed to FilteredStoreCollection together with the handle,
			// so it stays allocated as long as the collection needs it.
			IntPtr lpNRES	 = filter.MarshalToNative(null);
			int	   hr		 = FlatMAPI.GetStores(hSession, lpNRES, out hStores);
			PropertyBag.HrCheck(hr, "Getting stores with filter");

			stores = new FilteredStoreCollection(this, hStores, lpNRES);
			return stores;
		}

		/// <summary>
		/// Creates a new MailItem which you can send to a given message recipient. It lives in the outbox folder
		/// </summary>
		/// <returns>the newly created MailItem</returns>
		public MailItem NewMailItem()
		{
			// The item is created in the outbox through its Items collection; the cast assumes
			// Add(ItemType.Mail) returns a MailItem.
			MailItem mail = (MailItem) GetOutbox().Items.Add(ItemType.Mail);
			// Points the sent copy at the default store's Sent folder, so the sent copy is kept
			// there.
			mail.SentMailEntryId = this.GetSent().EntryId;
			// "IPM.Note" is the standard MAPI message class for an ordinary mail message.
			mail.MsgClass = "IPM.Note";
			return mail;
		}

		/// <summary>
		/// LogOn either with the default profile, or the current user
		/// </summary>
		public void LogOn()
		{ 
			// Shows logon UI if needed and uses the default profile, which the overload resolves
			// from the registry.
			LogOn(IntPtr.Zero, null, null, LogOnFlags.UseUI | LogOnFlags.UseDefault);
		}

		
		/// <summary>
		/// Logs onto MAPI using the profile supplied in the profileName parameter (the UseDefault and GetDefaultStore flags are ignored)
		/// </summary>
		/// <param name="hwnd">the parent window handle for any dialog that may be shown</param>
		/// <param name="profileName">the character string name of the profile to use for this logon</param>
		/// <param name="password">the password for the profile</param>
		/// <param name="flags">an aggregate of bitwise flags that indicate the desires of the calling application or information service</param>
		public void LogOn(IntPtr hwnd, string profileName, string password, LogOnFlags flags)
		{
			// Resolves the default profile name from the registry itself and clears UseDefault, so
			// MAPI receives an explicit profile name. This only happens when no name was given.
			if (profileName == null && ((flags & LogOnFlags.UseDefault) != 0))
			{
				flags = flags & (~LogOnFlags.UseDefault);
				Microsoft.Win32.RegistryKey profileKey;
				// OpenSubKey returns null when the key does not exist, for example when no profile
				// has been created. The GetValue call below would then throw.
				profileKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows NT\CurrentVersion\Windows Messaging Subsystem\Profiles");
				profileName = (string) profileKey.GetValue("DefaultProfile");
				profileKey.Close();
			}

			//MAPILogonEx
			int hr = FlatMAPI.LogOn(hwnd, profileName, password, (uint) flags, out hSession);
			PropertyBag.HrCheck(hr, "Logging on to MAPI");

			//GetDefaultStore(to get the inbox)
			IntPtr defaultStoreHandle;

			// The default store is opened straight after logon, because inbox, outbox, sent and
			// deleted access and named-property lookups all go through it.
			hr = FlatMAPI.GetDefaultStore(hSession, out defaultStoreHandle);
			PropertyBag.HrCheck(hr, "Getting default store");

			defaultStore = new Store(this, defaultStoreHandle);

			// Must come after defaultStore is set, because BaseProps.Init reads
			// session.DefaultStore.hStore to resolve named property ids.
			AllProps.Init(this);
		}

		/// <summary>
		/// Destroys the current session with MAPI.
		/// </summary>
		public void LogOff()
		{
			// The zero check makes LogOff idempotent: a second call, or Dispose after an explicit
			// LogOff, does nothing. The handle is cleared only when the logoff call did not throw.
			if (hSession != IntPtr.Zero) 
			{
				int hr = FlatMAPI.LogOff(hSession);
				PropertyBag.HrCheck(hr, "Logging off MAPI");
				hSession = IntPtr.Zero;
			}
		}

		/// <summary>
		/// Disposes of this MAPI Session object
		/// </summary>
		public void Dispose()
		{
			// The order matters: the session is logged off while MAPI is still initialised, then
			// MAPI is terminated. Reversing the order would call LogOff on an uninitialised
			// subsystem.
			LogOff();
			// This session's initialisation is balanced here, so its exit handler must not
			// terminate again. Terminate has no guard, so disposing twice calls it twice.
			if (cleanupOnExit != null) { cleanupOnExit.Cancel(); cleanupOnExit = null; }
			Terminate();
		}

		/// <summary>
		/// Terminates MAPI. This function is to be called by a service provider's DLL, and will have no effect if called by a DLL for any process (applications or services) other than MAPI's own. 
		/// This function affects all MAPI applications, so care should be taken to always balance calls to this function with calls to MAPIInitialize within the service provider DLL.
		/// </summary>
		public static void Terminate()
		{
			// Static and not tied to any session, so it affects every Session in the process.
			int hr = FlatMAPI.Terminate();
			PropertyBag.HrCheck(hr, "Terminating MAPI");
		}

		/// <summary>
		/// Returns the server's Inbox folder which stores all the incoming Mail
		/// </summary>
		/// <returns>the folder</returns>
		public Folder GetInbox()
		{
			return defaultStore.GetInbox();
		}

		/// <summary>
		/// Returns the server's Outbox folder which stores all the outgoing Mail
		/// </summary>
		/// <returns>the folder</returns>
		public Folder GetOutbox()
		{
			return defaultStore.GetOutbox();
		}

		/// <summary>
		/// Returns the server's Sent Items folder where all the sent items of the current user are stored.
		/// </summary>
		/// <returns>the folder</returns>
		public Folder GetSent()
		{
			return defaultStore.GetSent();
		}

		/// <summary>
		/// Returns the server's Deleted Items folder in which all the deleted items of the current user are stored
		/// </summary>
		/// <returns>the folder</returns>
		public Folder GetDeleted()
		{
			return defaultStore.GetDeleted();
		}

		/// <summary>
		/// Gets the Top Level Folder (container) where most of the user's Outlook folders are located.
		/// </summary>
		/// <returns>the top level folder</returns>
		public Folder GetRoot()
		{
			return defaultStore.GetRoot();
		}

		/// <summary>
		/// displays the address dialog
		/// </summary>
		/// <param name="caption">the caption for the dialog</param>
		public void ShowAddressDialog(string caption)
		{
			int hr = FlatMAPI.ShowAddressDialog(hSession, caption);
			PropertyBag.HrCheck(hr, "Showing Address Dialog");
		}

		/// <summary>
		/// displays the address dialog, selects users, and builds a recipient list
		/// </summary>
		/// <returns>a recipient list</returns>
		/// <remarks>the built recipient list is returned.</remarks>
		public RecipientList SelectUsersFromDialog(string caption)
		{
			IntPtr hRecipList;
			int hr = FlatMAPI.SelectUsersFromDialog(hSession, caption, out hRecipList);
			PropertyBag.HrCheck(hr, "Selecting users from Dialog");

			return new RecipientList(this, hRecipList);
		}

		/// <summary>
		/// Opens the Store object corresponding to the entryid
		/// </summary>
		/// <param name="entryId">the id of the store to open</param>
		/// <returns>the store object</returns>
		public Store OpenStore(byte[] entryId)
		{
			IntPtr hStore;
			// entryId must not be null, since its Length is read before the native call.
			int hr = FlatMAPI.OpenStore(hSession, entryId, entryId.Length, out hStore);
			PropertyBag.HrCheck(hr, "Opening Store object using EntryId");
			
			return new Store(this, hStore);
		}

		/// <summary>
		/// Returns the store an opened object belongs to, reusing defaultStore where possible
		/// instead of opening the same store again.
		/// </summary>
		Store GetItemStore(IntPtr hItem)
		{
			Store store = null;
			object val;
			// A failed read leaves hr non-zero, and the first test then selects the default store.
			// This lets address book objects without a store entry id fall back to it.
			int hr = PropValReader.GetProperty(hItem, ItemProps.StoreEntryId, out val);
			byte[] propBytes = (byte[]) val;
			// Only when neither test holds is another store opened, and that adds a new Store
			// wrapper for each call.
			if (hr != NSMapi.S_OK || propBytes.SequenceEqual(defaultStore.EntryId))
			{
				store = this.defaultStore;
			}
			else
			{
				store = this.OpenStore(propBytes);
			}

			return store;
		}

		/// <summary>
		/// Opens the Item object corresponding to the entryid
		/// </summary>
		/// <param name="id">the id of the item to open (which will be a string)</param>
		/// <returns>the open item</returns>
		public Item OpenItem(string id)
		{
			// The string form is turned back into entry id bytes by Utils.GetBytesFromString and
			// must have been produced in the matching format.
			return OpenItem(Utils.GetBytesFromString(id));
		}

		/// <summary>
		/// Opens the Folder object corresponding to the entryid
		/// </summary>
		/// <param name="id">the id of the folder to open (which will be a string)</param>
		/// <returns>the open folder</returns>
		public Folder OpenFolder(string id)
		{
			return OpenFolder(Utils.GetBytesFromString(id));
		}

		/// <summary>
		/// Opens the Item object corresponding to the entryid
		/// </summary>
		/// <param name="entryId">the id of the item to open</param>
		/// <returns>the open item</returns>
		public Item OpenItem(byte[] entryId)
		{
			IntPtr hItem;
			int hr = FlatMAPI.OpenItem(hSession, entryId, entryId.Length, out hItem);
			PropertyBag.HrCheck(hr, "Opening Item object for EntryId");
			// The store is looked up after the item is opened, because the store entry id is read
			// from the opened item.
			Store itemStore = GetItemStore(hItem);

			// CreateItemWrapper chooses the concrete Item subclass for the opened handle.
			return Item.CreateItemWrapper(itemStore, hItem);
		}

		/// <summary>
		/// Opens the Folder object corresponding to the entryid
		/// </summary>
		/// <param name="entryId">the id of the folder to open</param>
		/// <returns>the open folder</returns>
		public Folder OpenFolder(byte[] entryId)
		{
			IntPtr hFolder;
			int hr = FlatMAPI.OpenFolder(hSession, entryId, entryId.Length, out hFolder);
			PropertyBag.HrCheck(hr, "Opening Folder object for EntryId");
			Store itemStore = GetItemStore(hFolder);
			return new Folder(itemStore, hFolder);
		}

		/// <summary>
		/// Returns the public folder store
		/// </summary>
		/// <returns>the public folder store</returns>
		public Store GetPublicFolderStore()
		{
			IntPtr hStore;
			int hr = FlatMAPI.GetPublicFolderStore(hSession, out hStore);
			PropertyBag.HrCheck(hr, "Getting public folder store");

			return new Store(this, hStore);
		}

		/// <summary>
		/// Returns the public folder
		/// </summary>
		/// <returns>the public folder root</returns>
		public Folder GetPublicFolderRoot()
		{
			Store store = this.GetPublicFolderStore();
			// Opens a new public folder Store on every call, with no caching.
			return store.RootFolder;
		}

		/// <summary>
		/// Gets the current user as a contact entry
		/// </summary>
		/// <returns>the contact entry</returns>
		public ContactEntry GetCurrentUser()
		{
			IntPtr hCurrentUser = IntPtr.Zero;
			int hr = FlatMAPI.GetCurrentUser(hSession, out hCurrentUser);
			PropertyBag.HrCheck(hr, "Getting current user");

			// The current user's handle has no store of its own in most cases, so the default
			// store is used.
			Store itemStore = GetItemStore(hCurrentUser);
			return new ContactEntry(itemStore, hCurrentUser);
		}


		/// <summary>
		/// Gets the addresslist to which all other addresslists belong
		/// </summary>
		/// <returns>the root addresslist</returns>
		public AddressList GetRootAddressList()
		{
			IntPtr hAddrList = IntPtr.Zero;
			int hr = FlatMAPI.GetRootAddressList(hSession, out hAddrList);
			PropertyBag.HrCheck(hr, "Getting RootAddressList");

			Store itemStore = GetItemStore(hAddrList);
			return new AddressList(itemStore, hAddrList);
		}

		/// <summary>
		/// Returns the Personal Address Book
		/// </summary>
		/// <returns>the PAB</returns>
		public AddressList GetPAB()
		{
			IntPtr hAddrBook;
			int hr = FlatMAPI.GetPAB(hSession, out hAddrBook);
			PropertyBag.HrCheck(hr, "Getting PAB");

			Store itemStore = GetItemStore(hAddrBook);
			return new AddressList(itemStore, hAddrBook);
		}

		/// <summary>
		/// Returns the GAL
		/// </summary>
		/// <returns>the Global Address List</returns>
		public AddressList GetDefaultAddressList()
		{
			IntPtr hAddr;
			int hr = FlatMAPI.GetDefaultAddressList(hSession, out hAddr);
			PropertyBag.HrCheck(hr, "calling GetDefaultAddressList");

			Store itemStore = GetItemStore(hAddr);
			return new AddressList(itemStore, hAddr);
		}

		/// <summary>
		/// When a contents table is opened, DotMAPI MAPITable members check for rows with bad EntryID properties.
		/// If the client application sets this option to true, rows with bad EntryID properties are skipped over.
		/// </summary>
		/// <param name="value">true to skip over rows</param>
		public void SetSkipOverBadEntryIdRowsOption(bool value)
		{
			// Affects the whole session handle, so it applies to every table opened through this
			// session afterwards.
			int hr = FlatMAPI.SetSkipOverBadEntryIdRowsOption(hSession, value);
			PropertyBag.HrCheck(hr, "SetSkipOverBadEntryIdRowsOption() call");
		}
		
		/// <summary>
		/// removes the need for store object (results in an additional performance hit)
		/// </summary>
		/// <param name="name">the name of the folder</param>
		/// <returns>the folder in the default store</returns>
		public Folder GetFolder(string name)
		{
			// Searches only the default store's top level; use the overload to include subfolders.
			return defaultStore.GetFolder(name, false);
		}

		public Folder GetFolder(string name, bool searchSubFolders)
		{
			return defaultStore.GetFolder(name, searchSubFolders);
		}
	
		/// <summary>
		/// Get a propId given the name
		/// </summary>
		/// <param name="guid">the guid of the name section</param>
		/// <param name="name">the name of the prop</param>
		/// <param name="propType">the propType of the named prop</param>
		/// <param name="createIfNeeded">whether to create the prop if it doesn't exist</param>
		/// <returns>the propId of hte named prop that's requested</returns>
		public uint GetPropId(Guid guid, string name, uint propType, bool createIfNeeded)
		{
			// Named ids are resolved against the default store. Ids are per store, so the result
			// may not hold for items in other stores.
			return defaultStore.GetPropId(guid, name, propType, createIfNeeded);
		}

		/// <summary>
		/// Get a propId given an ID
		/// </summary>
		/// <param name="guid">the guid of the name section</param>
		/// <param name="baseId">the base id of the prop</param>
		/// <param name="propType">the propType of the named prop</param>
		/// <param name="createIfNeeded">whether to create the prop if it doesn't exist</param>
		/// <returns>the propId of hte named prop that's requested</returns>
		public uint GetPropId(Guid guid, uint baseId, uint propType, bool createIfNeeded)
		{
			return defaultStore.GetPropId(guid, baseId, propType, createIfNeeded);
		}

	}

	/// <summary>
	/// Automatically cleans up DotMAPI when the application exits
	/// </summary>
	public class CleanUpOnExit
	{
		public CleanUpOnExit()
		{
			// Hooked to Windows Forms ApplicationExit, which is raised only when the application
			// exits through Application.Exit or the end of Application.Run. Console or service
			// hosts do not raise it.
			System.Windows.Forms.Application.ApplicationExit += new EventHandler( Application_ApplicationExit );
		}

		void Application_ApplicationExit(object sender, EventArgs e)
		{
			Debug.WriteLine("DotMAPI CleanUpOnExit() called during Application Exit");
			// Calls the static Terminate without logging off any session first.
			Session.Terminate();
			Debug.WriteLine("DotMAPI CleanUpOnExit() completed");
		}

		public void Cancel()
		{
			System.Windows.Forms.Application.ApplicationExit -= new EventHandler( Application_ApplicationExit );
		}

	}
}
