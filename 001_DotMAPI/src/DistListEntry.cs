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
			get { return (string) this.GetProperty((uint) PropId.PR_EMAIL_ADDRESS_A); }
			set { this.SetProperty((uint) PropId.PR_EMAIL_ADDRESS_A, value); }
		}

		/// <summary>
		/// Address type
		/// </summary>
		public string AddressType
		{
			get { return (string) this.GetProperty((uint) PropId.PR_ADDRTYPE_A); }
			set { this.SetProperty((uint) PropId.PR_ADDRTYPE_A, value); }
		}

		/// <summary>
		/// Object type (address book object type)
		/// </summary>
		public int ObjectType
		{
			// Unboxing to int throws when the property is missing and the result is null.
			get { return ((int) this.GetProperty((uint) PropId.PR_OBJECT_TYPE)); }
			set { this.SetProperty((uint) PropId.PR_OBJECT_TYPE, value);}
		}

		/// <summary>
		/// Account
		/// </summary>
		public string AccountName
		{
			get { return (string) this.GetProperty((uint)PropId.PR_ACCOUNT_A); }
			set { this.SetProperty((uint)PropId.PR_ACCOUNT_A, value); }
		}
	}
}
