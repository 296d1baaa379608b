/*
 * Wraps a native recipient handle with the same read-side property API as PropertyBag, but bound
 * to a Session and using recipient-specific FlatMAPI and PropValReader calls. Named ids resolve
 * through the session, and reads do not check the native result. Resolved and SmtpEmail both
 * depend on EntryId: a non-empty entry id marks the recipient resolved and is opened through the
 * session to fetch the address. Dispose closes the handle once.
 */
using System;
using System.Runtime.InteropServices;

namespace DotMAPI
{
	public class Recipient : IDisposable
	{
		protected Session session;
		private IntPtr handle;		// hRecip

		public Recipient(Session session, IntPtr handle)
		{
			this.session = session;
			this.handle = handle;
		}

		public void Dispose()
		{
			// Same once-only close as PropertyBag.Dispose: the handle is zeroed only after
			// CloseRecipient succeeds.
			if (handle != IntPtr.Zero)
			{
				int hr = FlatMAPI.CloseRecipient(handle);
				HrCheck(hr, "Closing Recipient Object");
				handle = IntPtr.Zero;
			}
		}

		//---

		public RecipientType RecipientType => (RecipientType)GetProperty(RecipientProps.RecipientType);

		//---

		public string AddressType => (string)GetProperty(RecipientProps.AddressType);
		public string DisplayName => (string)GetProperty(RecipientProps.DisplayName);
		public string EmailAddress => (string)GetProperty(RecipientProps.EmailAddress);

		//---

		public string SmtpEmail => GetSmtpEmail();

		//---

		public byte[] EntryId => (byte[])GetProperty(RecipientProps.EntryId);

		//---

		public bool Resolved
		{
			get
			{
				// Reads EntryId from the native recipient each time; null or zero length counts as
				// unresolved.
				byte[] ba = this.EntryId;
				return (ba != null && ba.Length > 0);
			}
		}

		//-----------------------------------------------------------------
		// Properties

		public uint[] PropIds => GetPropIdList();

		//-----------------------------------------------------------------
		// Basic Properties methods

		public uint[] GetPropIdList()
		{
			IntPtr hPropIds;
			int hr = FlatMAPI.GetRecipientPropIdList(handle, out hPropIds);
			HrCheck(hr, "Getting PropId list");

			// The native block starts with an Int32 count followed by that many Int32 ids; with
			// count 3 the ids sit at offsets 4, 8 and 12.
			int count = Marshal.ReadInt32(hPropIds, 0);
			uint[] propIds = new uint[count];
			for (int i = 0; i < count; ++i)
				propIds[i] = (uint)Marshal.ReadInt32(hPropIds, 4 * (i + 1));

			// Always call FreePropIdList
			hr = FlatMAPI.FreePropIdList(hPropIds);
			// If freeing fails, HrCheck throws and the copied ids are not returned.
			HrCheck(hr, "Freeing PropId list");

			return propIds;
		}

		//-----------------------------------------------------------------
		// Address Book methods

		public string GetSmtpEmail()
		{
			string smtpEmail = null;

			byte[] entryId = this.EntryId;
			// Without an entry id, null is returned and the session is not touched.
			if (entryId != null && entryId.Length > 0)
			{
				// OpenItem's result is cast to ContactItem, so any other wrapper type makes the
				// cast throw InvalidCastException; the using block disposes the opened item.
				using (ContactItem ab = (ContactItem)session.OpenItem(entryId))
				{
					smtpEmail = ab.SmtpEmail;
				}
			}

			return smtpEmail;
		}

		//---

		public static void HrCheck(int hr, string msg)
		{
			if (hr != NSMapi.S_OK)
			{
				msg = Char.ToLower(msg[0]) + msg.Substring(1);
				msg = "Error " + msg + " (hr=0x" + hr.ToString("x") + ")";
				throw MapiException.Create(msg, hr);
			}
		}

		//-----------------------------------------------------------------
		// Named Property support

		public uint GetPropId(Guid guid, string name, uint propType, bool createIfNeeded)
		{
			return session.GetPropId(guid, name, propType, createIfNeeded);
		}

		//---

		public uint GetPropId(Guid guid, uint baseId, uint propType, bool createIfNeeded)
		{
			return session.GetPropId(guid, baseId, propType, createIfNeeded);
		}

		//-----------------------------------------------------------------
		// Property getting

		public object GetProperty(uint propId)
		{
			object obj = null;

			if (propId == 0)
				throw new MapiException("PropId cannot be '0");

			// Uses the recipient-specific reader; as in PropertyBag, the result code is not
			// checked.
			int hr = PropValReader.GetRecipientProperty(handle, propId, out obj);

			return obj;
		}

		//---

		public object GetProperty(Guid guid, string name)
		{
			// Type 0 and createIfNeeded false, as in PropertyBag's named reads.
			uint propId = session.GetPropId(guid, name, 0, false);
			return GetProperty(propId);
		}

		public object SetProperty(Guid guid, string name)
		{
			uint propId = session.GetPropId(guid, name, 0, false);
			return GetProperty(propId);
		}

		//---

		public object GetProperty(Guid guid, uint baseId)
		{
			uint propId = session.GetPropId(guid, baseId, 0, false);
			return GetProperty(propId);
		}
	}
}
