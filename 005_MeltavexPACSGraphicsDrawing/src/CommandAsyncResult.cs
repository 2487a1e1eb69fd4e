/*
 * Describes a command's outcome in a form that also satisfies IAsyncResult, so callers can wait on
 * or poll it like any asynchronous operation. Both factory methods return results that are already
 * finished, either successfully or in error.
 */
using System;
using System.Threading;

namespace Meltavex.PACS.Graphics.Drawing
{
    public class CommandAsyncResult : ICommandResult, IAsyncResult
    {
        public object AsyncState { get; set; }
        private System.Threading.ManualResetEvent _waitHandle;
        public System.Threading.ManualResetEvent AsyncWaitHandle
        {
            get
            {
                // Created lazily and already signaled, so waiting on it returns at once; nothing
                // in this class ever resets it.
                if (_waitHandle == null) { _waitHandle = new ManualResetEvent(true); }
                return _waitHandle;
            }
        }
        public bool CompletedSynchronously { get; set; }
        public bool IsCompleted { get; set; }

        System.Threading.WaitHandle IAsyncResult.AsyncWaitHandle
        {
            get { return AsyncWaitHandle; }
        }

        public bool CompletedInError { get; set; }

        public static CommandAsyncResult CreateSynchronousCompletion()
        {
            return new CommandAsyncResult()
            {
                CompletedSynchronously = true,
                IsCompleted = true
            };
        }

        public static CommandAsyncResult CreateSynchronousError()
        {
            return new CommandAsyncResult()
            {
                CompletedSynchronously = true,
                IsCompleted = true,
                CompletedInError = true
            };
        }
    }
}
