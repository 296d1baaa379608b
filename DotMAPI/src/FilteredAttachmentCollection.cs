/*
 * Gives indexed, name-based and foreach access to an item's attachment table. Count, the int
 * indexer and Find all work through the one table handed to the constructor. GetEnumerator instead
 * asks the parent item for a second table with the same filter handle, so enumerating leaves the
 * stored table's cursor alone. Dispose closes only the stored table; the enumerator's table goes
 * to the AttachmentEnumerator.
 */
using System;
using System.Collections;

namespace DotMAPI
{
  public class FilteredAttachmentCollection : IEnumerable, IDisposable
  {
    protected Store store;
    protected Item parent;
    protected nint hAttachTable;
    /// <summary>
    /// Zero for the unfiltered AttachmentCollection; the same value is reused each time
    /// GetEnumerator opens a table.
    /// </summary>
    protected nint hFilter;

    public FilteredAttachmentCollection(Store store, Item parent, nint hAttachTable, nint hFilter)
    {
      this.store = store;
      this.parent = parent;
      this.hAttachTable = hAttachTable;
      this.hFilter = hFilter;
    }

    public int Count
    {
      get
      {
        return GetCount();
      }
    }

    public Item Parent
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

    public Attachment this[int index]
    {

      get
      {
        return GetAttachment(index);
      }
    }

    /// <summary>
    /// Despite the parameter name, this lookup compares display names through Find.
    /// </summary>
    public Attachment this[string subject]
    {

      get
      {
        return Find(subject);
      }
    }

    public void Dispose()
    {
      if (hAttachTable != IntPtr.Zero)
      {
        int hr = FlatMAPI.CloseTable(hAttachTable);
        PropertyBag.HrCheck(hr, "Closing attachments");
        hAttachTable = IntPtr.Zero;
      }
    }

    public IEnumerator GetEnumerator()
    {
      nint hEnumTable;
      int hr = FlatMAPI.GetItemAttachments(parent.hItem, hFilter, out hEnumTable);
      PropertyBag.HrCheck(hr, "Getting attachment enumerator");
      return new AttachmentEnumerator(store, hEnumTable);
    }

    private int GetCount()
    {
      int count = 0;
      int hr = FlatMAPI.GetItemCount(hAttachTable, out count);
      PropertyBag.HrCheck(hr, "Getting items count");

      return count;
    }

    private Attachment GetAttachment(int index)
    {
      nint hAttach;
      // The index goes straight to the native table, and the result is passed to HrCheck with a
      // description.
      int hr = FlatMAPI.GetItemByIndex(hAttachTable, index, out hAttach);
      PropertyBag.HrCheck(hr, "Getting attachment by index");
      return new Attachment(store, hAttach);
    }

    public Attachment Find(string name)
    {
      // Rewinds the stored table's cursor, so each Find starts again at the first row.
      int hr = FlatMAPI.ResetTable(hAttachTable);
      PropertyBag.HrCheck(hr, "Resetting items");
      while (true)
      {
        nint hAttach;
        hr = FlatMAPI.GetNextItem(hAttachTable, out hAttach);
        // MAPI_E_NOT_FOUND marks the end of the table and yields null; any other failure leaves
        // the loop and is thrown as a MapiException carrying that code.
        if (hr != NSMapi.S_OK)
        {
          if (hr == NSMapi.MAPI_E_NOT_FOUND)
          {
            return null;
          }
          break;
        }
        // A wrapper is created for every row examined, not only for the match; string == is an
        // exact, case-sensitive comparison.
        Attachment attachment = new Attachment(store, hAttach);
        if (attachment.DisplayName == name)
        {
          return attachment;
        }
      }
      throw MapiException.Create("Attachment '" + name + "' not found", hr);
    }
  }
}
