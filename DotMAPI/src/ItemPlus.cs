/*
 * Extends Item with the properties and recipient handling shared by the richer item types, each
 * property again reading or writing the native value on every access. Recipients move between the
 * item and a RecipientList by handle: GetRecipients wraps a native list in the store's session,
 * and SetRecipients applies a list to the item with ModifyType.Set.
 */
using System;

namespace DotMAPI
{
	public class ItemPlus : Item
	{
		/// <summary>
		/// Passes itemType through to Item; the store and handle end up in PropertyBag as well.
		/// </summary>
		public ItemPlus(Store store, IntPtr hItem, ItemType itemType)
			: base(store, hItem, itemType)
		{
			this.hItem = hItem;
		}

		//-------------------------------------------------------------------
		// Properties

		public string BillingInfo
		{
			get { return (string)GetProperty(ItemPlusProps.BillingInfo); }
			set { this.SetProperty(ItemPlusProps.BillingInfo, value); }
		}

		public string[] Companies
		{
			get { return (string[])GetProperty(ItemPlusProps.Companies); }
			set { this.SetProperty(ItemPlusProps.Companies, value); }
		}

		//-------------------------------------------------------------------
		// Recipient related methods
		//

		public void SetRecipients(RecipientList list)
		{
			// Sends the list's native handle with ModifyType.Set so the item's recipients are set
			// from that list; HrCheck throws on failure.
			int hr = FlatMAPI.ModifyRecipients(hItem, list.handle, ModifyType.Set);
			HrCheck(hr, "Modify Recipients");
		}

		//---

		public RecipientList GetRecipients()
		{
			IntPtr hList;
			int hr = FlatMAPI.GetRecipients(hItem, out hList);
			HrCheck(hr, "Getting Recipients");
			// The list is given the store's session rather than the store, matching Recipient,
			// which resolves named ids and opens address entries through a Session.
			return new RecipientList(this.Session, hList);
		}

		//-------------------------------------------------------------------
		//
		// Properties
		//

		public string ConversationTopic
		{
			get { return (string)GetProperty(ItemPlusProps.ConversationTopic); }
			set { this.SetProperty(ItemPlusProps.ConversationTopic, value); }
		}

		//---

		public byte[] ConversationIndex
		{
			get { return (byte[])GetProperty(ItemPlusProps.ConversationIndex); }
			set { this.SetProperty(ItemPlusProps.ConversationIndex, value); }
		}

		//---

		public Importance Importance
		{
			get { return (Importance)GetProperty(ItemPlusProps.Importance); }
			set { this.SetProperty(ItemPlusProps.Importance, value); }
		}

		//---

		public int Milage
		{
			get { return (int)GetProperty(ItemPlusProps.Milage); }
			set { this.SetProperty(ItemPlusProps.Milage, value); }
		}

		//---

		public bool NoAging
		{
			// A bool value is written as is, since IsEmpty only treats null and empty int, string
			// or DateTime arrays as empty.
			get { return (bool)GetProperty(ItemPlusProps.NoAging); }
			set { this.SetProperty(ItemPlusProps.NoAging, value); }
		}

		//---

		public int Sensitivity
		{
			get { return (int)GetProperty(ItemPlusProps.Sensitivity); }
			set { this.SetProperty(ItemPlusProps.Sensitivity, value); }
		}

		//---

		public bool Unread => !MsgFlagTest(MsgFlag.WasRead);
	}
}
