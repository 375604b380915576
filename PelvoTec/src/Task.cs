using System;
using System.Text;
using Microsoft.Office.Interop.Outlook;
using Outlook2007WinFormsApp;

namespace PelvoTec
{
    /// <summary>
    /// Mirrors Outlook tasks into the sync store: a VCALENDAR wrapping one VTODO in Content and
    /// the bare VTODO in EvoContent.
    /// </summary>
    public class Task : ItemBase
    {
        public Task(String evoProfilePath, String inProfilePath)
        {
            objFolder = null;
            objFolders = null;
            objItems = null;
            bIsFirstRun = false;
            bIsLoad = false;
            objDBM = new DataBaseManager(evoProfilePath, inProfilePath, eItemType.Task);
        }

        private String CreateEvoFormatString(TaskItem inTaskItem)
        {
            StringBuilder buf = new StringBuilder();
            buf.Append("BEGIN:VTODO\n");
            buf.AppendFormat("UID:{0}\n", inTaskItem.EntryID);
            buf.AppendFormat("SUMMARY:{0}\n", inTaskItem.Subject);
            // Outlook reports an unset due date as 4501-01-01.
            if (inTaskItem.DueDate.CompareTo(new DateTime(4501, 1, 1)) != 0)
            {
                buf.AppendFormat("DUE;VALUE=DATE:{0:yyyyMMdd}\n", inTaskItem.DueDate);
            }
            buf.AppendFormat("STATUS:{0}\n", inTaskItem.Complete ? "COMPLETED" : "NEEDS-ACTION");
            if (inTaskItem.Body != null)
            {
                buf.AppendFormat("DESCRIPTION:{0}\n", inTaskItem.Body.Replace("\n", "\\n"));
            }
            buf.Append("END:VTODO\n");
            return buf.ToString();
        }

        /// <summary>
        /// Full export: clears the store, then writes every task in the folder while a progress
        /// window counts up.
        /// </summary>
        public void GenerateDataFromItems()
        {
            String title = "PridaLin SYNC Task";
            MessageForm msgF = null;
            try
            {
                objDBM.RemoveAllItem();
                int itemCount = objItems.Count;
                if (itemCount != 0)
                {
                    msgF = new MessageForm(title, "", itemCount, 0);
                    msgF.Show();
                    foreach (TaskItem itm in objItems)
                    {
                        customDataObject.EvoContent = CreateEvoFormatString(itm);
                        customDataObject.Content = "BEGIN:VCALENDAR\nCALSCALE:GREGORIAN\nPRODID:-//Microsoft Corporation//Outlook 12.0 MIMEDIR//EN\nVERSION:2.0\n" +
                            customDataObject.EvoContent + "END:VCALENDAR\n";
                        customDataObject.EntryID = itm.EntryID;
                        objDBM.AddItemToDBM(customDataObject);
                        msgF.updateCurrentProgressNumber();
                        msgF.Redraw();
                    }
                    msgF.Dispose();
                }
            }
            catch (System.Exception ex)
            {
                // An exception out of the loop still closes the form.
                if (msgF != null)
                {
                    msgF.Dispose();
                }
                if (m_bDebugMsg == true)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message);
                }
            }
        }
    }
}
