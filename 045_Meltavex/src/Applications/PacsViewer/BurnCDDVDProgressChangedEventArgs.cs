using System.ComponentModel;

namespace Meltavex.Applications.PacsViewer
{
    /// <summary>
    /// Progress of a patient CD/DVD burn: the status text of the step the creator is on.
    /// </summary>
    public class BurnCDDVDProgressChangedEventArgs : ProgressChangedEventArgs
    {
        public BurnCDDVDProgressChangedEventArgs(int progressPercentage, object userState, string statusText)
            : base(progressPercentage, userState)
        {
            StatusText = statusText;
        }

        public string StatusText { get; private set; }
    }
}
