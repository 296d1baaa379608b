using System;

namespace DotMAPI
{
	/// <summary>
	/// Mail item.
	/// </summary>
	public class MailItem : ItemPlus
	{
		/// <summary>
		/// The item type is fixed to Mail here, so the base class handles this handle as a mail
		/// message whatever the underlying object is.
		/// </summary>
		public MailItem(Store store, IntPtr hItem) : base(store, hItem, ItemType.Mail)
		{}

		/// <summary>
		/// Recipients addresses
		/// </summary>
		public string Bcc
		{
			// The value comes back as an object and is cast directly, so a property of another
			// type throws InvalidCastException instead of converting.
			get { return (string) GetProperty(MailProps.Bcc); }
			set { SetProperty(MailProps.Bcc, value); }
		}

		/// <summary>
		/// Recipients addresses
		/// </summary>
		public string Cc
		{
			get { return (string) GetProperty(MailProps.Cc); }
			set { SetProperty(MailProps.Cc, value);}
		}

		/// <summary>
		/// When reminder is due.
		/// </summary>
		public DateTime FlagDueBy {
			// The tag comes from MailProps instead of PropId, so its id is not fixed here; a null
			// result makes this DateTime cast throw.
			get { return (DateTime) GetProperty(MailProps.FlagDueBy); }
			set { SetProperty(MailProps.FlagDueBy, value); }
		}

		/// <summary>
		/// Flag text.
		/// </summary>
		public string FlagRequest {
			get { return (string) GetProperty(MailProps.FlagRequest); }
			set { SetProperty(MailProps.FlagRequest, value); }
		}

		/// <summary>
		/// Mail flag status (FlagStatus)
		/// </summary>
		public int FlagStatus
		{
			get { return (int) GetProperty(MailProps.FlagStatus); }
			set { SetProperty(MailProps.FlagStatus, value); }
		}

		/// <summary>
		/// Sender's display name.
		/// </summary>
		public string From {
			// Same tag as SenderName, so setting either one changes both.
			get { return (string) GetProperty(MailProps.From); }
			set {SetProperty(MailProps.From, value);}
		}

		/// <summary>
		/// HTML formatted body.
		/// </summary>
		public string HTMLBody {
			get {
				byte[] array = (byte[])GetProperty(MailProps.HTMLBody);
				return System.Text.Encoding.UTF8.GetString(array);
			}
			set {
				// The body is stored as UTF-8; a null value throws before anything is written.
				SetProperty(MailProps.HTMLBody, System.Text.Encoding.UTF8.GetBytes(value));
			}
		}

		/// <summary>
		/// HasAttachment.
		/// </summary>
		public bool HasAttachment
		{
			get	{return (bool)GetProperty(MailProps.HasAttachment);}
			set	{SetProperty(MailProps.HasAttachment, value);}
		}

		/// <summary>
		/// ReadReceiptRequested.
		/// </summary>
		public bool ReadReceiptRequested {
			get { return (bool)GetProperty(MailProps.ReadReceiptRequested); }
			set { SetProperty(MailProps.ReadReceiptRequested, value); }
		}

		/// <summary>
		/// Targetted person for the mail message.
		/// </summary>
		public string ReceivedBy {
			get {return (string) GetProperty(MailProps.ReceivedBy);}
			set {SetProperty(MailProps.ReceivedBy, value);}
		}

		/// <summary>
		/// ReplyRequested.
		/// </summary>
		public bool ReplyRequested {
			get{return (bool) GetProperty(MailProps.ReplyRequested);}
			set{SetProperty(MailProps.ReplyRequested, value);}
		}

		/// <summary>
		/// Is a reminder required for mail ?
		/// </summary>
		public bool ReminderSet {
			get { return (bool) GetProperty(MailProps.ReminderSet); }
			set { SetProperty(MailProps.ReminderSet, value); }
		}

		/// <summary>
		/// Gets or sets a value which indicates the time in minutes between the reminder time and the start time of an appointment.
		/// </summary>
		public int ReminderMinsBeforeStart {
			get { return (int) GetProperty(MailProps.ReminderMinsBeforeStart); }
			set { SetProperty(MailProps.ReminderMinsBeforeStart, value); }
		}

		/// <summary>
		/// Gets or sets a value which contains the due by date/time of the reminder.
		/// </summary>
		public DateTime ReminderTime {
			get { return (DateTime) GetProperty(MailProps.ReminderTime); }
			set { SetProperty(MailProps.ReminderTime, value); }
		}

		/// <summary>
		/// Indicate by which time a user has to reply to a mail, before a reminder switches on.
		/// </summary>
		public DateTime ReplyTime {
			get { return (DateTime) GetProperty(MailProps.ReplyTime); }
			set { SetProperty(MailProps.ReplyTime, value); }
		}

		/// <summary>
		/// Original author's email address.
		/// </summary>
		public string SenderEmailAddress {
			get {return (string) GetProperty(MailProps.SenderEmailAddress);}
			set {SetProperty(MailProps.SenderEmailAddress, value);}
		}

		/// <summary>
		/// Sender's address type.
		/// </summary>
		public string SenderEmailType {
			get { return (string) GetProperty(MailProps.SenderEmailType); }
			set { SetProperty(MailProps.SenderEmailType, value); }
		}

		/// <summary>
		/// Original sender's visible name.
		/// </summary>
		public string SenderName {
			get {return (string) GetProperty(MailProps.SenderName);}
			set {SetProperty(MailProps.SenderName, value);}
		}

		/// <summary>
		/// Single entry ID that represent the sender of this mail message.
		/// </summary>
		public byte[] SenderEntryId {
			get { return (byte[]) GetProperty(MailProps.SenderEntryId);}
		}

		/// <summary>
		/// Indicates if the mail has been actually sent
		/// </summary>
		public bool Sent
		{
			get { return !MsgFlagTest(MsgFlag.Unsent); }
		}

		/// <summary>
		/// Date the mail has been sent
		/// </summary>
		public DateTime SentOn
		{
			get { return (DateTime) GetProperty(MailProps.SentOn); }
			set { SetProperty(MailProps.SentOn, value); }
		}

		/// <summary>
		/// Name of the user on whose behalf the mail was sent
		/// </summary>
		public string SentOnBehalfOf
		{
			get { return (string) GetProperty(MailProps.SentOnBehalfOf); }
			set { SetProperty(MailProps.SentOnBehalfOf, value); }
		}

		/// <summary>
		/// Indicates if the mail has been submitted.
		/// </summary>
		public bool Submitted
		{
			get { return MsgFlagTest(MsgFlag.Submit); }
		}

		/// <summary>
		/// Main send-to recipient (RecipientType.TO)
		/// </summary>
		public string To {
			get { return (string) GetProperty(MailProps.To);}
			set {SetProperty(MailProps.To, value);}
		}

		/// <summary>
		/// Mail's SMTP headers.
		/// </summary>
		public string TransportMessageHeaders {
			get { return (string) GetProperty(MailProps.TransportMessageHeaders);}
		}

		/// <summary>
		/// Response that the recipient of an e-mail message has sent to the intial request to vote.
		/// </summary>
		public string VotingResponse
		{
			get { return (string) GetProperty(MailProps.VotingResponse); }
			set { SetProperty(MailProps.VotingResponse, value); }
		}

		/// <summary>
		/// Both read and write go through the same tag, so the byte array is stored exactly as
		/// given.
		/// </summary>
		public byte[] SentMailEntryId
		{
			get { return (byte[]) GetProperty(MailProps.SentMailEntryId); }
			set {SetProperty(MailProps.SentMailEntryId, value);}
		}

		#region MailItem Methods
		/// <summary>
		/// Send a mail
		/// </summary>
		public void Send()
		{
			// The call goes through hItem, the handle passed to the constructor; a nonzero HRESULT
			// becomes a typed exception through HrCheck.
			int hr = FlatMAPI.SendItem(hItem);
			HrCheck(hr, "Sending mail item");
		}

		#endregion
	}
}
