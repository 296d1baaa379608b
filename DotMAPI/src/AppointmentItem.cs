/*
 * Presents a calendar item as typed properties and expands it into occurrences within a date
 * range. Most properties read or write one tag through the base class's GetProperty and
 * SetProperty and cast the returned object to the expected type; recipient strings use MailProps
 * tags, while meeting data uses AppointmentProps. GetInstancesInRange branches on IsRecurring:
 * recurring items are expanded by a RecurrenceInfo built from the RecurrenceState bytes, and other
 * items yield at most one instance from Start and End. Organizer is read-only and derived from
 * sender properties.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace DotMAPI
{
  public class AppointmentItem : ItemPlus
  {
    /// <summary>
    /// The base receives ItemType.Appointment along with the native item handle.
    /// </summary>
    public AppointmentItem(Store store, nint hItem)
      : base(store, hItem, ItemType.Appointment)
    {
    }

    public bool AllDayEvent
    {
      // Each getter's explicit cast throws if the stored value is of another type, or if a
      // value-type property comes back null.
      get { return (bool)GetProperty(AppointmentProps.AllDayEvent); }
      set { SetProperty(AppointmentProps.AllDayEvent, value); }
    }

    public int BusyStatus
    {
      get { return (int)GetProperty(AppointmentProps.BusyStatus); }
      set { SetProperty(AppointmentProps.BusyStatus, value); }
    }

    public int Duration
    {
      get { return (int)GetProperty(AppointmentProps.Duration); }
      set { SetProperty(AppointmentProps.Duration, value); }
    }

    public DateTime End
    {
      get { return (DateTime)GetProperty(AppointmentProps.End); }
      set { SetProperty(AppointmentProps.End, value); }
    }

    public bool IsMeetingOnline
    {
      get { return (bool)GetProperty(AppointmentProps.IsMeetingOnline); }
      set { SetProperty(AppointmentProps.IsMeetingOnline, value); }
    }

    public bool IsRecurring
    {
      get { return (bool)GetProperty(AppointmentProps.IsRecurring); }
      set { SetProperty(AppointmentProps.IsRecurring, value); }
    }

    public string Location
    {
      get { return (string)GetProperty(AppointmentProps.Location); }
      set { SetProperty(AppointmentProps.Location, value); }
    }

    public int MeetingStatus
    {
      get { return (int)GetProperty(AppointmentProps.MeetingStatus); }
      set { SetProperty(AppointmentProps.MeetingStatus, value); }
    }

    public string MeetingWorkspaceURL
    {
      get { return (string)GetProperty(AppointmentProps.MeetingWorkspaceURL); }
      set { SetProperty(AppointmentProps.MeetingWorkspaceURL, value); }
    }

    public string To
    {
      get { return (string)GetProperty(MailProps.To); }
      set { SetProperty(MailProps.To, value); }
    }

    public string Cc
    {
      get { return (string)GetProperty(MailProps.Cc); }
      set { SetProperty(MailProps.Cc, value); }
    }

    public string Bcc
    {
      get { return (string)GetProperty(MailProps.Bcc); }
      set { SetProperty(MailProps.Bcc, value); }
    }

    public string OptionalAttendees
    {
      get { return (string)GetProperty(AppointmentProps.OptionalAttendees); }
      set { SetProperty(AppointmentProps.OptionalAttendees, value); }
    }

    public string RequiredAttendees
    {
      get { return (string)GetProperty(AppointmentProps.RequiredAttendees); }
      set { SetProperty(AppointmentProps.RequiredAttendees, value); }
    }

    public string AllAttendees
    {
      get { return (string)GetProperty(AppointmentProps.AllAttendees); }
      set { SetProperty(AppointmentProps.AllAttendees, value); }
    }

    /// <summary>
    /// Read-only; it is computed on each access by GetOrganizer rather than stored in one property.
    /// </summary>
    public string Organizer
    {
      get
      {
        return GetOrganizer();
      }
    }

    public byte[] RecurrenceState
    {
      get { return (byte[])GetProperty(AppointmentProps.RecurrenceState); }
      set { SetProperty(AppointmentProps.RecurrenceState, value); }
    }

    public int RecurrenceType
    {
      get { return (int)GetProperty(AppointmentProps.RecurrenceType); }
      set { SetProperty(AppointmentProps.RecurrenceType, value); }
    }

    public byte[] RecurrencePattern
    {
      get { return (byte[])GetProperty(AppointmentProps.RecurrencePattern); }
      set { SetProperty(AppointmentProps.RecurrencePattern, value); }
    }

    public bool ReminderSet
    {
      get { return (bool)GetProperty(AppointmentProps.ReminderSet); }
      set { SetProperty(AppointmentProps.ReminderSet, value); }
    }

    public int ReminderMinsBeforeStart
    {
      get { return (int)GetProperty(AppointmentProps.ReminderMinsBeforeStart); }
      set { SetProperty(AppointmentProps.ReminderMinsBeforeStart, value); }
    }

    public DateTime ReminderTime
    {
      get { return (DateTime)GetProperty(AppointmentProps.ReminderTime); }
      set { SetProperty(AppointmentProps.ReminderTime, value); }
    }

    public DateTime ReplyTime
    {
      get { return (DateTime)GetProperty(AppointmentProps.ReplyTime); }
      set { SetProperty(AppointmentProps.ReplyTime, value); }
    }

    public string Resources
    {
      // Resources are the meeting's Bcc recipients, so this is their display names, as Bcc is.
      get { return (string)GetProperty(AppointmentProps.Resources); }
      set { SetProperty(AppointmentProps.Resources, value); }
    }

    public bool ResponseRequired
    {
      get { return (bool)GetProperty(AppointmentProps.ResponseRequired); }
      set { SetProperty(AppointmentProps.ResponseRequired, value); }
    }

    public int ResponseStatus
    {
      get { return (int)GetProperty(AppointmentProps.ResponseStatus); }
      set { SetProperty(AppointmentProps.ResponseStatus, value); }
    }

    public DateTime Start
    {
      get { return (DateTime)GetProperty(AppointmentProps.Start); }
      set { SetProperty(AppointmentProps.Start, value); }
    }

    public RecurrenceInfo GetRecurrenceInfo()
    {
      // The bytes come from RecurrenceState; RecurrencePattern is not read here.
      byte[] recurrencePattern = RecurrenceState;

      RecurrenceInfo ri = new RecurrenceInfo(this, recurrencePattern);

      return ri;
    }
    // ---------------------------------------------------------------------------
    // This determines if the dtaStart, dtaEnd appointment is in the range desired.
    // Appointments that overlap are included.
    private bool InDateRange(DateTime dtrStart, DateTime dtrEnd, DateTime dtaStart, DateTime dtaEnd)
    {
      // one event starts before the other ends, and ends after the other starts
      return dtaStart <= dtrEnd && dtaEnd >= dtrStart;
    }

    /// <summary>
    /// Gets the appointment's organizer.
    /// </summary>
    /// <returns>Organizer's name, or an empty string.</returns>
    private string GetOrganizer()
    {
      // Stays empty when the item has no To recipients, so an appointment without attendees
      // reports no organizer.
      string strRet = "";

      // If it has recipients... get the name the item was sent on behalf of.
      if (To != "")
      {
        // The sent-on-behalf-of name is preferred over the sender name.
        strRet = (string)GetProperty(MailProps.SentOnBehalfOf);
        if (strRet == "")
        {
          // Some providers do not set the sent-representing property,
          // so fall back to the sender name.
          strRet = (string)GetProperty(MailProps.SenderName);
        }
      }
      return strRet;
    }

    /// <summary>
    /// Returns a list of appt instances within a start and end date.
    /// </summary>
    /// <param name="dtStart">The start date and time to retrieve appointments from.</param>
    /// <param name="dtEnd">The end date and time to retrieve appointments to.</param>
    /// <returns></returns>
    public List<AppointInst> GetInstancesInRange(DateTime dtStart, DateTime dtEnd)
    {
      List<AppointInst> appts;

      // For recurring items, Start and End are not consulted here; the RecurrenceInfo decides
      // which occurrences fall between dtStart and dtEnd.
      if (IsRecurring)
      {
        RecurrenceInfo recurrenceInfo = GetRecurrenceInfo();
        appts = recurrenceInfo.GetRecurInstancesInRange(dtStart, dtEnd);
      }
      else
      {
        appts = new List<AppointInst>();
        // The overlap test is inclusive at both ends. With a range of 10:00 to 12:00, an
        // appointment from 09:00 to 10:00 is kept because 09:00 <= 12:00 and 10:00 >= 10:00, while
        // one from 12:30 to 13:00 fails the test 12:30 <= 12:00.
        if (InDateRange(dtStart, dtEnd, Start, End))
        {
          // Start and End are read from the item again here, after the range test.
          AppointInst ai = new AppointInst(
            this, Start, End, Subject, Location);

          appts.Add(ai);
        }
      }
      // For a non-recurring item outside the range, the list is empty rather than null.
      return appts;
    }
  }
}
