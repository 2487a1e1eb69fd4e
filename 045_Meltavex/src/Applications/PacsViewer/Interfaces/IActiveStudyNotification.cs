/*
 * Internal contract with standard event handler signatures for study opened, active study changed
 * and study closed.
 */
using System;

namespace Meltavex.Applications.PacsViewer.Interfaces
{
    interface IActiveStudyNotification
    {
        void OnStudyOpened(object sender, EventArgs e);
        void OnActiveStudyChanged(object sender, EventArgs e);
        void OnStudyClosed(object sender, EventArgs e);
    }
}
