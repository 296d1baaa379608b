namespace DotMAPI
{
  public class ContactEntry : Entry 
  {
    public ContactEntry(Store store, nint hEntry)
      : base(store, hEntry)
    {
    }

    public string EmailAddress
    {
      // The low 16 bits of each tag give the value type: 0x001E is an 8-bit string and 0x001F a
      // Unicode string, so the tag must match the string form the store holds.
      get { return (string)GetProperty(0x3003001Eu); }
      set { SetProperty(0x3003001Eu, value); }
    }

    public string SmtpEmail
    {
      get { return (string)GetProperty(0x39FE001Fu); }
      set { SetProperty(0x39FE001Fu, value); }
    }

    public string AddressType
    {
      get { return (string)GetProperty(0x3002001Eu); }
      set { SetProperty(0x3002001Eu, value); }
    }

    /// <summary>
    /// The getter casts straight to int, so it throws if the property is absent and GetProperty
    /// returns null.
    /// </summary>
    public int ObjectType
    {
      get { return (int)GetProperty(0x0FFE0003u); }
      set { SetProperty(0x0FFE0003u, value); }
    }

    public string DeptName
    {
      get { return (string)GetProperty(0x3A18001Fu); }
      set { SetProperty(0x3A18001Fu, value); }
    }

    public string OfficeLocation
    {
      get { return (string)GetProperty(0x3A19001Fu); }
      set { SetProperty(0x3A19001Fu, value); }
    }

    public string BusinessPhone
    {
      get { return (string)GetProperty(0x3A08001Fu); }
      set { SetProperty(0x3A08001Fu, value); }
    }

    public string Title
    {
      get { return (string)GetProperty(0x3A17001Fu); }
      set { SetProperty(0x3A17001Fu, value); }
    }

    public string CompanyName
    {
      get { return (string)GetProperty(0x3A16001Fu); }
      set { SetProperty(0x3A16001Fu, value); }
    }

    public string FirstName
    {
      get { return (string)GetProperty(0x3A06001Fu); }
      set { SetProperty(0x3A06001Fu, value); }
    }

    public string LastName
    {
      get { return (string)GetProperty(0x3A11001Fu); }
      set { SetProperty(0x3A11001Fu, value); }
    }

    public string AccountName
    {
      get { return (string)GetProperty(0x3A00001Eu); }
      set { SetProperty(0x3A00001Eu, value); }
    }

    public string MobilePhone
    {
      get { return (string)GetProperty(0x3A1C001Fu); }
      set { SetProperty(0x3A1C001Fu, value); }
    }
  }
}
