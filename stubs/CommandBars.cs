// Stand-in for Office's command bars: a toolbar holds buttons, and a button raises Click when the
// host clicks it (Execute).
using System.Collections.Generic;

namespace Microsoft.Office.Core
{
    public enum MsoBarPosition
    {
        msoBarTop = 1
    }

    public enum MsoControlType
    {
        msoControlButton = 1
    }

    public delegate void _CommandBarButtonEvents_ClickEventHandler(CommandBarButton Ctrl, ref bool CancelDefault);

    public class CommandBars : List<CommandBar>
    {
        public CommandBar Add(object Name, object Position = null, object MenuBar = null, object Temporary = null)
        {
            CommandBar bar = new CommandBar { Name = (string)Name };
            base.Add(bar);
            return bar;
        }
    }

    public class CommandBar
    {
        public string Name { get; set; }
        public bool Visible { get; set; }
        public CommandBarControls Controls { get; } = new CommandBarControls();
    }

    public class CommandBarControls : List<CommandBarControl>
    {
        public CommandBarControl Add(object Type, object Id = null, object Parameter = null, object Before = null, object Temporary = null)
        {
            // Office creates a control of the requested Type; this stub ignores Type and every
            // other argument and always adds a button.
            CommandBarControl control = new CommandBarButton();
            base.Add(control);
            return control;
        }
    }

    public class CommandBarControl
    {
        public string Caption { get; set; }
    }

    public class CommandBarButton : CommandBarControl
    {
        public stdole.IPictureDisp Picture { get; set; }

        public event _CommandBarButtonEvents_ClickEventHandler Click;

        public void Execute()
        {
            bool cancel = false;
            if (Click != null)
            {
                Click(this, ref cancel);
            }
        }
    }
}
