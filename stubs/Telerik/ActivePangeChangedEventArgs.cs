// Stand-in for Telerik UI for WPF's ActivePangeChangedEventArgs (Telerik's own spelling): the pane
// that was active and the one that is now.
using System;

namespace Telerik.Windows.Controls.Docking
{
    public class ActivePangeChangedEventArgs : EventArgs
    {
        public ActivePangeChangedEventArgs(RadPane oldPane, RadPane newPane)
        {
            OldPane = oldPane;
            NewPane = newPane;
        }

        public RadPane OldPane { get; private set; }

        public RadPane NewPane { get; private set; }
    }
}
