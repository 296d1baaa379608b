/*
 * Adds items to a folder and deletes them, on top of the unfiltered item table.
 */
using System;

namespace DotMAPI
{
  public class ItemCollection : FilteredItemCollection
  {

    public ItemCollection(Store store, Folder parent, nint hItemTable)
      : base(store, parent, hItemTable, IntPtr.Zero)
    {
    }

    public Item Add(ItemType type)
    {
      return Add(type, 0, false);
    }

    public Item Add(ItemType type, int msgFlags)
    {
      return Add(type, msgFlags, true);
    }

    private Item Add(ItemType type, int msgFlags, bool setMsgFlags)
    {
      Item item = null;
      nint hItem;
      // The two-argument Add passes true so that msgFlags is applied; the one-argument form passes
      // 0 and false.
      int hr = FlatMAPI.AddItem(parent.hFolder, msgFlags, setMsgFlags, out hItem);
      PropertyBag.HrCheck(hr, "Adding an item");
      string strMsgClass = Item.GetMessageClassFromItemType(type);
      // The message class derived from the item type is written before SaveChanges, so the saved
      // item carries it.
      hr = PropValWriter.SetProperty(hItem, ItemProps.MsgClass, strMsgClass);
      PropertyBag.HrCheck(hr, "Setting 'MsgClass' property");
      hr = FlatMAPI.SaveChanges(hItem);
      PropertyBag.HrCheck(hr, "Saving item changes");
      // The saved handle is wrapped the same way table rows are.
      item = DotMAPI.Item.CreateItemWrapper(store, hItem);
      return item;
    }

    public bool Remove(Item item)
    {
      item.Delete();
      return true;
    }

    // This will delete the first item with that subject in the current folder's collection.
    public bool Remove(string name)
    {
      // The folder's Items collection resolves the subject; false means no item had it and nothing
      // was deleted.
      Item item = parent.Items.Find(name);
      if (item == null)
        return false;
      else
      {
        item.Delete();
        return true;
      }
    }
  }
}
