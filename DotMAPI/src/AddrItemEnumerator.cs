/*
 * Walks a native address-entry table one row at a time and hands each row out as an Entry wrapper
 * for foreach loops. MoveNext pulls the next row handle from FlatMAPI, Current wraps the last
 * handle fetched, Reset rewinds the native cursor, and Dispose closes the table.
 */
using System;
using System.Collections;

namespace DotMAPI
{
  public class AddrItemEnumerator : IEnumerator, IDisposable
  {
    protected Session session;
    protected nint hAddressItemTable;
    /// <summary>
    /// Zero until MoveNext succeeds, so Current is null before the first move.
    /// </summary>
    private nint hCurrentEntry = IntPtr.Zero;
    protected Store store;

    public AddrItemEnumerator(Store store, nint hAddressItemTable)
    {
      this.store = store;
      this.hAddressItemTable = hAddressItemTable;
    }

    public void Dispose()
    {
      if (hAddressItemTable != IntPtr.Zero)
      {
        // The handle is zeroed after closing so that a second Dispose does nothing.
        int hr = FlatMAPI.CloseTable(hAddressItemTable);
        PropertyBag.HrCheck(hr, "Closing addrItem enumerator");
        hAddressItemTable = IntPtr.Zero;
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
      Entry entry = null;
      if (hCurrentEntry != IntPtr.Zero)
      {
        // A new wrapper is built on every read of Current, so two reads give two distinct objects
        // for the same row.
        entry = Entry.CreateEntryWrapper(store, hCurrentEntry);
      }
      return entry;
    }

    public bool MoveNext()
    {
      bool result = false;
      nint hEntry;
      int hr = FlatMAPI.GetNextItem(hAddressItemTable, out hEntry);
      if (hr == NSMapi.S_OK)
      {
        hCurrentEntry = hEntry;
        // A zero handle returned with S_OK also ends the walk.
        result = (hCurrentEntry != IntPtr.Zero);
      }
      return result;
    }

    public void Reset()
    {
      int hr = FlatMAPI.ResetTable(hAddressItemTable);
      PropertyBag.HrCheck(hr, "Resetting addr items");
    }
  }
}
