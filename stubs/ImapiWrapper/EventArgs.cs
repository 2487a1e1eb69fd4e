// Stand-in for ImapiWrapper's event arguments (IMAPI v1's IDiscMasterProgressEvents callbacks):
// progress counts, completion status, estimated times and the cancel question.
using System;

namespace ImapiWrapper
{
    public class ProgressEventArgs : EventArgs
    {
        public ProgressEventArgs(int completed, int total)
        {
            Completed = completed;
            Total = total;
        }

        public int Completed { get; private set; }
        public int Total { get; private set; }
    }

    public class CompletionStatusEventArgs : EventArgs
    {
        public CompletionStatusEventArgs(int status)
        {
            Status = status;
        }

        public int Status { get; private set; }
    }

    public class EstimatedTimeOperationEventArgs : EventArgs
    {
        public EstimatedTimeOperationEventArgs(int estimatedSeconds)
        {
            EstimatedSeconds = estimatedSeconds;
        }

        public int EstimatedSeconds { get; private set; }
    }

    public class QueryCancelEventArgs : EventArgs
    {
        public bool Cancel { get; set; }
    }
}
