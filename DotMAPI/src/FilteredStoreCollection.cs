using System;
using System.Collections;

namespace DotMAPI
{
	/// <summary>
	/// Describes the list of stores not sorted in any particular order;
	/// mainly obtained by restricting a list.
	/// </summary>
	public class FilteredStoreCollection : IEnumerable, IDisposable
	{
		///////////////////////////////////////////////////////////////////
		// Public methods

		// Construct an FilteredStoreCollection from a mapi handle
		public FilteredStoreCollection(Session session, IntPtr hStoreTable, IntPtr hFilter)
		{
			this.session = session;
			this.hStoreTable = hStoreTable;
			this.hFilter = hFilter;
		}

		public void Dispose()
		{
			if (hStoreTable != IntPtr.Zero)
			{
				int hr = FlatMAPI.CloseTable(hStoreTable);
				PropertyBag.HrCheck(hr, "Closing items");
				hStoreTable = IntPtr.Zero;
			}
		}

		// Extract the IEnumerator
		public IEnumerator GetEnumerator()
		{
			IntPtr hStoreEntryEnumerator;
			// Each enumeration asks the session for stores through hFilter, not through
			// hStoreTable, so Count and the indexer can see a different list.
			int hr = FlatMAPI.GetStores(session.hSession, hFilter, out hStoreEntryEnumerator);
			PropertyBag.HrCheck(hr, "Getting item enumerator");
			return new StoreEnumerator(session, hStoreEntryEnumerator);
		}

		/// <summary>
		/// Used by the ItemCollection indexer to get the number of items in the Collection
		/// </summary>
		/// <returns></returns>
		private int GetCount()
		{
			int iCount;
			int hr = FlatMAPI.GetItemCount(hStoreTable, out iCount);
			PropertyBag.HrCheck(hr, "Getting items count");
			return iCount;
		}

		/// <summary>
		/// Implements the ItemCollection indexer
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		private Store GetStore(int index)
		{
			IntPtr hStore;
			int hr = FlatMAPI.GetItemByIndex(hStoreTable, index, out hStore);
			PropertyBag.HrCheck(hr, "Getting store by index");
			return new Store(session, hStore);
		}

		public Store Find(string name)
		{
			// Reset the table ready for searching
			int hr = FlatMAPI.ResetTable(hStoreTable);
			PropertyBag.HrCheck(hr, "Resetting items");

			// Step through the table to the last item
			for (;;)
			{
				IntPtr hStore;
				hr = FlatMAPI.GetNextItem(hStoreTable, out hStore);
				if (hr != 0)
				{
					// This result ends the search with null. Any other failure leaves the loop and
					// throws with that code.
					if (hr == NSMapi.MAPI_E_NOT_FOUND)
						return null;
					break;
				}
				Store store = new Store(session, hStore);
				if (store.Name == name)
					return store;
			}

			throw MapiException.Create("Store '" + name + "' not found", hr);
		}

		///////////////////////////////////////////////////////////////////
		// Public properties

		public int Count
		{ get { return (GetCount()); } }

		public Session Session
		{ get { return (session); } }

		///////////////////////////////////////////////////////////////////
		// Internal Indexer

		/// <summary>
		/// This is the index into the MAPI collection table, not the
		/// index into any allocated item array.
		/// </summary>
		public Store			this[int index]			{ get { return GetStore(index); } }
		public Store			this[string subject]	{ get { return Find(subject); } }

		/// <summary>
		/// Stores the MAPI collection for access
		/// </summary>
		protected Session		session;
		protected IntPtr		hStoreTable;
		protected IntPtr		hFilter;

	} // FilteredStoreCollection class

	/// <summary>
	/// Enumerater over a set of Store objects.
	/// </summary>
	public class StoreEnumerator : IEnumerator, IDisposable
	{
		///////////////////////////////////////////////////////////////////
		// Public methods

		// Construct an StoreEnumerator from a mapi handle
		public StoreEnumerator(Session session, IntPtr hStoreTable)
		{
			this.session = session;
			this.hStoreTable = hStoreTable;
		}

		public void Dispose()
		{
			if (hStoreTable != IntPtr.Zero)
			{
				int hr = FlatMAPI.CloseTable(hStoreTable);
				PropertyBag.HrCheck(hr, "Closing item enumerator");
				hStoreTable = IntPtr.Zero;
			}
		}

		private object GetCurrent()
		{
			Store store = null;
			if (hCurrentStore != IntPtr.Zero)
				store = new Store(session, hCurrentStore);
			return store;
		}

		public bool MoveNext()
		{
			// Clearing first makes a failed read end the enumeration rather than repeat the last
			// store.
			hCurrentStore = IntPtr.Zero;
			IntPtr hStore;
			int hr = FlatMAPI.GetNextItem(hStoreTable, out hStore);
			if (hr == 0)
				hCurrentStore = hStore;
			return (hCurrentStore != IntPtr.Zero);
		}

		public void Reset()
		{
			int hr = FlatMAPI.ResetTable(hStoreTable);
			PropertyBag.HrCheck(hr, "Resetting items");
		}

		///////////////////////////////////////////////////////////////////
		// Public properties

		public object Current
		{ get { return GetCurrent(); } }

		///////////////////////////////////////////////////////////////////
		// Private members

		/// <summary>
		/// Stores the MAPI collection for access
		/// </summary>
		protected Session	session;
		protected IntPtr	hStoreTable;
		IntPtr				hCurrentStore = IntPtr.Zero;

	} // StoreEnumerator class
}
