/*
 * Exposes an address-book entry as contact fields, reading and writing each one through the Entry
 * base's property access.
 */
namespace DotMAPI
{
  public class ContactEntry : Entry 
  {
    public ContactEntry(Store store, nint hEntry)
      : base(store, hEntry)
    {
    }

    /// <summary>
    /// Address fields use RecipientProps tags, while the personal and organisational fields below
    /// use ContactProps.
    /// </summary>
    public string EmailAddress
    {
      get { return (string)GetProperty(RecipientProps.EmailAddress); }
      set { SetProperty(RecipientProps.EmailAddress, value); }
    }

    public string SmtpEmail
    {
      get { return (string)GetProperty(RecipientProps.SmtpEmail); }
      set { SetProperty(RecipientProps.SmtpEmail, value); }
    }

    public string AddressType
    {
      get { return (string)GetProperty(RecipientProps.AddressType); }
      set { SetProperty(RecipientProps.AddressType, value); }
    }

    /// <summary>
    /// Holds the integer value that AddressList.GetEntries(EntryType) filters on when it builds its
    /// ObjectType equality filter.
    /// </summary>
    public int ObjectType
    {
      get { return (int)GetProperty(RecipientProps.ObjectType); }
      set { SetProperty(RecipientProps.ObjectType, value); }
    }

    public string DeptName
    {
      get { return (string)GetProperty(ContactProps.DeptName); }
      set { SetProperty(ContactProps.DeptName, value); }
    }

    public string OfficeLocation
    {
      get { return (string)GetProperty(ContactProps.OfficeLocation); }
      set { SetProperty(ContactProps.OfficeLocation, value); }
    }

    public string BusinessPhone
    {
      get { return (string)GetProperty(ContactProps.BusinessPhone); }
      set { SetProperty(ContactProps.BusinessPhone, value); }
    }

    public string Title
    {
      get { return (string)GetProperty(ContactProps.Title); }
      set { SetProperty(ContactProps.Title, value); }
    }

    public string CompanyName
    {
      get { return (string)GetProperty(ContactProps.CompanyName); }
      set { SetProperty(ContactProps.CompanyName, value); }
    }

    public string FirstName
    {
      // The property name differs from the tag name: FirstName reads ContactProps.GivenName.
      get { return (string)GetProperty(ContactProps.GivenName); }
      set { SetProperty(ContactProps.GivenName, value); }
    }

    public string LastName
    {
      // Uses a literal tag instead of a ContactProps constant, so the getter and setter must keep
      // the same value.
      get { return (string)GetProperty(0x3A11001Fu); }
      set { SetProperty(0x3A11001Fu, value); }
    }

    public string AccountName
    {
      // Reads ContactProps.Account under the name AccountName.
      get { return (string)GetProperty(ContactProps.Account); }
      set { SetProperty(ContactProps.Account, value); }
    }

    public string MobilePhone
    {
      get { return (string)GetProperty(ContactProps.MobilePhone); }
      set { SetProperty(ContactProps.MobilePhone, value); }
    }
  }
}
