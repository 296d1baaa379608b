/*
 * Passes the session and store table handle to FilteredStoreCollection, with IntPtr.Zero as its
 * third argument.
 */
using System;

namespace DotMAPI
{
  public class StoreCollection : FilteredStoreCollection
  {

    public StoreCollection(Session session, nint hStoreTable)
      : base(session, hStoreTable, IntPtr.Zero)
    {
    }
  }
}
