/*
 * Serializable outcome of a failed routing attempt, holding its status, retry time and error text.
 */
using System;

namespace Meltavex.PACS.Services
{
    [Serializable]
    public class RoutingFailure
    {
        public QueuedImageStatus Status { get; set; }
        public DateTime RetryTime { get; set; }
        public string Error { get; set; }
    }
}
