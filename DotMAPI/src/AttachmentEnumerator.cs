/*
 * Walks a native attachment table one row at a time so that foreach can run over an attachment
 * collection. MoveNext pulls the next row handle with GetNextItem, and Current wraps that handle
 * in an Attachment. Reset rewinds the table cursor through ResetTable and, unlike MoveNext, throws
 * through HrCheck when it fails.
 */
using System;
using System.Collections;

namespace DotMAPI
{
  /// <summary>
  /// Owns the table it is given; Dispose closes it once and clears the handle.
  /// </summary>
  public class AttachmentEnumerator : IEnumerator, IDisposable
  {
    protected Store store;
    protected nint hAttachTable;
    private nint hCurrentAttachment = IntPtr.Zero;

    public AttachmentEnumerator(Store store, nint hAttachTable)
    {
      this.store = store;
      this.hAttachTable = hAttachTable;
    }

    public void Dispose()
    {
      if (hAttachTable != IntPtr.Zero)
      {
        int hr = FlatMAPI.CloseTable(hAttachTable);
        PropertyBag.HrCheck(hr, "Closing attachment enumerator");
        hAttachTable = IntPtr.Zero;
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
      Attachment attachment = null;
      if (hCurrentAttachment != IntPtr.Zero)
      {
        // Each read of Current builds a new Attachment on the same handle, so two reads give two
        // separate wrappers.
        attachment = new Attachment(store, hCurrentAttachment);
      }
      return attachment;
    }

    public bool MoveNext()
    {
      // Clearing first makes any failed read end enumeration quietly, with Current null.
      hCurrentAttachment = IntPtr.Zero;
      nint hAttach;
      int hr = FlatMAPI.GetNextItem(hAttachTable, out hAttach);
      if (hr == NSMapi.S_OK)
      {
        hCurrentAttachment = hAttach;
      }
      // A successful read that yields a zero handle also ends enumeration.
      return (hCurrentAttachment != IntPtr.Zero);
    }

    public void Reset()
    {
      int hr = FlatMAPI.ResetTable(hAttachTable);
      PropertyBag.HrCheck(hr, "Resetting attachments");
    }
  }
}
