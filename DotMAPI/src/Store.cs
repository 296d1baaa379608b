using System;
using System.Runtime.InteropServices;

namespace DotMAPI
{
	/// <summary>
	/// A message Store.
	/// </summary>
	public class Store: PropertyBag, IDisposable {
		public IntPtr hStore;
		public Session session;

		/// <summary>
		/// Base gets no store; a Store is its own store, so this must be set before any property
		/// access.
		/// </summary>
		public Store(Session session, IntPtr hStore) : base(null, hStore) {
			store = this;
			this.session = session;
			this.hStore = hStore;
		}

        public void Dispose() {
            if (hStore != IntPtr.Zero) {
                int hr = FlatMAPI.ClosePropBag(hStore);
                HrCheck(hr, "Closing Store");
                hStore = IntPtr.Zero;
            }
        }

		/// <summary>
		/// Gets the store name.  (Read/Write)
		/// </summary>
		public string Name
		{
			get { return (string) GetProperty(StoreProps.Name); }
			set { SetProperty(StoreProps.Name, value); }
		}

		/// <summary>
		/// Gets the entry ID of the store.  (Read/Write)
		/// </summary>
		public byte[] EntryId
		{
			get { return (byte[]) GetProperty(StoreProps.EntryId);	}
			set { SetProperty(StoreProps.EntryId, value); }
		}

		/// <summary>
		/// Gets the message provider identifier.  (Read/Write)
		/// </summary>
		public byte[] ProviderId
		{
			get { return (byte[]) GetProperty(StoreProps.ProviderId);	}
			set { SetProperty(StoreProps.ProviderId, value);	}
		}

		/// <summary>
		/// Returns the Root Folder object.
		/// </summary>
		public Folder RootFolder
		{
			get { return (GetRoot()); }
		}

        /// <summary>
        /// Identifies if this store is the Default message store.
        /// </summary>
        public bool IsDefault {
            get { return (GetIsDefault()); }
        }

        /// <summary>
        /// Identifies if this is the Public Folders store.
        /// </summary>
        public bool IsPublicFolder {
            get { return (GetIsPublicFolder()); }
        }

        #region const Byte Arrays
        /// <summary>
        /// Provider identifier compared against ProviderId to detect the public-folders store.
        /// </summary>
        private static byte[] PublicFolderGuid = new byte[]{ 0x78, 0xB2, 0xFA, 0x70, 0xAF, 0xF7, 0x11, 0xCD, 0x9B, 0xC8, 0x00, 0xAA, 0x00, 0x2F, 0xC4, 0x5A };
        #endregion const Byte Arrays

        #region METHODS
        /// <summary>
        /// Gets the Inbox folder.
        /// </summary>
        /// <returns>The inbox folder object or NULL if inbox doesn't exist.</returns>
        public Folder GetInbox() {
            Folder folder = null;
            IntPtr hContents = new IntPtr();
            int hr = FlatMAPI.GetInboxFolder(hStore, out hContents);
            if (hr == 0) {
                folder = new Folder(this, hContents);
            }
            return folder;
        }

        private bool GetIsDefault() {
            // Uses the overridden Equals, so the comparison is by entry ID, not by reference.
            return this.Equals(session.DefaultStore);
        }

        private bool GetIsPublicFolder() {
            // ProviderId must not be null, or CompareByteArrays throws.
            return CompareByteArrays(ProviderId, PublicFolderGuid);
        }

        /// <summary>
        /// Compares the entry IDs of two stores to know if they are the same store.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj) {
            bool result = false;
            if (obj is Store) {
                Store store = (Store)obj;
                // Both stores must return an EntryId; a null array throws in CompareByteArrays.
                result = CompareByteArrays(EntryId, store.EntryId);
            }
            return result;
        }

        /// <summary>
        /// Byte-by-byte equality with a length check first; both arrays must be non-null.
        /// </summary>
        private bool CompareByteArrays(byte[] ba1, byte[] ba2) {
            bool result = ba1.Length == ba2.Length;
            if (result) {
                for (int i = 0; i < ba1.Length; i++) {
                    if (ba1[i] != ba2[i]) {
                        result = false;
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Equals compares by entry ID while this keeps reference hashing, so two equal Store
        /// objects can hash differently. Do not rely on Stores as dictionary keys without changing
        /// this.
        /// </summary>
        public override int GetHashCode() {
            return base.GetHashCode();
        }

        /// <summary>
        /// Gets the Outbox folder.
        /// </summary>
        /// <returns>The outbox folder object or NULL if outbox doesn't exist.</returns>
        public Folder GetOutbox() {
            Folder folder = null;
            IntPtr hContents = new IntPtr();
            int hr = FlatMAPI.GetOutboxFolder(hStore, out hContents);
            if (hr == 0) {
                folder = new Folder(this, hContents);
            }
            return folder;
        }

        /// <summary>
        /// Gets the Sent Items folder.
        /// </summary>
        /// <returns>The sent items folder object or NULL if sent items don't exist.</returns>
        public Folder GetSent() {
            Folder folder = null;
            IntPtr hContents = new IntPtr();
            int hr = FlatMAPI.GetSentFolder(hStore, out hContents);
            if (hr == 0) {
                folder = new Folder(this, hContents);
            }
            return folder;
        }

        /// <summary>
        /// Gets the Deleted Items folder.
        /// </summary>
        /// <returns>The deleted items folder object or NULL if deleted items don't exist.</returns>
        public Folder GetDeleted() {
            Folder folder = null;
            IntPtr hContents = new IntPtr();
            int hr = FlatMAPI.GetDeletedFolder(hStore, out hContents);
            if (hr == 0) {
                folder = new Folder(this, hContents);
            }
            return folder;
        }

        /// <summary>
        /// Gets the Root folder.
        /// </summary>
        /// <returns>The root folder object.</returns>
        public Folder GetRoot() {
            Folder folder = null;
            IntPtr hContents = new IntPtr();
            int hr = FlatMAPI.GetRootFolder(hStore, out hContents);
            HrCheck(hr, "Getting Root folder");
            folder = new Folder(this, hContents);
            return (folder);
        }

		/// <summary>
		/// Gets a folder by it's path.
		/// </summary>
		/// <param name="name">Path name of the folder.</param>
		/// <returns>A folder object.</returns>
		public Folder GetFolder(string name, bool searchSubFolders)
		{
			// name is split on '\' and each part is matched, case-insensitively, one level deeper
			// from the root. With searchSubFolders set, only the first part may be found at any
			// depth. The root and every folder matched on the way are disposed before return;
			// the returned folder, if any, is not.
			Folder getFolder = null;
			Folder root = GetRoot();
			if (root != null)
			{
				Folder folder = root;
				string[] names = name.Split('\\');
				foreach (string fname in names)
				{
					FolderCollection folders = folder.Folders;
					Folder parent = folder;
					folder = GetFolderCore(folders, fname, searchSubFolders);
					folders.Dispose();
					if (parent != root) parent.Dispose();
					if (folder == null)
					{
						break;
					}
					// Later parts must be direct children of the previous match.
					searchSubFolders = false;	// don't search subfolders past first level
				}
				if (folder != null)
				{
					getFolder = folder;
				}
				root.Dispose();
			}
			return (getFolder);
		}

		/// <summary>
		/// Gets a folder based on it's name and compares it against the<br></br>
		/// supplied string name.  If there is a match it will return it,<br></br>
		/// if not it will return NULL.
		/// </summary>
		/// <param name="folders">The folder collection to compare against.</param>
		/// <param name="name">Folder name to search for.</param>
		/// <returns>Returns a matching folder object, or NULL if not found.</returns>
        private Folder GetFolderCore(FolderCollection folders, string name, bool searchSubFolders) {
            // Breadth first: direct children are scanned before any descent. Non-matching folders
            // are disposed as they go; the match is returned undisposed for the caller.
            Folder matchingFolder = null;
            foreach (Folder folder in folders) {
                if (String.Compare(folder.Name, name, true) == 0) {
                    matchingFolder = folder;
                    break;
                } else {
                    folder.Dispose();                    
                }
            }
            if (matchingFolder == null && searchSubFolders) {
                // This enumerates again, which opens a fresh table from the parent, so folders
                // disposed in the first loop are not reused.
                foreach (Folder folder in folders) {
                    FolderCollection subfolders = folder.Folders;
                    matchingFolder = GetFolderCore(subfolders, name, true);
                    subfolders.Dispose();
                    folder.Dispose();
                    if (matchingFolder != null) {
                        break;
                    }
                }
            }
            return matchingFolder;
        }

		/// <summary>
		/// Gets a named property from the store based on it's GUID and Name.
		/// </summary>
		/// <param name="guid">The GUID of the named property.</param>
		/// <param name="name">The string name of the named property.</param>
		/// <param name="createIfNeeded">Create the named property if it doesn't exist.</param>
		/// <returns>The property ID of the named property.</returns>
		public uint GetPropId(Guid guid, string name, uint propType, bool createIfNeeded) {
			if (guid == Guid.Empty)
			{
				throw new MapiException ("Named property lookup is missing the GUID");
			}
            uint id;
			int hr = FlatMAPI.GetPropIdFromName(hStore, guid, name, createIfNeeded, out id);
            // 0 means not found, or not created when createIfNeeded is false. The type bits are
            // ORed in only for a real id, so callers can test for 0. hr is ignored; only id is
            // checked.
            if (id != 0) id |= propType;
            return id;
		}

		/// <summary>
		/// Gets a named property from the store based on it's GUID and base id.
		/// </summary>
		/// <param name="guid">The GUID of the named property.</param>
		/// <param name="baseId">The numeric id of the named property.</param>
		/// <param name="createIfNeeded">Create the named property if it doesn't exist.</param>
		/// <returns>The property ID of the named property.</returns>
		public uint GetPropId(Guid guid, uint baseId, uint propType, bool createIfNeeded) {
			if (guid == Guid.Empty) {
				throw new MapiException ("Named property lookup is missing the GUID");
			}
			// Named properties live at ids 0x8000 and above; lower ids are rejected before any
			// native call.
			if (baseId < 0x8000) {
				throw new MapiException ("Named property base id's must be >= 0x8000");
			}
            uint id;
			int hr = FlatMAPI.GetPropIdFromBaseId(hStore, guid, baseId, createIfNeeded, out id);
            if (id != 0) id |= propType;
            return id;

		}
		#endregion METHODS
	}
}
