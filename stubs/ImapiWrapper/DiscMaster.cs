// Stand-in for ImapiWrapper's DiscMaster, the .NET wrapper over IMAPI v1's IDiscMaster: a device host.
// It lists the recorders this machine has, which is none, and raises the wrapper's events only from
// a recording that never starts.
using System;
using System.Runtime.InteropServices;

namespace ImapiWrapper
{
    public class DiscMaster : IDisposable
    {
        private const int IMAPI_E_NOACTIVEFORMAT = unchecked((int)0x80040201);

        private readonly DiscRecorders _discRecorders = new DiscRecorders();

        public event EventHandler<ProgressEventArgs> AddProgress;
        public event EventHandler<ProgressEventArgs> BlockProgress;
        public event EventHandler<ProgressEventArgs> TrackProgress;
        public event EventHandler<CompletionStatusEventArgs> BurnComplete;
        public event EventHandler<CompletionStatusEventArgs> EraseComplete;
        public event EventHandler<EstimatedTimeOperationEventArgs> ClosingDisc;
        public event EventHandler<EstimatedTimeOperationEventArgs> PreparingBurn;
        public event EventHandler<QueryCancelEventArgs> QueryCancel;
        public event EventHandler PnPActivity;

        public DiscRecorders DiscRecorders
        {
            get { return _discRecorders; }
        }

        public JolietDiscMaster JolietDiscMaster()
        {
            return new JolietDiscMaster();
        }

        public void ClearFormatContent()
        {
        }

        /// <summary>Recording needs an active recorder, and none exists here.</summary>
        public void RecordDisc(bool simulate, bool ejectAfterBurn)
        {
            throw new COMException("No active disc recorder", IMAPI_E_NOACTIVEFORMAT);
        }

        public void Dispose()
        {
        }
    }
}
