/*
 * Exposes an address list's entries as a collection over a native entry table. Count, the integer
 * indexer and Find all use hAddressItemTable and share its cursor. GetEnumerator instead asks the
 * parent list for a new table with the same filter, so foreach does not move that cursor. Entries
 * are returned as wrappers built by Entry.CreateEntryWrapper.
 */
using System;
using System.Collections;

namespace DotMAPI
{
  /// <summary>
  /// Owns an address entry table; the enumerator gets a table of its own.
  /// </summary>
  public class FilteredEntryCollection : IEnumerable, IDisposable
  {
    protected Store store;
    protected AddressList parent;
    protected nint hAddressItemTable;
    protected nint hFilter;

    public FilteredEntryCollection(Store store, AddressList parent, nint hAddressItemTable, nint hFilter)
    {
      this.hAddressItemTable = hAddressItemTable;
      this.store = store;
      this.parent = parent;
      this.hFilter = hFilter;
    }

    public int Count
    {
      get
      {
        return GetCount();
      }
    }

    public Session Session
    {
      get
      {
        return store.session;
      }
    }

    public Entry this[int index]
    {

      get
      {
        return GetEntry(index);
      }
    }

    public Entry this[string name]
    {

      get
      {
        return Find(name);
      }
    }

    public void Dispose()
    {
      if (hAddressItemTable != IntPtr.Zero)
      {
        int hr = FlatMAPI.CloseTable(hAddressItemTable);
        PropertyBag.HrCheck(hr, "Closing addr items");
        hAddressItemTable = IntPtr.Zero;
      }
    }

    public IEnumerator GetEnumerator()
    {
      nint hEnumTable;
      // The new table belongs to the returned AddrItemEnumerator and is closed when that
      // enumerator is disposed.
      int hr = FlatMAPI.GetAddressEntries(parent.hList, hFilter, out hEnumTable);
      PropertyBag.HrCheck(hr, "Getting addritem enumerator");
      return new AddrItemEnumerator(store, hEnumTable);
    }

    private int GetCount()
    {
      int count = 0;
      int hr = FlatMAPI.GetItemCount(hAddressItemTable, out count);
      PropertyBag.HrCheck(hr, "Getting addritem count");

      return count;
    }

    private Entry GetEntry(int index)
    {
      nint hAddrItem;
      // The index goes straight to the native table, so an out-of-range index surfaces as an
      // exception from HrCheck, with the index in its message.
      int hr = FlatMAPI.GetItemByIndex(hAddressItemTable, index, out hAddrItem);
      PropertyBag.HrCheck(hr, "Getting addritem by index=" + index);
      return Entry.CreateEntryWrapper(store, hAddrItem);
    }

    public Entry Find(string name)
    {
      // Resetting first makes every search scan from the first row; the cursor is left just past
      // the match or at the end of the table.
      int hr = FlatMAPI.ResetTable(hAddressItemTable);
      PropertyBag.HrCheck(hr, "Resetting addritems");
      while (true)
      {
        nint hEntry;
        hr = FlatMAPI.GetNextItem(hAddressItemTable, out hEntry);
        if (hr != NSMapi.S_OK)
        {
          if (hr == NSMapi.MAPI_E_NOT_FOUND)
          {
            return null;
          }
          // Any failure other than running out of rows leaves the loop and is thrown below with
          // its HRESULT.
          break;
        }
        object value;
        // The name is read from the raw handle, and a wrapper is built only for a match. Entries
        // that lack a string display name are skipped, not treated as errors.
        hr = PropValReader.GetProperty(hEntry, 0x3001001Fu, out value);
        if ((hr == NSMapi.S_OK) && (value != null) && (value is string))
        {
          string valName = (string)value;
          if (valName == name)
          {
            return Entry.CreateEntryWrapper(store, hEntry);
          }
        }

      }
      throw MapiException.Create("Item '" + name + "' not found", hr);
    }
  }
}
