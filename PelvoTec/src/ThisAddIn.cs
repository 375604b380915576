using System;
using System.IO;
using Microsoft.Office.Interop.Outlook;

namespace PelvoTec
{
    /// <summary>
    /// The add-in's start, called by the host once it has set Application: creates the four
    /// handlers over the sync store, binds them to their Outlook folders and events, cleans up the
    /// calendar, exports the global address list and builds the toolbar.
    /// </summary>
    public class ThisAddIn : Microsoft.Office.Tools.Outlook.OutlookAddIn
    {
        public Mail m_Mail;
        public Calendar m_Calendar;
        public Contact m_Contact;
        public Task m_Task;
        private ToolBar m_ToolBar;

        public ThisAddIn()
        {
            this.Startup += new EventHandler(ThisAddIn_Startup);
        }

        private void ThisAddIn_Startup(object sender, EventArgs e)
        {
            // The store: a folder under the user's application data, with one subfolder for the
            // Evolution form and one for the Content form.
            String storePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "PelvoTec");
            String evoProfilePath = Path.Combine(storePath, "Evolution");
            String inProfilePath = Path.Combine(storePath, "Content");
            NameSpace session = this.Application.Session;

            m_Calendar = new Calendar(evoProfilePath, inProfilePath, 30);
            m_Calendar.objFolder = session.GetDefaultFolder(OlDefaultFolders.olFolderCalendar);
            HookFolderEvents(m_Calendar);

            m_Contact = new Contact(evoProfilePath, inProfilePath);
            m_Contact.objFolder = session.GetDefaultFolder(OlDefaultFolders.olFolderContacts);
            HookFolderEvents(m_Contact);

            m_Task = new Task(evoProfilePath, inProfilePath);
            m_Task.objFolder = session.GetDefaultFolder(OlDefaultFolders.olFolderTasks);
            m_Task.objItems = m_Task.objFolder.Items;

            // At most 200 mails, from the last 30 days.
            m_Mail = new Mail(evoProfilePath, inProfilePath, 200, 30);
            m_Mail.objFolders = session.Folders;

            m_Calendar.RemoveCalendarRedundancyItem();
            m_Contact.GenerateGALInBackground(this.Application);
            m_ToolBar = new ToolBar(this);
        }

        private static void HookFolderEvents(ItemBase handler)
        {
            handler.objItems = handler.objFolder.Items;
            handler.objItems.ItemAdd += new ItemsEvents_ItemAddEventHandler(handler.Items_ItemAdd);
            handler.objItems.ItemChange += new ItemsEvents_ItemChangeEventHandler(handler.Items_ItemChange);
            handler.objFolder.BeforeItemMove += new MAPIFolderEvents_12_BeforeItemMoveEventHandler(handler.Folder_BeforeItemMove);
        }
    }
}
