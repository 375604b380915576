// Stand-in for the add-in runtime: the base class of an Outlook add-in, which the host gives its
// Application and whose Startup event the host raises when it loads the add-in.
using System;

namespace Microsoft.Office.Tools.Outlook
{
    public class OutlookAddIn
    {
        public Microsoft.Office.Interop.Outlook.Application Application { get; set; }

        public event EventHandler Startup;

        // Called by the host once Application is set.
        public void OnStartup()
        {
            if (Startup != null)
            {
                Startup(this, EventArgs.Empty);
            }
        }
    }
}
