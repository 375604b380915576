using Microsoft.Office.Interop.Outlook;

namespace PelvoTec
{
    /// <summary>
    /// The base of the four handlers: the Outlook folder that a handler mirrors, its store, and the
    /// folder events, which only Calendar and Contact handle.
    /// </summary>
    public class ItemBase
    {
        public MAPIFolder objFolder;
        public Folders objFolders;
        public Items objItems;
        public bool bIsFirstRun;
        public bool bIsLoad;
        protected DataBaseManager objDBM;

        // One data object per handler, refilled for every item.
        protected CustomDataObject customDataObject = new CustomDataObject();

        // Errors are swallowed unless this is set.
        protected bool m_bDebugMsg = false;

        public virtual void Folder_BeforeItemMove(object Item, MAPIFolder MoveTo, ref bool Cancel)
        {
        }

        public virtual void Items_ItemAdd(object Item)
        {
        }

        public virtual void Items_ItemChange(object Item)
        {
        }
    }
}
