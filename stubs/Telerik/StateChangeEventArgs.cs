// Stand-in for Telerik UI for WPF's StateChangeEventArgs: the panes whose state changed.
using System;
using System.Collections.Generic;

namespace Telerik.Windows.Controls.Docking
{
    public class StateChangeEventArgs : EventArgs
    {
        public StateChangeEventArgs(IEnumerable<RadPane> panes)
        {
            Panes = panes;
        }

        public IEnumerable<RadPane> Panes { get; private set; }
    }
}
