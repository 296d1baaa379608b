using System;

namespace DotMAPI
{
    /// <summary>
    /// Typed view over a contact item. Every property reads and writes a property tag through
    /// ItemPlus, and getters cast the stored object directly to the declared type.
    /// </summary>
    public class ContactItem : ItemPlus
    {
        public ContactItem(Store store, System.IntPtr hItem)
            : base(store, hItem, ItemType.Contact)
        {
        }

        /// <summary>
        /// Sets or gets the Time that the ContactItem was received by the MessageStore that contains it (UTC).
        /// </summary>
        public DateTime DeliveryTime
        {
            // The cast to DateTime unboxes, so it throws when GetProperty returns null for a
            // property that is not set.
            get { return (DateTime)GetProperty(ContactProps.DeliveryTime); }
            set { SetProperty(ContactProps.DeliveryTime, value); }
        }


        /// <summary>
        /// Sets or gets the full name for a recipient
        /// </summary>
        public string FullName
        {
            // Uses the same tag as DisplayName, so setting either property changes both.
            get { return (string)GetProperty(ContactProps.FullName); }
            set { SetProperty(ContactProps.FullName, value); }
        }

        /// <summary>
        /// Sets or gets the display name of this ContactItem.
        /// </summary>
        public string DisplayName
        {
            get { return (string)GetProperty(ContactProps.DisplayName); }
            set { SetProperty(ContactProps.DisplayName, value); }
        }

        /// <summary>
        /// Sets or gets the SMTP email address for a messaging user. MAPI can convert a user's backslash - backslash - server - backslash - mailbox address into an SMTP address, which it returns in this property.
        /// </summary>
        public string SmtpEmail
        {
            get { return (string)GetProperty(ContactProps.SmtpEmail); }
            set { SetProperty(ContactProps.SmtpEmail, value); }
        }

        /// <summary>
        /// Sets or gets the job title of the intended recipient of this ContactItem.
        /// </summary>
        public string Title
        {
            get { return (string)GetProperty(ContactProps.Title); }
            set { SetProperty(ContactProps.Title, value); }
        }

        /// <summary>
        /// Sets or gets the name of the company in which the recipient of this ContactItem works.
        /// </summary>
        public string CompanyName
        {
            get { return (string)GetProperty(ContactProps.CompanyName); }
            set { SetProperty(ContactProps.CompanyName, value); }
        }

        /// <summary>
        /// Sets or gets the prefix shown before the recipient's display name.
        /// </summary>
        public string NamePrefix
        {
            // Tags ending in 001E are 8-bit strings and tags ending in 001F are Unicode strings;
            // this class mixes the two.
            get { return (string)GetProperty(ContactProps.DisplayNamePrefix); }
            set { SetProperty(ContactProps.DisplayNamePrefix, value); }
        }

        /// <summary>
        /// Sets or gets the recipient's surname.
        /// </summary>
        public string Surname
        {
            get { return (string)GetProperty(ContactProps.Surname); }
            set { SetProperty(ContactProps.Surname, value); }
        }

        /// <summary>
        /// Sets or gets the recipient's middle name.
        /// </summary>
        public string MiddleName
        {
            get { return (string)GetProperty(ContactProps.MiddleName); }
            set { SetProperty(ContactProps.MiddleName, value); }
        }

        /// <summary>
        /// Sets or gets the recipient's first name.
        /// </summary>
        public string GivenName
        {
            get { return (string)GetProperty(ContactProps.GivenName); }
            set { SetProperty(ContactProps.GivenName, value); }
        }

        /// <summary>
        /// Sets or gets the suffix applied to the recipient's name - such as Jr. or III.
        /// </summary>
        public string Generation
        {
            get { return (string)GetProperty(ContactProps.Generation); }
            set { SetProperty(ContactProps.Generation, value); }
        }

        /// <summary>
        /// Sets or gets the URL of the business home page of this ContactItem.
        /// </summary>
        public string BusinessHomePage
        {
            get { return (string)GetProperty(ContactProps.BusinessHomePage); }
            set { SetProperty(ContactProps.BusinessHomePage, value); }
        }

        /// <summary>
        /// Sets or gets the URL of the personal home page of this ContactItem.
        /// </summary>
        public string PersonalHomePage
        {
            get { return (string)GetProperty(ContactProps.PersonalHomePage); }
            set { SetProperty(ContactProps.PersonalHomePage, value); }
        }

        /// <summary>
        /// Sets or gets the URL of the FTP site where the intended recipient of this ContactItem stores documents.
        /// </summary>
        public string FtpSite
        {
            get { return (string)GetProperty(ContactProps.FtpSite); }
            set { SetProperty(ContactProps.FtpSite, value); }
        }

        /// <summary>
        /// Sets or gets the intended recipient's first, middle, and last initials, separated by periods.
        /// </summary>
        public string Initials
        {
            get { return (string)GetProperty(ContactProps.Initials); }
            set { SetProperty(ContactProps.Initials, value); }
        }

        /// <summary>
        /// Sets or gets the URL of the business web site of this ContactItem.
        /// </summary>
        public string WebPage
        {
            get { return (string)GetProperty(ContactProps.WebPage); }
            set { SetProperty(ContactProps.WebPage, value); }
        }

        /// <summary>
        /// Sets or gets the name that the MAPI subsystem uses when determining the collation order for this ContactItem.
        /// </summary>
        public string FileUnder
        {
            get { return (string)GetProperty(ContactProps.FileUnder); }
            set { SetProperty(ContactProps.FileUnder, value); }
        }

        /// <summary>
        /// Sets or gets the first SMTP e-mail address of the intended recipient of this ContactItem.
        /// </summary>
        public string EmailAddress
        {
            get { return (string)GetProperty(ContactProps.EmailEmailAddress); }
            set { SetProperty(ContactProps.EmailEmailAddress, value); }
        }

        /// <summary>
        /// Sets or gets the second SMTP e-mail address of the intended recipient of this ContactItem.
        /// </summary>
        public string Email2Address
        {
            get { return (string)GetProperty(ContactProps.Email2OriginalAddress); }
            set { SetProperty(ContactProps.Email2OriginalAddress, value); }
        }

        /// <summary>
        /// Sets or gets the third SMTP e-mail address of the intended recipient of this ContactItem.
        /// </summary>
        public string Email3Address
        {
            get { return (string)GetProperty(ContactProps.Email3OriginalAddress); }
            set { SetProperty(ContactProps.Email3OriginalAddress, value); }
        }

        /// <summary>
        /// Sets or gets the type of the first e-mail address value.
        /// </summary>
        public string EmailAddressType
        {
            get { return (string)GetProperty(ContactProps.EmailAddrType); }
            set { SetProperty(ContactProps.EmailAddrType, value); }
        }

        /// <summary>
        /// Sets or gets the type of the second e-mail address value.
        /// </summary>
        public string Email2AddressType
        {
            get { return (string)GetProperty(ContactProps.Email2AddrType); }
            set { SetProperty(ContactProps.Email2AddrType, value); }
        }

        /// <summary>
        /// Sets or gets the type of the third e-mail address value.
        /// </summary>
        public string Email3AddressType
        {
            get { return (string)GetProperty(ContactProps.Email3AddrType); }
            set { SetProperty(ContactProps.Email3AddrType, value); }
        }

        /// <summary>
        /// Sets or gets the display name of the first e-mail address in this ContactItem.
        /// </summary>
        public string EmailDisplayName
        {
            get { return (string)GetProperty(ContactProps.EmailOriginalDisplayName); }
            set { SetProperty(ContactProps.EmailOriginalDisplayName, value); }
        }

        /// <summary>
        /// Sets or gets the display name of the second e-mail address in this ContactItem.
        /// </summary>
        public string Email2DisplayName
        {
            get { return (string)GetProperty(ContactProps.Email2OriginalDisplayName); }
            set { SetProperty(ContactProps.Email2OriginalDisplayName, value); }
        }

        /// <summary>
        /// Sets or gets the display name of the third e-mail address in this ContactItem.
        /// </summary>
        public string Email3DisplayName
        {
            get { return (string)GetProperty(ContactProps.Email3OriginalDisplayName); }
            set { SetProperty(ContactProps.Email3OriginalDisplayName, value); }
        }

        /// <summary>
        /// Sets or gets the original entry ID of the first e-mail address in this ContactItem.
        /// </summary>
        public string EmailEntryID
        {
            get { return (string)GetProperty(ContactProps.EmailOriginalEntryID); }
            set { SetProperty(ContactProps.EmailOriginalEntryID, value); }
        }

        /// <summary>
        /// Sets or gets the original entry ID of the second e-mail address in this ContactItem.
        /// </summary>
        public string Email2EntryID
        {
            get { return (string)GetProperty(ContactProps.Email2OriginalEntryID); }
            set { SetProperty(ContactProps.Email2OriginalEntryID, value); }
        }

        /// <summary>
        /// Sets or gets the original entry ID of the third e-mail address in this ContactItem.
        /// </summary>
        public string Email3EntryID
        {
            get { return (string)GetProperty(ContactProps.Email3OriginalEntryID); }
            set { SetProperty(ContactProps.Email3OriginalEntryID, value); }
        }

        /// <summary>
        /// Sets or gets the first instant messaging address in this ContactItem.
        /// </summary>
        public string IMAddress
        {
            get { return (string)GetProperty(ContactProps.IMAddress); }
            set { SetProperty(ContactProps.IMAddress, value); }
        }

        /// <summary>
        /// Sets or gets a value that indicates which of the three e-mail addresses is the default e-mail address to use when sending e-mail to the recipient of this ContactItem.
        /// </summary>
        public SelectedAddressType SelectedAddress
        {
            get { return (SelectedAddressType)GetProperty(ContactProps.SelectedAddress); }
            set { SetProperty(ContactProps.SelectedAddress, value); }
        }

        /// <summary>
        /// Sets or gets the telephone number of the recipient's administrative assistant.
        /// </summary>
        public string AssistantPhoneNumber
        {
            get { return (string)GetProperty(ContactProps.AssistantPhone); }
            set { SetProperty(ContactProps.AssistantPhone, value); }
        }

        /// <summary>
        /// Sets or gets the business telephone number.
        /// </summary>
        public string BusinessPhoneNumber
        {
            get { return (string)GetProperty(ContactProps.BusinessPhone); }
            set { SetProperty(ContactProps.BusinessPhone, value); }
        }

        /// <summary>
        /// Sets or gets the second business telephone number.
        /// </summary>
        public string Business2PHoneNumber
        {
            get { return (string)GetProperty(ContactProps.Business2Phone); }
            set { SetProperty(ContactProps.Business2Phone, value); }
        }

        /// <summary>
        /// Sets or gets the business fax number.
        /// </summary>
        public string BusinessFaxNumber
        {
            get { return (string)GetProperty(ContactProps.BusinessFax); }
            set { SetProperty(ContactProps.BusinessFax, value); }
        }

        /// <summary>
        /// Sets or gets the callback telephone number.
        /// </summary>
        public string CallbackPhoneNumber
        {
            get { return (string)GetProperty(ContactProps.CallbackPhone); }
            set { SetProperty(ContactProps.CallbackPhone, value); }
        }

        /// <summary>
        /// Sets or gets the recipient's car phone number.
        /// </summary>
        public string CarPhoneNumber
        {
            get { return (string)GetProperty(ContactProps.CarPhone); }
            set { SetProperty(ContactProps.CarPhone, value); }
        }

        /// <summary>
        /// Sets or gets the intended recipient's ISDN telephone number.
        /// </summary>
        public string ISDNNumber
        {
            get { return (string)GetProperty(ContactProps.ISDNNumber); }
            set { SetProperty(ContactProps.ISDNNumber, value); }
        }

        /// <summary>
        /// Sets or gets the intended recipient's cellular telephone number.
        /// </summary>
        public string MobilePhoneNumber
        {
            get { return (string)GetProperty(ContactProps.MobilePhone); }
            set { SetProperty(ContactProps.MobilePhone, value); }
        }

        /// <summary>
        /// Sets or gets the recipient's other telephone number.
        /// </summary>
        public string OtherPhoneNumber
        {
            get { return (string)GetProperty(ContactProps.OtherPhone); }
            set { SetProperty(ContactProps.OtherPhone, value); }
        }

        /// <summary>
        /// Sets or gets the intended recipient's primary fax number.
        /// </summary>
        public string PrimaryFaxNumber
        {
            get { return (string)GetProperty(ContactProps.PrimaryFax); }
            set { SetProperty(ContactProps.PrimaryFax, value); }
        }

        /// <summary>
        /// Sets or gets the recipient's pager number.
        /// </summary>
        public string PagerPhoneNumber
        {
            get { return (string)GetProperty(ContactProps.Pager); }
            set { SetProperty(ContactProps.Pager, value); }
        }

        /// <summary>
        /// Sets or gets the intended recipient's primary telephone number.
        /// </summary>
        public string PrimaryPhoneNumber
        {
            get { return (string)GetProperty(ContactProps.PrimaryPhone); }
            set { SetProperty(ContactProps.PrimaryPhone, value); }
        }

        /// <summary>
        /// Sets or gets the recipient's radio phone number.
        /// </summary>
        public string RadioPhoneNumber
        {
            get { return (string)GetProperty(ContactProps.RadioPhone); }
            set { SetProperty(ContactProps.RadioPhone, value); }
        }

        /// <summary>
        /// Sets or gets the intended recipient's telex number.
        /// </summary>
        public string TelexNumber
        {
            get { return (string)GetProperty(ContactProps.Telex); }
            set { SetProperty(ContactProps.Telex, value); }
        }

        /// <summary>
        /// Sets or gets the recipient's TTY/TDD telephone number.
        /// </summary>
        public string TtyTddPhoneNumber
        {
            get { return (string)GetProperty(ContactProps.TtyTdd); }
            set { SetProperty(ContactProps.TtyTdd, value); }
        }

        /// <summary>
        /// Sets or gets the mailing address for this ContactItem.
        /// </summary>
        public string PostalAddress
        {
            get { return (string)GetProperty(ContactProps.PostalAddress); }
            set { SetProperty(ContactProps.PostalAddress, value); }
        }

        /// <summary>
        /// Sets or gets the recipient's locality.
        /// </summary>
        public string Locality
        {
            get { return (string)GetProperty(ContactProps.Locality); }
            set { SetProperty(ContactProps.Locality, value); }
        }

        /// <summary>
        /// Sets or gets the recipient's postal code.
        /// </summary>
        public string PostalCode
        {
            get { return (string)GetProperty(ContactProps.PostalCode); }
            set { SetProperty(ContactProps.PostalCode, value); }
        }

        /// <summary>
        /// Sets or gets the recipient's state or province.
        /// </summary>
        public string State
        {
            get { return (string)GetProperty(ContactProps.State); }
            set { SetProperty(ContactProps.State, value); }
        }

        /// <summary>
        /// Sets or gets the recipient's street number and name.
        /// </summary>
        public string StreetAddress
        {
            get { return (string)GetProperty(ContactProps.StreetAddress); }
            set { SetProperty(ContactProps.StreetAddress, value); }
        }

        /// <summary>
        /// Sets or gets the intended recipient's home city.
        /// </summary>
        public string HomeCity
        {
            get { return (string)GetProperty(ContactProps.HomeCity); }
            set { SetProperty(ContactProps.HomeCity, value); }
        }

        /// <summary>
        /// Sets or gets the intended recipient's home street address.
        /// </summary>
        public string HomeStreet
        {
            get { return (string)GetProperty(ContactProps.HomeStreet); }
            set { SetProperty(ContactProps.HomeStreet, value); }
        }

        /// <summary>
        /// Sets or gets the intended recipient's home state.
        /// </summary>
        public string HomeState
        {
            get { return (string)GetProperty(ContactProps.HomeState); }
            set { SetProperty(ContactProps.HomeState, value); }
        }

        /// <summary>
        /// Sets or gets the intended recipient's home country.
        /// </summary>
        public string HomeCountry
        {
            get { return (string)GetProperty(ContactProps.HomeCountry); }
            set { SetProperty(ContactProps.HomeCountry, value); }
        }

        /// <summary>
        /// Sets or gets the intended recipient's home post office box.
        /// </summary>
        public string HomePOBox
        {
            get { return (string)GetProperty(ContactProps.HomePOBox); }
            set { SetProperty(ContactProps.HomePOBox, value); }
        }

        /// <summary>
        /// Sets or gets the intended recipient's home postal code.
        /// </summary>
        public string HomePostalCode
        {
            get { return (string)GetProperty(ContactProps.HomePostalCode); }
            set { SetProperty(ContactProps.HomePostalCode, value); }
        }

        /// <summary>
        /// Sets or gets the second office city of the recipient of this ContactItem.
        /// </summary>
        public string OtherCity
        {
            get { return (string)GetProperty(ContactProps.OtherCity); }
            set { SetProperty(ContactProps.OtherCity, value); }
        }

        /// <summary>
        /// Sets or gets the second office street address of the recipient of this ContactItem.
        /// </summary>
        public string OtherStreet
        {
            get { return (string)GetProperty(ContactProps.OtherStreet); }
            set { SetProperty(ContactProps.OtherStreet, value); }
        }

        /// <summary>
        /// Sets or gets the second office state of the recipient of this ContactItem.
        /// </summary>
        public string OtherState
        {
            get { return (string)GetProperty(ContactProps.OtherState); }
            set { SetProperty(ContactProps.OtherState, value); }
        }

        /// <summary>
        /// Sets or gets the second office country of the recipient of this ContactItem.
        /// </summary>
        public string OtherCountry
        {
            get { return (string)GetProperty(ContactProps.OtherCountry); }
            set { SetProperty(ContactProps.OtherCountry, value); }
        }

        /// <summary>
        /// Sets or gets the second office postal code of the recipient of this ContactItem.
        /// </summary>
        public string OtherPostalCode
        {
            get { return (string)GetProperty(ContactProps.OtherPostalCode); }
            set { SetProperty(ContactProps.OtherPostalCode, value); }
        }

        /// <summary>
        /// Sets or gets the second office post office box number of the recipient of this ContactItem.
        /// </summary>
        public string OtherPOBox
        {
            get { return (string)GetProperty(ContactProps.OtherPOBox); }
            set { SetProperty(ContactProps.OtherPOBox, value); }
        }

        /// <summary>
        /// Sets or gets the full address of the intended recipient's home, specified in one line using the format defined in PidTagAddressType. This property is calculated from the value of the PidTagHomeAddressStreet, PidTagHomeAddressCity, PidTagHomeAddressStateOrProvince, PidTagHomeAddressPostalCode, and PidTagHomeAddressCountry properties
        /// </summary>
        public string HomeAddress
        {
            get { return (string)GetProperty(ContactProps.HomeAddress); }
            set { SetProperty(ContactProps.HomeAddress, value); }
        }

        /// <summary>
        /// Sets or gets the full address of the intended recipient's workplace, specified in one line using the format defined in PidTagAddressType. This property is calculated from the value of the PidTagBusinessAddressStreet, PidTagBusinessAddressCity, PidTagBusinessAddressStateOrProvince, PidTagBusinessAddressPostalCode, and PidTagBusinessAddressCountry properties.
        /// </summary>
        public string BusinessAddress
        {
            get { return (string)GetProperty(ContactProps.BusinessAddress); }
            set { SetProperty(ContactProps.BusinessAddress, value); }
        }

        /// <summary>
        /// Sets or gets the full address of the recipient's second office, specified in one line using the format defined in PidTagAddressType. This property is calculated from the value of the PidTagOtherAddressStreet, PidTagOtherAddressCity, PidTagOtherAddressStateOrProvince, PidTagOtherAddressPostalCode, and PidTagOtherAddressCountry properties
        /// </summary>
        public string OtherAddress
        {
            get { return (string)GetProperty(ContactProps.OtherAddress); }
            set { SetProperty(ContactProps.OtherAddress, value); }
        }

        /// <summary>
        /// Sets or gets the intended recipient's work city.
        /// </summary>
        public string BusinessCity
        {
            get { return (string)GetProperty(ContactProps.BusinessCity); }
            set { SetProperty(ContactProps.BusinessCity, value); }
        }

        /// <summary>
        /// Sets or gets the intended recipient's work street address.
        /// </summary>
        public string BusinessStreet
        {
            get { return (string)GetProperty(ContactProps.BusinessStreet); }
            set { SetProperty(ContactProps.BusinessStreet, value); }
        }

        /// <summary>
        /// Sets or gets the intended recipient's work state.
        /// </summary>
        public string BusinessState
        {
            get { return (string)GetProperty(ContactProps.BusinessState); }
            set { SetProperty(ContactProps.BusinessState, value); }
        }

        /// <summary>
        /// Sets or gets the intended recipient's work country.
        /// </summary>
        public string BusinessCountry
        {
            get { return (string)GetProperty(ContactProps.BusinessCountry); }
            set { SetProperty(ContactProps.BusinessCountry, value); }
        }

        /// <summary>
        /// Sets or gets the intended recipient's work postal code.
        /// </summary>
        public string BusinessPostalCode
        {
            get { return (string)GetProperty(ContactProps.BusinessPostalCode); }
            set { SetProperty(ContactProps.BusinessPostalCode, value); }
        }

        /// <summary>
        /// Sets or gets the intended recipient's work post office box.
        /// </summary>
        public string BusinessPOBox
        {
            get { return (string)GetProperty(ContactProps.BusinessPOBox); }
            set { SetProperty(ContactProps.BusinessPOBox, value); }
        }

        /// <summary>
        /// Sets or gets the department of the intended recipient of this ContactItem.
        /// </summary>
        public string DepartmentName
        {
            get { return (string)GetProperty(ContactProps.DeptName); }
            set { SetProperty(ContactProps.DeptName, value); }
        }

        /// <summary>
        /// Sets or gets the name of the intended recipient's manager.
        /// </summary>
        public string ManagerName
        {
            get { return (string)GetProperty(ContactProps.MgrName); }
            set { SetProperty(ContactProps.MgrName, value); }
        }

        /// <summary>
        /// Sets or gets the name of teh intended recipient's office location.
        /// </summary>
        public string OfficeLocation
        {
            get { return (string)GetProperty(ContactProps.OfficeLocation); }
            set { SetProperty(ContactProps.OfficeLocation, value); }
        }

        /// <summary>
        /// Sets or gets the name of the intended recipient's administrative assistant.
        /// </summary>
        public string Assistant
        {
            get { return (string)GetProperty(ContactProps.Assistant); }
            set { SetProperty(ContactProps.Assistant, value); }
        }

        /// <summary>
        /// Sets or gets the intended recipient's occupation.
        /// </summary>
        public string Profession
        {
            get { return (string)GetProperty(ContactProps.Profession); }
            set { SetProperty(ContactProps.Profession, value); }
        }

        /// <summary>
        /// Sets or gets the intended recipient's nickname.
        /// </summary>
        public string NickName
        {
            get { return (string)GetProperty(ContactProps.NickName); }
            set { SetProperty(ContactProps.NickName, value); }
        }

        /// <summary>
        /// Sets or gets the birth date of the recipient of this ContactItem.
        /// </summary>
        public DateTime Birthday
        {
            get { return (DateTime)GetProperty(ContactProps.Birthday); }
            set { SetProperty(ContactProps.Birthday, value); }
        }

        /// <summary>
        /// Sets or gets the recipient's spouse's name.
        /// </summary>
        public string SpouseName
        {
            get { return (string)GetProperty(ContactProps.SpouseName); }
            set { SetProperty(ContactProps.SpouseName, value); }
        }

        /// <summary>
        /// Sets or gets the recipient's wedding anniversary.
        /// </summary>
        public DateTime WeddingAnniversary
        {
            get { return (DateTime)GetProperty(ContactProps.WeddingAnniversary); }
            set { SetProperty(ContactProps.WeddingAnniversary, value); }
        }

        /// <summary>
        /// Sets or gets the account identified by the recipient of the ContactItem.
        /// </summary>
        public string Account
        {
            get { return (string)GetProperty(ContactProps.Account); }
            set { SetProperty(ContactProps.Account, value); }
        }

        /// <summary>
        /// Sets or gets the network name of the intended recipient's computer
        /// </summary>
        public string ComputerNetworkName
        {
            get { return (string)GetProperty(ContactProps.ComputerNetworkName); }
            set { SetProperty(ContactProps.ComputerNetworkName, value); }
        }

        /// <summary>
        /// Sets or gets the name of the intended recipient's children.
        /// </summary>
        public String[] ChildNames
        {
            // A tag ending in 101E is a multi-valued 8-bit string, which is read back as a string
            // array.
            get { return (String[])GetProperty(0x3A58101E); }
            set { SetProperty(0x3A58101E, value); }
        }

        /// <summary>
        /// Sets or gets the customer ID of the intended recipient of this ContactItem.
        /// </summary>
        public string CustomerId
        {
            get { return (string)GetProperty(ContactProps.CustomerID); }
            set { SetProperty(ContactProps.CustomerID, value); }
        }

        /// <summary>
        /// Sets or gets the recipient's gender.
        /// </summary>
        public Gender Gender
        {
            // This tag ends in 0002, a 16-bit integer type, so the value travels as a short.
            get { return (Gender)(short)GetProperty(ContactProps.Gender); }
            set { SetProperty(ContactProps.Gender, (short)value); }
        }

        /// <summary>
        /// Sets or gets the intended recipient's social security number.
        /// </summary>
        public string GovermentIDNumber
        {
            get { return (string)GetProperty(ContactProps.GovermentIDNumber); }
            set { SetProperty(ContactProps.GovermentIDNumber, value); }
        }

        /// <summary>
        /// Sets or gets the recipient's hobbies
        /// </summary>
        public String[] Hobbies
        {
            get { return (String[])GetProperty(ContactProps.Hobbies); }
            set { SetProperty(ContactProps.Hobbies, value); }
        }

        /// <summary>
        /// Sets or gets the intended recipient's language.
        /// </summary>
        public string Language
        {
            get { return (string)GetProperty(ContactProps.Language); }
            set { SetProperty(ContactProps.Language, value); }
        }

        /// <summary>
        /// Sets or gets the name of the recipient's location.
        /// </summary>
        public string Location
        {
            get { return (string)GetProperty(ContactProps.Location); }
            set { SetProperty(ContactProps.Location, value); }
        }

        /// <summary>
        /// Sets or gets the intended recipient's organization Identity Card
        /// </summary>
        public string OrgIDNumber
        {
            get { return (string)GetProperty(ContactProps.OrgIDNumber); }
            set { SetProperty(ContactProps.OrgIDNumber, value); }
        }

        /// <summary>
        /// Sets or gets the name by which the recipient of this ContactItem was referred
        /// </summary>
        public string ReferredBy
        {
            get { return (string)GetProperty(ContactProps.ReferredBy); }
            set { SetProperty(ContactProps.ReferredBy, value); }
        }

        /// <summary>
        /// Sets or gets the billing information associated with the recipient of this ContactItem.
        /// </summary>
        public string BillingInformation
        {
            get { return (string)GetProperty(ItemPlusProps.BillingInfo); }
            set { SetProperty(ItemPlusProps.BillingInfo, value); }
        }

        /// <summary>
        /// Sets or gets the date and time at which the Microsoft Outlook client will issue a reminder for the ContactItem.
        /// </summary>
        public DateTime ReminderTime
        {
            get { return (DateTime)GetProperty(ContactProps.ReminderTime); }
            set { SetProperty(ContactProps.ReminderTime, value); }
        }

        /// <summary>
        /// Sets or gets the SMTP e-mail address that is to be used when requesting Calendaring free - busy information from this ContactItem.
        /// </summary>
        public string FreeBusyAddress
        {
            get { return (string)GetProperty(ContactProps.FreeBusyAddress); }
            set { SetProperty(ContactProps.FreeBusyAddress, value); }
        }

        /// <summary>
        /// Sets or gets the user-defined field for the business telephone number of the recipient of this ContactItem.
        /// </summary>
        public string UserField1
        {
            get { return (string)GetProperty(ContactProps.UserField1); }
            set { SetProperty(ContactProps.UserField1, value); }
        }

        /// <summary>
        /// Sets or gets the user-defined field for the business fax number of the recipient of this ContactItem.
        /// </summary>
        public string UserField2
        {
            get { return (string)GetProperty(ContactProps.UserField2); }
            set { SetProperty(ContactProps.UserField2, value); }
        }

        /// <summary>
        /// Sets or gets a user-defined field value that is used by the Microsoft Outlook ContactItem view.
        /// </summary>
        public string UserField3
        {
            get { return (string)GetProperty(ContactProps.UserField3); }
            set { SetProperty(ContactProps.UserField3, value); }
        }

        /// <summary>
        /// Sets or gets a user-defined value that is used by the Microsoft Outlook ContactItem view.
        /// </summary>
        public string UserField4
        {
            get { return (string)GetProperty(ContactProps.UserField4); }
            set { SetProperty(ContactProps.UserField4, value); }
        }
    }
}
