using System;
using System.Reflection;

namespace DotMAPI
{
	/// <summary>
	/// Stores the basic non-built-in-to DotMAPI functionality
	/// </summary>
	public class BaseProps : PropType
	{
		/// <summary>
		/// Position matters: PB and PN definitions refer to these entries by index (0 to 7).
		/// Inserting or reordering an entry silently retargets every definition that uses a later
		/// index.
		/// </summary>
		private static Guid[] Guids =
		{
			new Guid("BB159016-5295-4952-B9C9-963F1573D017"),
			new Guid("00062002-0000-0000-C000-000000000046"),
			new Guid("00062003-0000-0000-C000-000000000046"),
			new Guid("00062004-0000-0000-C000-000000000046"),
			new Guid("00062008-0000-0000-C000-000000000046"),
			new Guid("00020329-0000-0000-C000-000000000046"),
			new Guid("0006200E-0000-0000-C000-000000000046"),
			new Guid("0006200A-0000-0000-C000-000000000046")
		};

		/// <summary>
		/// Fills the public static uint tags of myType from its private PB and PN fields, asking
		/// the session's default store for ids. Only fields declared on myType itself are seen,
		/// since the binding flags omit FlattenHierarchy, so each props class must be passed in its
		/// own call. The DefaultStore must already be open, so this can only run after LogOn has
		/// set it.
		/// </summary>
		public static void Init(Session session, Type myType)
		{
			IntPtr hStore = session.DefaultStore.hStore;

			// Only private or internal static fields are scanned. The public tag fields are const
			// or public static, so they are skipped here and only reached through the name lookup
			// below.
			FieldInfo[] fields = myType.GetFields(BindingFlags.NonPublic | BindingFlags.Static);

			foreach (FieldInfo field in fields)
			{
				if (field.FieldType == typeof(PB))
				{
					// Pairing rule: the PB field "billingInfo" feeds the public field
					// "BillingInfo". A definition whose capitalised name has no public counterpart
					// stops the whole Init with a MapiException. An empty field name cannot occur,
					// so fieldName[0] is always valid.
					string fieldName = field.Name;
					//uppercase the first letter of the field name (permit first letter of def to be lowercase)
					fieldName = Char.ToUpper(fieldName[0]) + fieldName.Substring(1);

					FieldInfo realField = myType.GetField(fieldName);
					if (realField != null)
					{
						PB pb = (PB) field.GetValue(null);
						
						Guid guid = Guid.Empty;
						// A guidIndex of -1 or lower means Guid.Empty. Any other value must be a
						// valid index into Guids, or the lookup throws IndexOutOfRangeException.
						if (pb.guidIndex > -1) guid = Guids[pb.guidIndex];

						uint value;
						// The true argument asks the store to create the id when it does not exist
						// yet, so the first run against a fresh store can add entries to its name
						// mapping.
						int hr = FlatMAPI.GetPropIdFromBaseId(hStore, guid, pb.baseCode, true, out value);
						PropertyBag.HrCheck(hr, "Getting Property Ids");

						// The store supplies the id part of the tag and the PB supplies the type.
						// For example, a returned 0x80450000 combined with StringProp (0x1E) gives
						// the tag 0x8045001E.
						value |= pb.propType;

						// Writes a static field, so the value is shared by every session in the
						// process, and the last Init call wins.
						realField.SetValue(null, value);
					}
					else { throw new DotMAPI.MapiException("Could not find matching variable for PB: " + fieldName); }
				}
				else if (field.FieldType == typeof(PN))
				{
					string fieldName = field.Name;
					//uppercase the first letter of the field name (permit first letter of def to be lowercase)
					fieldName = Char.ToUpper(fieldName[0]) + fieldName.Substring(1);

					FieldInfo realField = myType.GetField(fieldName);
					if (realField != null)
					{
						PN pb = (PN) field.GetValue(null);
						
						Guid guid = Guid.Empty;
						if (pb.guidIndex > -1) guid = Guids[pb.guidIndex];

						uint value;
						// Same as the PB case, except the property is found by its string name
						// instead of a numeric base code.
						int hr = FlatMAPI.GetPropIdFromName(hStore, guid, pb.name, true, out value);
						PropertyBag.HrCheck(hr, "Getting Property Ids");

						// A zero id would leave only the type bits in the tag and match no named
						// property, so it is rejected. The message text names the base-id call
						// even though this branch asks by name.
						if (value == 0)
						{
							throw new MapiException("GetPropIdFromBaseId returned 0");
						}

						value |= pb.propType;

						realField.SetValue(null, value);
					}
					else { throw new DotMAPI.MapiException("Could not find matching variable for PN: " + fieldName); }
				}
			}
		}
	}

	/// <summary>
	/// MAPI defines well-known properties that may be set on public and private folders. You can get or set these folder properties using methods of the MAPIFolder object.
	/// http://msdn.microsoft.com/library/en-us/mapifolder/htm/mapiprg_folderproperties.asp
	/// </summary>
	public class FolderProps : BaseProps
	{
		/// <summary>
		/// Name of folder
		/// </summary>
		public const uint Name						= 0x30010000 | PropType.UnicodeProp;
		/// <summary>
		/// Description of folder
		/// </summary>
		public const uint Description				= 0x30040000 | PropType.StringProp;
		/// <summary>
		/// Class of things folder contains
		/// </summary>
		public const uint ContainerClass			= 0x36130000 | PropType.StringProp;
		/// <summary>
		/// Count of items in folder
		/// </summary>
		public const uint ItemCount					= 0x36020000 | PropType.IntProp;
		/// <summary>
		/// Count of unaccessed items contained in folder
		/// </summary>
		public const uint UnreadItemCount			= 0x36030000 | PropType.IntProp;
		/// <summary>
		/// True if folder contains subfolders
		/// </summary>
		public const uint HasSubFolders				= 0x360A0000 | PropType.BooleanProp;
		/// <summary>
		/// Unique identifier for a folder, also used as entry identifier to open a folder
		/// </summary>
		public const uint EntryId					= 0x0FFF0000 | PropType.BinaryProp;
		/// <summary>
		/// Unique identifier for a message store that contains this folder, also used as message store identifier to open a message store
		/// </summary>
		public const uint StoreEntryId				= 0x0FFB0000 | PropType.BinaryProp;
		/// <summary>
		/// Parent folder's entry identifier
		/// </summary>
		public const uint ParentEntryId				= 0x0E090000 | PropType.BinaryProp;
		/// <summary>
		/// Message class that corresponds to a folder's assigned form
		/// </summary>
		public const uint DefaultMessageClass		= 0x36E50000 | PropType.UnicodeProp;
		/// <summary>
		/// Secondary Message Class
		/// </summary>
		public const uint DefaultMessageClass2		= 0x31070000 | PropType.StringProp;
		/// <summary>
		/// Form name of the Folder ID that corresponds to a folder's assigned form
		/// </summary>
		public const uint DefaultFormName			= 0x36E60000 | PropType.UnicodeProp;
		/// <summary>
		/// Store support flags
		/// Bits that denote what can be done to this folder
		/// </summary>
		public const uint StoreSupportMask			= 0x340D0000 | PropType.IntProp;
		/// <summary>
		/// The type of folder (private or public)
		/// </summary>
		public const uint FolderType				= 0x36010000 | PropType.IntProp;
		/// <summary>
		/// Specifies how a container is displayed
		/// </summary>
		public const uint DisplayType				= 0x39000000 | PropType.IntProp;
		/// <summary>
		/// Determines whether the folder has descendant folders
		/// </summary>
		public const uint FolderChildCount			= 0x66380000 | PropType.IntProp;
		/// <summary>
		/// Contains IS-specific client rights
		/// </summary>
		public const uint Rights					= 0x66390000 | PropType.IntProp;
		/// <summary>
		/// Bits that indicate whether a folder has rules.
		/// </summary>
		public const uint HasRules					= 0x663A0000 | PropType.IntProp;
		/// <summary>
		/// Changekey of folder changes whenever the folder, or the set of messages in the folder, changes.
		/// Needed if you want to look up the folder by entryid without actually opening it, to ensure you get
		/// the latest version of it.
		/// </summary>
		public const uint ChangeKey					= 0x65E20000 | PropType.BinaryProp;
		/// <summary>
		/// Provider's ID
		/// </summary>
		public const uint ProviderId				= 0x34140000 | PropType.BinaryProp;
		/// <summary>
		/// Predecessor's change keys
		/// </summary>
		public const uint PredecessorChangeList		= 0x65E30000 | PropType.BinaryProp;
		/// <summary>
		/// Signing off identification for the folder which corresponds to this folder's mapping signature in the message store file (PST)
		/// </summary>
		public const uint MappingSignature			= 0x0FF80000 | PropType.BinaryProp;
		/// <summary>
		/// Parent message store's record key
		/// </summary>
		public const uint StoreRecordKey			= 0x0FFA0000 | PropType.BinaryProp;
		/// <summary>
		/// Folder's record key in the message store.
		/// </summary>
		public const uint RecordKey					= 0x0FF90000 | PropType.BinaryProp;
		/// <summary>
		/// Search Key for folder
		/// </summary>
		public const uint SearchKey					= 0x300B0000 | PropType.BinaryProp;
		/// <summary>
		/// Entry identifier with the well-known table
		/// </summary>
		public const uint ContainerContents			= 0x360F0000 | PropType.ObjectProp;
		/// <summary>
		/// Entry identifier of the well-known table that contains folders
		/// </summary>
		public const uint ContainerHierarchy		= 0x360E0000 | PropType.ObjectProp;
		/// <summary>
		/// Entry id of the well-known associated message table
		/// </summary>
		public const uint AssociatedContents		= 0x36100000 | PropType.ObjectProp;
		/// <summary>
		/// Specifies whether a hierarchy table should be included in the Outlook Address Book.
		/// </summary>
		public const uint ShowInAddressBook			= 0x3FE60000 | PropType.BooleanProp;

	}

	/// <summary>
	/// Represents properties that hold information about a MAPIStore
	/// </summary>
	public class StoreProps : BaseProps
	{
		/// <summary>
		/// user-visibile name of the message store
		/// </summary>
		public const uint Name						= 0x30010000 | PropType.UnicodeProp;
		/// <summary>
		/// notification entry id used by MAPI when communicating with the message store
		/// </summary>
		public const uint EntryId					= 0x0FFF0000 | PropType.BinaryProp;
		/// <summary>
		/// Flag is true if the message store is the default store
		/// </summary>
		public const uint DefaultStore				= 0x34000000 | PropType.BooleanProp;
		/// <summary>
		/// used by MAPI when communicating with the message store
		/// </summary>
		public const uint ProviderId				= 0x34140000 | PropType.BinaryProp;
	}

	/// <summary>
	/// Property tags for attachments. The high word is the property id and the low word the type;
	/// for example, Contents is 0x37010000 | 0x0102 = 0x37010102.
	/// </summary>
	public class AttachmentProps : BaseProps
	{
		///<summary>
		/// Specifies the display name for the attachment.
		///</summary>
		public const uint DisplayName	= 0x30010000 | PropType.UnicodeProp;
		///<summary>
		/// Specifies the binary contents of the attachment.
		///</summary>
		public const uint Contents	= 0x37010000 | PropType.BinaryProp;
		///<summary>
		/// Specifies the file name of the attachment. (a short name. less information than LongFileName)
		///</summary>
		public const uint FileName	= 0x37040000 | PropType.UnicodeProp;
		///<summary>
		/// Specifies the long file name of the attachment. It also contain the file path (Along with other information)
		///</summary>
		public const uint LongFileName	= 0x3707001f;
		///<summary>
		/// Specifies the attachment's position in the message.
		///</summary>
		public const uint Position	= 0x370B0000 | PropType.IntProp;
		///<summary>
		/// Specifies the size of the attachment, in bytes.
		///</summary>
		public const uint Size	= 0x0E200000 | PropType.IntProp;

	}

	/// <summary>
	/// These are the base set of properties supported for Items
	/// This is souped up by ItemPlusProps
	/// </summary>
	public class ItemProps : BaseProps
	{
		/// <summary>
		/// Unique, unchanging identifier of the object
		/// </summary>
		public const uint RecordKey			= 0x0FF90000 | PropType.BinaryProp;
		/// <summary>
		/// Search Key for message
		/// </summary>
		public const uint SearchKey			= 0x300B0000 | PropType.BinaryProp;
		/// <summary>
		/// Message flags
		/// </summary>
		public const uint MsgFlags			= 0x0E070000 | PropType.IntProp;
		/// <summary>
		/// Message body
		/// PR_BODY_W and PR_BODY_A are used to get or set the full text of the message.
		/// Use PR_BODY_W in Unicode applications and PR_BODY_A in non-Unicode applications.
		/// If the message store provider does not support PR_BODY_W or PR_BODY_A,
		/// use PR_HTML or PR_RTF_COMPRESSED to read the formatted body text and
		/// PR_RTF_SYNC_BODY_TAG to set it.
		/// </summary>
		public const uint Body				= 0x1000001E;
		/// <summary>
		/// Date and time message was created. 
		/// </summary>
		public const uint CreationTime		= 0x30070040;
		/// <summary>
		/// Unique identifier for a folder, also used as entry identifier to open a folder
		/// </summary>
		public const uint EntryId			= 0x0FFF0000 | PropType.BinaryProp;
		/// <summary>
		/// Unique identifier for a message store that contains this folder, also used as identifier to open a message store
		/// </summary>
		public const uint StoreEntryId		= 0x0FFB0000 | PropType.BinaryProp;
		/// <summary>
		/// Date and time message was last modified. Use Short file time format and expand it to UTC when you access the value.
		/// </summary>
		public const uint LastModificationTime		= 0x30080040;
		/// <summary>
		/// fAddImportance: Hint to client to download message when convenient.
		/// fAddAttachment: Hint to client to download attachments when convenient.
		/// </summary>
		public const uint MarkForDownload			= 0x85710003;
		/// <summary>
		/// Message class
		/// </summary>
		public const uint MsgClass					= 0x001A0000 | PropType.StringProp;
		/// <summary>
		/// Entry identifier of the parent folder.
		/// </summary>
		public const uint ParentEntryId				= 0x0E090000 | PropType.BinaryProp;
		/// <summary>
		/// Size of a message store object, in bytes.
		/// This property is read-only for clients.
		/// </summary>
		public const uint Size						= 0x0E080000 | PropType.IntProp;
		/// <summary>
		/// subject of the message
		/// </summary>
		public const uint Subject					= 0x0037001E;
		/// <summary>
		/// Access privileges available to the client for an object opened by the client.
		/// This property is read-only for clients.
		/// </summary>
		public const uint Access					= 0x0FF40003 | PropType.IntProp;
		/// <summary>
		/// Type of read-write access that the client has on the object. Uses same values as PR_ACCESS
		/// This property is read-only for clients.
		/// </summary>
		public const uint AccessLevel				= 0x0FF70003 | PropType.IntProp;
		/// <summary>
		/// Object type
		/// </summary>
		public const uint ObjectType				= 0x0FFE0003 | PropType.IntProp;

		///<summary>
		/// contains the categories for the item
		///</summary>
		public static uint Categories;
		/// <summary>
		/// Resolved by name through the Guids entry at index 5. Until Init runs, Categories stays
		/// 0.
		/// </summary>
		private static PN	categories	= new PN (5, "Keywords", PropType.StringArray);
	}

	/// <summary>
	/// Adds the tags common to mail, contact, task, appointment and distribution list items. Its
	/// named-property fields need a separate Init call with this type.
	/// </summary>
	public class ItemPlusProps : ItemProps
	{
		/// <summary>
		/// Topic of the message
		/// </summary>
		public const uint ConversationTopic				= 0x0070001E;
		/// <summary>
		/// Index that all messages in a conversation share
		/// </summary>
		public const uint ConversationIndex				= 0x00710102;
		/// <summary>
		/// Importance of the message
		/// </summary>
		public const uint Importance					= 0x00170003 | PropType.IntProp;
		/// <summary>
		/// Sensitivity of the message
		/// </summary>
		public const uint Sensitivity					= 0x00360003 | PropType.IntProp;

		///<summary>
		/// billing information
		///</summary>
		public static uint BillingInfo;
		///<summary>
		/// the companies in which the information resides
		///</summary>
		public static uint Companies;
		///<summary>
		/// the milage associated with this item
		///</summary>
		public static uint Milage;
		///<summary>
		/// whether the item should no aging or not
		///</summary>
		public static uint NoAging;

		
		/// <summary>
		/// Every definition here uses Guids index 4 with a numeric base code. The public fields
		/// above hold 0 until Init has run for ItemPlusProps.
		/// </summary>
		private static PB	billingInfo		= new PB (4, 0x8535, PropType.StringProp);
		private static PB	companies		= new PB (4, 0x8539, PropType.StringArray);
		private static PB	milage			= new PB (4, 0x8534, PropType.IntProp);
		private static PB	noAging			= new PB (4, 0x850E, PropType.BooleanProp);
	}

	/// <summary>
	/// Note-specific tags. Every one is resolved at run time, so all of them stay 0 until Init runs
	/// for NoteProps.
	/// </summary>
	public class NoteProps : ItemProps
	{
		///<summary>
		/// the color of this note
		///</summary>
		public static uint Color;
		/// <summary>
		/// Left, Top, Width and Height are filled by Init from the matching lowercase PB fields
		/// below, in the same way as Color.
		/// </summary>
		public static uint Left;
		public static uint Top;
		public static uint Width;
		public static uint Height;

		/// <summary>
		/// Notes use Guids index 6. Each lowercase name must capitalise to exactly one of the
		/// public fields above.
		/// </summary>
		private static PB	color			= new PB (6, 0x8B00, PropType.IntProp);
		private static PB	left			= new PB (6, 0x8B04, PropType.IntProp);
		private static PB	top				= new PB (6, 0x8B05, PropType.IntProp);
		private static PB	width			= new PB (6, 0x8B02, PropType.IntProp);
		private static PB	height			= new PB (6, 0x8B03, PropType.IntProp);
	}

	/// <summary>
	/// Prop ids for the RecipientTable
	/// </summary>
	public class RecipientProps : BaseProps
	{
		///<summary>
		/// Recipient's display name
		///</summary>
		public const uint DisplayName 		= 0x3001001E;
		///<summary>
		/// Recipient type (To, Cc or Bcc).
		///</summary>
		public const uint RecipientType		= 0x0C150003 | PropType.IntProp;
		/// <summary>
		/// Specifies the recipient address type.
		/// </summary>
		public const uint AddressType		= 0x3002001E;
		/// <summary>
		/// Specifies contains the recipient email address.
		/// </summary>
		public const uint EmailAddress		= 0x3003001E;
		/// <summary>
		/// Specifies the recipient's SMTP email address.
		/// </summary>
		public const uint SmtpEmail			= 0x39FE001E | PropType.UnicodeProp;
		/// <summary>
		/// PR_ENTRYID identifies a recipient and is necessary for resolving names within a multiple recipient list
		/// </summary>
		public const uint EntryId			= 0x0FFF0000 | PropType.BinaryProp;
		/// <summary>
		/// PR_STORE_ENTRYID contains the entry id of the message store object across which the address book provider resolved the recipient name.
		/// </summary>
		public const uint StoreEntryId		= 0x0FFB0000 | PropType.BinaryProp;
		/// <summary>
		/// Object type
		/// </summary>
		public const uint ObjectType		= 0x0FFE0003 | PropType.IntProp;
	}

	/// <summary>
	/// Prop ids for the DistList Items
	/// </summary>
	public class DistListProps : ItemPlusProps
	{
		/// <summary>
		/// Specifies the display name of the message.
		/// Cannot be modified.
		/// </summary>
		public const uint DisplayName			= 0x3001001E | PropType.UnicodeProp;
		/// <summary>
		/// Specifies the recipient's SMTP email address.
		/// </summary>
		public const uint SmtpEmail				= 0x39FE001E | PropType.UnicodeProp;
		/// <summary>
		/// Consolidates parts of the first, middle and last name of the item.
		/// May contain a title, first name, middle name, last name, appellation.
		/// </summary>
		public const uint FullName				= 0x3001001F | PropType.UnicodeProp;

		/// <summary>
		/// Specifies the distribution list name.
		/// </summary>
		public static uint DLName;
		/// <summary>
		/// Stores the full name by last name first.
		/// </summary>
		public static uint FileAs;
		/// <summary>
		/// Contains an array of entry identifiers for each distribution list member. 
		/// </summary>
		public static uint Members;
		
		/// <summary>
		/// The field name "dLName" capitalises to "DLName", which is why the second letter is
		/// uppercase here. Renaming either side breaks the pairing and makes Init throw.
		/// </summary>
		private static PB dLName = new PB(0x03 , 0x8053, PropType.StringProp);
		/// <summary>
		/// Shares base code 0x8005 with ContactProps.fileUnder under the same Guids index. Both
		/// resolve to the same id in a given store.
		/// </summary>
		private static PB fileAs = new PB(0x03 , 0x8005, PropType.StringProp);
		/// <summary>
		/// BinaryArray (0x1102) makes the tag multi-valued: one binary entry id per member.
		/// </summary>
		private static PB members = new PB(0x03, 0x8055, PropType.BinaryArray );
	}

	/// <summary>
	/// Prop ids for the Contact Items
	/// </summary>
	public class ContactProps : ItemPlusProps
	{
		/// <summary>
		/// Specifies the address type the contact wich corresponds to this user.
		/// Value of "EX".
		/// </summary>
		public const uint AddressType = 0x3002001e;
		/// <summary>
		/// Specifies the type of the messaging user.
		/// Value is Local User (0x00000000).
		/// </summary>
		public const uint DisplayType = 0x39000003 | PropType.IntProp;
		/// <summary>
		/// Contains the email address for the item.  This value should be used for X500 in the Exchange environment
		/// or the shortened version for other providers.
		/// </summary>
		public const uint EmailAddress = 0x3003001e;
		/// <summary>
		/// Specifies the display name of the message.
		/// Cannot be modified.
		/// </summary>
		public const uint DisplayName = 0x3001001E | PropType.UnicodeProp;
		/// <summary>
		/// Specifies the date and time that the message was posted in its final destination.
		/// </summary>
		public const uint DeliveryTime = 0x0E060040;
		/// <summary>
		/// Consolidates parts of the first, middle and last name of the item.
		/// May contain a title, first name, middle name, last name, appellation.
		/// </summary>
		public const uint FullName = 0x3001001f | PropType.UnicodeProp;
		/// <summary>
		/// Specifies the contact's job title.
		/// First letter can by lowercase to match Outlook Standard.
		/// </summary>
		public const uint Title = 0x3A17001F;
		/// <summary>
		/// Specifies the name of the company the recipient works for.
		/// </summary>
		public const uint CompanyName = 0x3A16001F;
		/// <summary>
		/// Specifies the title (for example: Mr., Dr.)of a recipient. 
		/// </summary>
		public const uint DisplayNamePrefix = 0x3A45001E;
		/// <summary>
		/// Specifies the contact's last name.
		/// </summary>
		public const uint Surname = 0x3A11001E;
		/// <summary>
		/// Specifies the recipient's SMTP email address.
		/// </summary>
		public const uint SmtpEmail = 0x39FE001E | PropType.UnicodeProp;
		/// <summary>
		/// Specifies the contact's middle name.
		/// </summary>
		public const uint MiddleName = 0x3A44001e | PropType.UnicodeProp;
		/// <summary>
		/// Specifies the item's first name.
		/// </summary>
		public const uint GivenName = 0x3A06001e | PropType.UnicodeProp;
		///<summary>
		/// Specifies the generation abbreviation that follows the full name of the contact.
		/// Example being Jr.
		///</summary>
		public const uint Generation = 0x3A05001E;
		///<summary>
		/// Specifies the URL of the business web page.
		/// </summary>
		public const uint BusinessHomePage = 0x3A51001E | PropType.UnicodeProp;
		///<summary>
		/// Specifies the URL of the personal web page.
		/// </summary>
		public const uint PersonalHomePage = 0x3A50001E | PropType.UnicodeProp;
		///<summary>
		/// Specifies the URL of an FTP site.
		/// </summary>
		public const uint FtpSite = 0x3A4C001E;
		/// <summary>
		/// Specifies the contact's initials.
		/// </summary>
		public const uint Initials = 0x3A0A001E;
		///<summary>
		/// Specifies the contact's assistant's phone number.
		/// </summary>
		public const uint AssistantPhone = 0x3A2E001E | PropType.UnicodeProp;
		/// <summary>
		/// Secondary phone number to the BusinessPhone.
		/// </summary>
		public const uint BusinessPhone = 0x3A08001E | PropType.UnicodeProp;
		///<summary>
		/// Second telephone number associated with the contact's business.
		///</summary>
		public const uint Business2Phone = 0x3A1B001E | PropType.UnicodeProp;
		///<summary>
		/// Specifies the contact's office fax number.
		///</summary>
		public const uint BusinessFax = 0x3A24001E | PropType.UnicodeProp;
		/// <summary>
		/// Specifies the contact's callback telephone number.
		/// </summary>
		public const uint CallbackPhone = 0x3A02001E | PropType.UnicodeProp;
		///<summary>
		/// Specifies the contact's car phone number.
		///</summary>
		public const uint CarPhone = 0x3A1E001E | PropType.UnicodeProp;
		///<summary>
		/// Specifies the contact's company's main phone number.
		///</summary>
		public const uint CompanyMainPhone = 0x3A57001E | PropType.UnicodeProp;
		/// <summary>
		/// Specifies the contact's main home phone number.
		/// </summary>
		public const uint HomePhone = 0x3A09001E | PropType.UnicodeProp;
		///<summary>
		/// Specifies the contact's secondary home phone number.
		///</summary>
		public const uint Home2Phone = 0x3A2F001E | PropType.UnicodeProp;
		///<summary>
		/// Specifies the contact's home fax number
		///</summary>
		public const uint HomeFax = 0x3A25001E | PropType.UnicodeProp;
		///<summary>
		/// Specifies the contact's ISDN number, typically entered by service companies.
		///</summary>
		public const uint ISDNNumber = 0x3A2D001E | PropType.UnicodeProp;
		/// <summary>
		/// Specifies the contact's cellular telephone number.
		/// </summary>
		public const uint MobilePhone = 0x3A1C001E | PropType.UnicodeProp;
		///<summary>
		/// Specifies a phone number other than any specifically named phone number.
		///</summary>
		public const uint OtherPhone = 0x3A1F001E | PropType.UnicodeProp;
		///<summary>
		/// Specifies the contact's primary fax number.
		///</summary>
		public const uint PrimaryFax = 0x3A23001E | PropType.UnicodeProp;
		///<summary>
		/// Specifies the contact's pager number.
		///</summary>
		public const uint Pager = 0x3A21001E | PropType.UnicodeProp;
		///<summary>
		/// Specifies the contact's primary phone number.
		///</summary>
		public const uint PrimaryPhone = 0x3A1A001E | PropType.UnicodeProp;
		///<summary>
		/// Specifies the contact's radio phone number.
		///</summary>
		public const uint RadioPhone = 0x3A1D001E | PropType.UnicodeProp;
		///<summary>
		/// Specifies the contact's telex number.
		///</summary>
		public const uint Telex = 0x3A2C001E | PropType.UnicodeProp;
		///<summary>
		/// Specifies the telecommunication device for deaf (TDD) number when the contact's business phone
		///</summary>
		public const uint TtyTdd = 0x3A4B001E | PropType.UnicodeProp;
		///<summary>
		/// Specifies the address where a contact lives.
		///</summary>
		public const uint PostalAddress = 0x3A15001E | PropType.UnicodeProp;
		///<summary>
		/// Specifies the name of the city of a business address.
		///</summary>
		public const uint Locality = 0x3A27001E | PropType.UnicodeProp;
		///<summary>
		/// Specifies the name of the country or region of the business address.
		///</summary>
		public const uint BusinessAddressCountry = 0x3A26001E;
		///<summary>
		/// Specifies the postal code or zip code of the business address.
		///</summary>
		public const uint PostalCode = 0x3A2A001E;
		///<summary>
		/// Specifies the post office box number of the contact's business.
		///</summary>
		public const uint BusindessPOBox = 0x3A2B001E;
		///<summary>
		/// Specifies the name of the state or province of the business address.
		///</summary>
		public const uint State = 0x3A28001E;
		///<summary>
		/// Specifies the street portion of the business address.
		///</summary>
		public const uint StreetAddress = 0x3A29001E;
		/// <summary>
		/// Specifies the name of the city of the home address.
		/// </summary>
		public const uint HomeCity = 0x3A59001E;
		/// <summary>
		/// Specifies the street portion of the home address.
		/// </summary>
		public const uint HomeStreet = 0x3A5D001E;
		/// <summary>
		/// Specifies the name of the state or province of the home address.
		/// </summary>
		public const uint HomeState = 0x3A5C001E;
		/// <summary>
		/// Specifies the name of the country or region of the home address.
		/// </summary>
		public const uint HomeCountry = 0x3A5A001E;
		/// <summary>
		/// Specifies the contact's home post office box number.
		/// </summary>
		public const uint HomePOBox = 0x3A5E001E;
		///<summary>
		/// Specifies the contact's home postal code or zip code.
		///</summary>
		public const uint HomePostalCode = 0x3A5B001E;
		///<summary>
		/// Specifies the name of the city of the other address.
		///</summary>
		public const uint OtherCity = 0x3A5F001E;
		///<summary>
		/// Specifies the street portion of the other address.
		///</summary>
		public const uint OtherStreet = 0x3A63001E;
		///<summary>
		/// Specifies the name of the state or province of the other address.
		///</summary>
		public const uint OtherState = 0x3A62001E;
		///<summary>
		/// Specifies the name of the country or region of the other address.
		///</summary>
		public const uint OtherCountry = 0x3A60001E;
		///<summary>
		/// Specifies the contact's other postal code or zip code.
		///</summary>
		public const uint OtherPostalCode = 0x3A61001E;
		///<summary>
		/// Specifies the post office box number of the other address.
		///</summary>
		public const uint OtherPOBox = 0x3A64001E;
		///<summary>
		/// Specifies the contact's department name.
		///</summary>
		public const uint DeptName = 0x3A18001E | PropType.UnicodeProp;
		///<summary>
		/// Specifies the name of the contact's manager.
		///</summary>
		public const uint MgrName = 0x3A4E001E | PropType.UnicodeProp;
		///<summary>
		/// Specifies the contact' office location information.
		///</summary>
		public const uint OfficeLocation = 0x3A19001E | PropType.UnicodeProp;
		///<summary>
		/// Specifies the name of the contact's assistant.
		///</summary>
		public const uint Assistant = 0x3A30001E | PropType.UnicodeProp;
		///<summary>
		/// Specifies the contact's profession.
		///</summary>
		public const uint Profession = 0x3A46001E | PropType.UnicodeProp;
		///<summary>
		/// Specifies the contact's nickname.
		///</summary>
		public const uint NickName = 0x3A4F001E | PropType.UnicodeProp;
		/// <summary>
		/// Specifies the contact's birthday, adjusted to remove the clock component.
		/// </summary>
		public const uint Birthday = 0x3A420040;
		///<summary>
		/// Specifies the name of the contact's spouse or partner.
		///</summary>
		public const uint SpouseName = 0x3A48001E | PropType.UnicodeProp;
		///<summary>
		/// Specifies the contact's wedding anniversary.
		///</summary>
		public const uint WeddingAnniversary = 0x3A410040;
		///<summary>
		/// Specifies the contact's account name.
		///</summary>
		public const uint Account = 0x3A00001E;
		///<summary>
		/// Specifies the name of the contact's computer network.
		///</summary>
		public const uint ComputerNetworkName = 0x3A49001E;
		///<summary>
		/// Specify a free-form text entry of the contact's children's names.
		///</summary>
		public const uint ChildNames = 0x3A58001E;
		///<summary>
		/// The customer ID.
		///</summary>
		public const uint CustomerID = 0x3A4A001E;
		///<summary>
		/// Specifies the contact's gender.
		///</summary>
		public const uint Gender = 0x3A4D0002;
		///<summary>
		/// Specifies the contact's government identification number.
		///</summary>
		public const uint GovermentIDNumber = 0x3A07001E;
		///<summary>
		/// Specifies the contact's hobbies.
		///</summary>
		public const uint Hobbies = 0x3A43101E;
		///<summary>
		/// Specifies the contact's language.
		///</summary>
		public const uint Language = 0x3A0C001E;
		///<summary>
		/// Specifies location information for the contact.
		///</summary>
		public const uint Location = 0x3A0D001E;
		///<summary>
		/// Specifies an organization ID number.
		///</summary>
		public const uint OrgIDNumber = 0x3A10001E;
		///<summary>
		/// Specifies who referred the contact.
		///</summary>
		public const uint ReferredBy = 0x3A47001E;

		///<summary>
		/// The web page with which the contact is associated.
		///</summary>
		public static uint WebPage;
		///<summary>
		/// How the entry is filed.
		///</summary>
		public static uint FileUnder;
		///<summary>
		/// The company XYZ (plus the contacts full name).
		///</summary>
		public static uint CompanyAndFullName;
		///<summary>
		/// The full name without any spaces.
		///</summary>
		public static uint CompanyLastFirstNoSpace;
		///<summary>
		/// The full name with spaces.
		///</summary>
		public static uint CompanyLastFirstSpaceOnly;
		///<summary>
		/// The full name and its associated company.
		///</summary>
		public static uint FullNameandCompany;
		///<summary>
		/// The last name and first name (plus suffix).
		///</summary>
		public static uint LastFirstAndSuffix;
		///<summary>
		/// The last name and first name with no spaces.
		///</summary>
		public static uint LastFirstNoSpace;
		///<summary>
		/// The last name and the first name without any spaces plus the associated company name.
		///</summary>
		public static uint LastFirstNoSpaceCompany;
		///<summary>
		/// The last name and the first name with space plus the associated company name.
		///</summary>
		public static uint LastFirstSpaceOnly;
		///<summary>
		/// The last name and the first name with space plus the associated company name.
		///</summary>
		public static uint LastFirstSpaceOnlyCompany;
		///<summary>
		/// The last name and the first name.
		///</summary>
		public static uint LastNameAndFirstName;
		///<summary>
		/// The name of the email address.
		///</summary>
		public static uint EmailOriginalDisplayName;
		///<summary>
		/// Email address.
		///</summary>
		public static uint EmailEmailAddress;
		///<summary>
		/// The email address type.
		///</summary>
		public static uint EmailAddrType;
		///<summary>
		/// The original entry id.
		///</summary>
		public static uint EmailOriginalEntryID;
		///<summary>
		/// The name of the email address.
		///</summary>
		public static uint Email2OriginalDisplayName;
		///<summary>
		/// Email address.
		///</summary>
		public static uint Email2OriginalAddress;
		///<summary>
		/// The email address type.
		///</summary>
		public static uint Email2AddrType;
		///<summary>
		/// The original entry id.
		///</summary>
		public static uint Email2OriginalEntryID;
		///<summary>
		/// The name of the email address.
		///</summary>
		public static uint Email3OriginalDisplayName;
		///<summary>
		/// Email address.
		///</summary>
		public static uint Email3OriginalAddress;
		///<summary>
		/// The email address type.
		///</summary>
		public static uint Email3AddrType;
		///<summary>
		/// The original entry id.
		///</summary>
		public static uint Email3OriginalEntryID;
		///<summary>
		/// The instant messaging address.
		///</summary>
		public static uint IMAddress;
		///<summary>
		/// The selected address.
		///</summary>
		public static uint SelectedAddress;
		///<summary>
		/// The home address.
		///</summary>
		public static uint HomeAddress;
		///<summary>
		/// The business address.
		///</summary>
		public static uint BusinessAddress;
		///<summary>
		/// Other address.
		///</summary>
		public static uint OtherAddress;
		///<summary>
		/// The city of the business address.
		///</summary>
		public static uint BusinessCity;
		///<summary>
		/// The street address of the business.
		///</summary>
		public static uint BusinessStreet;
		///<summary>
		/// The state of the business address.
		///</summary>
		public static uint BusinessState;
		///<summary>
		/// The country of the business address.
		///</summary>
		public static uint BusinessCountry;
		///<summary>
		/// The postal code of the business.
		///</summary>
		public static uint BusinessPostalCode;
		///<summary>
		/// The Post Office Box number of the business address.
		///</summary>
		public static uint BusinessPOBox;
		///<summary>
		/// Time of the reminder.
		///</summary>
		public static uint ReminderTime;
		///<summary>
		/// The free/busy address.
		///</summary>
		public static uint FreeBusyAddress;
		///<summary>
		/// The value for user defined field 1.
		///</summary>
		public static uint UserField1;
		///<summary>
		/// The value for user defined field 2.
		///</summary>
		public static uint UserField2;
		///<summary>
		/// The value for user defined field 3.
		///</summary>
		public static uint UserField3;
		///<summary>
		/// The value for user defined field 4.
		///</summary>
		public static uint UserField4;
		///<summary>
		/// A company in the Yomi language.
		///</summary>
		public static uint YomiCompanyName;
		///<summary>
		/// A first name in the Yomi language.
		///</summary>
		public static uint YomiFirstName;
		///<summary>
		/// A last name in the Yomi language.
		///</summary>
		public static uint YomiLastName;

		/// <summary>
		/// Contact fields mostly use Guids index 3. reminderTime is the exception and uses index 4,
		/// the same base code and index as the reminder in TaskProps and MailProps.
		/// </summary>
		private static PB webPage							= new PB (0x03 , 0x802B, PropType.StringProp);
		private static PB fileUnder							= new PB (0x03 , 0x8005, PropType.StringProp);
		private static PB companyAndFullName				= new PB (0x03 , 0x8018, PropType.StringProp);
		private static PB companyLastFirstNoSpace			= new PB (0x03 , 0x8032, PropType.StringProp);
		private static PB companyLastFirstSpaceOnly			= new PB (0x03 , 0x8033, PropType.StringProp);
		private static PB fullNameandCompany				= new PB (0x03 , 0x8019, PropType.StringProp);
		private static PB lastFirstAndSuffix				= new PB (0x03 , 0x8036, PropType.StringProp);
		private static PB lastFirstNoSpace					= new PB (0x03 , 0x8030, PropType.StringProp);
		private static PB lastFirstNoSpaceCompany			= new PB (0x03 , 0x8034, PropType.StringProp);
		private static PB	lastFirstSpaceOnly				= new PB (0x03 , 0x8031, PropType.StringProp);
		private static PB	lastFirstSpaceOnlyCompany		= new PB (0x03 , 0x8035, PropType.StringProp);
		private static PB	lastNameAndFirstName			= new PB (0x03 , 0x8017, PropType.StringProp);
		private static PB	emailOriginalDisplayName		= new PB (0x03 , 0x8080, PropType.StringProp);
		private static PB	emailEmailAddress				= new PB (0x03 , 0x8083, PropType.StringProp);
		private static PB	emailAddrType					= new PB (0x03 , 0x8082, PropType.StringProp);
		private static PB	emailOriginalEntryID			= new PB (0x03 , 0x8085, PropType.StringProp);
		private static PB	email2OriginalDisplayName		= new PB (0x03 , 0x8090, PropType.StringProp);
		private static PB	email2OriginalAddress			= new PB (0x03 , 0x8093, PropType.StringProp);
		private static PB	email2AddrType					= new PB (0x03 , 0x8092, PropType.StringProp);
		private static PB	email2OriginalEntryID			= new PB (0x03 , 0x8095, PropType.StringProp);
		private static PB	email3OriginalDisplayName		= new PB (0x03 , 0x80A0, PropType.StringProp);
		private static PB	email3OriginalAddress			= new PB (0x03 , 0x80A3, PropType.StringProp);
		private static PB	email3AddrType					= new PB (0x03 , 0x80A2, PropType.StringProp);
		private static PB	email3OriginalEntryID			= new PB (0x03 , 0x80A5, PropType.StringProp);
		private static PB	iMAddress						= new PB (0x03 , 0x8062, PropType.StringProp);
		/// <summary>
		/// The one integer-typed entry in this group; every other contact definition here is a
		/// string.
		/// </summary>
		private static PB	selectedAddress					= new PB (0x03 , 0x8022, PropType.IntProp);
		private static PB	homeAddress						= new PB (0x03 , 0x801a, PropType.StringProp);
		private static PB	businessAddress					= new PB (0x03 , 0x801b, PropType.StringProp);
		private static PB	otherAddress					= new PB (0x03 , 0x801c, PropType.StringProp);
		private static PB	businessCity					= new PB (0x03 , 0x8046, PropType.StringProp);
		private static PB	businessStreet					= new PB (0x03 , 0x8045, PropType.StringProp);
		private static PB	businessState					= new PB (0x03 , 0x8047, PropType.StringProp);
		private static PB	businessCountry					= new PB (0x03 , 0x8049, PropType.StringProp);
		private static PB	businessPostalCode				= new PB (0x03 , 0x8048, PropType.StringProp);
		private static PB	businessPOBox					= new PB (0x03 , 0x804a, PropType.StringProp);
		/// <summary>
		/// The same PB as TaskProps.reminderTime and MailProps.reminderTime, so all three public
		/// fields end up holding the same tag value.
		/// </summary>
		private static PB	reminderTime					= new PB (4 , 0x8502, PropType.DateTimeProp);
		private static PB	freeBusyAddress					= new PB (0x03 , 0x80d8, PropType.StringProp);
		private static PB	userField1						= new PB (0x03 , 0x804F, PropType.StringProp);
		private static PB	userField2						= new PB (0x03 , 0x8050, PropType.StringProp);
		private static PB	userField3						= new PB (0x03 , 0x8051, PropType.StringProp);
		private static PB	userField4						= new PB (0x03 , 0x8052, PropType.StringProp);
		private static PB	yomiCompanyName					= new PB (0x03 , 0x802e, PropType.StringProp);
		private static PB	yomiFirstName					= new PB (0x03 , 0x802c, PropType.StringProp);
		private static PB	yomiLastName					= new PB (0x03 , 0x802d, PropType.StringProp);
	}

	/// <summary>
	/// Task tags. All of them are named properties resolved by Init against the default store.
	/// </summary>
	public class TaskProps : ItemPlusProps
	{
		///<summary>
		///Contains the state of the reminder, specifically if the user has accepted the task.
		///</summary>
		public static uint ReminderOverride;
		///<summary>
		///Contains the reminder sound.
		///</summary>
		public static uint ReminderSound;
		///<summary>
		///Indicates whether or not the reminder was set.
		///</summary>
		public static uint ReminderSet;
		///<summary>
		///Contains the name of the reminder sound file for PR_REMINDER.
		///</summary>
		public static uint ReminderFile;
		///<summary>
		///Contains the time that the reminder would go off for the task.  Unlike PR_REMINDER_TIME,
		///the value of this property is changed when the task is moved with the Update function. 
		///</summary>
		public static uint ReminderTime;
		///<summary>
		///Contact names to keep track of for a task.
		///</summary>
		public static uint ContactNames;
		///<summary>
		///Date that the task is supposed to be started.
		///</summary>
		public static uint StartDate;
		///<summary>
		///Date that the task is supposed to be completed.
		///</summary>
		public static uint DueDate;
		///<summary>
		///Copy of one of the one-off recurring appointment times for a task.
		///Even though a task is never "on the calendar", there is a possibility
		///that it may have recurring dates/times or it may share the same time
		///as an appointment.
		///</summary>
		public static uint CommonStart;
		///<summary>
		///End date/time for the task.
		///</summary>
		public static uint CommonEnd;
		///<summary>
		///Contains the percentage of the work completed for the leader's task.
		///</summary>
		public static uint PercentComplete;
		///<summary>
		///Contains the date the task was actually completed.
		///</summary>
		public static uint DateCompleted;
		///<summary>
		///Contains the number of minutes between the start and end of
		///a task, ignoring any recurring pattern.
		///</summary>
		public static uint Duration;
		///<summary>
		///Indicates that the task is assigned to several people.
		///</summary>
		public static uint TeamTask;
		///<summary>
		///True if distmnt has indicated that the task has been completed, false otherwise.
		///</summary>
		public static uint Complete;
		///<summary>
		///Contains the total amount of work it will take to complete the task.
		///</summary>
		public static uint TotalWork;
		///<summary>
		///Contains the total amount of work completed for the task.
		///</summary>
		public static uint ActualWork;
		///<summary>
		///Contains the name of the owner of the task.  For a send column, the PR_OWNER
		///is set to the name of the person who sent the task, but this person will not
		///automatically be assigned the status of owner in the task.  For receive columns,
		///this column contains the name of the owner of the task.
		///</summary>
		public static uint Owner;
		///<summary>
		///Status of the task.
		///</summary>
		public static uint Status;
		///<summary>
		///Indicates whether a task is a recurring one.
		///</summary>
		public static uint IsRecurring;


		/// <summary>
		/// Task definitions mix Guids index 4 for reminder and common fields and index 2 for
		/// task-specific fields. Changing an index changes the property set the id is resolved in.
		/// </summary>
		private static PB reminderOverride		= new PB (4, 0x851C, PropType.BooleanProp);
		private static PB reminderSound			= new PB (4, 0x851E, PropType.StringProp);
		private static PB reminderSet			= new PB (4, 0x8503, PropType.BooleanProp);
		private static PB reminderFile			= new PB (4, 0x851F, PropType.StringProp);
		private static PB reminderTime			= new PB (4, 0x8502, PropType.DateTimeProp);
		private static PB contactNames			= new PB (4, 0x853a, PropType.StringArray);
		private static PB startDate				= new PB (2, 0x8104, PropType.DateTimeProp);
		private static PB dueDate				= new PB (2, 0x8105, PropType.DateTimeProp);
		private static PB commonStart			= new PB (4, 0x8516, PropType.DateTimeProp);
		private static PB commonEnd				= new PB (4, 0x8517, PropType.DateTimeProp);
		/// <summary>
		/// Stored as a double (DoubleProp 0x05), not as an integer percentage.
		/// </summary>
		private static PB percentComplete		= new PB (2, 0x8102, PropType.DoubleProp);
		private static PB dateCompleted			= new PB (2, 0x810f, PropType.DateTimeProp);
		private static PB duration				= new PB (2, 0x8106, PropType.IntProp);
		private static PB teamTask				= new PB (2, 0x8103, PropType.BooleanProp);
		private static PB complete				= new PB (2, 0x811c, PropType.BooleanProp);
		private static PB totalWork				= new PB (2, 0x8111, PropType.IntProp);
		private static PB actualWork			= new PB (2, 0x8110, PropType.IntProp);
		private static PB owner					= new PB (2, 0x811f, PropType.StringProp);
		private static PB status				= new PB (2, 0x8101, PropType.IntProp);
		private static PB isRecurring			= new PB (2, 0x8126, PropType.BooleanProp);
	}

	/// <summary>
	/// Mail tags. The constants are fixed ids; the static fields are resolved by Init.
	/// </summary>
	public class MailProps : ItemPlusProps
	{
		/// <summary>
		/// Represents the display names of blind carbon copy (BCC) recipients.
		/// </summary>
		public const uint Bcc = 0x0E020000 | PropType.StringProp;
		/// <summary>
		/// Represents the display names of carbon copy (Cc) recipients.
		/// </summary>
		public const uint Cc =			0x0E030000 | PropType.StringProp;
		/// <summary>
		/// Flag status, obsolete
		/// <remarks><para>To set or get message flag info, use MAPI
		/// property PR_FLAG_STATUS, MAPIUID PSETID_Common.
		/// </remarks>
		/// </summary>
		public const uint FlagStatus = 0x10900003 | PropType.IntProp;
		/// <summary>
		/// Name of sender that appears on the message
		/// </summary>
		public const uint From =		0x0C1A001E;
		/// <summary>
		/// Message text formatted as HTML
		/// Not used in Exchange
		/// </summary>
		public const uint HTMLBody = 0x10130102;
		/// <summary>
		/// Message text formatted as compressed Rich Text Format (RTF).
		/// </summary>
		public const uint RTFBody =	0x10090102;
		/// <summary>Specifies whether a message has attachments.</summary>
		public const uint HasAttachment		= 0x0E1B000B | PropType.BooleanProp;
		/// <summary>
		/// Read receipt requested
		/// Value is TRUE if a MAPI read receipt is requested; otherwise, the value is FALSE. Messaging users can turn on the request for a read receipt.
		/// </summary>
		public const uint ReadReceiptRequested		= 0x0029000B | PropType.BooleanProp;
		/// <summary>
		/// The display names of the Send As recipients of the message.
		/// </summary>
		public const uint ReceivedBy					= 0x0040001E;
		/// <summary>
		/// Reply requested
		/// If no value is supplied, assumed to be FALSE.
		/// </summary>
		public const uint ReplyRequested				= 0x0C17000B | PropType.BooleanProp;
		/// <summary>
		/// Email address of the sender of the mail
		/// </summary>
		public const uint SenderEmailAddress			= 0x0C1F001E;
		/// <summary>
		/// E-mail address type of the message sender.
		/// </summary>
		public const uint SenderEmailType				= 0x0C1E001E;
		/// <summary>
		/// sender of the message
		/// </summary>
		public const uint SenderName					= 0x0C1A001E;
		/// <summary>
		/// Entry identifier of the message sender
		/// </summary>
		public const uint SenderEntryId				= 0x0C190102;
		/// <summary>
		/// The time the message was sent, when given by the messaging user
		/// or assigned in the process of submission to a message transfer mechanism (MTA).
		/// </summary>
		public const uint SentOn =						0x00390040;
		/// <summary>
		///Represents a text string from the 7-bit ASCII character set. 
		///</summary>
		public const uint SentOnBehalfOf =				0x0042001E;
		/// <summary>
		/// Identifies the entry identifier of the "sent item" folder in the store in which the sender told the messaging system to store a copy of the message.
		/// </summary>
		public const uint SentMailEntryId				= 0x0E0A0102;
		/// <summary>
		/// The display names of the primary (To) recipients of the message.
		/// </summary>
		public const uint To		=					0x0E04001E;
		/// <summary>
		/// Contains the ASCII text of the transport-specific message header. In Exchange Server 2000 and 
		/// Exchange Server 2003,  Client applications must use the MIMEOLE object to retrieve the contents
		/// of the Internet message header instead of reading the PR_TRANSPORT_MESSAGE_HEADERS property directly.
		/// </summary>
		public const uint TransportMessageHeaders		= 0x007D001E;

		/// <summary>
		/// Indicates the missing date for a reminder. 
		/// </summary>
		public static uint FlagDueBy;
		/// <summary>
		/// Represents a text string from the 7-bit ASCII character set. Contains the requested action from a message's sender,
		/// so that a message can be tracked or followed up on. The string can be custom, if the user does not select one from
		/// the listed choices when setting the message flag.
		/// </summary>
		public static uint FlagRequest;
		/// <summary>
		///  Used to indicate whether the message is unread and has a reminder set.
		/// </summary>
		public static uint ReminderSet;
		/// <summary>
		/// Indicates when the reminder will be executed, in minutes before the item's start date/time.
		/// </summary>
		public static uint ReminderMinsBeforeStart;
		/// <summary>
		/// Contains the time that the reminder would go off for the item.
		/// </summary>
		public static uint ReminderTime;
		/// <summary>
		/// Contains the local time that a reply was made to a mail item.
		/// </summary>
		public static uint ReplyTime;
		/// <summary>
		/// Contains the voting response of a user to a previous voting request.
		/// </summary>
		public static uint VotingResponse;

		/// <summary>
		/// replyTime uses Guids index 1 while the other mail definitions use index 4. It matches
		/// AppointmentProps.replyTime.
		/// </summary>
		private static PB flagDueBy					= new PB (4, 0x8560, PropType.DateTimeProp );
		private static PB flagRequest				= new PB (4, 0x8530, PropType.StringProp );
		private static PB reminderSet				= new PB (4, 0x8503, PropType.BooleanProp );
		private static PB reminderMinsBeforeStart	= new PB (4, 0x8510, PropType.IntProp );
		private static PB reminderTime				= new PB (4, 0x8502, PropType.DateTimeProp );
		private static PB replyTime					= new PB (1, 0x8222, PropType.DateTimeProp );
		private static PB votingResponse			= new PB (4, 0x8524, PropType.StringProp );

	}

	/// <summary>
	/// PR_EXCEPTION_STARTTIME (PT_SYSTIME): Start of the exception as adjusted to local time. 
	/// PR_EXCEPTION_ENDTIME (PT_SYSTIME): End of the exception as adjusted to local time. 
	/// PR_ORIGINAL_DATE (PT_SYSTIME): Original date of the exception (the original start date of the rescheduled instance). 
	/// </summary>
	public class RecurExceptionProps : BaseProps
	{
		/// <summary>
		/// Fixed tags, with no lookup. The low word 0x0040 is DateTimeProp.
		/// </summary>
		public const uint Start		= 0x7FFB0040;
		public const uint End		= 0x7FFC0040;

		/// <summary>
		/// Original date of the exception
		/// the original start date of the rescheduled instance
		/// This is a UTC date-time 
		/// </summary>
		public static uint OriginalDate;
		
		/// <summary>
		/// The only named property here. OriginalDate stays 0 until Init runs for
		/// RecurExceptionProps.
		/// </summary>
		private static PB originalDate	= new PB (1, 0x8228, PropType.DateTimeProp) ;
	}

	/// <summary>
	/// Prop ids for the Appointment Items
	/// </summary>
	public class AppointmentProps : ItemPlusProps
	{
		///<summary>
		/// Specifies a string for the recipients of a contact's appointment.
		///</summary>
		public const uint Resources					= 0x0E02001E;
		///<summary>
		/// Calendar item notification control. Set to true if a response is requested.
		///</summary>
		public const uint ResponseRequired				= 0x0063000B;

		///<summary>
		/// Specifies whether an enhanced appointment exists on a specified day.
		///</summary>
		public static uint AllDayEvent;
		///<summary>
		/// Value returned is an integer representing the individual's recorded Free/Busy availability status.
		/// Default is 2 which means Busy.
		///</summary>
		public static uint BusyStatus;
		///<summary>
		/// In minutes of from Start to End. Start and End should always be set before trying to set or get the Duration.
		///</summary>
		public static uint Duration;
		///<summary>
		/// PR_END_DATE specifies the system date and time at which a meeting or appointment ends.
		///</summary>
		public static uint End;
		///<summary>
		/// Determines whether a calendar item occurs online.
		///</summary>
		public static uint IsMeetingOnline;
		///<summary>
		/// Contains  true  if the calendar item is a recurring 'master' item,  false .
		///</summary>
		public static uint IsRecurring;
		///<summary>
		/// Specifies the name of a lacation for a contact's appointment.
		///</summary>
		public static uint Location;
		///<summary>
		/// Contains an integer indicating the status of a recurring apointment or meeting.
		///</summary>
		public static uint MeetingStatus;
		///<summary>
		/// Specifies a contact's meeting workspace URL.
		///</summary>
		public static uint MeetingWorkspaceURL;
		///<summary>
		/// Indicates the state of an appointment and determines whether meeting updates are allowed. 0x01 = Appointment has changed (but may be appointment, meeting, or canceled meeting). 
		/// 0x02= Appointment is recurring (if this value is not set, appointment is not recurring). 
		/// 0x04 = Client is the meeting organizer. 
		/// 0x06 = A meeting has been canceled, but then reinstated. 
		/// The appointment or meeting might also be in progress. Setting this state kicks off correction of the recurrence instances before the recipients are notified.
		///</summary>
		public static uint RecurrenceState;
		///<summary>
		/// Contains a string value indicating the interval between the occurrences of the recurring appointment.
		///</summary>
		public static uint RecurrenceType;
		///<summary>
		/// Defines the recurrence scheme for an appointment or meeting.
		///</summary>
		public static uint RecurrencePattern;
		/// <summary>
		/// Used to indicate whether the item has a reminder set.
		/// </summary>
		public static uint ReminderSet;
		/// <summary>
		/// Indicates when the reminder will be executed, in minutes before the item's start date/time.
		/// </summary>
		public static uint ReminderMinsBeforeStart;
		/// <summary>
		/// Contains the time that the reminder would go off for the item.
		/// </summary>
		public static uint ReminderTime;
		/// <summary>
		/// Contains the local time when the item is next scheduled to be updated in the Folder object.
		/// </summary>
		public static uint ReplyTime;
		/// <summary>
		/// Indicates the required attendees of a meeting request. This is a list of e-mail address or SmtpAddress, separated by semicolons.
		/// </summary>
		public static uint RequiredAttendees;
		/// <summary>
		/// Indicates the optional attendees of a meeting request. This is a list of e-mail address or SmtpAddress, separated by semicolons.
		/// <value>This property is not supported on Exchange 2000.</value>
		/// </summary>
		public static uint OptionalAttendees;
		/// <summary>
		/// Indicates all attendees of a meeting request. This is a list of e-mail address or SmtpAddress, separated by semicolons.
		/// </summary>
		public static uint AllAttendees;
		/// <summary>
		/// Indicates the response status of meeting participants to a meeting or a meeting response.
		/// </summary>
		public static uint ResponseStatus;
		/// <summary>
		/// Indicates the date and time when the item starts.
		/// </summary>
		public static uint Start;
		
		/// <summary>
		/// Appointment definitions use Guids index 1, except the reminder trio, which uses index 4
		/// like mail and tasks.
		/// </summary>
		private static PB allDayEvent				= new PB (1, 0x8215, PropType.BooleanProp);
		private static PB busyStatus				= new PB (1, 0x8205, PropType.IntProp);
		private static PB duration					= new PB (1, 0x8213, PropType.IntProp);
		private static PB end						= new PB (1, 0x820E, PropType.DateTimeProp);
		private static PB isMeetingOnline			= new PB (1, 0x8204, PropType.BooleanProp);
		private static PB isRecurring				= new PB (1, 0x8223, PropType.BooleanProp);
		private static PB location					= new PB (1, 0x8208, PropType.StringProp);
		private static PB meetingStatus				= new PB (1, 0x8217, PropType.IntProp);
		private static PB meetingWorkspaceURL		= new PB (1, 0x8209, PropType.StringProp);
		/// <summary>
		/// Typed as binary here, while the public doc for RecurrenceState describes flag values.
		/// Readers get a byte array, not an int.
		/// </summary>
		private static PB recurrenceState			= new PB (1, 0x8216, PropType.BinaryProp);
		private static PB recurrenceType			= new PB (1, 0x8231, PropType.IntProp);
		private static PB recurrencePattern			= new PB (1, 0x8232, PropType.BinaryProp);
		private static PB reminderSet				= new PB (4, 0x8503, PropType.BooleanProp);
		private static PB reminderMinsBeforeStart	= new PB (4, 0x8510, PropType.IntProp);
		private static PB reminderTime				= new PB (4, 0x8502, PropType.DateTimeProp);
		private static PB replyTime					= new PB (1, 0x8222, PropType.DateTimeProp);
		/// <summary>
		/// A string of addresses separated by semicolons, not a recipient table.
		/// </summary>
		private static PB requiredAttendees			= new PB (1, 0x823b, PropType.StringProp);
		private static PB optionalAttendees			= new PB (1, 0x823c, PropType.StringProp);
		private static PB allAttendees				= new PB (1, 0x8238, PropType.StringProp);
		private static PB responseStatus			= new PB (1, 0x8218, PropType.IntProp);
		private static PB start						= new PB (1, 0x820D, PropType.DateTimeProp);
	}
}
