/*
 * Carries a snapshot of a request processor's counters along with the base progress percentage and
 * user token. The constructor stores each count in a property that outside code can only read, and
 * ToString turns them into a multi-line report. The request processor builds these and posts them
 * to its ProgressChanged subscribers.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Meltavex.Pacs.ComponentModel
{
	public class RequestProcessorServiceProgressChangedEventArgs : ProgressChangedEventArgs
	{
		#region Constructors (1) 

		/// <summary>
		/// The progress percentage and user token go to the base class unchanged; the six counts
		/// are stored as given, with no check that they agree with each other.
		/// </summary>
		public RequestProcessorServiceProgressChangedEventArgs(
			int progressPercentage,
			object userToken,
			long numberOfRequestsSubmitted,
			long numberOfRequestsProcessed,
			long numberOfRequestsCancelled,
			long numberOfRequestsCompleted,
			long numberOfPendingRequests,
			long numberOfExecutingRequest)
			:
			base(progressPercentage, userToken)
		{
			this.NumberOfRequestsSubmitted = numberOfRequestsSubmitted;
			this.NumberOfRequestsProcessed = numberOfRequestsProcessed;
			this.NumberOfRequestsCancelled = numberOfRequestsCancelled;
			this.NumberOfRequestsCompleted = numberOfRequestsCompleted;
			this.NumberOfPendingRequests = numberOfPendingRequests;
			this.NumberOfExecutingRequests = numberOfExecutingRequest;
		}

		#endregion Constructors 

		#region Properties (6) 

		/// <summary>
		/// Private setters keep every count fixed after construction for code outside this class.
		/// </summary>
		public long NumberOfRequestsSubmitted { get; private set; }

		public long NumberOfRequestsProcessed { get; private set; }

		public long NumberOfRequestsCancelled { get; private set; }

		public long NumberOfRequestsCompleted { get; private set; }

		public long NumberOfPendingRequests { get; private set; }

		public long NumberOfExecutingRequests { get; private set; }

		#endregion Properties 

		#region Methods (1) 

		public override string ToString()
		{
			// The header uses the runtime type name, so a subclass shows its own name; each count
			// follows a newline and tab, so 5 submitted requests give the line "Requests
			// submitted: 5".
			string msg = string.Format("{0}\n\tRequests submitted: {1}\n\tRequests processed: {2}\n\tRequests cancelled: {3}\n\tRequests completed: {4}\n\tRequests pending: {5}\n\tRequests executing: {6}",
				this.GetType().Name,
				this.NumberOfRequestsSubmitted,
				this.NumberOfRequestsProcessed,
				this.NumberOfRequestsCancelled,
				this.NumberOfRequestsCompleted,
				this.NumberOfPendingRequests,
				this.NumberOfExecutingRequests);
			return msg;

		}

		#endregion Methods 
	}
}
