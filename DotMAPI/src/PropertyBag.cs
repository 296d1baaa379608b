/*
 * Holds a store and a native handle and offers get, set and delete of property values by numeric
 * id, or by a named id that the store resolves from a GUID plus a name or number. Writes, deletes,
 * SaveChanges and Dispose check the native result through HrCheck and throw a MapiException. Reads
 * return whatever PropValReader yields, without checking its result. Setting null or an empty int,
 * string or DateTime array deletes the property instead.
 */
using System;
using System.Runtime.InteropServices;

namespace DotMAPI
{
	public class PropertyBag : IDisposable
	{
		/// <summary>
		/// Resolves named property ids; subclasses also reach the session through it.
		/// </summary>
		protected Store store;

		// hPropBag either identifies a properytbag object, or an actual object
		// that has properties to get/set (e.g. message or message store)
		private IntPtr handle;		// hMsg etc

		public PropertyBag(Store store, IntPtr handle)
		{
			this.store = store;
			this.handle = handle;
		}

		/// <summary>
		/// Zeroing the handle after a successful close makes later calls no-ops; if closing fails,
		/// HrCheck throws before the reset and the handle stays set.
		/// </summary>
		public void Dispose()
		{
			if (handle != IntPtr.Zero)
			{
				int hr = FlatMAPI.ClosePropBag(handle);
				HrCheck(hr, "Closing Item");
				handle = IntPtr.Zero;
			}
		}

		//-----------------------------------------------------------------
		// Properties

		public uint[] PropIds => GetPropIdList();

		//---

		public byte[] EntryId => (byte[])GetProperty(ItemProps.EntryId);

		//-----------------------------------------------------------------
		// Basic Properties methods

		public uint[] GetPropIdList() => Utils.GetPropIdList(handle);

		//---

		public static void HrCheck(int hr, string msg)
		{
			// Lowercases the first letter of msg: "Saving changes" with hr -2147467259 gives
			// "Error saving changes (hr=0x80004005)", since "x" formats the int's two's-complement
			// bits.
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
			return store.GetPropId(guid, name, propType, createIfNeeded);
		}

		//---

		public uint GetPropId(Guid guid, uint baseId, uint propType, bool createIfNeeded)
		{
			return store.GetPropId(guid, baseId, propType, createIfNeeded);
		}

		//-----------------------------------------------------------------
		// Property getting

		public object GetProperty(uint propId)
		{
			object obj = null;

			// Zero is rejected before any native call; the result code is not checked, so obj
			// keeps whatever the reader wrote through its out parameter.
			if (propId == 0)
				throw new MapiException("PropId cannot be '0");

			int hr = PropValReader.GetProperty(handle, propId, out obj);

			return obj;
		}

		//---

		public object GetProperty(Guid guid, string name)
		{
			// Resolved with type 0 and createIfNeeded false, unlike the delete and set paths
			// below, which pass true.
			uint propId = store.GetPropId(guid, name, 0, false);
			return GetProperty(propId);
		}

		//---

		public object GetProperty(Guid guid, uint baseId)
		{
			uint propId = store.GetPropId(guid, baseId, 0, false);
			return GetProperty(propId);
		}

		//-----------------------------------------------------------------
		// Property Setting

		public void DeleteProperty(uint propId)
		{
			if (propId == 0)
				throw new MapiException("PropId cannot be '0");

			int hr = FlatMAPI.DeleteProperty(handle, propId);
			HrCheck(hr, "Setting a property");
		}

		//---

		public void DeleteProperty(Guid guid, string name, uint propType)
		{
			// Deletion resolves the id with the caller's propType and createIfNeeded true.
			uint propId = store.GetPropId(guid, name, propType, true);
			DeleteProperty(propId);
		}

		//---

		public void DeleteProperty(Guid guid, uint baseId, uint propType)
		{
			uint propId = store.GetPropId(guid, baseId, propType, true);
			DeleteProperty(propId);
		}

		//
		// Save changes
		//

		public void SaveChanges()
		{
			int hr = FlatMAPI.SaveChanges(handle);
			HrCheck(hr, "Saving changes");
		}

		//
		//  Setting multi-valued props with array of length 0, causes the prop to be
		//  deleted (FB 3791)
		private bool IsEmpty(object obj)
		{
			// Only these four cases count as empty; an empty byte[] or any other array type is
			// written as is.
			if (obj == null)
				return true;
			else if (obj is int[] && ((int[])obj).Length == 0)
				return true;
			else if (obj is string[] && ((string[])obj).Length == 0)
				return true;
			else if (obj is DateTime[] && ((DateTime[])obj).Length == 0)
				return true;
			else
				return false;
		}

		//---

		public void SetProperty(uint propId, object obj)
		{
			// The empty check runs before the zero check, so SetProperty(0, null) reaches
			// DeleteProperty and throws there with the same message.
			if (IsEmpty(obj))
			{
				DeleteProperty(propId);
				return;
			}

			if (propId == 0)
				throw new MapiException("PropId cannot be '0");

			int hr = PropValWriter.SetProperty(handle, propId, obj);
			HrCheck(hr, "Setting a property");
		}

		//---

		public void SetProperty(Guid guid, string name, uint propType, object obj)
		{
			if (IsEmpty(obj))
			{
				DeleteProperty(guid, name, propType);
				return;
			}

			// Resolved with createIfNeeded true, so a named write passes the same flag as a named
			// delete.
			uint propId = store.GetPropId(guid, name, propType, true);
			SetProperty(propId, obj);
		}

		//---

		public void SetProperty(Guid guid, uint baseId, uint propType, object obj)
		{
			if (IsEmpty(obj))
			{
				DeleteProperty(guid, baseId, propType);
				return;
			}

			uint propId = store.GetPropId(guid, baseId, propType, true);
			SetProperty(propId, obj);
		}

		//-----------------------------------------------------------------

		public CustomPropInfo GetCustomPropInfo(uint propId)
		{
			IntPtr hP;
			CustomPropInfo propInfo = null;

			int hr = FlatMAPI.GetCustomPropInfo(handle, propId, out hP);
			// Returns null when the native lookup fails.
			if (hr == NSMapi.S_OK)
			{
				// Native layout: the returned pointer points to a block of three pointer-sized
				// fields (guid pointer, kind, id or name pointer).
				propInfo = new CustomPropInfo();

				hP = Marshal.ReadIntPtr(hP); // Skip pointer to size

				IntPtr hGuid = Marshal.ReadIntPtr(hP, 0 * IntPtr.Size);
				// Kind and numeric id are read as 32-bit ints at pointer-sized offsets, so on
				// 64-bit the slots are 8 bytes apart, at offsets 8 and 16.
				int iKind = Marshal.ReadInt32(hP, 1 * IntPtr.Size);
				int iID = Marshal.ReadInt32(hP, 2 * IntPtr.Size);

				propInfo.guid = (Guid)Marshal.PtrToStructure(hGuid, typeof(Guid));

				if (iKind == 0) // MNID_ID
				{
					propInfo.customType = CustomType.Number;
					propInfo.id = (uint)iID;
				}
				else
				{
					propInfo.customType = CustomType.Name;
					// For a named property the third slot holds a string pointer rather than a
					// number, so it is reread as an IntPtr.
					propInfo.name = Marshal.PtrToStringAuto(Marshal.ReadIntPtr(hP, 2 * IntPtr.Size));
				}

				FlatMAPI.FreeCustomPropInfo(hP);
			}
			return propInfo;
		}
	}
}
