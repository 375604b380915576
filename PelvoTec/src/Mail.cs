/*
 * Mirrors Outlook mail into the sync store as plain text. The constructor opens the store for the
 * Mail type. GenerateMailInBackground then gathers the mail folders recursively, clears the store
 * and walks the folders in order. Each qualifying MailItem becomes header-plus-body text, stored
 * under its EntryID. The count and day limits apply across all folders together, so early folders
 * can use up the whole budget. Mail never sets EvoContent, so the shared data object keeps it null
 * and no Evolution file is written.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Microsoft.Office.Interop.Outlook;
using Outlook2007WinFormsApp;

namespace PelvoTec
{
    /// <summary>
    /// Exports the mails of every mail folder into the sync store as RFC 822 text, within two
    /// limits: at most mailCount mails in all, received within the last mailDays days (0: no day
    /// limit).
    /// </summary>
    public class Mail : ItemBase
    {
        public int mailCount;
        public int mailDays;

        public Mail(String evoProfilePath, String inProfilePath, int inMailCount, int inMailDays)
        {
            objFolder = null;
            objFolders = null;
            objItems = null;
            bIsFirstRun = false;
            bIsLoad = false;
            mailCount = inMailCount;
            mailDays = inMailDays;
            objDBM = new DataBaseManager(evoProfilePath, inProfilePath, eItemType.Mail);
        }

        private void FindMailFolders(Folders inFolders, List<MAPIFolder> mailFolders)
        {
            foreach (MAPIFolder folder in inFolders)
            {
                if (folder.DefaultItemType == OlItemType.olMailItem)
                {
                    mailFolders.Add(folder);
                }
                // The recursion runs for every folder, not only mail ones, so mail folders nested
                // under other kinds are still found, each parent before its children.
                FindMailFolders(folder.Folders, mailFolders);
            }
        }

        private String CreateFormatString(MailItem inMailItem)
        {
            StringBuilder buf = new StringBuilder();
            buf.AppendFormat("From: {0} <{1}>\n", inMailItem.SenderName, inMailItem.SenderEmailAddress);
            buf.AppendFormat("To: {0}\n", inMailItem.To);
            buf.AppendFormat("Subject: {0}\n", inMailItem.Subject);
            // The value is converted to UTC first because the "r" format prints a DateTime as GMT
            // without converting it.
            buf.AppendFormat(CultureInfo.InvariantCulture, "Date: {0:r}\n", inMailItem.ReceivedTime.ToUniversalTime());
            // The blank line ends the headers, and the body follows unchanged.
            buf.Append("\n");
            buf.Append(inMailItem.Body);
            return buf.ToString();
        }

        /// <summary>
        /// Clears the store and exports the mails folder by folder. The progress window stays open
        /// until its OK button, which shows once the last folder is done. With no mail folder no
        /// window is opened: it cannot count 0 folders.
        /// </summary>
        public void GenerateMailInBackground()
        {
            try
            {
                // The mail folders below each store's root.
                List<MAPIFolder> mailFolders = new List<MAPIFolder>();
                foreach (MAPIFolder store in objFolders)
                {
                    FindMailFolders(store.Folders, mailFolders);
                }
                // The store is cleared before the empty check, so with no mail folders it ends up
                // empty.
                objDBM.RemoveAllItem();
                if (mailFolders.Count == 0)
                {
                    return;
                }

                List<String> folderPaths = new List<String>();
                int totalItem = 0;
                foreach (MAPIFolder folder in mailFolders)
                {
                    folderPaths.Add(folder.FolderPath);
                    // This counts every item, including non-mail items and those the limits will
                    // skip, so the total can exceed what is exported.
                    totalItem += folder.Items.Count;
                }
                MessageForm msgF = new MessageForm("PridaLin SYNC Mail", String.Join("\n", folderPaths), totalItem, mailFolders.Count);
                msgF.ExportMailCount = mailCount;
                msgF.RequestedDays = mailDays;
                msgF.Show();

                int exported = 0;
                // With mailDays 30, a mail qualifies if it was received at or after now minus 30
                // days. With 0 this value goes unused, because the test below short-circuits.
                DateTime oldest = DateTime.Now.AddDays(-mailDays);
                for (int i = 0; i < mailFolders.Count; i++)
                {
                    foreach (object item in mailFolders[i].Items)
                    {
                        MailItem mailItem = item as MailItem;
                        // Once exported reaches mailCount, the remaining items are still
                        // enumerated but skipped. A mailCount of 0 exports nothing.
                        if (mailItem != null && exported < mailCount && (mailDays == 0 || mailItem.ReceivedTime >= oldest))
                        {
                            customDataObject.Content = CreateFormatString(mailItem);
                            customDataObject.EntryID = mailItem.EntryID;
                            customDataObject.ReceivedTime = mailItem.ReceivedTime;
                            // Each add rewrites the item box file, so an exception later on leaves
                            // the mails already added in the store.
                            objDBM.AddItemToDBM(customDataObject);
                            exported++;
                        }
                    }
                    // Progress advances once per folder, after all of its items.
                    msgF.updateMessage(i + 1, mailFolders[i].FolderPath);
                    msgF.updateCurrentProgressNumber();
                    msgF.Redraw();
                }
            }
            catch (System.Exception e)
            {
                if (m_bDebugMsg == true)
                {
                    System.Windows.Forms.MessageBox.Show(e.Message);
                }
            }
        }
    }
}
