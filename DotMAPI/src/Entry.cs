/*
 * Wraps a MAPI entry handle as a property bag. CreateEntryWrapper reads the handle's object-type
 * property and returns a contact, distribution-list or plain entry wrapper to match. Dispose
 * closes the handle and then clears it.
 */
using System;

namespace DotMAPI
{
	public class Entry : PropertyBag, IDisposable
	{
		// |
		// V Public methods
		// |

		public Entry(Store store, IntPtr hEntry)
			: base(store, hEntry)
		{
			this.hEntry = hEntry;
		}

		public void Dispose()
		{
			if (hEntry != IntPtr.Zero)
			{
				int hr = FlatMAPI.ClosePropBag(hEntry);
				HrCheck(hr, "Closing Entry");
				// Clearing the handle makes any later Dispose call do nothing.
				hEntry = IntPtr.Zero;
			}
		}

		// |
		// V Public Members
		// |

		public string DisplayName
		{
			get { return (string)GetProperty(0x3001001Fu); }
			set { SetProperty(0x3001001Fu, value); }
		}

		public static Entry CreateEntryWrapper(Store store, IntPtr hEntry)
		{
			Entry entry = null;
			object objectType;
			int hr = PropValReader.GetProperty(hEntry, RecipientProps.ObjectType, out objectType);
			HrCheck(hr, "Reading ObjectType Property");
			// The boxed value must be an int to unbox here.
			EntryType et = (EntryType)(int)objectType;
			if (et == EntryType.Contact)
				entry = new ContactEntry(store, hEntry);
			else if (et == EntryType.DistributionList)
				entry = new DistListEntry(store, hEntry);
			else
				entry = new Entry(store, hEntry);
			return entry;
		}

		public IntPtr hEntry;

	} // class Entry
}
