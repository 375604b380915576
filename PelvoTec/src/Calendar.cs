/*
 * Keeps a store of iCalendar text for Outlook appointments, held by a DataBaseManager and keyed by
 * EntryID. Each appointment whose End lies within pastDays of now is rendered twice: Content is a
 * full VCALENDAR from CreateFormatString, and EvoContent is bare VEVENT blocks from
 * CreateEvoFormatString, both built on VEVENT writers that call GenerateRecuringString.
 * GenerateDataFromItems does a full pass over objItems, while the item event handlers add, rebuild
 * or remove single entries. Every write goes through the one shared customDataObject, whose fields
 * are overwritten before each AddItemToDBM call. Errors are caught per method and shown only when
 * m_bDebugMsg is true.
 */
using System;
using System.Text;
using System.Windows.Forms;
using Microsoft.Office;
using Microsoft.Office.Tools.Outlook;
using Microsoft.Office.Interop.Outlook;
using Exception = System.Exception;

namespace PelvoTec
{
    public class Calendar : ItemBase
    {
        /// <summary>
        /// How many days back from now an item's End may lie and still be kept; checkIsRecentItem
        /// subtracts it from DateTime.Now, so 30 keeps items that ended within the last 30 days.
        /// </summary>
        public int pastDays;

        public Calendar(String evoProfilePath, String inProfilePath, int inCalendarPastDays)
        {
            // The inherited folder and item references and both run flags are reset before the
            // manager is built.
            objFolder        = null;
            objFolders       = null;
            objItems         = null;
            bIsFirstRun      = false;
            bIsLoad          = false;
            pastDays         = inCalendarPastDays;
            objDBM           = new DataBaseManager(evoProfilePath, inProfilePath, eItemType.Calendar);

            // Called during construction, so the manager's existing-item list is built before any
            // other member of this instance can run.
            objDBM.GenerateExistItemList();
        }
        
        /// <summary>
        /// Appends one RRULE line for the pattern: FREQ from RecurrenceType, then COUNT, INTERVAL,
        /// BYMONTH or BYMONTHDAY, BYDAY and BYSETPOS in that order, returning early with a closing
        /// newline as soon as nothing further would be written. For example, weekly, Interval 2, 10
        /// occurrences, Monday and Thursday set, MonthOfYear, DayOfMonth and Instance all 0 gives
        /// RRULE:FREQ=WEEKLY;COUNT=10;INTERVAL=2;BYDAY=MO,TH.
        /// </summary>
        private void GenerateRecuringString(RecurrencePattern inRecurPattern, ref StringBuilder sbRecuring)
        {
			try
			{
                sbRecuring.Append("RRULE:");
                if(inRecurPattern.RecurrenceType == OlRecurrenceType.olRecursDaily)
                {
                    sbRecuring.Append("FREQ=DAILY");
                }
                else if(inRecurPattern.RecurrenceType == OlRecurrenceType.olRecursWeekly)
                {
                    sbRecuring.Append("FREQ=WEEKLY");
                }    
                else if(inRecurPattern.RecurrenceType == OlRecurrenceType.olRecursMonthly || 
                        inRecurPattern.RecurrenceType == OlRecurrenceType.olRecursMonthNth)
                {
                    sbRecuring.Append("FREQ=MONTHLY");
                }
                else if(inRecurPattern.RecurrenceType == OlRecurrenceType.olRecursYearly || 
                        inRecurPattern.RecurrenceType == OlRecurrenceType.olRecursYearNth)
                {
                    sbRecuring.Append("FREQ=YEARLY");
                }

                // No end date, an interval of 0 or 1, not both MonthOfYear and DayOfMonth set, no
                // weekday mask and no instance leaves nothing more to add, so a plain daily
                // pattern ends here as RRULE:FREQ=DAILY.
                if(inRecurPattern.NoEndDate && inRecurPattern.Interval < 2)
                {
                    if(inRecurPattern.MonthOfYear < 1 || inRecurPattern.DayOfMonth < 1)
                    {
                        if((int)inRecurPattern.DayOfWeekMask < 1 && inRecurPattern.Instance < 1)
                        {
                            sbRecuring.Append("\n");
                            return;
                        }
                    }
                }
                
                // A pattern with an end date is written as an occurrence count taken from
                // Occurrences, not as an end date.
                if(inRecurPattern.NoEndDate == false)
                {
                    sbRecuring.AppendFormat(";COUNT={0}",inRecurPattern.Occurrences);                    
                }

                // The same nothing-more test for patterns that do have an end, so a daily pattern
                // of 5 occurrences stops at FREQ=DAILY;COUNT=5.
                if(inRecurPattern.Interval < 2)
                {
                    if(inRecurPattern.MonthOfYear < 1 || inRecurPattern.DayOfMonth < 1)
                    {
                        if((int)inRecurPattern.DayOfWeekMask < 1 && inRecurPattern.Instance < 1)
                        {
                            sbRecuring.Append("\n");
                            return;
                        }
                    }                    
                }

                // INTERVAL is written only for values of 2 and up, since 1 is the iCalendar
                // default.
                if(inRecurPattern.Interval > 1)
                {
                    if(inRecurPattern.RecurrenceType == OlRecurrenceType.olRecursYearly || 
                       inRecurPattern.RecurrenceType == OlRecurrenceType.olRecursYearNth)
                    {
                        // Yearly intervals are divided by 12, so an Interval of 24 is written as
                        // INTERVAL=2; integer division drops any remainder.
                        sbRecuring.AppendFormat(";INTERVAL={0}",inRecurPattern.Interval / 12);
                    }
                    else
                    {
                        sbRecuring.AppendFormat(";INTERVAL={0}",inRecurPattern.Interval);
                    }
                }

                // After INTERVAL, the same test stops patterns that carry no month and day pair,
                // weekday mask or instance.
                if(inRecurPattern.MonthOfYear < 1 || inRecurPattern.DayOfMonth < 1)
                {
                    if((int)inRecurPattern.DayOfWeekMask < 1 && inRecurPattern.Instance < 1)
                    {
                        sbRecuring.Append("\n");
                        return;
                    }                    
                }

                // Only one of the two is written: when MonthOfYear is set, BYMONTHDAY is skipped
                // even if DayOfMonth is also positive.
                if(inRecurPattern.MonthOfYear > 0)
                {
                    sbRecuring.AppendFormat(";BYMONTH={0}",inRecurPattern.MonthOfYear);
                }
                else if(inRecurPattern.DayOfMonth > 0)
                {
                    sbRecuring.AppendFormat(";BYMONTHDAY={0}",inRecurPattern.DayOfMonth);
                }

                // With no weekday mask and no instance there is nothing left to add.
                if((int)inRecurPattern.DayOfWeekMask < 1 && inRecurPattern.Instance < 1)
                {
                    sbRecuring.Append("\n");
                    return;
                }
                
                // Day codes are collected separately so BYDAY is written only when at least one
                // weekday bit matched.
                StringBuilder sbByDay = new StringBuilder();

                // Walks Sunday to Saturday through a switch that moves dayOfWeek to the next day
                // on each pass and tests that day's bit; bIsNeedComma puts commas between codes
                // but not before the first. A mask of 42 (Monday 2, Wednesday 8, Friday 32) gives
                // MO,WE,FR.
                if(inRecurPattern.DayOfWeekMask > 0)
                {
                    bool bloop = true;
                    bool bIsNeedComma = false;
                    OlDaysOfWeek dayOfWeek = OlDaysOfWeek.olSunday;
                    while(bloop)
                    {
                        switch(dayOfWeek)
                        {
                            case OlDaysOfWeek.olSunday:
                                if((inRecurPattern.DayOfWeekMask & OlDaysOfWeek.olSunday) > 0)
                                {
                                    sbByDay.Append("SU");
                                    bIsNeedComma = true;
                                }
                                dayOfWeek = OlDaysOfWeek.olMonday;
                                break;   
                        case OlDaysOfWeek.olMonday:
                                if((inRecurPattern.DayOfWeekMask & OlDaysOfWeek.olMonday) > 0)
                                {
                                    if(bIsNeedComma)
                                    {
                                        sbByDay.Append(",MO");
                                    }
                                    else
                                    {
                                        sbByDay.Append("MO");
                                    }
                                    bIsNeedComma = true;
                                }
                                dayOfWeek = OlDaysOfWeek.olTuesday;                         
                                break;     
                        case OlDaysOfWeek.olTuesday:
                                if((inRecurPattern.DayOfWeekMask & OlDaysOfWeek.olTuesday) > 0)
                                {
                                    if(bIsNeedComma)
                                    {
                                        sbByDay.Append(",TU");
                                    }
                                    else
                                    {
                                        sbByDay.Append("TU");
                                    }
                                    bIsNeedComma = true;
                                }
                                dayOfWeek = OlDaysOfWeek.olWednesday;                         
                                break;     
                        case OlDaysOfWeek.olWednesday:
                                if((inRecurPattern.DayOfWeekMask & OlDaysOfWeek.olWednesday) > 0)
                                {
                                    if(bIsNeedComma)
                                    {
                                        sbByDay.Append(",WE");
                                    }
                                    else
                                    {
                                        sbByDay.Append("WE");
                                    }
                                    bIsNeedComma = true;
                                }
                                dayOfWeek = OlDaysOfWeek.olThursday;                         
                                break;     
                        case OlDaysOfWeek.olThursday:
                                if((inRecurPattern.DayOfWeekMask & OlDaysOfWeek.olThursday) > 0)
                                {
                                    if(bIsNeedComma)
                                    {
                                        sbByDay.Append(",TH");
                                    }
                                    else
                                    {
                                        sbByDay.Append("TH");
                                    }
                                    bIsNeedComma = true;
                                }
                                dayOfWeek = OlDaysOfWeek.olFriday;                         
                                break;     
                        case OlDaysOfWeek.olFriday:
                                if((inRecurPattern.DayOfWeekMask & OlDaysOfWeek.olFriday) > 0)
                                {
                                    if(bIsNeedComma)
                                    {
                                        sbByDay.Append(",FR");
                                    }
                                    else
                                    {
                                        sbByDay.Append("FR");
                                    }
                                    bIsNeedComma = true;
                                }
                                dayOfWeek = OlDaysOfWeek.olSaturday;                         
                                break;     
                        case OlDaysOfWeek.olSaturday:
                                if((inRecurPattern.DayOfWeekMask & OlDaysOfWeek.olSaturday) > 0)
                                {
                                    if(bIsNeedComma)
                                    {
                                        sbByDay.Append(",SA");
                                    }
                                    else
                                    {
                                        sbByDay.Append("SA");
                                    }
                                    bIsNeedComma = true;
                                }
                                // Saturday is the last day, so the loop ends here whether or not
                                // its bit is set.
                                bloop = false;                        
                                break;     
                        }
                    }
                }
                
                if(sbByDay.Length > 0)
                {
                    sbRecuring.AppendFormat(";BYDAY={0}",sbByDay.ToString());
                }

                // Without an instance the rule is complete, and the newline closes the RRULE line.
                if(inRecurPattern.Instance < 1)
                {
                    sbRecuring.Append("\n");
                    return;
                }

                if(inRecurPattern.Instance > 0)
                {
                    // Instance 1 to 4 is written as is; 5 and above becomes -1, so Instance 5
                    // yields BYSETPOS=-1.
                    sbRecuring.AppendFormat(";BYSETPOS={0}\n",inRecurPattern.Instance < 5 ? inRecurPattern.Instance : -1);
                }

			}
			catch(Exception e)
			{
				// Failures are shown only in debug mode; otherwise the method returns with
				// whatever was already appended.
				if(m_bDebugMsg == true)
				{
					MessageBox.Show(e.Message);
				}
			}            
        }

        /// <summary>
        /// Appends one VEVENT for the item, with the EntryID as UID, UTC times marked Z except for
        /// all-day events, and SEQUENCE fixed at 0. When the item recurs and bIncludeRecurring is
        /// true it adds RRULE and EXDATE lines; CreateFormatString passes false for exception
        /// occurrences so they carry only their own fields.
        /// </summary>
        public void GenerateEventString(AppointmentItem inCalendarItem, ref StringBuilder sbEventStr, bool bIncludeRecurring)
        {
			RecurrencePattern recurPattern;

			try
			{
                sbEventStr.Append("BEGIN:VEVENT\n");
                sbEventStr.AppendFormat("UID:{0}\n", inCalendarItem.EntryID);
				if(inCalendarItem.AllDayEvent)
				{
					// All-day events use DATE values taken from the local Start and End with no
					// UTC conversion, so the dates stay the ones shown locally.
					sbEventStr.AppendFormat("DTSTART;VALUE=DATE:{0:yyyyMMdd}\n", inCalendarItem.Start);
					sbEventStr.AppendFormat("DTEND;VALUE=DATE:{0:yyyyMMdd}\n", inCalendarItem.End);
				}
				else
				{
					sbEventStr.AppendFormat("DTSTART:{0:yyyyMMdd}T{0:HHmmss}Z\n", inCalendarItem.Start.ToUniversalTime()); 
					sbEventStr.AppendFormat("DTEND:{0:yyyyMMdd}T{0:HHmmss}Z\n", inCalendarItem.End.ToUniversalTime());
				}
				
				// Only olFree maps to TRANSPARENT; every other busy status maps to OPAQUE.
				if(inCalendarItem.BusyStatus == OlBusyStatus.olFree)
				{
					sbEventStr.Append("TRANSP:TRANSPARENT\n");
				}
				else
				{
					sbEventStr.Append("TRANSP:OPAQUE\n");
				}

				sbEventStr.Append("SEQUENCE:0\n");
                sbEventStr.AppendFormat("SUMMARY:{0}\n", inCalendarItem.Subject);
				// Location, body and categories are written only when longer than one character,
				// so null, empty and single-character values are all left out.
				if(inCalendarItem.Location != null && inCalendarItem.Location.Length > 1)
				{
					sbEventStr.AppendFormat("LOCATION:{0}\n", inCalendarItem.Location);
				}
				if(inCalendarItem.Body != null && inCalendarItem.Body.Length > 1)
				{
					// Newlines in the body become a backslash followed by n, keeping the
					// description on one content line.
					sbEventStr.AppendFormat("DESCRIPTION:{0}\n", inCalendarItem.Body.Replace("\n", "\\n"));
				}
				if(inCalendarItem.Categories != null && inCalendarItem.Categories.Length > 1)
				{
					sbEventStr.AppendFormat("CATEGORIES:{0}\n", inCalendarItem.Categories);
				}

				// Personal and confidential both map to CONFIDENTIAL; any other value, including
				// private, maps to PRIVATE.
				if(inCalendarItem.Sensitivity == OlSensitivity.olNormal)
				{
					sbEventStr.Append("CLASS:PUBLIC\n");
				}
				else if(inCalendarItem.Sensitivity == OlSensitivity.olPersonal || 
                        inCalendarItem.Sensitivity == OlSensitivity.olConfidential)
				{
					sbEventStr.Append("CLASS:CONFIDENTIAL\n");
				}
				else
				{
					sbEventStr.Append("CLASS:PRIVATE\n");
				}
				
				if(inCalendarItem.IsRecurring)
				{
                    if(bIncludeRecurring)
                    {
                        recurPattern = inCalendarItem.GetRecurrencePattern();

                        // GenerateRecuringString ends the RRULE line with a newline on each normal
                        // path, so EXDATE starts on a new line.
                        GenerateRecuringString(recurPattern, ref sbEventStr);

                        // A failure while reading exceptions is discarded here so END:VEVENT is
                        // still appended.
                        try
                        {
                            // EXDATE lists the original start of every exception, deleted or
                            // modified alike, each in UTC followed by a comma and a space.
                            if(recurPattern.Exceptions.Count > 0)
                            {
                                sbEventStr.Append("EXDATE:");
                                foreach (Microsoft.Office.Interop.Outlook.Exception exDate in recurPattern.Exceptions)
                                {
                                    sbEventStr.AppendFormat("{0:yyyyMMdd}T{0:HHmmss}Z, ",exDate.OriginalDate.ToUniversalTime());
                                }
                                // Only the last two characters are searched, so just the final
                                // separator becomes the line end; two exceptions give
                                // EXDATE:yyyyMMddTHHmmssZ, yyyyMMddTHHmmssZ and a newline.
                                sbEventStr.Replace(", ","\n",sbEventStr.Length - 2, 2);
                            }
                        }
                        catch(Exception exAdd)
                        {
                            exAdd.ToString();
                        }
                    }
				}

				sbEventStr.Append("END:VEVENT\n");
			}
			catch(Exception e)
			{
				if(m_bDebugMsg == true)
				{
					MessageBox.Show(e.Message);
				}
			}			
			
		}
		
        /// <summary>
        /// The EvoContent variant: the UID carries an "@(none)" suffix, DTSTAMP, CREATED and
        /// LAST-MODIFIED lines are added, and SEQUENCE is 2. As in GenerateEventString, exception
        /// occurrences pass bIncludeRecurring false so their RRULE and EXDATE are not repeated.
        /// </summary>
        public void GenerateEvoEventString(AppointmentItem inCalendarItem, ref StringBuilder sbEventStr, bool bIncludeRecurring)
        {
			RecurrencePattern recurPattern;

			try
			{
                sbEventStr.Append("BEGIN:VEVENT\n");
                sbEventStr.AppendFormat("UID:{0}@(none)\n", inCalendarItem.EntryID);
				if(inCalendarItem.AllDayEvent)
				{
					// DTSTAMP is taken from CreationTime, the same value that is later written as
					// CREATED.
					sbEventStr.AppendFormat("DTSTAMP:{0:yyyyMMdd}T{0:HHmmss}Z\n", inCalendarItem.CreationTime.ToUniversalTime()); 
					// All-day dates are formatted from local Start and End, as in GenerateEventString.
					sbEventStr.AppendFormat("DTSTART;VALUE=DATE:{0:yyyyMMdd}\n", inCalendarItem.Start);
				    // A recurring all-day event gets no DTEND line here, unlike in
				    // GenerateEventString.
				    if(!inCalendarItem.IsRecurring)
                    {
					    sbEventStr.AppendFormat("DTEND;VALUE=DATE:{0:yyyyMMdd}\n", inCalendarItem.End);
                    }
				}
				else
				{
					sbEventStr.AppendFormat("DTSTAMP:{0:yyyyMMdd}T{0:HHmmss}Z\n", inCalendarItem.CreationTime.ToUniversalTime()); 
					sbEventStr.AppendFormat("DTSTART:{0:yyyyMMdd}T{0:HHmmss}Z\n", inCalendarItem.Start.ToUniversalTime()); 
					sbEventStr.AppendFormat("DTEND:{0:yyyyMMdd}T{0:HHmmss}Z\n", inCalendarItem.End.ToUniversalTime());
				}
				
				if(inCalendarItem.BusyStatus == OlBusyStatus.olFree)
				{
					sbEventStr.Append("TRANSP:TRANSPARENT\n");
				}
				else
				{
					sbEventStr.Append("TRANSP:OPAQUE\n");
				}

				sbEventStr.Append("SEQUENCE:2\n");
                sbEventStr.AppendFormat("SUMMARY:{0}\n", inCalendarItem.Subject);
				if(inCalendarItem.Location != null && inCalendarItem.Location.Length > 1)
				{
					sbEventStr.AppendFormat("LOCATION:{0}\n", inCalendarItem.Location);
				}
				if(inCalendarItem.Body != null && inCalendarItem.Body.Length > 1)
				{
					sbEventStr.AppendFormat("DESCRIPTION:{0}\n", inCalendarItem.Body.Replace("\n", "\\n"));
				}
				if(inCalendarItem.Categories != null && inCalendarItem.Categories.Length > 1)
				{
					sbEventStr.AppendFormat("CATEGORIES:{0}\n", inCalendarItem.Categories);
				}

				if(inCalendarItem.Sensitivity == OlSensitivity.olNormal)
				{
					sbEventStr.Append("CLASS:PUBLIC\n");
				}
				else if(inCalendarItem.Sensitivity == OlSensitivity.olPersonal || 
                        inCalendarItem.Sensitivity == OlSensitivity.olConfidential)
				{
					sbEventStr.Append("CLASS:CONFIDENTIAL\n");
				}
				else
				{
					sbEventStr.Append("CLASS:PRIVATE\n");
				}
				
				// Both conditions are tested at once, so an exception occurrence passed with false
				// never reaches GetRecurrencePattern.
				if(inCalendarItem.IsRecurring && bIncludeRecurring)
				{
					recurPattern = inCalendarItem.GetRecurrencePattern();
                    
					GenerateRecuringString(recurPattern, ref sbEventStr);
                    
                    try
                    {
                        if(recurPattern.Exceptions.Count > 0)
                        {
                            sbEventStr.Append("EXDATE:");
                            foreach (Microsoft.Office.Interop.Outlook.Exception exDate in recurPattern.Exceptions)
                            {
                                sbEventStr.AppendFormat("{0:yyyyMMdd}T{0:HHmmss}Z, ",exDate.OriginalDate.ToUniversalTime());
                            }
                            sbEventStr.Replace(", ","\n",sbEventStr.Length - 2, 2);
                        }
                    }
                    catch(Exception exAdd)
                    {
                        exAdd.ToString();
                    }
				}
				// CREATED and LAST-MODIFIED come after any RRULE and EXDATE lines, just before
				// END:VEVENT.
				sbEventStr.AppendFormat("CREATED:{0:yyyyMMdd}T{0:HHmmss}Z\n", inCalendarItem.CreationTime.ToUniversalTime()); 
				sbEventStr.AppendFormat("LAST-MODIFIED:{0:yyyyMMdd}T{0:HHmmss}Z\n", inCalendarItem.LastModificationTime.ToUniversalTime()); 
				
				sbEventStr.Append("END:VEVENT\n");
			}
			catch(Exception e)
			{
				if(m_bDebugMsg == true)
				{
					MessageBox.Show(e.Message);
				}
			}			
			
		}

		/// <summary>
		/// Builds a complete VCALENDAR: fixed header lines, the main VEVENT with its RRULE and
		/// EXDATE, then one more VEVENT for each modified occurrence. Deleted occurrences appear
		/// only in EXDATE. On failure the text built so far is returned.
		/// </summary>
		public String CreateFormatString(AppointmentItem inCalendarItem)
		{
		    StringBuilder sbFormatStr = new StringBuilder();

			try
			{
				sbFormatStr.Append("BEGIN:VCALENDAR\n");
				sbFormatStr.Append("CALSCALE:GREGORIAN\n");
				sbFormatStr.Append("PRODID:-//Microsoft Corporation//Outlook 12.0 MIMEDIR//EN\n");
				sbFormatStr.Append("VERSION:2.0\n");

				GenerateEventString(inCalendarItem, ref sbFormatStr, true);
				
				
				// Exceptions are read again from the pattern; each non-deleted one is written from
				// its own AppointmentItem with bIncludeRecurring false, so it carries no RRULE or
				// EXDATE.
				if(inCalendarItem.IsRecurring)
				{
                    // A failure while walking exceptions skips the remaining ones but still lets
                    // END:VCALENDAR be appended.
                    try
                    {
					    RecurrencePattern recurPattern = inCalendarItem.GetRecurrencePattern();
                        
					    foreach (Microsoft.Office.Interop.Outlook.Exception exceptItem in recurPattern.Exceptions)
					    {
						        if(exceptItem.Deleted == false)
						        {
						            GenerateEventString(exceptItem.AppointmentItem, ref sbFormatStr, false);
						        }
					    }
                    }
                    catch(Exception e)
                    {
                        e.ToString();
                    }
				}

				sbFormatStr.Append("END:VCALENDAR\n");				
			}
			catch(Exception e)
			{
				if(m_bDebugMsg == true)
				{
					MessageBox.Show(e.Message);
				}
			}

			return sbFormatStr.ToString();
		}

		/// <summary>
		/// Follows the same steps as CreateFormatString with the Evo writer but adds no VCALENDAR
		/// header or footer, so the result is one or more bare VEVENT blocks.
		/// </summary>
		public String CreateEvoFormatString(AppointmentItem inCalendarItem)
		{
		    StringBuilder sbFormatStr = new StringBuilder();

			try
			{
				GenerateEvoEventString(inCalendarItem, ref sbFormatStr, true);
				
				
				if(inCalendarItem.IsRecurring)
				{
                    try
                    {
					    RecurrencePattern recurPattern = inCalendarItem.GetRecurrencePattern();
                        
					    foreach (Microsoft.Office.Interop.Outlook.Exception exceptItem in recurPattern.Exceptions)
					    {
						        if(exceptItem.Deleted == false)
						        {
						            GenerateEvoEventString(exceptItem.AppointmentItem, ref sbFormatStr, false);
						        }
					    }
                    }
                    catch(Exception e)
                    {
                        e.ToString();
                    }
				}
			}
			catch(Exception e)
			{
				if(m_bDebugMsg == true)
				{
					MessageBox.Show(e.Message);
				}
			}

			return sbFormatStr.ToString();
		}

        /// <summary>
        /// Makes a full pass over objItems behind a progress form: recent items are rendered and
        /// added through the shared customDataObject, and older items are removed from the store.
        /// </summary>
        public void GenerateDataFromItems()
        {
            Outlook2007WinFormsApp.MessageForm progressBarForm = null;
            try
            {
                int progressMaximumValue = objItems.Count;
                // An empty item collection returns before the progress form is created.
                if(progressMaximumValue == 0) return;

                progressBarForm = new Outlook2007WinFormsApp.MessageForm("PridaLin SYNC Calendar", "",progressMaximumValue,0);            
                progressBarForm.Show();

                foreach (AppointmentItem calendarItem in objItems)
                {
                    if(checkIsRecentItem(calendarItem))
                    {
					    // Each field of the shared object is overwritten before the add, so
					    // AddItemToDBM sees only this item's values; ReceivedTime holds the
					    // appointment's End.
					    customDataObject.Content            = CreateFormatString(calendarItem);
					    customDataObject.EvoContent         = CreateEvoFormatString(calendarItem);
					    customDataObject.EntryID            = calendarItem.EntryID;
					    customDataObject.ReceivedTime       = calendarItem.End;

                        objDBM.AddItemToDBM(customDataObject);
                    }
                    else
                    {
                        objDBM.RemoveItemFromDBM(calendarItem);
                    }

                    // Progress advances for every item, whether added or removed, so it reaches
                    // the maximum set from the item count.
                    progressBarForm.updateCurrentProgressNumber();
                    progressBarForm.Redraw();
                }

                progressBarForm.Dispose();
            }
            catch(Exception e)
            {
                // An exception out of the loop still closes the form.
                if(progressBarForm != null)
                {
                    // The form is disposed here too, so a failure in the loop does not leave it
                    // open.
                    progressBarForm.Dispose();
                }
                if(m_bDebugMsg == true)
                {
                    MessageBox.Show(e.Message);
                }
            }
        }

        /// <summary>
        /// Returns true for items that are recent enough to keep, i.e. End is later than now minus
        /// pastDays. If the cast or read fails it returns false, and the item is treated as old.
        /// </summary>
        private bool checkIsRecentItem(object Item)
        {
            DateTime now = DateTime.Now;
            bool IsRecentItem = false;

            try
            {
                AppointmentItem appointmentItem = (AppointmentItem)Item;

                // The comparison is strict: with pastDays 30, an End exactly 30 days before now is
                // not recent, and pastDays 0 keeps only items ending after now.
                if(appointmentItem.End > now.AddDays(-pastDays))
                {
                    IsRecentItem = true;
                }
                else
                {
                    IsRecentItem = false;
                }
            }
            catch(Exception e)
            {
                if(m_bDebugMsg == true)
                {
                    MessageBox.Show(e.Message);
                }                
            }
            return IsRecentItem;
        }
        
        /// <summary>
        /// Removes items that are no longer recent and gathers the EntryIDs of the rest at the
        /// front of nowEntryIDs, with nowEntryIndex counting the filled slots; both are then handed
        /// to RemoveRuduncyItemInDBM by ref.
        /// </summary>
        public void RemoveCalendarRedundancyItem()
        {
            try
            {
                // Sized to the item count, the most that can be filled; with 10 items of which 3
                // are old, slots 0 to 6 hold IDs, nowEntryIndex ends at 7 and the last three slots
                // stay null.
                string[] nowEntryIDs = new string[objItems.Count];
                Array.Clear(nowEntryIDs, 0, nowEntryIDs.Length);
                int nowEntryIndex = 0;

                foreach (AppointmentItem appointmentItem in objItems)
                {
                    if(!checkIsRecentItem(appointmentItem))
                    {
                        objDBM.RemoveItemFromDBM(appointmentItem);
                        continue;
                    }
                    nowEntryIDs[nowEntryIndex++] = appointmentItem.EntryID;
                }

                objDBM.RemoveRuduncyItemInDBM(ref nowEntryIDs, ref nowEntryIndex);
            }
            catch(Exception e)
            {
                if(m_bDebugMsg == true)
                {
                    MessageBox.Show(e.Message);
                }                
            }
        }
        
        /// <summary>
        /// Removes the item from the store on any move out of the folder, whatever the destination;
        /// Cancel is left unchanged, so the move goes ahead.
        /// </summary>
        public override void Folder_BeforeItemMove(object Item, MAPIFolder MoveTo, ref bool Cancel)
        {
            try	
            {
                objDBM.RemoveItemFromDBM(Item);
            }	
            catch(Exception exMove) 	
            {
                if(m_bDebugMsg == true)
                {
                    MessageBox.Show(exMove.Message);
                }
            }
        }
        
        public override void Items_ItemAdd(object Item)
        {
            try
            {
                // checkIsRecentItem returns false for anything that is not an AppointmentItem, so
                // the cast below runs only after that check passed.
                if(checkIsRecentItem(Item))
                {
                    AppointmentItem appointmentItem = (AppointmentItem)Item;

                    customDataObject.Content            = CreateFormatString(appointmentItem);
                    customDataObject.EvoContent         = CreateEvoFormatString(appointmentItem);
                    customDataObject.EntryID            = appointmentItem.EntryID;
                    customDataObject.ReceivedTime       = appointmentItem.End;
                
                    objDBM.AddItemToDBM(customDataObject);
                }
            }
            catch(Exception e)
            {
                if(m_bDebugMsg == true)
                {
                    MessageBox.Show(e.Message);
                }
            }
        }

        /// <summary>
        /// Rebuilds the stored entry: the old one is removed, then re-added with fresh text if the
        /// item is still recent, so an item that has aged past pastDays simply drops out.
        /// </summary>
        public override void Items_ItemChange(object Item)
        {
            try	
            {
                AppointmentItem appointmentItem = (AppointmentItem) Item;
                customDataObject.EntryID        = appointmentItem.EntryID;

	            // ReceivedTime is loaded from the store for this EntryID before removal, so the
	            // remove call receives the stored value rather than the one left by the previous
	            // item.
	            customDataObject.ReceivedTime   = objDBM.GetValueOfItemBox(customDataObject.EntryID);

                objDBM.RemoveItemFromDBM(customDataObject);
	
                if(checkIsRecentItem(appointmentItem))
                {
                    customDataObject.Content            = CreateFormatString(appointmentItem);
                    customDataObject.EvoContent         = CreateEvoFormatString(appointmentItem);
                    // ReceivedTime is then replaced with the item's current End for the new entry.
                    customDataObject.ReceivedTime       = appointmentItem.End;
				
                    objDBM.AddItemToDBM(customDataObject);
                }
            }	
            catch(Exception exChange) 
            {
                if(m_bDebugMsg == true)
                {
                    MessageBox.Show(exChange.Message);
                }
            }
        }
    }
}
