/*
 * Gives indexed, subject-based and foreach access to a folder's item table, optionally limited by
 * a native filter. Count, the int indexer and Find read the table passed in, and each row becomes
 * a typed wrapper through Item.CreateItemWrapper. GetEnumerator instead opens a second table on
 * the parent folder with the stored filter and hands it to an ItemEnumerator. Find rewinds the
 * stored table and walks it row by row.
 */
using System;
using System.Collections;

namespace DotMAPI
{
  /// <summary>
  /// The table handle is owned here and closed by Dispose; the enumerator gets a table of its own.
  /// </summary>
  public class FilteredItemCollection : IEnumerable, IDisposable
  {
    protected Store store;
    protected Folder parent;
    protected nint hItemTable;
    /// <summary>
    /// Zero for the unfiltered ItemCollection; passed unchanged each time GetEnumerator opens a
    /// table.
    /// </summary>
    protected nint hFilter;

    public FilteredItemCollection(Store store, Folder parent, nint hItemTable, nint hFilter)
    {
      this.store = store;
      this.parent = parent;
      this.hItemTable = hItemTable;
      this.hFilter = hFilter;
    }

    public int Count
    {
      get
      {
        return GetCount();
      }
    }

    public Folder Parent
    {
      get
      {
        return parent;
      }
    }

    public Session Session
    {
      get
      {
        return store.session;
      }
    }

    public Store Store
    {
      get
      {
        return store;
      }
    }

    public Item this[int index]
    {

      get
      {
        return GetItem(index);
      }
    }

    /// <summary>
    /// Looks up by subject through Find, so it returns null when no row matches.
    /// </summary>
    public Item this[string subject]
    {

      get
      {
        return Find(subject);
      }
    }

    public void Dispose()
    {
      if (hItemTable != IntPtr.Zero)
      {
        int hr = FlatMAPI.CloseTable(hItemTable);
        PropertyBag.HrCheck(hr, "Closing items");
        hItemTable = IntPtr.Zero;
      }
    }

    public IEnumerator GetEnumerator()
    {
      nint hEnumTable;
      // The table opened here belongs to the returned ItemEnumerator, whose Dispose closes it; the
      // collection's own table is untouched.
      int hr = FlatMAPI.GetItems(parent.hFolder, hFilter, 0, null, out hEnumTable);
      PropertyBag.HrCheck(hr, "Getting item enumerator");
      return new ItemEnumerator(store, hEnumTable);
    }

    private int GetCount()
    {
      int count = 0;
      int hr = FlatMAPI.GetItemCount(hItemTable, out count);
      PropertyBag.HrCheck(hr, "Getting items count");

      return count;
    }

    private Item GetItem(int index)
    {
      nint hItem;
      int hr = FlatMAPI.GetItemByIndex(hItemTable, index, out hItem);
      PropertyBag.HrCheck(hr, "Getting item by index");
      return DotMAPI.Item.CreateItemWrapper(store, hItem);
    }

    /// <summary>
    /// Resets the table cursor first. Returns null when the table runs out; any other error throws.
    /// </summary>
    public Item Find(string subject)
    {
      int hr = FlatMAPI.ResetTable(hItemTable);
      PropertyBag.HrCheck(hr, "Resetting items");
      while (true)
      {
        nint hItem;
        hr = FlatMAPI.GetNextItem(hItemTable, out hItem);
        if (hr != NSMapi.S_OK)
        {
          if (hr == NSMapi.MAPI_E_NOT_FOUND)
          {
            return null;
          }
          break;
        }
        // Every row scanned gets a wrapper; string == is an exact, case-sensitive comparison, and
        // the first match wins.
        Item item = DotMAPI.Item.CreateItemWrapper(store, hItem);
        if (item.Subject == subject)
        {
          return item;
        }
      }
      // Reached only after a failure other than MAPI_E_NOT_FOUND, and hr carries that failure's
      // code.
      throw MapiException.Create("Item '" + subject + "' not found", hr);
    }
  }
}
