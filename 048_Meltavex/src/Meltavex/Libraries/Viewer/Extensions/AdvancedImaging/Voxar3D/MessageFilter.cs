using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace Meltavex.Libraries.Viewer.Extensions.AdvancedImaging.Voxar3D
{
    /// <summary>
    /// This is needed because VOXAR can call out to PACS and that would
    /// normally cause a deadlock because we block the main thread waiting
    /// for VOXAR to return.
    /// </summary>
    class MessageFilter : IOleMessageFilter
    {
        #region Constants

        /// <summary>
        /// These values come from the OLE SERVERCALL, PENDINGMSG and CALLTYPE enumerations.
        /// </summary>
        private const int SERVERCALL_ISHANDLED = 0;
        private const int SERVERCALL_RETRYLATER = 2;
        private const int PENDINGMSG_WAITNOPROCESS = 1;
        private const int CALLTYPE_TOPLEVEL_CALLPENDING = 4;

        #endregion

        /// <summary>
        /// Start the filter.
        /// </summary>
        [DllImport("Ole32.dll")]
        private static extern int CoRegisterMessageFilter(IOleMessageFilter newfilter, out IOleMessageFilter oldfilter);

        /// <summary>
        /// The filter applies to the calling thread, which must be an STA thread. The previous
        /// filter is discarded, so Revoke leaves none in place rather than restoring it.
        /// </summary>
        public static void Register()
        {
            IOleMessageFilter newFilter = new MessageFilter();
            IOleMessageFilter oldFilter;

            CoRegisterMessageFilter(newFilter, out oldFilter);
        }

        /// <summary>
        /// Stop the filter.
        /// </summary>
        public static void Revoke()
        {
            IOleMessageFilter oldFilter;

            CoRegisterMessageFilter(null, out oldFilter);
        }

        //
        // IOleMessageFilter functions.
        // Handle incoming thread requests.
        int IOleMessageFilter.HandleInComingCall(int dwCallType,
          IntPtr hTaskCaller, int dwTickCount, IntPtr
          lpInterfaceInfo)
        {
            //Return SERVERCALL_RETRYLATER for pending top-level calls, otherwise SERVERCALL_ISHANDLED.
            return (dwCallType == CALLTYPE_TOPLEVEL_CALLPENDING ? SERVERCALL_RETRYLATER : SERVERCALL_ISHANDLED);
        }

        // Thread call was rejected, so try again.
        int IOleMessageFilter.RetryRejectedCall(IntPtr
          hTaskCallee, int dwTickCount, int dwRejectType)
        {
            // A return value of 0 retries at once. -1 tells COM to give up, and the call then
            // fails with a rejected-call error.
            if (dwRejectType == SERVERCALL_RETRYLATER)
            {
                // Retry the thread call immediately if return >=0 & 
                // <100.
                return SERVERCALL_ISHANDLED;
            }
            // Too busy; cancel call.
            return -1;
        }

        int IOleMessageFilter.MessagePending(IntPtr hTaskCallee,
          int dwTickCount, int dwPendingType)
        {
            //Return the flag PENDINGMSG_WAITNOPROCESS.
            return PENDINGMSG_WAITNOPROCESS;
        }
    }
}
