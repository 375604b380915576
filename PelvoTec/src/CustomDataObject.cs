using System;

namespace PelvoTec
{
    /// <summary>
    /// One entry on its way into the sync store: its two text forms, its EntryID and its time.
    /// </summary>
    public class CustomDataObject
    {
        public String Content;
        public String EvoContent;
        public String EntryID;
        public DateTime ReceivedTime;
        public int ItemToExport;
        public bool bOutputGAL;
    }
}
