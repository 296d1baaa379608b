/*
 * Extends the unfiltered attachment table of one item with ways to attach files and delete
 * attachments.
 */
using System;
using System.IO;

namespace DotMAPI
{
  public class AttachmentCollection : FilteredAttachmentCollection
  {

    public AttachmentCollection(Store store, Item parent, nint hAttachTable)
      : base(store, parent, hAttachTable, IntPtr.Zero)
    {
    }

    public Attachment Add(string fileName)
    {
      FileInfo finfo = new FileInfo(fileName);
      // The display name is the file's name without its directory, so C:\docs\report.pdf gives
      // report.pdf; the attachment is added by value.
      return Add(fileName, AttachType.ByValue, 0xFFFFFFFF, finfo.Name);
    }

    public Attachment Add(string fileName, AttachType attachType, uint position, string displayName)
    {
      nint hAttach;
      int hr = FlatMAPI.AddItemAttach(parent.hItem, fileName, attachType, position, displayName, out hAttach);
      PropertyBag.HrCheck(hr, "Adding attachment");
      return new Attachment(store, hAttach);
    }

    public bool Remove(Attachment item)
    {
      item.Delete();
      // Always returns true; a failure inside Delete surfaces as an exception instead.
      return true;
    }

    // This will delete the first attachment with that name in the current item's collection.
    public bool Remove(string name)
    {
      // The lookup compares DisplayName exactly; null means nothing matched and nothing is
      // deleted.
      Attachment attach = parent.Attachments.Find(name);
      if (attach == null)
        return false;
      else
      {
        attach.Delete();
        return true;
      }
    }
  }
}
