using System;
using System.Collections.Generic;
using System.Text;

namespace DotMAPI
{
	public enum RecurrenceType
	{
		None,
		Daily,
		Weekly,
		MonthlyDayNumber,
		MonthlyDayOfWeek,
		YearlyDayNumber,
		YearlyDayOfWeek,
	};

	// Class to parse recurrence data in the RecurrenceState Property
	public class RecurrenceInfo
	{
		private const int	minsPerDay = 1440;
		private const int	sig1 = unchecked ((int) 0x30043004);
		private const int	sig2 = 0x3006;
		private const int	sig3 = 0x3008;

		// Private Fields
		protected RecurrenceType	recurType;
		protected int				interval;
		protected DayOfWeek			dayOfWeekMask;
		protected int				dayOfMonth;
		protected int				dayInstance;
		protected int				monthNumber;
		protected TerminationType	termType;
		protected int				occurences;
		protected DateTime			startDate;
		protected DateTime			endDate;
		protected int				startTimeMins;
		protected int				durationMins;

		protected List<RecurException> exceptionList;
		protected bool				exceptionsAttached = false;
		protected AppointmentItem	appointmentItem;

		public RecurrenceType			RecurrenceType	{ get { return recurType; } }
		public int						Interval		{ get { return interval; } }
		public int						DayOfMonth		{ get { return dayOfMonth; } }
		public int						DayInstance		{ get { return dayInstance; } }
		public int						MonthNumber		{ get { return monthNumber; } }
		public int						Occurences		{ get { return occurences; } }
		public DateTime					PatternStartDate	{ get { return startDate; } }
		public DateTime					PatternEndDate	{ get { return endDate; } }
		public int						StartTimeMinutes	{ get { return startTimeMins; } }
		public int						DurationMinutes	{ get { return durationMins; } }
		public DayOfWeek				DayOfWeekMask	{ get { return dayOfWeekMask; } }
		public TerminationType			TerminationType	{ get { return termType; } }
		public AppointmentItem			AppointmentItem	{ get { return appointmentItem; } }

		public List<RecurException>		ExceptionList	{ get { return exceptionList; } }

		public RecurrenceInfo(AppointmentItem appointmentItem, byte[] byteArray)
		{
			this.appointmentItem = appointmentItem;
			exceptionList = new List<RecurException>();
			DecodeData(byteArray);
		}

		private byte ReadByte(byte[] data, ref int index)
		{
			// ReadShort, ReadInt and ReadByte all advance index past the bytes consumed, so call
			// order must follow the stored layout exactly.
			return data[index++];
		}

		private short ReadShort(byte[] data, ref int index)
		{
			byte b1 = data[index++];
			byte b2 = data[index++];

			// Values are little-endian: bytes 0x34 0x12 give 0x1234. A high byte of 0x80 or more
			// wraps to a negative short.
			return (short)((b2 << 8) | b1);
		}

		private int ReadInt(byte[] data, ref int index)
		{
			byte b1 = data[index++];
			byte b2 = data[index++];
			byte b3 = data[index++];
			byte b4 = data[index++];

			// Little-endian 32-bit read; bytes 01 00 00 00 give 1, and FF FF FF FF gives -1.
			return (b4 << 24) | (b3 << 16) | (b2 << 8) | b1;
		}

		private void DecodeData(byte[] data)
		{
			// Empty field?
			int len = data.Length;
			// An empty blob is rejected here, before the try block, so this message reaches the
			// caller without the "Corrupt" prefix.
			if (len == 0)
				// Appointment does not contain recurrence data
				throw new MapiException("Appointment does not contain recurrence data");
			int	index = 0;

			// Any read past the end of data throws IndexOutOfRangeException, which the catch below
			// rewraps as a corrupt-data MapiException, so a truncated blob never returns partial
			// state.
			try
			{
				// Signature
				int	signature = ReadInt(data, ref index);
				if (signature != sig1)
					throw new MapiException("Recurrence State Data must start with: 0x" + sig1.ToString("x8"));

				byte repType = ReadByte(data, ref index);
				// This byte is skipped rather than read; removing the increment shifts every later
				// field.
				index++;	// 1 unknown byte
				int	rpFormatType = ReadInt(data, ref index);

				int	value1;
				int	value2;
				int	value3;
				int	value4;
				if (repType == 0x0a)
				{
					// Daily
					recurType = RecurrenceType.Daily;
					value1 = ReadInt(data, ref index);
					value2 = ReadInt(data, ref index);
					value3 = ReadInt(data, ref index);

					if (rpFormatType == 1)
						// daily regeneration - schedule starts when item is marked done
						dayOfWeekMask = (DayOfWeek)ReadInt(data, ref index);
					// The daily period is stored in minutes, so 2880 becomes an interval of 2
					// days.
					interval = (value2 / minsPerDay);
				}
				else if (repType == 0x0b)
				{
					// Weekly
					recurType = RecurrenceType.Weekly;
					value1 = ReadInt(data, ref index);	// always 0
					interval = ReadInt(data, ref index);
					value3 = ReadInt(data, ref index);	// defaults to 0xFFFFFFFF
					dayOfWeekMask = (DayOfWeek)ReadInt(data, ref index);
				}
				else if (repType == 0x0c)
				{
					value1 = ReadInt(data, ref index);	// 0
					interval = ReadInt(data, ref index);
					value3 = ReadInt(data, ref index);	// 0xFFFFFFFF

					if (rpFormatType == 2)
					{
						// Monthly Day X
						recurType = RecurrenceType.MonthlyDayNumber;
						dayOfMonth = ReadInt(data, ref index);
					}
					else
					{
						// Monthly Day Y of every Zth month
						recurType = RecurrenceType.MonthlyDayOfWeek;
						dayOfWeekMask = (DayOfWeek)ReadInt(data, ref index);
						dayInstance = ReadInt(data, ref index);
					}
				}
				// yearly
				else if (repType == 0x0d)
				{
					value4 = ReadInt(data, ref index);
					value2 = ReadInt(data, ref index);
					value3 = ReadInt(data, ref index);

					// The yearly period is stored in months, so 12 gives 1 and 24 gives 2.
					interval = value2 / 12;
					monthNumber = GetMonthNumberFromMins(value4);

					if (rpFormatType == 2)
					{
						recurType = RecurrenceType.YearlyDayNumber;
						dayOfMonth = ReadInt(data, ref index);
					}
					else
					{
						recurType = RecurrenceType.YearlyDayOfWeek;
						dayOfWeekMask = (DayOfWeek)ReadInt(data, ref index);
						dayInstance = ReadInt(data, ref index);
					}
				}
				else
				{
					throw new MapiException("Unsupported recurType in appointment: " + repType);
				}

				// Terminate
				byte termCode = ReadByte(data, ref index);
				if (termCode == 0xff)
					termType = TerminationType.Never;
				else if (termCode >= 0x21 && termCode <= 0x23)
					termType = (TerminationType)(termCode - 0x21);
				else
				{
					throw new MapiException("Unsupported termination type in appointment: " + termCode);
				}

				// Skip 3 unknown bytes
				index += 3;

				occurences	= ReadInt(data, ref index);

				// unknown int
				int unknown = ReadInt(data, ref index);

				// read deleted items
				int deletedCount = ReadInt(data, ref index);
				int rawDate;
				DateTime dt;
				RecurException rex;

				// Deleted dates are added first so the changed-date loop below can find and
				// undelete them; changed occurrences are stored as both deleted and changed.
				if (deletedCount > 0)
				{
					for (int i=0; i<deletedCount; ++i)
					{
						rawDate = ReadInt(data, ref index);
						dt = ConvertRawDate(rawDate);
						rex = new RecurException(dt);
						rex.Deleted = true;
						exceptionList.Add(rex);
					}
				}
				int  changeCount	= ReadInt(data, ref index);
				// Each changed date that has no matching deleted entry sets exceptionsAttached,
				// which later switches to reading attachments instead of the inline blocks.
				for (int i=0; i<changeCount; ++i)
				{
					rawDate = ReadInt(data, ref index);
					dt = ConvertRawDate(rawDate);
					bool found = false;
					foreach (RecurException exception in exceptionList)
					{
						rex = exception;
						if (rex.OriginalDate == dt)
						{
							rex.Deleted = false;
							found = true;
							break;
						}
					}
					if (found == false)
						exceptionsAttached = true;
				}

				startDate	= ConvertRawDate(ReadInt(data, ref index));
				endDate		= ConvertRawDate(ReadInt(data, ref index));

				int sig2Val = ReadInt(data, ref index);
				if (sig2Val != sig2)
				{
					System.Diagnostics.Debug.Assert(sig2Val == sig2);
					throw new MapiException("Expected signature: 0x" + sig2.ToString("x8"));
				}

				// third signature, not checked
				int sig3Val = ReadInt(data, ref index);

				startTimeMins	= ReadInt(data, ref index);
				int endTimeMins	= ReadInt(data, ref index);
				durationMins = endTimeMins - startTimeMins;
				// The second change count is a 16-bit value; it must equal the first or the data
				// is treated as corrupt.
				int changeCount2 = ReadShort(data, ref index);

				if (changeCount != changeCount2)
				{
					System.Diagnostics.Debug.Assert(changeCount == changeCount2);
					throw new MapiException("Error decoding recurrence data: changeCount vs. changeCount2");
				}

				if (exceptionsAttached)
				{
					UpdateExceptionsUsingAttachments();// Do not read them. They will be in the attachment list
				}
				else
				{
					// Each inline block matches the i-th undeleted exception in list order, so the
					// deleted and changed lists must share an order.
					for (int i=0; i<changeCount2; ++i)
					{
						int startTimeDt = ReadInt(data, ref index);
						int endTimeDt	= ReadInt(data, ref index);
						int modDt	= ReadInt(data, ref index);

						// ExceptionReplaceTime
						short dataMask	= ReadShort(data, ref index);
						string subject	= null;
						string location	= null;
						// A zero mask means the occurrence only moved in time; subject and
						// location stay null so AppointInst falls back to the parent item's
						// values.
						if (dataMask != 0)
						{
							SkipData(dataMask, data, ref index, out subject, out location);
						}

						// stitch the data into the exception class
						RecurException changedInst = GetChangedItem(i);
						if (changedInst != null)
						{
							changedInst.StartTime = ConvertRawDate(startTimeDt);
							changedInst.EndTime = ConvertRawDate(endTimeDt);
							changedInst.Subject = subject;
							changedInst.Location= location;
						}
					}
				}
			}
			catch (Exception ex)
			{
				throw new MapiException("Corrupt Recurrence data, error=" + ex.Message);
			}
		}

		/// <summary>
		/// Returns the index-th exception whose Deleted flag is false, or null when fewer exist.
		/// </summary>
		private RecurException GetChangedItem(int index)
		{
			RecurException changedInst = null;
			foreach (RecurException rex in exceptionList)
			{
				if (rex.Deleted == false)
				{
					if (index-- == 0)
					{
						changedInst = rex;
						break;
					}
				}
			}
			return changedInst;
		}

		/// <summary>
		/// Each mask bit present means one field follows, in bit order; every field must be
		/// consumed even when unused, or later blocks misalign.
		/// </summary>
		private void SkipData(short dataMask, byte[] data, ref int index
			, out string subject, out string location)
		{
			subject = null;
			location = null;
			short length1;
			short length2;

			// unknown char array
			if ((dataMask & 0x0001) != 0)
			{
				// Of the two lengths, only the second is used as the byte count of the text.
				length1 = ReadShort(data, ref index);
				length2 = ReadShort(data, ref index);
				subject = Encoding.ASCII.GetString(data, index, length2);
				index += length2;
			}

			// unknown int
			if ((dataMask & 0x0002) != 0)
			{
				int dummy1 = ReadInt(data, ref index);
			}

			// unknown int
			if ((dataMask & 0x0004) != 0)
			{
				int dummy2 = ReadInt(data, ref index);
			}

			// unknown int
			if ((dataMask & 0x0008) != 0)
			{
				int dummy3 = ReadInt(data, ref index);
			}

			// unknown char array
			if ((dataMask & 0x0010) != 0)
			{
				length1 = ReadShort(data, ref index);
				length2 = ReadShort(data, ref index);
				location = Encoding.ASCII.GetString(data, index, length2);
				index += length2;
			}

			// unknown int
			if ((dataMask & 0x0020) != 0)
			{
				int dummy4 = ReadInt(data, ref index);
			}

			// unknown int
			if ((dataMask & 0x0040) != 0)
			{
				int dummy5 = ReadInt(data, ref index);
				System.Diagnostics.Debug.Assert(false);
			}

			// unknown int
			if ((dataMask & 0x0080) != 0)
			{
				int dummy6 = ReadInt(data, ref index);
			}

			// unknown int
			if ((dataMask & 0x0100) != 0)
			{
				int dummy7 = ReadInt(data, ref index);
				System.Diagnostics.Debug.Assert(false);
			}
		}

		/// <summary>
		/// Matches each attachment to an exception by original date; attachments with no matching
		/// date are ignored.
		/// </summary>
		private void UpdateExceptionsUsingAttachments()
		{
			foreach (Attachment att in appointmentItem.Attachments)
			{
				DateTime startDate = (DateTime)att.GetProperty(RecurExceptionProps.Start);
				DateTime endDate = (DateTime)att.GetProperty(RecurExceptionProps.End);
				DateTime origDate = (DateTime)att.GetProperty(RecurExceptionProps.OriginalDate);
				foreach (RecurException rex in exceptionList)
				{
					if (rex.OriginalDate == origDate)
					{
						rex.StartTime = startDate;
						rex.EndTime = endDate;
						rex.Deleted = false;
						break;
					}
				}
			}
		}

		/// <summary>
		/// mins counts from the start of the year. 44640 minutes is day 31, which steps past
		/// January only, giving 2. The 26-day threshold gives slack because February is fixed at 28
		/// days.
		/// </summary>
		private int	GetMonthNumberFromMins(int mins)
		{
			int[]	daysPerMonth = { 31, 28, 31, 30, 31, 30, 31, 31, 30, 31, 30, 31 };
			int	days = mins / minsPerDay;

			int	i = 0;
			while (days >= 26)
			{
				days -= daysPerMonth[i];
				i++;
			}

			// return a month no. (Jan = 1);
			return (i + 1);
		}

		/// <summary>
		/// Many dates are coded as minutes since 1st January 1601. (which as it happens is a Monday)
		/// </summary>
		/// <param name="minsSince1601">minutes since 1st Jan 1601</param>
		/// <returns></returns>
		private DateTime ConvertRawDate(int minsSince1601)
		{
			// DateTime.AddMinutes takes a double, so negative raw values move before 1601 rather
			// than failing.
			DateTime dt = new DateTime(1601, 1, 1);
			dt = dt.AddMinutes(minsSince1601);
			return dt;
		}

		private bool InDateRange(DateTime dtrStart, DateTime dtrEnd, DateTime dtaStart, DateTime dtaEnd)
		{
			// Both ends are inclusive, so an instance that touches the range boundary counts as
			// inside it.
			return (dtaStart <= dtrEnd) && (dtaEnd >= dtrStart);
		}

		public List<AppointInst> GetRecurInstancesInRange(DateTime dtStart, DateTime dtEnd)
		{
			List<AppointInst> recurInstList = new List<AppointInst>();

			AppointInst inst;

			// first add the modified occurrences (remeber that we need to remove a normal occurrence
			// for each of this type
			foreach (RecurException rex in exceptionList)
			{
				// Changed occurrences are listed first. The generators skip their original dates
				// through InExceptionList, so no instance is listed twice.
				if (rex.Deleted == false)
				{
					if (InDateRange(dtStart, dtEnd, rex.StartTime, rex.EndTime))
					{
						inst = new AppointInst(appointmentItem, rex.StartTime, rex.EndTime, rex.Subject, rex.Location);
						recurInstList.Add(inst);
					}
				}
			}

			// The pattern is generated only if it starts by the range end and either never ends or
			// ends at or after the range start.
			if (startDate <= dtEnd)
			{
				if (termType == TerminationType.Never || endDate >= dtStart)
				{
					// now add the rest

					switch (recurType)
					{
						case RecurrenceType.Daily:
							GenDaily(recurInstList, dtStart, dtEnd);
							break;
						case RecurrenceType.Weekly:
							GenWeekly(recurInstList, dtStart, dtEnd);
							break;
						case RecurrenceType.MonthlyDayNumber:
							GenMonthlyDayNum(recurInstList, dtStart, dtEnd);
							break;
						case RecurrenceType.MonthlyDayOfWeek:
							GenMonthlyDayWeek(recurInstList, dtStart, dtEnd);
							break;
						case RecurrenceType.YearlyDayNumber:
							GenYearlyDayNum(recurInstList, dtStart, dtEnd);
							break;
						case RecurrenceType.YearlyDayOfWeek:
							GenYearlyDayWeek(recurInstList, dtStart, dtEnd);
							break;
						default:
							// nothing
							break;
					}
				}
			}

			return recurInstList;
		}

		/// <summary>
		/// Generate an occurrence every 'freqDays' days until we pass dtEnd or the recurrence terminates.
		/// Add each Instance to recurInstList.
		/// </summary>
		private void GenDaily(List<AppointInst> list, DateTime dtStart, DateTime dtEnd)
		{
			// first 'normalize' frequency to days
			DateTime start = startDate;
			if (start < dtStart)
			{
				// For interval 1 any day is valid, so the range start date is used directly;
				// otherwise the loop steps by the interval to keep the pattern phase.
				if (interval == 1)
				{
					start = dtStart.Date;
				}
				else
				{
					while (start < dtStart)
						start = start.AddDays(interval);
				}
			}

			DateTime end = dtEnd.Date;
			if (termType != TerminationType.Never && endDate < end)
				end = endDate;

			bool done = false;
			while (start <= end)
			{
				GenerateForDay(start, end, list, dtStart, dtEnd, ref done);
				if (done)
					break;
				start = start.AddDays(interval);
			}
		}

		private int CalcWeeksFromStart(DateTime dt)
		{
			// Both dates are moved back to their Sunday so the division counts whole calendar
			// weeks.
			dt = dt.AddDays(-(int)dt.DayOfWeek);
			DateTime patStart = startDate.AddDays(-(int)startDate.DayOfWeek);

			TimeSpan diffSpan = dt - patStart;

			return (int)(diffSpan.TotalDays / 7);
		}

		private void GenWeekly(List<AppointInst> list, DateTime dtStart, DateTime dtEnd)
		{
			// Determine the starting date (if the dtStart range start mid way through)
			int dayMask = (int)this.dayOfWeekMask;
			if ((dayMask & 0x7f) == 0)
			{
				// should never happen, but we don't want to get stuck in an infinite loop
				System.Diagnostics.Debug.Assert(false, "Illegal Weekly Recurrence Pattern - no days specified");
				return;
			}

			DateTime start = startDate;
			if (start < dtStart)
			{
				// calc the number of interval weeks so the af wstart day occurs on or after dtStart
				start = dtStart.Date;
				if (interval > 1)
				{
					// normalize everything to the beginning of the pattern start date
					int weeksPassed = CalcWeeksFromStart(start);
					// Example: with interval 3 and 4 weeks passed, the gap is 2, and start moves to
					// the Sunday 2 weeks on. A gap equal to the interval means start is already in
					// an active week.
					int deltaWeeks = interval - weeksPassed % interval;
					if (deltaWeeks < interval)
						start = start.AddDays(deltaWeeks * 7 - (int)start.DayOfWeek);
				}
			}

			DateTime end = dtEnd.Date;
			if (termType != TerminationType.Never && endDate < end)
				end = endDate;

			bool done = false;
			DateTime day = start;
			while (day <= end)
			{
				int iDay = (int)day.DayOfWeek;
				if ((dayMask & (1 << iDay)) != 0)
				{
					GenerateForDay(day, end, list, dtStart, dtEnd, ref done);
					if (done)
						break;
				}
				day = day.AddDays(1);
				// If we've reached a Sunday, we must have done the interval week so skip
				// over the next "interval-1" weeks
				if (day.DayOfWeek == System.DayOfWeek.Sunday)
				{
					if (interval > 1)
					{
						// skip greater intervals
						int weeksToSkip = 7 * (interval - 1);
						day = day.AddDays(weeksToSkip);
					}
				}
			}
		}

		private void GenMonthlyDayNum(List<AppointInst> list, DateTime dtStart, DateTime dtEnd)
		{
			DateTime start = startDate;
			// AddDays can cross into another month when dayOfMonth is larger than that month's
			// length.
			if (start.Day != dayOfMonth)
			{
				int deltaDays = dayOfMonth - start.Day;
				start = start.AddDays(deltaDays);
			}
			// Every month is stepped from the first, so the interval keeps its phase and a day
			// that a short month lacks moves to its last day in that month only.
			DateTime first = start;
			int months = 0;

			DateTime end = dtEnd.Date;
			if (termType != TerminationType.Never && endDate < end)
				end = endDate;

			bool done = false;
			while (start <= end)
			{
				GenerateForDay(start, end, list, dtStart, dtEnd, ref done);
				if (done)
					break;
				months += interval;
				start = first.AddMonths(months);
			}
		}

		private void GenYearlyDayNum(List<AppointInst> list, DateTime dtStart, DateTime dtEnd)
		{
			DateTime start = startDate;
			if (start < dtStart)
				start = dtStart.Date;
			if (start.Day != dayOfMonth || start.Month != monthNumber)
				start = new DateTime(start.Year, monthNumber, dayOfMonth);

			DateTime end = dtEnd.Date;
			if (termType != TerminationType.Never && endDate < end)
				end = endDate;

			bool done = false;
			while (start <= end)
			{
				GenerateForDay(start, end, list, dtStart, dtEnd, ref done);
				if (done)
					break;
				start = start.AddYears(interval);
			}
		}

		/// <summary>
		/// Work out the start of the first day that is both:
		///		In the same month as firstDay and
		///		Corresponds to 'mask' and the N'th day of firstDay's month
		///	Return false if it can't be found
		/// </summary>
		/// <param name="firstDay"></param>
		/// <param name="mask"></param>
		private bool GetNthDayInMask(ref DateTime firstDay, int mask)
		{
			int	curMonth = firstDay.Month;
			bool found = false;
			int count = 0;

			DateTime day = new DateTime(firstDay.Year, curMonth, 1);
			while (day.Month == curMonth)
			{
				int	iDay = (int)day.DayOfWeek;
				if ((mask & (1 << iDay)) != 0)
				{
					count++;
					firstDay = day;
					// dayInstance 5 means the last match: the loop leaves firstDay on the final
					// matching day of the month.
					if (count == dayInstance)
					{
						found = true;
						break;
					}
				}
				day = day.AddDays(1);
			}
			if (dayInstance == 5)
				found = true;
			return found;
		}

		private void GenMonthlyDayWeek(List<AppointInst> list, DateTime dtStart, DateTime dtEnd)
		{
			int dayMask = (int)this.dayOfWeekMask;
			if ((dayMask & 0x7f) == 0)
			{
				// should never happen, but we don't want to get stuck in an infinite loop
				System.Diagnostics.Debug.Assert(false, "Illegal Weekly Recurrence Pattern - no days specified");
				return;
			}

			// Months are stepped from the pattern's start, so the interval keeps its phase.
			DateTime start = startDate;

			DateTime end = dtEnd.Date;
			if (termType != TerminationType.Never && endDate < end)
				end = endDate;

			bool done = false;
			while (start <= end)
			{
				// start is passed by ref and replaced with the matched day, and AddMonths then
				// steps from that day.
				bool found = GetNthDayInMask(ref start, dayMask);
				if (found)
				{
					GenerateForDay(start, end, list, dtStart, dtEnd, ref done);
					if (done)
						break;
				}
				start = start.AddMonths(interval);
			}
		}

		private void GenYearlyDayWeek(List<AppointInst> list, DateTime dtStart, DateTime dtEnd)
		{
			// Determine the starting date (if the dtStart range start mid way through)
			int dayMask = (int)this.dayOfWeekMask;
			if ((dayMask & 0x7f) == 0)
			{
				// should never happen, but we don't want to get stuck in an infinite loop
				System.Diagnostics.Debug.Assert(false, "Illegal Weekly Recurrence Pattern - no days specified");
				return;
			}

			DateTime start = startDate;
			if (start < dtStart)
				start = dtStart.Date;

			if (start.Month != monthNumber)
			{
				start = new DateTime(start.Year, monthNumber, 1);
				// start.Day is 1 here, so this adds zero days.
				start = start.AddDays(start.Day - 1);
			}

			DateTime end = dtEnd.Date;
			if (termType != TerminationType.Never && endDate < end)
				end = endDate;

			bool done = false;
			while (start <= end)
			{
				bool found = GetNthDayInMask(ref start, dayMask);
				if (found)
				{
					GenerateForDay(start, end, list, dtStart, dtEnd, ref done);
					if (done)
						break;
				}
				start = start.AddYears(interval);
			}
		}

		private void GenerateForDay(DateTime firstDay, DateTime lastDay, List<AppointInst> list, DateTime dtStart, DateTime dtEnd, ref bool done)
		{
			// Original dates are compared exactly, so this matches only when the stored exception
			// has no time-of-day part.
			if (!InExceptionList(firstDay))
			{
				DateTime startTime = firstDay.AddMinutes(startTimeMins);
				// Setting done stops the caller's loop, because every later day would also be past
				// the range.
				if (firstDay > lastDay || startTime > dtEnd)
				{
					done = true;
					return;
				}
				DateTime endTime = startTime.AddMinutes(durationMins);
				if (endTime >= dtStart)
				{
					AppointInst inst = new AppointInst(appointmentItem, startTime, endTime, appointmentItem.Subject, appointmentItem.Location);
					list.Add(inst);
				}
			}
		}

		private bool InExceptionList(DateTime dtDay)
		{
			bool ret = false;
			foreach (RecurException exception in exceptionList)
			{
				if (exception.OriginalDate == dtDay)
				{
					ret = true;
					break;
				}
			}
			return ret;
		}
	}

	public class RecurException
	{
		public DateTime	OriginalDate;
		public bool		Deleted;
		public DateTime	StartTime;
		public DateTime	EndTime;
		public string	Subject;
		public string	Location;

		public RecurException(DateTime origDate)
		{
			OriginalDate = origDate;
		}
	}

	/// <summary>
	/// Represents a recurrence appointment instance
	/// </summary>
	public class AppointInst
	{
		public	AppointmentItem	RecurAppoint;
		public	DateTime		StartTime;
		public  DateTime		EndTime;
		public	string			Subject;
		public	string			Location;

		public AppointInst(AppointmentItem ai, DateTime start, DateTime end, string subject, string location)
		{
			this.RecurAppoint = ai;
			this.StartTime = start;
			this.EndTime = end;
			// A null subject or location falls back to the parent appointment's value.
			if (subject == null)
				this.Subject = ai.Subject;
			else
				this.Subject = subject;
			if (location == null)
				this.Location = ai.Location;
			else
				this.Location = location;
		}
	}
}
