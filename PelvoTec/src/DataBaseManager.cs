using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace PelvoTec
{
    /// <summary>
    /// The sync store, in files. Each entry is stored under its EntryID: its Content in the type's
    /// folder under inProfilePath, its EvoContent in the type's folder under evoProfilePath. The
    /// item box, each entry's EntryID and ReceivedTime, is kept in a list file beside the Content.
    /// </summary>
    public class DataBaseManager
    {
        private readonly String m_evoFolder;
        private readonly String m_inFolder;
        private readonly String m_extension;
        private readonly String m_itemBoxPath;
        private Dictionary<String, DateTime> m_itemBox = new Dictionary<String, DateTime>();

        public DataBaseManager(String evoProfilePath, String inProfilePath, eItemType itemType)
        {
            m_evoFolder = Path.Combine(evoProfilePath, itemType.ToString());
            m_inFolder = Path.Combine(inProfilePath, itemType.ToString());
            m_extension = itemType == eItemType.Contact ? ".vcf" : itemType == eItemType.Mail ? ".eml" : ".ics";
            m_itemBoxPath = Path.Combine(m_inFolder, "ItemBox.txt");
            Directory.CreateDirectory(m_evoFolder);
            Directory.CreateDirectory(m_inFolder);
            GenerateExistItemList();
        }

        public String GetOutputPath()
        {
            return m_inFolder + Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// Loads the item box from the store. The constructor does it, and each change saves it.
        /// </summary>
        public void GenerateExistItemList()
        {
            m_itemBox = new Dictionary<String, DateTime>();
            if (File.Exists(m_itemBoxPath))
            {
                foreach (String line in File.ReadAllLines(m_itemBoxPath))
                {
                    String[] fields = line.Split('\t');
                    m_itemBox[fields[0]] = DateTime.Parse(fields[1], CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                }
            }
        }

        public DateTime GetValueOfItemBox(String entryID)
        {
            DateTime receivedTime;
            m_itemBox.TryGetValue(entryID, out receivedTime);
            return receivedTime;
        }

        public void AddItemToDBM(CustomDataObject dataObject)
        {
            RemoveFiles(dataObject.EntryID);
            File.WriteAllText(Path.Combine(m_inFolder, dataObject.EntryID + m_extension), dataObject.Content);
            if (dataObject.EvoContent != null)
            {
                File.WriteAllText(Path.Combine(m_evoFolder, dataObject.EntryID + m_extension), dataObject.EvoContent);
            }
            m_itemBox[dataObject.EntryID] = dataObject.ReceivedTime;
            SaveItemBox();
        }

        public void RemoveItemFromDBM(CustomDataObject dataObject)
        {
            RemoveEntry(dataObject.EntryID);
            SaveItemBox();
        }

        /// <summary>
        /// Removes the entry of an Outlook item, whatever its kind: its EntryID is read by name.
        /// </summary>
        public void RemoveItemFromDBM(object item)
        {
            RemoveEntry((String)item.GetType().InvokeMember("EntryID", BindingFlags.GetProperty, null, item, null));
            SaveItemBox();
        }

        public void RemoveAllItem()
        {
            foreach (String file in Directory.GetFiles(m_inFolder))
            {
                File.Delete(file);
            }
            foreach (String file in Directory.GetFiles(m_evoFolder))
            {
                File.Delete(file);
            }
            m_itemBox.Clear();
        }

        /// <summary>
        /// Removes every entry whose EntryID is not among the first count of entryIDs.
        /// </summary>
        public void RemoveRuduncyItemInDBM(ref String[] entryIDs, ref int count)
        {
            HashSet<String> keep = new HashSet<String>(new ArraySegment<String>(entryIDs, 0, count));
            foreach (String entryID in new List<String>(m_itemBox.Keys))
            {
                if (!keep.Contains(entryID))
                {
                    RemoveEntry(entryID);
                }
            }
            SaveItemBox();
        }

        private void RemoveEntry(String entryID)
        {
            RemoveFiles(entryID);
            m_itemBox.Remove(entryID);
        }

        private void RemoveFiles(String entryID)
        {
            File.Delete(Path.Combine(m_inFolder, entryID + m_extension));
            File.Delete(Path.Combine(m_evoFolder, entryID + m_extension));
        }

        private void SaveItemBox()
        {
            List<String> lines = new List<String>();
            foreach (KeyValuePair<String, DateTime> entry in m_itemBox)
            {
                lines.Add(entry.Key + "\t" + entry.Value.ToString("o", CultureInfo.InvariantCulture));
            }
            File.WriteAllLines(m_itemBoxPath, lines);
        }
    }
}
