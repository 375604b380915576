/*
 * Runs the PelvoTec add-in in a desktop window against an in-process Outlook object model.
 * BuildMailbox fills the session's default folders and global address list with sample contacts, a
 * recurring appointment with one deleted and one moved occurrence, tasks, and mail in the inbox
 * and in a subfolder. Main then hands the filled Application to a ThisAddIn, raises its startup,
 * prints where the sync store lies, and turns every command bar control on the active explorer
 * into a Windows Forms button that executes it. The order matters: the mailbox exists before
 * startup, and the toolbar is read only after startup.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using PelvoTec;
using OutlookApplication = Microsoft.Office.Interop.Outlook.Application;
using OutlookException = Microsoft.Office.Interop.Outlook.Exception;

// Does Outlook's part for the add-in, on the stand-in in stubs/: a small mailbox, the add-in
// loaded as Outlook loads it, and the explorer window with the add-in's toolbar.
internal static class Program
{
    /// <summary>
    /// Fills the four default folders and the global address list; each Add on a folder's Items
    /// raises that collection's ItemAdd, which no handler can hear yet because the add-in has not
    /// started.
    /// </summary>
    private static void BuildMailbox(OutlookApplication app)
    {
        NameSpace session = app.Session;
        MAPIFolder contacts = session.GetDefaultFolder(OlDefaultFolders.olFolderContacts);
        MAPIFolder calendar = session.GetDefaultFolder(OlDefaultFolders.olFolderCalendar);
        MAPIFolder tasks = session.GetDefaultFolder(OlDefaultFolders.olFolderTasks);
        MAPIFolder inbox = session.GetDefaultFolder(OlDefaultFolders.olFolderInbox);

        // The contact picture is an empty 48-by-48 bitmap saved as a JPEG in the temp folder;
        // AddPicture reads the file's bytes at once, so the file is only needed until that call.
        string picture = Path.Combine(Path.GetTempPath(), "OutlookHost-picture.jpg");
        using (Bitmap bitmap = new Bitmap(48, 48))
        {
            bitmap.Save(picture, ImageFormat.Jpeg);
        }
        ContactItem ann = new ContactItem { FirstName = "Ann", LastName = "Lee", FullName = "Ann Lee", Email1Address = "ann@example.org", Email1AddressType = "SMTP", MobileTelephoneNumber = "+1 555 0101" };
        ann.AddPicture(picture);
        contacts.Items.Add(ann);
        contacts.Items.Add(new ContactItem { FirstName = "Bob", LastName = "Ray", FullName = "Bob Ray", CompanyName = "Acme", JobTitle = "Engineer",
            HomeAddressStreet = "1 Home St", HomeAddressCity = "Springfield", BusinessAddressStreet = "9 Work Rd", BusinessAddressCity = "Springfield",
            SelectedMailingAddress = OlMailingAddress.olBusiness, Birthday = new DateTime(1980, 6, 1) });

        // Next Monday at 9:00: DayOfWeek counts Sunday as 0, so on a Wednesday (3) this adds 8 - 3
        // = 5 days; on a Monday it adds 7, giving the Monday a week later, and on a Sunday it adds
        // 8, skipping the Monday that is tomorrow.
        DateTime monday = DateTime.Today.AddDays(8 - (int)DateTime.Today.DayOfWeek).AddHours(9);
        AppointmentItem standup = new AppointmentItem { Subject = "Standup", Location = "Room 4", Start = monday, End = monday.AddMinutes(15) };
        RecurrencePattern pattern = standup.GetRecurrencePattern();
        pattern.RecurrenceType = OlRecurrenceType.olRecursWeekly;
        pattern.DayOfWeekMask = OlDaysOfWeek.olMonday;
        // The series ends after ten occurrences, and the weekly mask keeps all of them on Mondays.
        pattern.NoEndDate = false;
        pattern.Occurrences = 10;
        // The occurrence a week after the first is marked deleted; the one two weeks after is
        // replaced by an appointment two hours later with its own subject.
        pattern.Exceptions.Add(new OutlookException { OriginalDate = monday.AddDays(7), Deleted = true });
        pattern.Exceptions.Add(new OutlookException { OriginalDate = monday.AddDays(14),
            AppointmentItem = new AppointmentItem { Subject = "Standup (later)", Start = monday.AddDays(14).AddHours(2), End = monday.AddDays(14).AddHours(2).AddMinutes(15) } });
        // Added only after its pattern and exceptions are complete, so any handler sees the
        // finished series.
        calendar.Items.Add(standup);
        calendar.Items.Add(new AppointmentItem { Subject = "Holiday", AllDayEvent = true, Start = DateTime.Today.AddDays(3), End = DateTime.Today.AddDays(4) });
        calendar.Items.Add(new AppointmentItem { Subject = "Old review", Start = DateTime.Now.AddDays(-90), End = DateTime.Now.AddDays(-90).AddHours(1) });

        // The completed task sets no due date, so its DueDate keeps the 4501-01-01 no-date value.
        tasks.Items.Add(new TaskItem { Subject = "File the report", Complete = true });
        tasks.Items.Add(new TaskItem { Subject = "Call the bank", DueDate = DateTime.Today.AddDays(5), Body = "About the loan" });

        inbox.Items.Add(new MailItem { Subject = "Welcome", Body = "Hello and welcome.", To = "me@example.org", SenderName = "Ann Lee", SenderEmailAddress = "ann@example.org", ReceivedTime = DateTime.Now.AddDays(-1) });
        // Folders.Add with no type makes a mail folder, whose path is \\Mailbox\Inbox\Projects.
        inbox.Folders.Add("Projects").Items.Add(new MailItem { Subject = "Plan", Body = "The plan is attached.", To = "me@example.org", SenderName = "Bob Ray", SenderEmailAddress = "bob@example.org", ReceivedTime = DateTime.Now.AddDays(-3) });

        // The address list is a plain list, so these adds raise no event.
        AddressEntries gal = session.GetGlobalAddressList().AddressEntries;
        ExchangeUser carol = new ExchangeUser { Name = "Carol Boss", FirstName = "Carol", LastName = "Boss", JobTitle = "Director", PrimarySmtpAddress = "carol@example.org", AddressEntryUserType = OlAddressEntryUserType.olExchangeUserAddressEntry };
        gal.Add(carol);
        // Manager refers to the same carol object added just above, not to a copy.
        gal.Add(new ExchangeUser { Name = "Dan Ng", FirstName = "Dan", LastName = "Ng", City = "Oslo", PrimarySmtpAddress = "dan@example.org", Manager = carol, AddressEntryUserType = OlAddressEntryUserType.olExchangeUserAddressEntry });
        gal.Add(new ExchangeDistributionList { Name = "Team", PrimarySmtpAddress = "team@example.org", AddressEntryUserType = OlAddressEntryUserType.olExchangeDistributionListAddressEntry });
    }

    /// <summary>
    /// Windows Forms runs its message loop on a single-threaded apartment thread.
    /// </summary>
    [STAThread]
    private static void Main()
    {
        OutlookApplication app = new OutlookApplication();
        BuildMailbox(app);

        // The add-in receives the app with the mailbox already filled; OnStartup then runs its
        // Startup handlers synchronously.
        ThisAddIn addIn = new ThisAddIn();
        addIn.Application = app;
        addIn.OnStartup();
        // Only prints the path under the user's application-data folder; nothing here creates it.
        Console.WriteLine("The sync store: " + Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "PelvoTec"));

        Form explorer = new Form { Text = "Outlook (stand-in)", Width = 480, Height = 120 };
        FlowLayoutPanel toolbar = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 40 };
        // Read after startup, so controls added during startup are included; each control is cast
        // to CommandBarButton, so a control of any other type would make the cast throw.
        foreach (CommandBar bar in app.ActiveExplorer().CommandBars)
        {
            foreach (CommandBarControl control in bar.Controls)
            {
                CommandBarButton button = (CommandBarButton)control;
                Button click = new Button { Text = button.Caption };
                // button is declared inside the loop, so each lambda captures its own command bar
                // button, and a click raises that button's Click handlers.
                click.Click += (sender, e) => button.Execute();
                toolbar.Controls.Add(click);
            }
        }
        explorer.Controls.Add(toolbar);
        // Run blocks until the explorer form is closed, after which Main returns and the program
        // ends.
        System.Windows.Forms.Application.Run(explorer);
    }
}
