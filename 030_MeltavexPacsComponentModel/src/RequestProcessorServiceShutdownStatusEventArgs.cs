using System;

namespace Meltavex.Pacs.ComponentModel
{
	/// <summary>
	/// Provides data related to the shut down process.
	/// </summary>
	public sealed class RequestProcessorServiceShutdownStatusEventArgs : EventArgs
	{
		#region Constructors (1) 

		/// <summary>
		/// Constructs the RequestProcessorServiceShutdownStatusEventArgs.
		/// </summary>
		/// <param name="pendingRequests"></param>
		/// <param name="totalPendingRequests"></param>
		/// <param name="processedRequest"></param>
		public RequestProcessorServiceShutdownStatusEventArgs(uint pendingRequests, uint totalPendingRequests, IRequest processedRequest)
		{
			// Counts are unsigned, so values can never be negative.
			this.PendingRequests = pendingRequests;
			this.TotalPendingRequests = totalPendingRequests;
			this.ProcessedRequest = processedRequest;
		}

		#endregion Constructors 

		#region Properties (3) 

		/// <summary>
		/// Gets/sets the number of pending requests
		/// that are left in the queue.
		/// </summary>
		public uint PendingRequests { get; private set; }
		
		/// <summary>
		/// Gets/sets the total number of pending
		/// requests that will be processed in
		/// the queue.
		/// </summary>
		public uint TotalPendingRequests { get; private set; }
		
		/// <summary>
		/// Gets/sets the processed request.
		/// </summary>
		public IRequest ProcessedRequest { get; private set; }

		#endregion Properties 
	}
}
