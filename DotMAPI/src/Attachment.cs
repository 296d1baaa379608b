using System;

namespace DotMAPI
{
	/// <summary>
	/// MAPI attachment object
	/// </summary>
	public class Attachment : PropertyBag, IDisposable
	{
		/// <summary>
		/// Helper for C++ interop
		/// </summary>
		private IntPtr  hAttach;

		/// <summary>
		/// The handle is passed to the base class and kept here as well, because SaveChanges,
		/// Delete and SaveTo need it for native calls.
		/// </summary>
		public Attachment(Store store, IntPtr hAttach)
			:base(store, hAttach)
		{
			// Dispose checks this copy, so it is the one that records whether the native bag is
			// still open.
			this.hAttach = hAttach;
		}

		/// <summary>
		/// Dispose of the attachment,  naturally.
		/// </summary>
		public void Dispose()
		{
			// Zeroing the handle after closing makes a second Dispose do nothing instead of
			// closing the bag twice.
			if (hAttach != IntPtr.Zero)
			{
				FlatMAPI.ClosePropBag(hAttach);
				hAttach = IntPtr.Zero;
			}
		}

		#region Public Properties

		/// <summary>
		/// A display name for this attachment.
		/// </summary>
		public string DisplayName
		{
			get { return (string) GetProperty(AttachmentProps.DisplayName); }
			set { SetProperty(AttachmentProps.DisplayName, value); }
		}

		/// <summary>
		/// Long filename of the attachment.
		/// </summary>
		public string FileName
		{
			get { return (string) GetProperty(AttachmentProps.LongFileName); }
			set { SetProperty(AttachmentProps.LongFileName, value); }
		}

		/// <summary>
		/// This returns the binary contents from the attachment
		/// </summary>
		public byte[] Contents
		{
			get { return (byte[]) GetProperty(AttachmentProps.Contents); }
			set { SetProperty(AttachmentProps.Contents, value); }
		}

		/// <summary>
		/// Parent item of this, be it folder, item or whatever
		/// </summary>
		public Item Parent
		{
			get { return GetAttachParent() ; }
		}

		/// <summary>
		/// Position of the attachment in the item
		/// </summary>
		public int Position
		{
			get { return (int) GetProperty(AttachmentProps.Position); }
			set { SetProperty(AttachmentProps.Position, value); }
		}

		/// <summary>
		/// MAPI session that this attachment was opened from.
		/// </summary>
		public Session Session
		{
			get { return store.session; }
		}

		/// <summary>
		/// Store that this attachment was opened from.
		/// </summary>
		public Store Store
		{
			get {return store;}
		}

		/// <summary>
		/// Size of the attachment data.
		/// </summary>
		public int Size
		{
			get { return (int) GetProperty(AttachmentProps.Size); }
		}

		#endregion

		/// <summary>
		/// Get the attachment's parent.
		/// </summary>
		/// <returns></returns>
		private Item GetAttachParent()
		{
			// A failed native call leaves message null, so Parent returns null rather than
			// throwing.
			Item message = null;
			IntPtr hMessage;

			int hr = FlatMAPI.GetAttachParent(hAttach, out hMessage);
			if (hr == 0)
			{
				// The wrapper type is picked by CreateItemWrapper from the parent handle, so
				// Parent can be any Item subclass.
				message = Item.CreateItemWrapper(this.store, hMessage);
			}

			return message;
		}

		/// <summary>
		/// Save the changes back to the server.
		/// </summary>
		public void SaveChanges()
		{
			int hr = FlatMAPI.SaveAttachChanges(hAttach);
			// Property changes are kept only until this call, and a nonzero HRESULT throws.
			HrCheck(hr, "Saving changes");
		}

		/// <summary>
		/// Delete this attachment
		/// </summary>
		public void Delete()
		{
			// delete the attachment
			int hr = FlatMAPI.DeleteAttach(hAttach);
			// hAttach is not cleared after deletion, so a later call on this object still uses the
			// old handle.
			HrCheck(hr, "Deleting an attachment");
		}

		/// <summary>
		/// Save the attachment to a file
		/// </summary>
		/// <param name="fileName"></param>
		public void SaveTo(string fileName)
		{
			int hr = FlatMAPI.SaveAttachToFile(hAttach, fileName);
			// The native library writes the file from the attachment handle; a failure throws
			// through HrCheck.
			HrCheck(hr, "Saving an attachment to a file");
		}

		}
}
