namespace DotMAPI
{
  /// <summary>
  /// Adds nothing to FilteredEntryCollection; it exists as the type for unfiltered results.
  /// </summary>
  public class EntryCollection : FilteredEntryCollection
  {

    public EntryCollection(Store store, nint hAddressItemTable)
      : base(store, hAddressItemTable)
    {
    }
  }
}
