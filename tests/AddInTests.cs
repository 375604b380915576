/*
 * xUnit tests that drive the PelvoTec add-in through the Outlook object model and check the files
 * it writes. Each test gets a fresh Application and add-in, points XDG_CONFIG_HOME at its own temp
 * folder, fills default folders, and calls Start to raise startup. It then either clicks a toolbar
 * button by caption or adds, saves and moves items so the folders raise their events, and reads
 * the Content and Evolution files named after each item's EntryID. Message boxes the add-in shows
 * are closed by a timer so calls do not block; the event tests call Start before adding the items
 * whose handling they check.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using Outlook2007WinFormsApp;
using PelvoTec;
using Xunit;
using Application = Microsoft.Office.Interop.Outlook.Application;

namespace Enterprise.Tests
{
    // Each test loads the add-in as Outlook would, on a stand-in mailbox, with its store in a
    // folder of its own, and reads the store's files.
    public class AddInTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own folder and tests
        /// never read each other's files.
        /// </summary>
        private readonly string home = Path.Combine(Path.GetTempPath(), "AddInTests-" + Guid.NewGuid().ToString("N"));
        private readonly Application app = new Application();
        private readonly ThisAddIn addIn = new ThisAddIn();
        /// <summary>
        /// Resolved once in the constructor from the session's default folders.
        /// </summary>
        private readonly MAPIFolder calendar, contacts, tasks, inbox;

        public AddInTests()
        {
            // Set before the add-in starts; Stored expects the add-in's files under home/PelvoTec.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", home);
            calendar = app.Session.GetDefaultFolder(OlDefaultFolders.olFolderCalendar);
            contacts = app.Session.GetDefaultFolder(OlDefaultFolders.olFolderContacts);
            tasks = app.Session.GetDefaultFolder(OlDefaultFolders.olFolderTasks);
            inbox = app.Session.GetDefaultFolder(OlDefaultFolders.olFolderInbox);
            // Only Application is set here; each test calls Start itself, after adding whatever
            // items must exist beforehand.
            addIn.Application = app;
        }

        public void Dispose()
        {
            // Removes the whole tree, including every file the add-in wrote.
            Directory.Delete(home, true);
        }

        /// <summary>
        /// Reads home/PelvoTec/form/type/entryID, e.g. Stored("Content", "Calendar", id + ".ics");
        /// a missing file gives null, which lets tests assert that an item was never written or was
        /// removed.
        /// </summary>
        private string Stored(string form, string type, string entryID)
        {
            string path = Path.Combine(home, "PelvoTec", form, type, entryID);
            return File.Exists(path) ? File.ReadAllText(path) : null;
        }

        // Runs the call while a timer closes every message box it opens, and counts them.
        private static int ClosingMessageBoxes(Action call)
        {
            // A set, so a form seen on more than one tick counts once.
            HashSet<Form> closed = new HashSet<Form>();
            // A Windows Forms timer ticks only through this thread's message loop, which keeps
            // running while a modal message box is shown; so forms are closed from inside call,
            // every 50 ms.
            using (Timer timer = new Timer { Interval = 50 })
            {
                timer.Tick += (sender, e) =>
                {
                    // Every open form except a MessageForm is closed; MessageForm windows stay
                    // open for the test to inspect. The list is copied first because closing forms
                    // changes OpenForms.
                    foreach (Form form in System.Windows.Forms.Application.OpenForms.Cast<Form>().Where(form => !(form is MessageForm)).ToList())
                    {
                        form.Close();
                        closed.Add(form);
                    }
                };
                timer.Start();
                call();
            }
            // The using block has disposed the timer, so no tick can add to the count after call
            // returns.
            return closed.Count;
        }

        private void Start()
        {
            // Startup is expected to show exactly one message box.
            Assert.Equal(1, ClosingMessageBoxes(addIn.OnStartup));
        }

        private void Click(string caption)
        {
            // Single requires exactly one command bar and exactly one control with that caption;
            // otherwise it throws and the test fails.
            CommandBarButton button = (CommandBarButton)app.ActiveExplorer().CommandBars.Single().Controls.Single(control => control.Caption == caption);
            button.Execute();
        }

        private AppointmentItem Appointment(string subject, double daysFromNow, MAPIFolder folder = null)
        {
            // Start and End both derive from DateTime.Now, so daysFromNow = -60 puts the whole
            // hour sixty days in the past.
            AppointmentItem item = new AppointmentItem { Subject = subject, Start = DateTime.Now.AddDays(daysFromNow), End = DateTime.Now.AddDays(daysFromNow).AddHours(1) };
            (folder ?? calendar).Items.Add(item);
            return item;
        }

        private ContactItem Contact(string first, string last)
        {
            ContactItem item = new ContactItem { FirstName = first, LastName = last, FullName = first + " " + last };
            contacts.Items.Add(item);
            return item;
        }

        private MailItem Mail(MAPIFolder folder, string subject, double daysAgo)
        {
            // ReceivedTime lies daysAgo days before now: Mail(inbox, "Old", 40) gives a message
            // received forty days ago.
            MailItem item = new MailItem { Subject = subject, Body = "Hello", To = "me@example.org", SenderName = "Ann", SenderEmailAddress = "ann@example.org", ReceivedTime = DateTime.Now.AddDays(-daysAgo) };
            folder.Items.Add(item);
            return item;
        }

        /// <summary>
        /// Both appointments exist before Start, so only the button exports them; the one sixty
        /// days back is expected to be left out, the Evolution copy carries the UID with @(none)
        /// appended, and bIsFirstRun is expected false afterwards.
        /// </summary>
        [Fact]
        public void TheCalendarButtonExportsTheRecentAppointments()
        {
            AppointmentItem soon = Appointment("Review", 2);
            AppointmentItem old = Appointment("Long ago", -60);
            Start();
            Click("Calendar");
            string content = Stored("Content", "Calendar", soon.EntryID + ".ics");
            Assert.StartsWith("BEGIN:VCALENDAR\n", content);
            Assert.Contains("UID:" + soon.EntryID + "\n", content);
            Assert.Contains("SUMMARY:Review\n", content);
            Assert.Contains("UID:" + soon.EntryID + "@(none)\n", Stored("Evolution", "Calendar", soon.EntryID + ".ics"));
            Assert.Null(Stored("Content", "Calendar", old.EntryID + ".ics"));
            Assert.False(addIn.m_Calendar.bIsFirstRun);
        }

        /// <summary>
        /// The DistListItem is not a contact; the export is expected to go past it and still write
        /// Ann's card in both forms.
        /// </summary>
        [Fact]
        public void TheContactButtonExportsEveryContact()
        {
            contacts.Items.Add(new DistListItem());
            ContactItem ann = Contact("Ann", "Lee");
            Start();
            Click("Contact");
            string card = Stored("Content", "Contact", ann.EntryID + ".vcf");
            Assert.StartsWith("BEGIN:VCARD\nVERSION:2.1\nN;LANGUAGE=en-US:Lee;Ann;;;\nFN:Ann Lee\n", card);
            Assert.EndsWith("END:VCARD\n", card);
            Assert.NotNull(Stored("Evolution", "Contact", ann.EntryID + ".vcf"));
        }

        [Fact]
        public void TheTaskButtonExportsEveryTask()
        {
            // The completed task sets no due date, so its expected VTODO has no DUE line; the
            // other's 2027-01-15 becomes a date-only DUE, and its body's newline is written as the
            // two characters \n.
            TaskItem done = new TaskItem { Subject = "File taxes", Complete = true };
            TaskItem due = new TaskItem { Subject = "Call Bob", DueDate = new DateTime(2027, 1, 15), Body = "about\nthe roof" };
            tasks.Items.Add(done);
            tasks.Items.Add(due);
            Start();
            Click("Task");
            Assert.Equal("BEGIN:VCALENDAR\nCALSCALE:GREGORIAN\nPRODID:-//Microsoft Corporation//Outlook 12.0 MIMEDIR//EN\nVERSION:2.0\n" +
                "BEGIN:VTODO\nUID:" + done.EntryID + "\nSUMMARY:File taxes\nSTATUS:COMPLETED\nEND:VTODO\nEND:VCALENDAR\n",
                Stored("Content", "Task", done.EntryID + ".ics"));
            Assert.Equal("BEGIN:VTODO\nUID:" + due.EntryID + "\nSUMMARY:Call Bob\nDUE;VALUE=DATE:20270115\nSTATUS:NEEDS-ACTION\nDESCRIPTION:about\\nthe roof\nEND:VTODO\n",
                Stored("Evolution", "Task", due.EntryID + ".ics"));
        }

        /// <summary>
        /// The click is expected to raise two message boxes, closed by the timer, and to leave one
        /// MessageForm listing both exported folders' paths, one per line, which its OK button
        /// closes and disposes.
        /// </summary>
        [Fact]
        public void TheMailButtonExportsTheMailFoldersAndLeavesTheWindowToItsOkButton()
        {
            MAPIFolder projects = inbox.Folders.Add("Projects");
            MailItem first = Mail(inbox, "Hi", 1);
            MailItem second = Mail(projects, "Plan", 2);
            Start();
            Assert.Equal(2, ClosingMessageBoxes(() => Click("Mail")));

            MailItem[] mails = { first, second };
            foreach (MailItem mail in mails)
            {
                // Expected message: From, To, Subject, the received time in UTC in the RFC 1123
                // ("r") format, a blank line, then the body.
                Assert.Equal("From: Ann <ann@example.org>\nTo: me@example.org\nSubject: " + mail.Subject + "\nDate: " +
                    mail.ReceivedTime.ToUniversalTime().ToString("r") + "\n\nHello", Stored("Content", "Mail", mail.EntryID + ".eml"));
            }
            MessageForm window = System.Windows.Forms.Application.OpenForms.OfType<MessageForm>().Single();
            Assert.Equal("\\\\Mailbox\\Inbox\n\\\\Mailbox\\Inbox\\Projects", window.Controls["MessageRichTextBox"].Text);
            Button ok = (Button)window.Controls["CompleteBtn"];
            Assert.True(ok.Visible);
            ok.PerformClick();
            Assert.True(window.IsDisposed);
        }

        /// <summary>
        /// With mailCount 1 only the newer of the two messages is expected on disk. Then, with
        /// mailDays 0 and mailCount 3 and a third message added, the test expects all three files,
        /// including the one forty days old.
        /// </summary>
        [Fact]
        public void TheMailLimitsBoundTheExport()
        {
            Mail(inbox, "Old", 40);
            MailItem recent = Mail(inbox, "Recent", 1);
            Start();
            addIn.m_Mail.mailCount = 1;
            ClosingMessageBoxes(() => Click("Mail"));
            Assert.Equal(new[] { recent.EntryID + ".eml" }, Directory.GetFiles(Path.Combine(home, "PelvoTec", "Content", "Mail"), "*.eml").Select(Path.GetFileName));

            Mail(inbox, "Newest", 0);
            addIn.m_Mail.mailDays = 0;
            addIn.m_Mail.mailCount = 3;
            ClosingMessageBoxes(() => Click("Mail"));
            Assert.Equal(3, Directory.GetFiles(Path.Combine(home, "PelvoTec", "Content", "Mail"), "*.eml").Length);
            // Neither click pressed an OK button, so the MessageForm windows left open are
            // disposed here.
            foreach (MessageForm window in System.Windows.Forms.Application.OpenForms.OfType<MessageForm>().ToList())
            {
                window.Dispose();
            }
        }

        /// <summary>
        /// Start comes first so the folder handlers see each step: adding writes the file, Save
        /// rewrites it, moving End forty days back makes Save remove it, a past appointment is
        /// never written, and moving it out removes both copies.
        /// </summary>
        [Fact]
        public void CalendarFolderEventsKeepTheStoreInStep()
        {
            Start();
            AppointmentItem meeting = Appointment("Meeting", 1);
            Assert.Contains("SUMMARY:Meeting\n", Stored("Content", "Calendar", meeting.EntryID + ".ics"));

            meeting.Subject = "Moved meeting";
            meeting.Save();
            Assert.Contains("SUMMARY:Moved meeting\n", Stored("Content", "Calendar", meeting.EntryID + ".ics"));

            meeting.End = DateTime.Now.AddDays(-40);
            meeting.Save();
            Assert.Null(Stored("Content", "Calendar", meeting.EntryID + ".ics"));

            AppointmentItem past = Appointment("Past", -40);
            Assert.Null(Stored("Content", "Calendar", past.EntryID + ".ics"));

            AppointmentItem lunch = Appointment("Lunch", 3);
            // Archive is added to the store's top level with no type; Move raises the calendar's
            // BeforeItemMove before taking the item out.
            lunch.Move(app.Session.Folders.Cast<MAPIFolder>().Single().Folders.Add("Archive"));
            Assert.Null(Stored("Content", "Calendar", lunch.EntryID + ".ics"));
            Assert.Null(Stored("Evolution", "Calendar", lunch.EntryID + ".ics"));
        }

        [Fact]
        public void ContactFolderEventsKeepTheStoreInStep()
        {
            Start();
            ContactItem bob = Contact("Bob", "Ray");
            Assert.Contains("FN:Bob Ray\n", Stored("Content", "Contact", bob.EntryID + ".vcf"));
            bob.JobTitle = "Engineer";
            bob.Save();
            Assert.Contains("TITLE:Engineer\n", Stored("Evolution", "Contact", bob.EntryID + ".vcf"));
            // Moving to another folder is expected to remove the card just as it does for
            // appointments.
            bob.Move(app.Session.Folders.Cast<MAPIFolder>().Single().Folders.Add("Old contacts"));
            Assert.Null(Stored("Content", "Contact", bob.EntryID + ".vcf"));
        }

        /// <summary>
        /// The entries are added before Start, and startup alone is expected to write GAL.vcf, one
        /// card per entry in list order with only the set fields: Carol's card has just FN, Dan's
        /// manager line takes Carol's Name, and the list gets FN and its SMTP address.
        /// </summary>
        [Fact]
        public void TheStartExportsTheGlobalAddressList()
        {
            AddressEntries entries = app.Session.GetGlobalAddressList().AddressEntries;
            ExchangeUser boss = new ExchangeUser { Name = "Carol Boss", AddressEntryUserType = OlAddressEntryUserType.olExchangeUserAddressEntry };
            entries.Add(boss);
            entries.Add(new ExchangeUser { Name = "Dan Ng", FirstName = "Dan", LastName = "Ng", City = "Oslo", PrimarySmtpAddress = "dan@example.org", Manager = boss, AddressEntryUserType = OlAddressEntryUserType.olExchangeRemoteUserAddressEntry });
            entries.Add(new ExchangeDistributionList { Name = "Team", PrimarySmtpAddress = "team@example.org", AddressEntryUserType = OlAddressEntryUserType.olExchangeDistributionListAddressEntry });
            Start();
            Assert.Equal("BEGIN:VCARD\nVERSION:2.1\nFN:Carol Boss\nEND:VCARD\n" +
                "BEGIN:VCARD\nVERSION:2.1\nN;LANGUAGE=en-US:Ng;Dan;;;\nFN:Dan Ng\nADR;WORK:;;;Oslo;;;\nEMAIL;PREF;SMTP:dan@example.org\nX-MS-MANAGER:Carol Boss\nEND:VCARD\n" +
                "BEGIN:VCARD\nVERSION:2.1\nFN:Team\nEMAIL;PREF;SMTP:team@example.org\nEND:VCARD\n",
                Stored("Content", "Contact", "GAL.vcf"));
        }

        [Fact]
        public void TheStartRemovesStaleCalendarEntries()
        {
            AppointmentItem kept = Appointment("Kept", 1);
            AppointmentItem old = Appointment("Old", -40);
            // A Calendar built directly on the store's Evolution and Content folders writes three
            // entries before the add-in starts: one upcoming, one forty days old, and GONE, which
            // is in no folder. Startup is expected to keep only the first, both on disk and in
            // ItemBox.txt, whose first tab-separated field is the EntryID.
            Calendar earlier = new Calendar(Path.Combine(home, "PelvoTec", "Evolution"), Path.Combine(home, "PelvoTec", "Content"), 100);
            earlier.Items_ItemAdd(kept);
            earlier.Items_ItemAdd(old);
            earlier.Items_ItemAdd(new AppointmentItem { EntryID = "GONE", End = DateTime.Now.AddDays(1) });
            Start();
            Assert.NotNull(Stored("Content", "Calendar", kept.EntryID + ".ics"));
            Assert.Null(Stored("Content", "Calendar", old.EntryID + ".ics"));
            Assert.Null(Stored("Content", "Calendar", "GONE.ics"));
            Assert.Equal(new[] { kept.EntryID }, File.ReadAllLines(Path.Combine(home, "PelvoTec", "Content", "Calendar", "ItemBox.txt")).Select(line => line.Split('\t')[0]));
        }
        /// <summary>
        /// Builds an appointment for tomorrow with the given pattern, adds it so the add-in writes
        /// it (Start must have run already), and returns its single RRULE line; DayOfMonth is given
        /// the month argument too, and occurrences 0 means no end date.
        /// </summary>
        private string StoredRule(OlRecurrenceType type, int interval, OlDaysOfWeek days, int instance, int month, int occurrences)
        {
            AppointmentItem item = new AppointmentItem { Subject = "Repeat", Start = DateTime.Now.AddDays(1), End = DateTime.Now.AddDays(1).AddHours(1) };
            RecurrencePattern pattern = item.GetRecurrencePattern();
            pattern.RecurrenceType = type;
            pattern.Interval = interval;
            pattern.DayOfWeekMask = days;
            pattern.Instance = instance;
            pattern.MonthOfYear = month;
            pattern.DayOfMonth = month;
            pattern.NoEndDate = occurrences == 0;
            pattern.Occurrences = occurrences;
            calendar.Items.Add(item);
            return Stored("Content", "Calendar", item.EntryID + ".ics").Split('\n').Single(line => line.StartsWith("RRULE:"));
        }

        [Fact]
        public void RecurrencePatternsBecomeRules()
        {
            Start();
            // Interval 1 with no end date is expected to give neither INTERVAL nor COUNT.
            Assert.Equal("RRULE:FREQ=DAILY", StoredRule(OlRecurrenceType.olRecursDaily, 1, 0, 0, 0, 0));
            // COUNT is expected before INTERVAL and BYDAY, with the days in week order: MO before
            // FR.
            Assert.Equal("RRULE:FREQ=WEEKLY;COUNT=10;INTERVAL=2;BYDAY=MO,FR", StoredRule(OlRecurrenceType.olRecursWeekly, 2, OlDaysOfWeek.olFriday | OlDaysOfWeek.olMonday, 0, 0, 10));
            // Instance 5 is expected as BYSETPOS=-1, and BYDAY lists the days from Sunday on,
            // whatever order the flags were combined in.
            Assert.Equal("RRULE:FREQ=MONTHLY;BYDAY=SU,TU,SA;BYSETPOS=-1", StoredRule(OlRecurrenceType.olRecursMonthNth, 1, OlDaysOfWeek.olSaturday | OlDaysOfWeek.olTuesday | OlDaysOfWeek.olSunday, 5, 0, 0));
            Assert.Equal("RRULE:FREQ=MONTHLY;BYDAY=WE;BYSETPOS=2", StoredRule(OlRecurrenceType.olRecursMonthNth, 1, OlDaysOfWeek.olWednesday, 2, 0, 0));
            // A yearly Interval of 24 is expected as INTERVAL=2 with BYMONTH=3.
            Assert.Equal("RRULE:FREQ=YEARLY;INTERVAL=2;BYMONTH=3", StoredRule(OlRecurrenceType.olRecursYearly, 24, 0, 0, 3, 0));
        }

        [Fact]
        public void ChangedAndDeletedOccurrencesAndAllDayDates()
        {
            Start();
            // All times are UTC so the expected DTSTART and EXDATE texts do not depend on the
            // machine's zone. Both the deleted date and the changed occurrence's original start
            // are expected in EXDATE, and the changed occurrence as its own VEVENT with its own
            // UID and no RRULE, although it is recurring.
            AppointmentItem weekly = new AppointmentItem { Subject = "Standup", Start = new DateTime(2030, 1, 7, 9, 0, 0, DateTimeKind.Utc), End = new DateTime(2030, 1, 7, 9, 15, 0, DateTimeKind.Utc) };
            RecurrencePattern pattern = weekly.GetRecurrencePattern();
            pattern.RecurrenceType = OlRecurrenceType.olRecursWeekly;
            pattern.DayOfWeekMask = OlDaysOfWeek.olMonday;
            pattern.Exceptions.Add(new Microsoft.Office.Interop.Outlook.Exception { OriginalDate = new DateTime(2030, 1, 14, 9, 0, 0, DateTimeKind.Utc), Deleted = true });
            AppointmentItem moved = new AppointmentItem { Subject = "Standup later", Start = new DateTime(2030, 1, 21, 10, 0, 0, DateTimeKind.Utc), End = new DateTime(2030, 1, 21, 10, 15, 0, DateTimeKind.Utc) };
            // As in Outlook, a changed occurrence is recurring too.
            moved.GetRecurrencePattern().RecurrenceType = OlRecurrenceType.olRecursWeekly;
            pattern.Exceptions.Add(new Microsoft.Office.Interop.Outlook.Exception { OriginalDate = new DateTime(2030, 1, 21, 9, 0, 0, DateTimeKind.Utc), AppointmentItem = moved });
            calendar.Items.Add(weekly);

            string content = Stored("Content", "Calendar", weekly.EntryID + ".ics");
            Assert.Contains("RRULE:FREQ=WEEKLY;BYDAY=MO\nEXDATE:20300114T090000Z, 20300121T090000Z\nEND:VEVENT\n", content);
            Assert.Contains("BEGIN:VEVENT\nUID:" + moved.EntryID + "\nDTSTART:20300121T100000Z\n", content);
            Assert.Equal(1, content.Split('\n').Count(line => line.StartsWith("RRULE:")));
            Assert.Equal(2, content.Split('\n').Count(line => line == "BEGIN:VEVENT"));
            Assert.EndsWith("END:VEVENT\nEND:VCALENDAR\n", content);
            // The Evolution copy of the series is expected to add DTSTAMP and LAST-MODIFIED lines
            // and still hold one RRULE.
            string evoSeries = Stored("Evolution", "Calendar", weekly.EntryID + ".ics");
            Assert.Contains("\nDTSTAMP:", evoSeries);
            Assert.Contains("\nDTSTART:20300107T090000Z\n", evoSeries);
            Assert.Contains("\nLAST-MODIFIED:", evoSeries);
            Assert.Equal(1, evoSeries.Split('\n').Count(line => line.StartsWith("RRULE:")));

            // A time zone ahead of UTC keeps the all-day date.
            string zone = Environment.GetEnvironmentVariable("TZ");
            // The time zone cache is cleared so .NET rereads TZ; in Tokyo, UTC+9, local midnight
            // on 1 March is 15:00 on 28 February in UTC, a date the DATE values must not show. TZ
            // is reset once both files are read.
            Environment.SetEnvironmentVariable("TZ", "Asia/Tokyo");
            TimeZoneInfo.ClearCachedData();
            AppointmentItem holiday = new AppointmentItem { Subject = "Holiday", AllDayEvent = true, Start = new DateTime(2030, 3, 1), End = new DateTime(2030, 3, 2) };
            holiday.GetRecurrencePattern().RecurrenceType = OlRecurrenceType.olRecursYearly;
            calendar.Items.Add(holiday);
            Assert.Contains("DTSTART;VALUE=DATE:20300301\nDTEND;VALUE=DATE:20300302\n", Stored("Content", "Calendar", holiday.EntryID + ".ics"));
            string evo = Stored("Evolution", "Calendar", holiday.EntryID + ".ics");
            Environment.SetEnvironmentVariable("TZ", zone);
            TimeZoneInfo.ClearCachedData();
            // The Evolution copy of the all-day event is expected to carry the start date alone,
            // with no DTEND.
            Assert.Contains("DTSTART;VALUE=DATE:20300301\n", evo);
            Assert.DoesNotContain("DTEND", evo);
        }

        [Fact]
        public void CardsCarryOnlyTheSetFieldsAndMarkTheMailingAddress()
        {
            Start();
            // Unset fields stay null, so no NICKNAME, TEL, ANNIVERSARY or ADR;OTHER line is
            // expected; missing address parts become empty fields, and olBusiness marks the work
            // address with PREF.
            ContactItem eve = new ContactItem { FirstName = "Eve", FullName = "Eve", CompanyName = "Acme", HomeAddressStreet = "1 Home St", HomeAddressCity = "Springfield",
                BusinessAddressStreet = "9 Work Rd", SelectedMailingAddress = OlMailingAddress.olBusiness, Birthday = new DateTime(1990, 5, 4), Email1Address = "eve@example.org", Email1AddressType = "SMTP" };
            contacts.Items.Add(eve);
            string card = Stored("Content", "Contact", eve.EntryID + ".vcf");
            Assert.Contains("\nORG:Acme;;\n", card);
            Assert.Contains("\nADR;HOME:;;1 Home St;Springfield;;;\n", card);
            Assert.Contains("\nADR;WORK;PREF:;;9 Work Rd;;;;\n", card);
            Assert.Contains("\nBDAY:19900504\n", card);
            Assert.Contains("\nEMAIL;PREF;SMTP:eve@example.org\n", card);
            Assert.DoesNotContain("NICKNAME", card);
            Assert.DoesNotContain("TEL", card);
            Assert.DoesNotContain("ANNIVERSARY", card);
            Assert.DoesNotContain("ADR;OTHER", card);
        }

        [Fact]
        public void AContactPictureIsSavedBesideTheCard()
        {
            Start();
            string picture = Path.Combine(home, "face.jpg");
            // Five bytes that the test expects copied unchanged to EntryID.jpg beside the card,
            // which refers to that file by URI, while the Evolution card carries no PHOTO.
            File.WriteAllBytes(picture, new byte[] { 0xFF, 0xD8, 1, 2, 3 });
            ContactItem fay = new ContactItem { FullName = "Fay" };
            fay.AddPicture(picture);
            contacts.Items.Add(fay);
            Assert.Contains("\nPHOTO;VALUE=uri:" + fay.EntryID + ".jpg\n", Stored("Content", "Contact", fay.EntryID + ".vcf"));
            Assert.Equal(new byte[] { 0xFF, 0xD8, 1, 2, 3 }, File.ReadAllBytes(Path.Combine(home, "PelvoTec", "Content", "Contact", fay.EntryID + ".jpg")));
            Assert.DoesNotContain("PHOTO", Stored("Evolution", "Contact", fay.EntryID + ".vcf"));
        }
    }
}
