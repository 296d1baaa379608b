/*
 * Holds the unfiltered entries of an address list; the base receives a zero filter handle and the
 * table that AddressList.GetEntries opened.
 */
using System;

namespace DotMAPI
{
  public class EntryCollection : FilteredEntryCollection
  {

    public EntryCollection(Store store, AddressList parent, nint hAddressItemTable)
      : base(store, parent, hAddressItemTable, IntPtr.Zero)
    {
    }
  }
}
