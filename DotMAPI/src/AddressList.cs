/*
 * Wraps a native address-list handle as a property bag and opens tables over its contents. Entries
 * and AddressLists open a fresh native table on each access and wrap it in a collection. The
 * filtered GetEntries overloads first marshal a Filter into a native restriction, then pass that
 * handle both to the native query and to the returned collection. Dispose closes the list handle
 * that this class and its base were both given.
 */
using System;

namespace DotMAPI
{
  public class AddressList : PropertyBag, IDisposable
  {
    /// <summary>
    /// The base class receives this same handle; Dispose zeroes it so that a second call is a
    /// no-op.
    /// </summary>
    public nint hList;

    public AddressList(Store store, nint hList)
      : base(store, hList)
    {
      this.hList = hList;
    }

    public void Dispose()
    {
      if (hList != IntPtr.Zero)
      {
        int hr = FlatMAPI.ClosePropBag(hList);
        HrCheck(hr, "Closing AddressList");
        hList = IntPtr.Zero;
      }
    }

    public string DisplayName
    {
      get { return (string)GetProperty(0x3001001Fu); }
      set { SetProperty(0x3001001Fu, value); }
    }

    public EntryCollection Entries
    {
      get
      {
        return GetEntries();
      }
    }

    public AddressListCollection AddressLists
    {
      get
      {
        return GetAddressLists();
      }
    }

    public EntryCollection GetEntries()
    {
      EntryCollection entryCollection = null;
      nint hItemTable = IntPtr.Zero;

      // Passes a zero filter handle, the same zero filter that EntryCollection stores.
      int hr = FlatMAPI.GetAddressEntries(hList, IntPtr.Zero, out hItemTable);
      HrCheck(hr, "Getting Address entries");
      entryCollection = new EntryCollection(store, this, hItemTable);

      return entryCollection;
    }

    public DotMAPI.AddressListCollection GetAddressLists()
    {
      AddressListCollection addessListCollection = null;
      nint hItemTable = IntPtr.Zero;

      int hr = FlatMAPI.GetAddressLists(hList, out hItemTable);
      HrCheck(hr, "Getting Address lists");
      addessListCollection = new AddressListCollection(store, this, hItemTable);

      return addessListCollection;
    }

    public FilteredEntryCollection GetEntries(EntryType entryType)
    {
      FilteredEntryCollection addrItemCollection = null;
      nint hItemTable = IntPtr.Zero;

      // The enum's integer value is tested for equality against each entry's
      // RecipientProps.ObjectType, the property that ContactEntry.ObjectType exposes.
      int objType = (int)entryType;
      Filter objTypeFilter = Filter.Value(RecipientProps.ObjectType, PropOp.Eql, objType);
      // Passing null makes this filter the top-level one, so the native memory goes into the
      // filter's own allocation list and stays there until Dispose is called on the filter.
      nint hFilter = objTypeFilter.MarshalToNative(null);
      int hr = FlatMAPI.GetAddressEntries(hList, hFilter, out hItemTable);
      HrCheck(hr, "Getting Address entries with ObjectValue filter");
      addrItemCollection = new FilteredEntryCollection(store, this, hItemTable, hFilter);

      return addrItemCollection;
    }

    public FilteredEntryCollection GetEntries(Filter filter)
    {
      FilteredEntryCollection addrItemCollection = null;
      nint hItemTable = IntPtr.Zero;

      // Null again makes the caller's filter own the native memory; the returned collection keeps
      // the raw hFilter pointer, which points into memory that the filter frees on Dispose.
      nint hFilter = filter.MarshalToNative(null);
      int hr = FlatMAPI.GetAddressEntries(hList, hFilter, out hItemTable);
      HrCheck(hr, "Getting Address entries with filter");
      addrItemCollection = new FilteredEntryCollection(store, this, hItemTable, hFilter);

      return addrItemCollection;
    }
  }
}
