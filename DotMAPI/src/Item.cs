/*
 * Wraps a native message handle as a typed item whose properties are read and written through the
 * PropertyBag helpers, so every access goes to the native object. Message class strings are mapped
 * to ItemType values by prefix matching against ItemTypeNames. CreateItemWrapper uses that mapping
 * to pick the subclass for a raw handle, and falls back on whether a distribution-list member
 * property can be read. Copy, move, delete, export and attachment access pass hItem to FlatMAPI
 * and turn a nonzero result into a MapiException through HrCheck. The parent and type lookups
 * instead fall back to null or Unknown.
 */
using System;

namespace DotMAPI
{
	public class Item : PropertyBag
	{
		/// <summary>
		/// Order matters: GetItemTypeFromMC casts the index of the first entry that prefixes the
		/// message class straight to ItemType, so positions here must line up with the enum values.
		/// GetMessageClassFromItemType reads the same array the other way.
		/// </summary>
		public static string[] ItemTypeNames = new string[]{"IPM.Note", "IPM.Appointment", "IPM.Contact", "IPM.Task", "IPM.Activity", "IPM.StickyNote", "IPM.Post", "IPM.DistList", "IPM.Schedule"};
		/// <summary>
		/// Copy of the handle given to the base constructor, used for the item-level FlatMAPI
		/// calls; PropertyBag keeps its own private copy for property access and closing.
		/// </summary>
		public IntPtr hItem;

		public Item(Store store, IntPtr hItem, ItemType itemType) : base(store, hItem)
		{
			this.hItem = hItem;
		}

		#region Properties
		/// <summary>
		/// Each read opens a new attachment table through GetAttachments, and HrCheck throws if the
		/// native call fails.
		/// </summary>
		public AttachmentCollection Attachments => GetAttachments();

		public string Body
		{
			get { return (string)GetProperty(ItemProps.Body); }
			set { this.SetProperty(ItemProps.Body, value); }
		}

		public string[] Categories
		{
			get { return (string[])GetProperty(ItemProps.Categories); }
			set { this.SetProperty(ItemProps.Categories, value); }
		}

		public DateTime CreationTime => (DateTime)GetProperty(ItemProps.CreationTime);
		public DateTime LastModificationTime => (DateTime)GetProperty(ItemProps.LastModificationTime);

		public int MarkForDownload
		{
			get { return (int)GetProperty(ItemProps.MarkForDownload); }
			set { this.SetProperty(ItemProps.MarkForDownload, value); }
		}

		public int MsgFlags
		{
			get { return (int)GetProperty(ItemProps.MsgFlags); }
			set { this.SetProperty(ItemProps.MsgFlags, value); }
		}

		public string MsgClass
		{
			get { return (string)GetProperty(ItemProps.MsgClass); }
			set { this.SetProperty(ItemProps.MsgClass, value); }
		}

		/// <summary>
		/// Looked up on every access; yields null rather than throwing when the native parent
		/// lookup returns nonzero.
		/// </summary>
		public Folder Parent => GetItemParent();

		//---

		public bool Saved => !MsgFlagTest(MsgFlag.Unmodified);

		public Session Session => store.session;

		public Store Store => store;

		public int Size => (int)GetProperty(ItemProps.Size);

		//---

		public string Subject
		{
			get { return (string)GetProperty(ItemProps.Subject); }
			set { this.SetProperty(ItemProps.Subject, value); }
		}
		#endregion

		#region Methods
		/// <summary>
		/// Computed from the current MsgClass rather than stored, so changing MsgClass changes the
		/// reported type.
		/// </summary>
		public ItemType GetItemType()
		{
			return GetItemTypeFromMC(this.MsgClass);
		}

		public void CopyToFolder(Folder folder)
		{
			// The boolean selects copy (false) or move (true); MoveToFolder below makes the same
			// call with true.
			int hr = FlatMAPI.CopyOrMoveItem(hItem, false, folder.hFolder);
			HrCheck(hr, "Copying item to new folder");
		}

		public void MoveToFolder(Folder folder)
		{
			int hr = FlatMAPI.CopyOrMoveItem(hItem, true, folder.hFolder);
			HrCheck(hr, "Moving item to new folder");
		}

		private Folder GetItemParent()
		{
			Folder folder = null;

			IntPtr hFolder;
			int hr = FlatMAPI.GetItemParent(this.hItem, out hFolder);
			if (hr == 0)
				folder = new Folder(store, hFolder);

			return folder;
		}

		//---

		public static ItemType GetItemTypeByHandle(IntPtr hItem)
		{
			ItemType itemType = ItemType.Unknown;

			object obj;
			// Reads MsgClass straight from the raw handle, so it works before any wrapper exists;
			// a failed read leaves the type as Unknown.
			int hr = PropValReader.GetProperty(hItem, ItemProps.MsgClass, out obj);
			if (hr == 0)
				itemType = Item.GetItemTypeFromMC((string)obj);

			return itemType;
		}

		//---

		public static Item CreateItemWrapper(Store store, IntPtr hItem)
		{
			Item item = null;

			// Lookup class and return proper class
			// If class invalid, lookup prop and return DistList if exists, otherwise Contact

			ItemType itemType = GetItemTypeByHandle(hItem);
			// Known types get their matching subclass; Unknown and any value not listed here leave
			// item null for the fallback below.
			if (itemType == ItemType.Mail)
				item = new MailItem(store, hItem);
			else if (itemType == ItemType.Task)
				item = new TaskItem(store, hItem);
			else if (itemType == ItemType.Appointment)
				item = new AppointmentItem(store, hItem);
			else if (itemType == ItemType.Note)
				item = new NoteItem(store, hItem);
			else if (itemType == ItemType.Post)
				item = new PostItem(store, hItem);
			else if (itemType == ItemType.Journal)
				item = new JournalItem(store, hItem);
			else if (itemType == ItemType.DistributionList)
				item = new DistListItem(store, hItem);
			else if (itemType == ItemType.Contact)
				item = new ContactItem(store, hItem);

			if (item == null)
			{
				object dlMembers;
				// Only the success of the read matters: a readable member list marks a
				// distribution list and anything else becomes a contact, so this method never
				// returns null.
				int hr = PropValReader.GetProperty(hItem, DistListProps.Members, out dlMembers);
				if (hr == 0)
					item = new DistListItem(store, hItem);
				else
					item = new ContactItem(store, hItem);
			}

			return item;
		}

		//---

		/// <summary>
		/// Deletes the item.
		/// </summary>
		public void Delete()
		{
			int hr = FlatMAPI.DeleteItem(this.hItem);
			HrCheck(hr, "Deleting an item");
		}

		//---

		public void ExportToDocFile(string fn)
		{
			int hr = FlatMAPI.ExportItemToDocFile(hItem, false, fn);
			HrCheck(hr, "exporting item to Doc file");
		}

		//---

		public static ItemType GetItemTypeFromMC(string str)
		{
			// -1 means no prefix matched, and it is cast to ItemType unchanged.
			int n = -1;
			for (int i = 0; i < ItemTypeNames.Length; i++)
			{
				// Prefix test, so subclasses match their base name: "IPM.Note.SMIME" gives 0.
				if (str.StartsWith(ItemTypeNames[i]))
				{
					n = i;
					break;
				}
			}
			// Folds Schedule classes into index 1, the value "IPM.Appointment" yields; e.g.
			// "IPM.Schedule.Meeting.Request" matches entry 8 and is returned as 1.
			if (n == 8)
				n = 1;
			return (ItemType)n;
		}

		//---

		public static string GetMessageClassFromItemType(ItemType type)
		{
			// Uses the enum value as an index into ItemTypeNames, so a type derived from a
			// Schedule class maps back to "IPM.Appointment".
			int n = (int)type;
			return ItemTypeNames[n];
		}

		//---

		public static string GetMessageClassFromFolderType(FolderType type)
		{
			// Builds the folder class from the enum member's name as written; Mail is the
			// exception and maps to "IPF.Note".
			string mc = "IPF." + type.ToString();
			if (type == FolderType.Mail)
				mc = "IPF.Note";
			return mc;
		}

		//---

		public bool MsgFlagTest(MsgFlag flag)
		{
			// Reads MsgFlags from the native object on each test; true if any bit of flag is set.
			return ((MsgFlags & (int)flag) != 0);
		}
		#endregion

		#region Attachments
		//-----------------------------------------------------------------

		private AttachmentCollection GetAttachments()
		{
			AttachmentCollection attachments = null;
			IntPtr hTable = IntPtr.Zero;

			// IntPtr.Zero as the filter asks for the unfiltered table; the overload below passes a
			// marshalled filter instead.
			int hr = FlatMAPI.GetItemAttachments(hItem, IntPtr.Zero, out hTable);
			HrCheck(hr, "Getting item attachments");

			attachments = new AttachmentCollection(store, this, hTable);

			return attachments;
		}

		//---

		/// <summary>
		/// Retrieves a list of all the attachments matching the filter.
		/// </summary>
		/// <param name="filter">The filter used to qualify attachments.</param>
		/// <returns>FilteredAttachmentCollection list containing all the attachments based on the filter.</returns>
		public FilteredAttachmentCollection GetAttachments(Filter filter)
		{
			FilteredAttachmentCollection attachments = null;
			IntPtr hTable = IntPtr.Zero;

			// The marshalled filter handle is not released here but handed to the collection
			// together with the table.
			IntPtr hFilter = filter.MarshalToNative(null);
			int hr = FlatMAPI.GetItemAttachments(hItem, hFilter, out hTable);
			HrCheck(hr, "Getting attachments with filter");
			attachments = new FilteredAttachmentCollection(store, this, hTable, hFilter);

			return attachments;
		}
		#endregion
	}
}
