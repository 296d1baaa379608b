using System;

namespace DotMAPI
{
	/// <summary>
	/// Each property is a string or int tag read from the entry handle; a null result makes the
	/// casts in ObjectType throw.
	/// </summary>
	public class DistListEntry : Entry
	{
		public DistListEntry(Store store, IntPtr hEntry)
			: base(store, hEntry)
		{}

		/// <summary>
		/// Connectionless E-mail address
		/// </summary>
		public string EmailAddress
		{
			get { return (string) this.GetProperty(RecipientProps.EmailAddress); }
			set { this.SetProperty(RecipientProps.EmailAddress, value); }
		}

		/// <summary>
		/// Address type
		/// </summary>
		public string AddressType
		{
			get { return (string) this.GetProperty(RecipientProps.AddressType); }
			set { this.SetProperty(RecipientProps.AddressType, value); }
		}

		/// <summary>
		/// Object type (address book object type)
		/// </summary>
		public int ObjectType
		{
			// Unboxing to int throws when the property is missing and the result is null.
			get { return ((int) this.GetProperty(RecipientProps.ObjectType)); }
			set { this.SetProperty(RecipientProps.ObjectType, value);}
		}

		/// <summary>
		/// Account
		/// </summary>
		public string AccountName
		{
			get { return (string) this.GetProperty(ContactProps.Account); }
			set { this.SetProperty(ContactProps.Account, value); }
		}
	}
}
