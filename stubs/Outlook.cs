// Stand-in for Outlook's object model: the members that the add-in and its host example call.
// Like Outlook it reports an empty text field as null and an unset date as 4501-01-01, gives a
// folder's path as \\Store\Folder\Subfolder, raises ItemAdd when an item is added to a folder's
// items, ItemChange when one of them is saved, and BeforeItemMove before one is moved out.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlDefaultFolders
    {
        olFolderInbox = 6,
        olFolderCalendar = 9,
        olFolderContacts = 10,
        olFolderTasks = 13
    }

    public enum OlItemType
    {
        olMailItem = 0,
        olAppointmentItem = 1,
        olContactItem = 2,
        olTaskItem = 3
    }

    public enum OlBusyStatus
    {
        olFree = 0,
        olBusy = 2
    }

    public enum OlSensitivity
    {
        olNormal = 0,
        olPersonal = 1,
        olConfidential = 3
    }

    public enum OlRecurrenceType
    {
        olRecursDaily = 0,
        olRecursWeekly = 1,
        olRecursMonthly = 2,
        olRecursMonthNth = 3,
        olRecursYearly = 5,
        olRecursYearNth = 6
    }

    [Flags]
    public enum OlDaysOfWeek
    {
        olSunday = 1,
        olMonday = 2,
        olTuesday = 4,
        olWednesday = 8,
        olThursday = 16,
        olFriday = 32,
        olSaturday = 64
    }

    public enum OlMailingAddress
    {
        olNone = 0,
        olHome = 1,
        olBusiness = 2,
        olOther = 3
    }

    public enum OlAddressEntryUserType
    {
        olExchangeUserAddressEntry = 0,
        olExchangeDistributionListAddressEntry = 1,
        olExchangeRemoteUserAddressEntry = 5
    }

    public delegate void ItemsEvents_ItemAddEventHandler(object Item);

    public delegate void ItemsEvents_ItemChangeEventHandler(object Item);

    public delegate void MAPIFolderEvents_12_BeforeItemMoveEventHandler(object Item, MAPIFolder MoveTo, ref bool Cancel);

    public class Application
    {
        public NameSpace Session { get; } = new NameSpace();

        private readonly Explorer explorer = new Explorer();

        /// <summary>
        /// Outlook returns null when no explorer window is open; this stub always returns the one
        /// explorer created with the application.
        /// </summary>
        public Explorer ActiveExplorer()
        {
            return explorer;
        }
    }

    public class Explorer
    {
        public Microsoft.Office.Core.CommandBars CommandBars { get; } = new Microsoft.Office.Core.CommandBars();
    }

    // The session holds one store with the default folders, and the global address list.
    public class NameSpace
    {
        public Folders Folders { get; } = new Folders(null);

        private readonly AddressList globalAddressList = new AddressList();

        public NameSpace()
        {
            MAPIFolder store = Folders.Add("Mailbox");
            store.Folders.Add("Inbox", OlDefaultFolders.olFolderInbox);
            store.Folders.Add("Calendar", OlDefaultFolders.olFolderCalendar);
            store.Folders.Add("Contacts", OlDefaultFolders.olFolderContacts);
            store.Folders.Add("Tasks", OlDefaultFolders.olFolderTasks);
        }

        public MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType)
        {
            // Outlook gives the store's actual default folder; this stub searches only the first
            // store's top-level folders for the first one added with that folder type, so a later
            // folder added with the same type is never returned.
            return Folders.Cast<MAPIFolder>().First().Folders.Cast<MAPIFolder>().First(folder => folder.DefaultFolder == FolderType);
        }

        public AddressList GetGlobalAddressList()
        {
            return globalAddressList;
        }
    }

    public class Folders : IEnumerable
    {
        private readonly List<MAPIFolder> folders = new List<MAPIFolder>();
        private readonly MAPIFolder parent;

        public Folders(MAPIFolder parent)
        {
            this.parent = parent;
        }

        // The folder's items are of the default folder's kind: mail where none is given.
        public MAPIFolder Add(string Name, object Type = null)
        {
            MAPIFolder folder = new MAPIFolder(Name, parent);
            if (Type is OlDefaultFolders)
            {
                folder.DefaultFolder = (OlDefaultFolders)Type;
                folder.DefaultItemType = folder.DefaultFolder == OlDefaultFolders.olFolderCalendar ? OlItemType.olAppointmentItem
                    : folder.DefaultFolder == OlDefaultFolders.olFolderContacts ? OlItemType.olContactItem
                    : folder.DefaultFolder == OlDefaultFolders.olFolderTasks ? OlItemType.olTaskItem : OlItemType.olMailItem;
            }
            folders.Add(folder);
            return folder;
        }

        public IEnumerator GetEnumerator()
        {
            return folders.GetEnumerator();
        }
    }

    public class MAPIFolder
    {
        public MAPIFolder(string name, MAPIFolder parent)
        {
            Name = name;
            Parent = parent;
            Items = new Items(this);
            Folders = new Folders(this);
        }

        public string Name { get; }
        public MAPIFolder Parent { get; }
        public Items Items { get; }
        public Folders Folders { get; }
        public OlItemType DefaultItemType { get; set; }
        internal OlDefaultFolders? DefaultFolder { get; set; }

        public string FolderPath
        {
            get { return Parent == null ? "\\\\" + Name : Parent.FolderPath + "\\" + Name; }
        }

        public event MAPIFolderEvents_12_BeforeItemMoveEventHandler BeforeItemMove;

        internal bool RaiseBeforeItemMove(object item, MAPIFolder moveTo)
        {
            bool cancel = false;
            if (BeforeItemMove != null)
            {
                BeforeItemMove(item, moveTo, ref cancel);
            }
            return cancel;
        }
    }

    public class Items : IEnumerable
    {
        private readonly List<OutlookItem> items = new List<OutlookItem>();

        internal Items(MAPIFolder folder)
        {
            Folder = folder;
        }

        internal MAPIFolder Folder { get; }

        public int Count
        {
            get { return items.Count; }
        }

        public event ItemsEvents_ItemAddEventHandler ItemAdd;

        public event ItemsEvents_ItemChangeEventHandler ItemChange;

        /// <summary>
        /// Outlook's Items.Add takes an item type and creates a new, unsaved item; this stub takes
        /// an existing item object, throws on anything that is not an OutlookItem, and raises
        /// ItemAdd at once.
        /// </summary>
        public object Add(object Item)
        {
            OutlookItem item = (OutlookItem)Item;
            item.Parent = Folder;
            items.Add(item);
            if (ItemAdd != null)
            {
                ItemAdd(item);
            }
            return item;
        }

        internal void Remove(OutlookItem item)
        {
            items.Remove(item);
        }

        internal void RaiseItemChange(OutlookItem item)
        {
            if (ItemChange != null)
            {
                ItemChange(item);
            }
        }

        public IEnumerator GetEnumerator()
        {
            return items.ToList().GetEnumerator();
        }
    }

    // What every item of the stand-in shares: its EntryID, its folder, saving and moving.
    public class OutlookItem
    {
        public static readonly DateTime NoDate = new DateTime(4501, 1, 1);

        /// <summary>
        /// EntryID is read-only in Outlook; this stub lets it be set and gives each item a fresh
        /// 32-digit upper-case hexadecimal ID when it is constructed.
        /// </summary>
        public string EntryID { get; set; } = Guid.NewGuid().ToString("N").ToUpperInvariant();
        public MAPIFolder Parent { get; internal set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public string Categories { get; set; }
        public DateTime CreationTime { get; set; } = DateTime.Now;
        public DateTime LastModificationTime { get; set; } = DateTime.Now;

        public void Save()
        {
            LastModificationTime = DateTime.Now;
            if (Parent != null)
            {
                Parent.Items.RaiseItemChange(this);
            }
        }

        public object Move(MAPIFolder DestFldr)
        {
            if (!Parent.RaiseBeforeItemMove(this, DestFldr))
            {
                Parent.Items.Remove(this);
                DestFldr.Items.Add(this);
            }
            return this;
        }
    }

    public class AppointmentItem : OutlookItem
    {
        private RecurrencePattern recurrencePattern;

        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public bool AllDayEvent { get; set; }
        public string Location { get; set; }
        public OlBusyStatus BusyStatus { get; set; } = OlBusyStatus.olBusy;
        public OlSensitivity Sensitivity { get; set; }

        public bool IsRecurring
        {
            get { return recurrencePattern != null; }
        }

        // Makes the item recurring, as in Outlook.
        public RecurrencePattern GetRecurrencePattern()
        {
            if (recurrencePattern == null)
            {
                recurrencePattern = new RecurrencePattern();
            }
            return recurrencePattern;
        }
    }

    public class RecurrencePattern
    {
        public OlRecurrenceType RecurrenceType { get; set; }
        public int Interval { get; set; } = 1;
        public bool NoEndDate { get; set; } = true;
        public int Occurrences { get; set; }
        public int MonthOfYear { get; set; }
        public int DayOfMonth { get; set; }
        public OlDaysOfWeek DayOfWeekMask { get; set; }
        public int Instance { get; set; }
        public Exceptions Exceptions { get; } = new Exceptions();
    }

    /// <summary>
    /// Outlook's Exceptions collection has no Add, its entries coming from changed occurrences;
    /// this stub is a plain list filled by hand.
    /// </summary>
    public class Exceptions : List<Exception>
    {
    }

    // One changed or deleted occurrence of a recurring appointment.
    public class Exception
    {
        public DateTime OriginalDate { get; set; }
        public bool Deleted { get; set; }
        public AppointmentItem AppointmentItem { get; set; }
    }

    public class TaskItem : OutlookItem
    {
        public DateTime DueDate { get; set; } = NoDate;
        public bool Complete { get; set; }
    }

    public class MailItem : OutlookItem
    {
        public string SenderName { get; set; }
        public string SenderEmailAddress { get; set; }
        public string To { get; set; }
        public DateTime ReceivedTime { get; set; } = DateTime.Now;
    }

    public class Attachments : List<Attachment>
    {
    }

    public class Attachment
    {
        public string FileName { get; set; }
        public byte[] Contents { get; set; }

        public void SaveAsFile(string Path)
        {
            File.WriteAllBytes(Path, Contents);
        }
    }

    public class ContactItem : OutlookItem
    {
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string LastName { get; set; }
        public string Title { get; set; }
        public string Suffix { get; set; }
        public string FullName { get; set; }
        public string NickName { get; set; }
        public string CompanyName { get; set; }
        public string Department { get; set; }
        public string OfficeLocation { get; set; }
        public string JobTitle { get; set; }
        public string Profession { get; set; }
        public string ManagerName { get; set; }
        public string AssistantName { get; set; }
        public string Spouse { get; set; }
        public string AssistantTelephoneNumber { get; set; }
        public string BusinessTelephoneNumber { get; set; }
        public string Business2TelephoneNumber { get; set; }
        public string BusinessFaxNumber { get; set; }
        public string CallbackTelephoneNumber { get; set; }
        public string CarTelephoneNumber { get; set; }
        public string CompanyMainTelephoneNumber { get; set; }
        public string HomeTelephoneNumber { get; set; }
        public string Home2TelephoneNumber { get; set; }
        public string HomeFaxNumber { get; set; }
        public string ISDNNumber { get; set; }
        public string MobileTelephoneNumber { get; set; }
        public string OtherTelephoneNumber { get; set; }
        public string OtherFaxNumber { get; set; }
        public string PagerNumber { get; set; }
        public string PrimaryTelephoneNumber { get; set; }
        public string RadioTelephoneNumber { get; set; }
        public string TTYTDDTelephoneNumber { get; set; }
        public string TelexNumber { get; set; }
        public string HomeAddressPostOfficeBox { get; set; }
        public string HomeAddressStreet { get; set; }
        public string HomeAddressCity { get; set; }
        public string HomeAddressState { get; set; }
        public string HomeAddressPostalCode { get; set; }
        public string HomeAddressCountry { get; set; }
        public string BusinessAddressPostOfficeBox { get; set; }
        public string BusinessAddressStreet { get; set; }
        public string BusinessAddressCity { get; set; }
        public string BusinessAddressState { get; set; }
        public string BusinessAddressPostalCode { get; set; }
        public string BusinessAddressCountry { get; set; }
        public string OtherAddressPostOfficeBox { get; set; }
        public string OtherAddressStreet { get; set; }
        public string OtherAddressCity { get; set; }
        public string OtherAddressState { get; set; }
        public string OtherAddressPostalCode { get; set; }
        public string OtherAddressCountry { get; set; }
        public OlMailingAddress SelectedMailingAddress { get; set; }
        public string BusinessHomePage { get; set; }
        public string PersonalHomePage { get; set; }
        public string Email1Address { get; set; }
        public string Email1AddressType { get; set; }
        public string Email2Address { get; set; }
        public string Email2AddressType { get; set; }
        public string Email3Address { get; set; }
        public string Email3AddressType { get; set; }
        public string IMAddress { get; set; }
        public DateTime Birthday { get; set; } = NoDate;
        public DateTime Anniversary { get; set; } = NoDate;
        public Attachments Attachments { get; } = new Attachments();
        public bool HasPicture { get; private set; }

        // Each address is composed from its parts, as in Outlook: null when they are all empty.
        public string HomeAddress
        {
            get { return Compose(HomeAddressStreet, HomeAddressCity, HomeAddressState, HomeAddressPostalCode, HomeAddressCountry, HomeAddressPostOfficeBox); }
        }

        public string BusinessAddress
        {
            get { return Compose(BusinessAddressStreet, BusinessAddressCity, BusinessAddressState, BusinessAddressPostalCode, BusinessAddressCountry, BusinessAddressPostOfficeBox); }
        }

        public string OtherAddress
        {
            get { return Compose(OtherAddressStreet, OtherAddressCity, OtherAddressState, OtherAddressPostalCode, OtherAddressCountry, OtherAddressPostOfficeBox); }
        }

        private static string Compose(params string[] parts)
        {
            string address = string.Join("\n", parts.Where(part => part != null));
            return address.Length == 0 ? null : address;
        }

        public void AddPicture(string Path)
        {
            Attachments.Add(new Attachment { FileName = "ContactPicture.jpg", Contents = File.ReadAllBytes(Path) });
            HasPicture = true;
        }
    }

    // A distribution list, which a contacts folder holds beside its contacts.
    public class DistListItem : OutlookItem
    {
    }

    public class AddressList
    {
        public AddressEntries AddressEntries { get; } = new AddressEntries();
    }

    public class AddressEntries : List<AddressEntry>
    {
    }

    public class AddressEntry
    {
        public string Name { get; set; }
        public OlAddressEntryUserType AddressEntryUserType { get; set; }

        public ExchangeUser GetExchangeUser()
        {
            return this as ExchangeUser;
        }

        public ExchangeDistributionList GetExchangeDistributionList()
        {
            return this as ExchangeDistributionList;
        }
    }

    public class ExchangeUser : AddressEntry
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string JobTitle { get; set; }
        public string CompanyName { get; set; }
        public string Department { get; set; }
        public string OfficeLocation { get; set; }
        public string BusinessTelephoneNumber { get; set; }
        public string MobileTelephoneNumber { get; set; }
        public string StreetAddress { get; set; }
        public string City { get; set; }
        public string StateOrProvince { get; set; }
        public string PostalCode { get; set; }
        public string PrimarySmtpAddress { get; set; }
        public string AssistantName { get; set; }
        public AddressEntry Manager { get; set; }
    }

    public class ExchangeDistributionList : AddressEntry
    {
        public string PrimarySmtpAddress { get; set; }
    }
}
