/*
 * Walks a folder's item table for foreach and turns each row handle into a typed Item wrapper.
 * MoveNext fetches the next handle, Current wraps it, Reset rewinds the native cursor and Dispose
 * closes the table.
 */
using System;
using System.Collections;

namespace DotMAPI
{
  public class ItemEnumerator : IEnumerator, IDisposable
  {
    protected Store store;
    protected nint hItemTable;
    private nint hCurrentItem = IntPtr.Zero;

    public ItemEnumerator(Store store, nint hItemTable)
    {
      this.store = store;
      this.hItemTable = hItemTable;
    }

    public void Dispose()
    {
      if (hItemTable != IntPtr.Zero)
      {
        int hr = FlatMAPI.CloseTable(hItemTable);
        PropertyBag.HrCheck(hr, "Closing item enumerator");
        hItemTable = IntPtr.Zero;
      }
    }

    public object Current
    {
      get
      {
        return GetCurrent();
      }
    }

    object GetCurrent()
    {
      Item item = null;
      if (hCurrentItem != IntPtr.Zero)
      {
        // Returns null before the first MoveNext and after the end; otherwise it builds a new
        // wrapper on every read.
        item = Item.CreateItemWrapper(store, hCurrentItem);
      }
      return item;
    }

    public bool MoveNext()
    {
      // Cleared first so that a failed fetch leaves Current null as well as making MoveNext return
      // false.
      hCurrentItem = IntPtr.Zero;
      nint hItem;
      int hr = FlatMAPI.GetNextItem(hItemTable, out hItem);
      if (hr == NSMapi.S_OK)
      {
        hCurrentItem = hItem;
      }
      return (hCurrentItem != IntPtr.Zero);
    }

    public void Reset()
    {
      int hr = FlatMAPI.ResetTable(hItemTable);
      PropertyBag.HrCheck(hr, "Resetting items");
    }
  }
}
