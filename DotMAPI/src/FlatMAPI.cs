using System;
using System.Runtime.InteropServices;

namespace DotMAPI
{
	/// <summary>
	/// FlatMAPI is a dll that abstracts the Messaging API.
	/// This is a helper class that imports the function definitions
	/// </summary>
	class FlatMAPI
	{
		//
		// MAPI Startup and shutdown functions
		//
		
		/// <summary>
		/// Initialize MAPI
		/// </summary>
		/// <returns></returns>
		[DllImport("FlatMAPI.dll")]
		public static extern int InitMAPI(bool initMTA);

		/// <summary>
		/// Shutdown MAPI
		/// </summary>
		/// <returns></returns>
		[DllImport("FlatMAPI.dll")]
		public static extern int Terminate();

		//
		// Memory Management
		//

		/// <summary>
		/// Frees memory for an MAPI property value.
		/// </summary>
		/// <param name="propPtr"></param>
		/// <returns></returns>
		[DllImport("FlatMAPI.dll")]
		public static extern int FreePropertyValue(IntPtr propPtr);

		/// <summary>
		/// Allocate memory for anything
		/// </summary>
		/// <param name="len"></param>
		/// <param name="ptr"></param>
		/// <returns></returns>
		[DllImport("FlatMAPI.dll")]
		public static extern int Allocate(int len, out IntPtr ptr);

		/// <summary>
		/// Allocate more memory for anything
		/// </summary>
		/// <param name="len"></param>
		/// <param name="memoryOwner"></param>
		/// <param name="ptr"></param>
		/// <returns></returns>
		[DllImport("FlatMAPI.dll")]
		public static extern int AllocateMore(int len, IntPtr memoryOwner, out IntPtr ptr);

		//
		// Session Management Functions
		//
		
		/// <summary>
		/// Log on to a MAPI session.
		/// </summary>
		/// <param name="hwnd"></param>
		/// <param name="profileName"></param>
		/// <param name="password"></param>
		/// <param name="flags"></param>
		/// <param name="hSession"></param>
		/// <returns></returns>
		[DllImport("FlatMAPI.dll")]
		public static extern int LogOn(IntPtr hwnd, string profileName, string password, uint flags, out IntPtr hSession);
		
		/// <summary>
		/// Open the Public Folder Store
		/// </summary>
		/// <param name="hSession"></param>
		/// <param name="hStore"></param>
		/// <returns></returns>
		[DllImport("FlatMAPI.dll")]
		public static extern int GetPublicFolderStore(IntPtr hSession, out IntPtr hStore);

		/// <summary>
		/// Get address lists from hList container
		/// </summary>
		/// <param name="hList"></param>
		/// <param name="hTable"></param>
		/// <returns></returns>
		[DllImport("FlatMAPI.dll")]
		public static extern int GetAddressLists(IntPtr hList, out IntPtr hTable);

		/// <summary>
		/// Get the default store from the session
		/// </summary>
		/// <param name="hSession"></param>
		/// <param name="hStore"></param>
		/// <returns></returns>
		[DllImport("FlatMAPI.dll")]
		public static extern int GetDefaultStore(IntPtr hSession, out IntPtr hStore);
		
		/// <summary>
		/// Get the root address list from the session
		/// </summary>
		/// <param name="hSession"></param>
		/// <param name="hList"></param>
		/// <returns></returns>
		[DllImport("FlatMAPI.dll")]
		public static extern int GetRootAddressList(IntPtr hSession, out IntPtr hList);

		/// <summary>
		/// Get the personal address book from the session
		/// </summary>
		/// <param name="hSession"></param>
		/// <param name="hList"></param>
		/// <returns></returns>
		[DllImport("FlatMAPI.dll")]
		public static extern int GetPAB(IntPtr hSession, out IntPtr hList);

		/// <summary>
		/// Get the default address book from the session
		/// </summary>
		/// <param name="hSession"></param>
		/// <param name="hList"></param>
		/// <returns></returns>
		[DllImport("FlatMAPI.dll")]
		public static extern int GetDefaultAddressList(IntPtr hSession, out IntPtr hList);

		/// <summary>
		/// Get the current session user
		/// </summary>
		/// <param name="hSession"></param>
		/// <param name="hMailUser"></param>
		/// <returns></returns>
		[DllImport("FlatMAPI.dll", CharSet = CharSet.Unicode)]
		public static extern int GetCurrentUser(IntPtr hSession, out IntPtr hMailUser);

		/// <summary>
		/// Show the MAPI address dialog. This dialog shows the contents
		/// of the address help interface for the session that corresponds
		/// to the specified session handle.
		/// </summary>
		/// <param name="hSession"></param>
		/// <param name="title"></param>
		/// <returns></returns>
		[DllImport("FlatMAPI.dll")]
		public static extern int ShowAddressDialog(IntPtr hSession, string title);

		/// <summary>
		/// Show the MAPI address dialog and return the users selected in it.
		/// </summary>
		/// <param name="hSession"></param>
		/// <param name="title"></param>
		/// <param name="hAddrList"></param>
		/// <returns></returns>
		[DllImport("FlatMAPI.dll")]
		public static extern int SelectUsersFromDialog(IntPtr hSession, string title, out IntPtr hAddrList);

		/// <summary>
		/// Open a message in the DB.
		/// </summary>
		/// <param name="hSession"></param>
		/// <param name="id"></param>
		/// <param name="idLen"></param>
		/// <param name="hItem"></param>
		/// <returns></returns>
		[DllImport("FlatMAPI.dll")]
		public static extern int OpenItem(IntPtr hSession, byte[] id, int idLen, out IntPtr hItem);

		/// <summary>
		/// Opens a folder object, as specified by the VT_BINARY value in varProp.
		/// </summary>
		/// <param name="hSession"></param>
		/// <param name="id"></param>
		/// <param name="idLen"></param>
		/// <param name="hFolder"></param>
		/// <returns></returns>
		[DllImport("FlatMAPI.dll")]
		public static extern int OpenFolder(IntPtr hSession, byte[] id, int idLen, out IntPtr hFolder);

		/// <summary>
		/// Opens the informational object of the message store, as specified by the VT_BINARY value in varProp.
		/// </summary>
		/// <param name="hSession"></param>
		/// <param name="id"></param>
		/// <param name="idLen"></param>
		/// <param name="hStore"></param>
		/// <returns></returns>
		[DllImport("FlatMAPI.dll")]
		public static extern int OpenStore(IntPtr hSession, byte[] id, int idLen, out IntPtr hStore);

		/// <summary>
		/// Get the message stores from the session.
		/// </summary>
		/// <param name="hSession"></param>
		/// <param name="hFilter"></param>
		/// <param name="hStoreTable"></param>
		/// <returns></returns>
		[DllImport("FlatMAPI.dll")]
		public static extern int GetStores(IntPtr hSession, IntPtr hFilter, out IntPtr hStoreTable);

		/// <summary>
		/// Optional function that instructs the underlying table builder to
		/// skip "bad" IDs encountered within the result set. This functionality
		/// is only useful when combined with EMSABP providers.
		/// </summary>
		/// <param name="hSession"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		[DllImport("FlatMAPI.dll")]
		public static extern int SetSkipOverBadEntryIdRowsOption(IntPtr hSession, bool value);

		/// <summary>
		/// Close the session
		/// </summary>
		/// <param name="hSession"></param>
		/// <returns></returns>
		[DllImport("FlatMAPI.dll")]
		public static extern int LogOff(IntPtr hSession);
		
		// Container related function.
		[DllImport("FlatMAPI.dll")]
		public static extern int ResetTable(IntPtr hTable);

		/// <summary>
		/// Every function returns an HRESULT as int, where 0 means success, and passes its output
		/// through out parameters.
		/// </summary>
		[DllImport("FlatMAPI.dll")]
		public static extern int GetNextItem(IntPtr hTable, out IntPtr hStore);

		/// <summary>
		/// Index-based access sits beside GetNextItem; what these do to the table cursor depends on
		/// the native side.
		/// </summary>
		[DllImport("FlatMAPI.dll")]
		public static extern int GetItemByIndex(IntPtr hTable, int index, out IntPtr hItem);
		
		/// <summary>
		/// The count is an out int, so a table cannot report more than int.MaxValue rows.
		/// </summary>
		[DllImport("FlatMAPI.dll")]
		public static extern int GetItemCount(IntPtr hTable, out int count);

		/// <summary>
		/// Tables opened through GetItems, GetFolders, GetStores and similar calls are released
		/// here.
		/// </summary>
		[DllImport("FlatMAPI.dll")]
		public static extern int CloseTable(IntPtr hTable);

		//
		// Store functions
		//
		[DllImport("FlatMAPI.dll")]
		public static extern int GetRootFolder(IntPtr hStore, out IntPtr hFolder);
		
		/// <summary>
		/// Each folder getter returns a new native handle in hFolder, and the caller owns it.
		/// </summary>
		[DllImport("FlatMAPI.dll")]
		public static extern int GetInboxFolder(IntPtr hStore, out IntPtr hFolder);

		/// <summary>
		/// Same pattern as GetInboxFolder, one entry point per default folder.
		/// </summary>
		[DllImport("FlatMAPI.dll")]
		public static extern int GetOutboxFolder(IntPtr hStore, out IntPtr hFolder);

		/// <summary>
		/// Same pattern as GetInboxFolder.
		/// </summary>
		[DllImport("FlatMAPI.dll")]
		public static extern int GetSentFolder(IntPtr hStore, out IntPtr hFolder);

		/// <summary>
		/// Same pattern as GetInboxFolder.
		/// </summary>
		[DllImport("FlatMAPI.dll")]
		public static extern int GetDeletedFolder(IntPtr hStore, out IntPtr hFolder);

		//
		// Property ID functions
		//

		/// <summary>
		/// Returns a hex value representing a custom property ID for the unique combination of the property type/property guid pair
		/// </summary>
		/// <param name="hSession"></param>
		/// <param name="guid"></param>
		/// <param name="name"></param>
		/// <param name="createIfNeeded"></param>
		/// <param name="propId"></param>
		/// <returns></returns>
		[DllImport("FlatMAPI.dll", CharSet = CharSet.Unicode)]
		public static extern int GetPropIdFromName(IntPtr hSession, Guid guid, string name, bool createIfNeeded, out uint propId);

		/// <summary>
		/// Return a specific property ID if the store is set up to have custom properties.
		/// </summary>
		/// <param name="hStore"></param>
		/// <param name="guid"></param>
		/// <param name="baseId"></param>
		/// <param name="createIfNeeded"></param>
		/// <param name="propId"></param>
		/// <returns></returns>
		[DllImport("FlatMAPI.dll")]
		public static extern int GetPropIdFromBaseId(IntPtr hStore, Guid guid, uint baseId, bool createIfNeeded, out uint propId);

		//
		// Address list functions
		//

		/// <summary>
		/// Create a recipient list.
		/// NOTE: This is a new MAPI addrlist, it is NOT the address book.
		/// </summary>
		/// <param name="session"></param>
		/// <param name="hAddrList"></param>
		/// <returns></returns>
		[DllImport("FlatMAPI.dll")]
		public static extern int CreateRecipientList(IntPtr session, out IntPtr hAddrList);

		/// <summary>
		/// The count goes to an out int, and items are then fetched by index from 0 up to count
		/// minus one.
		/// </summary>
		[DllImport("FlatMAPI.dll")]
		public static extern int GetRecipientListCount(IntPtr hAddrList, out int count);

		/// <summary>
		/// Each recipient handle returned here is released with CloseRecipient.
		/// </summary>
		[DllImport("FlatMAPI.dll")]
		public static extern int GetRecipientListItem(IntPtr hAddrList, int index, out IntPtr hRecipient);

		/// <summary>
		/// No CharSet is set, so the name is marshaled with the platform default for DllImport,
		/// which is ANSI.
		/// </summary>
		[DllImport("FlatMAPI.dll")]
		public static extern int AddRecipient(IntPtr hAddrList, RecipientType type, string name);

		/// <summary>
		/// Add recipient with specific properties.
		/// </summary>
		/// <param name="hAddrList"></param>
		/// <param name="propCOunt"></param>
		/// <param name="propList"></param>
		/// <returns></returns>
		[DllImport("FlatMAPI.dll")]
		public static extern int AddRecipientWithProps(IntPtr hAddrList, int propCOunt, IntPtr propList);

		/// <summary>
		/// Resolve names against the GAL.
		/// </summary>
		/// <param name="hAddrList"></param>
		/// <param name="allowDialog"></param>
		/// <param name="dialogTitle"></param>
		/// <returns></returns>
		[DllImport("FlatMAPI.dll")]
		public static extern int ResolveNames(IntPtr hAddrList, bool allowDialog, string dialogTitle);

		/// <summary>
		/// Close an address list.
		/// </summary>
		/// <param name="hAddrList"></param>
		/// <returns></returns>
		[DllImport("FlatMAPI.dll")]
		public static extern int CloseRecipientList(IntPtr hAddrList);
		
		//
		// Recipient functions
		//
	
		/// <summary>
		/// Get one recipient property.
		/// </summary>
		/// <param name="hRecipient"></param>
		/// <param name="propId"></param>
		/// <param name="propPtr"></param>
		/// <returns></returns>
		[DllImport("FlatMAPI.dll")]
		public static extern int GetRecipientProperty(IntPtr hRecipient, uint propId, out IntPtr propPtr);

		/// <summary>
		/// Get all recipient properties as a pointer to an unsiged int.
		/// </summary>
		/// <param name="hRecipient"></param>
		/// <param name="hListPtr"></param>
		/// <returns></returns>
		[DllImport("FlatMAPI.dll")]
		public static extern int GetRecipientPropIdList(IntPtr hRecipient, out IntPtr hListPtr);

		/// <summary>
		/// Close the recipient.
		/// </summary>
		/// <param name="hRecipient"></param>
		/// <returns></returns>
		[DllImport("FlatMAPI.dll")]
		public static extern int CloseRecipient(IntPtr hRecipient);

		//
		// Item functions
		//
	
		[DllImport("FlatMAPI.dll")]
		public static extern int GetProperty(IntPtr hItem, uint propId, out IntPtr propPtr, out bool freeProp);

		/// <summary>
		/// propPtr points at a native property value built by the caller; the tag travels inside
		/// it, so no separate id is passed.
		/// </summary>
		[DllImport("FlatMAPI.dll")]
		public static extern int SetProperty(IntPtr hItem, IntPtr propPtr);

		/// <summary>
		/// Only the tag is needed to remove a property.
		/// </summary>
		[DllImport("FlatMAPI.dll")]
		public static extern int DeleteProperty(IntPtr hItem, uint propId);

		/// <summary>
		/// The info block returned through hInfo is released with FreeCustomPropInfo.
		/// </summary>
		[DllImport("FlatMAPI.dll")]
		public static extern int GetCustomPropInfo(IntPtr hItem, uint propId, out IntPtr hInfo);

		/// <summary>
		/// Pair with GetCustomPropInfo.
		/// </summary>
		[DllImport("FlatMAPI.dll")]
		public static extern int FreeCustomPropInfo(IntPtr hInfo);

		/// <summary>
		/// No CharSet is set, so fn is marshaled as ANSI and characters outside the code page are
		/// lost.
		/// </summary>
		[DllImport("FlatMAPI.dll")]
		public static extern int GenerateXML(IntPtr hItem, string fn);
	
		/// <summary>
		/// Property writes on an item are held until this call.
		/// </summary>
		[DllImport("FlatMAPI.dll")]
		public static extern int SaveChanges(IntPtr hItem);
		
		/// <summary>
		/// The list returned through listPtr is released with FreePropIdList.
		/// </summary>
		[DllImport("FlatMAPI.dll")]
		public static extern int GetPropIdList(IntPtr hItem, out IntPtr listPtr);

		/// <summary>
		/// Pair with GetPropIdList.
		/// </summary>
		[DllImport("FlatMAPI.dll")]
		public static extern int FreePropIdList(IntPtr listPtr);

		/// <summary>
		/// This single close call serves items, folders and attachments, as Attachment.Dispose
		/// shows.
		/// </summary>
		[DllImport("FlatMAPI.dll")]
		public static extern int ClosePropBag(IntPtr hItem);

		/// <summary>
		/// The new subfolder handle comes back in hSubfolder.
		/// </summary>
		[DllImport("FlatMAPI.dll")]
		public static extern int AddFolder(IntPtr hFolder, string name, out IntPtr hSubfolder);

		/// <summary>
		/// Message flags are applied only when setMsgFlags is true.
		/// </summary>
		[DllImport("FlatMAPI.dll")]
		public static extern int AddItem(IntPtr hFolder, int msgFlags, bool setMsgFlags, out IntPtr hItem);

		/// <summary>
		/// deleteContents decides whether a folder that is not empty is also cleared.
		/// </summary>
		[DllImport("FlatMAPI.dll")]
		public static extern int DeleteFolder(IntPtr hFolder, bool deleteContents);

		/// <summary>
		/// colIds must hold at least colCount entries, because the native side reads that many from
		/// the array.
		/// </summary>
		[DllImport("FlatMAPI.dll")]
		public static extern int GetItems(IntPtr hFolder, IntPtr hFilter, int colCount, uint [] colIds, out IntPtr hItemTable);

		/// <summary>
		/// hFilter is passed as a pointer, so IntPtr.Zero can be given.
		/// </summary>
		[DllImport("FlatMAPI.dll")]
		public static extern int GetFolders(IntPtr hFolder, IntPtr hFilter, out IntPtr hItemTable);

		/// <summary>
		/// Parent lookup for folders; items use GetItemParent and attachments use GetAttachParent.
		/// </summary>
		[DllImport("FlatMAPI.dll")]
		public static extern int GetFolderParent(IntPtr folder, out IntPtr phParentFolder);

		/// <summary>
		/// The move flag picks between moving and copying into hDestFolder.
		/// </summary>
		[DllImport("FlatMAPI.dll")]
		public static extern int CopyOrMoveFolder(IntPtr hFolder, bool move, IntPtr hDestFolder);

		/// <summary>
		/// Import a document file into MAPI folder.
		/// </summary>
		/// <param name="hFolder"></param>
		/// <param name="fn"></param>
		/// <param name="hItem"></param>
		/// <returns></returns>
		[DllImport("FlatMAPI.dll", CharSet = CharSet.Unicode)]
		public static extern int ImportItemFromDocFile(IntPtr hFolder, string fn, out IntPtr hItem);

		/// <summary>
		/// Get address list entries.
		/// </summary>
		/// <param name="hList"></param>
		/// <param name="filter"></param>
		/// <param name="hTable"></param>
		/// <returns></returns>
		[DllImport("FlatMAPI.dll")]
		public static extern int GetAddressEntries(IntPtr hList, IntPtr filter, out IntPtr hTable);
	
		/// <summary>
		/// Called by MailItem.Send.
		/// </summary>
		[DllImport("FlatMAPI.dll")]
		public static extern int SendItem(IntPtr hItem);

		/// <summary>
		/// Unicode marshaling here, unlike GenerateXML, keeps non-ANSI characters in the path.
		/// </summary>
		[DllImport("FlatMAPI.dll", CharSet = CharSet.Unicode)]
		public static extern int ExportItemToDocFile(IntPtr hItem, bool isFolder, string fn);

		/// <summary>
		/// Item counterpart of GetFolderParent.
		/// </summary>
		[DllImport("FlatMAPI.dll")]
		public static extern int GetItemParent(IntPtr hItem, out IntPtr phParentFolder);

		/// <summary>
		/// modType says how the recipient list is applied to the item's current recipients.
		/// </summary>
		[DllImport("FlatMAPI.dll")]
		public static extern int ModifyRecipients(IntPtr hItem, IntPtr hRecpList, ModifyType modType);

		/// <summary>
		/// The list returned here is released with CloseRecipientList.
		/// </summary>
		[DllImport("FlatMAPI.dll")]
		public static extern int GetRecipients(IntPtr hItem, out IntPtr hRecpList);

		/// <summary>
		/// The attachment table is released with CloseTable.
		/// </summary>
		[DllImport("FlatMAPI.dll")]
		public static extern int GetItemAttachments(IntPtr hFolder, IntPtr hFilter, out IntPtr hAttachTable);

		// Attachment related functions

		/// <summary>
		/// Add an attachment to a message, or embed an attachment into another attachment
		/// </summary>
		/// <param name="hItem"></param>
		/// <param name="fileName"></param>
		/// <param name="attachType"></param>
		/// <param name="position"></param>
		/// <param name="displayName"></param>
		/// <param name="hAttach"></param>
		/// <returns></returns>
		[DllImport("FlatMAPI.dll")]
		public static extern int AddItemAttach(IntPtr hItem, string fileName, AttachType attachType, 
											   uint position, string displayName, out IntPtr hAttach);

		/// <summary>
		/// Deletes the item by its handle.
		/// </summary>
		[DllImport("FlatMAPI.dll")]
		public static extern int DeleteItem(IntPtr hItem);

		/// <summary>
		/// Same move-or-copy flag as CopyOrMoveFolder.
		/// </summary>
		[DllImport("FlatMAPI.dll")]
		public static extern int CopyOrMoveItem(IntPtr hItem, bool move, IntPtr hDestFolder);

		/// <summary>
		/// Used by Attachment.SaveChanges.
		/// </summary>
		[DllImport("FlatMAPI.dll")]
		public static extern int SaveAttachChanges(IntPtr hAttachment);

		/// <summary>
		/// Used by Attachment.Parent; on failure the out handle is not used.
		/// </summary>
		[DllImport("FlatMAPI.dll")]
		public static extern int GetAttachParent(IntPtr hAttachment, out IntPtr hParentMessage);

		/// <summary>
		/// ANSI marshaling is used for the path because no CharSet is set.
		/// </summary>
		[DllImport("FlatMAPI.dll")]
		public static extern int SaveAttachToFile(IntPtr hAttachment, string fileName);

		/// <summary>
		/// Used by Attachment.Delete.
		/// </summary>
		[DllImport("FlatMAPI.dll")]
		public static extern int DeleteAttach(IntPtr hAttach);

		/// <summary>
		/// Contact counterpart of GetItemParent.
		/// </summary>
		[DllImport("FlatMAPI.dll")]
		public static extern int GetContactParent(IntPtr hUser, out IntPtr hParentMessage);

		/// <summary>
		/// Deletes the contact by its user handle.
		/// </summary>
		[DllImport("FlatMAPI.dll")]
		public static extern int DeleteContact(IntPtr hUser);
	}
}
