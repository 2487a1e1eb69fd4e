using System.ComponentModel;
using System.Threading;

using Meltavex.Pacs.ComponentModel;

namespace Meltavex.Applications.PacsViewer
{
    /// <summary>
    /// Runs a patient CD/DVD burn in the background: the creator burns on its own thread, its status
    /// texts are passed on as progress, and a cancel request is handed to the creator.
    /// </summary>
    public class BurnCDDVD : Executable<BurnCDDVDParams>
    {
        protected override void OnExecute(BurnCDDVDParams execParams)
        {
            PatientCDCreator creator = execParams.CDCreator;
            ProgressChangedEventHandler forward = (sender, e) => OnProgressChanged(e);

            creator.ProgressChanged += forward;
            try
            {
                WaitHandle done = creator.BeginCDBurning(execParams);
                bool cancelSent = false;
                while (!done.WaitOne(250, false))
                {
                    if (ExecutionCancelled && !cancelSent)
                    {
                        creator.CancelCDBurning();
                        cancelSent = true;
                    }
                }

                // Rethrows what the burn thread threw.
                creator.EndCDBurning();
            }
            finally
            {
                creator.ProgressChanged -= forward;
            }
        }
    }
}
