using System;
using Meltavex.Common.ComponentModel;
using System.ComponentModel;
using System.Collections.Generic;
using System.Threading;
using System.Diagnostics;

namespace Meltavex.Pacs.ComponentModel
{
	/// <summary>
	/// A RequestProcessorService provides asynchronous request
	/// processing capabilities by accepting request submitted 
	/// through SubmitRequest and processes those requests in a
	/// first-in first-out basis while allowing the ability to
	/// any request that has not yet been processed by calling
	/// CancelRequest.
	/// 
	/// When the RequestProcessorService has finished processing
	/// a request it calls the request's InvokeCompleted
	/// method.  The Request class also provides event handlers
	/// to intercept progress changed and completed events.  A
	/// class may also inherit from Request to provide its own
	/// implementation of the virtual OnProgressChanged or 
	/// OnCompleted methods.
	/// </summary>
	/// <typeparam name="REQUEST_TYPE"></typeparam>
	public abstract class RequestProcessorService<REQUEST_TYPE> : PacsComponent, IRequestProcessorService<REQUEST_TYPE>, IRequestProcessorService, IComponent
		where REQUEST_TYPE : Request
	{
		#region Fields (5) 

		/// <summary>
		/// Requests waiting to run; the prioritizer picks from this list and a request leaves it
		/// once it is handed an executable or cancelled.
		/// </summary>
		List<IRequest> _processingQueue;
		/// <summary>
		/// Requests currently executing, keyed to the executable running each one; a request is in
		/// this map or the queue, never both.
		/// </summary>
		Dictionary<IRequest, IExecutable> _executableHandlers;
		IRequestPrioritizer _requestPrioritizer;
		bool _isActivelyProcessingRequests = false;
		/// <summary>
		/// Stays null when no limit is set, in which case Begin/EndAsyncOperation do nothing.
		/// </summary>
		Semaphore _processingSemaphore = null;
		int _MaximumSimultaneousExecutingRequests = -1;
		/// <summary>
		/// Created on the constructing thread so ProgressChanged and Completed are posted back to
		/// that thread's synchronization context.
		/// </summary>
		AsyncOperation _mainAsyncOp;
		ManualResetEvent _threadTerminateEvent = new ManualResetEvent(false);
		private SendOrPostCallback _onProgressChangedDelegate;
		private SendOrPostCallback _onCompletedDelegate;
		long _numberOfRequestsSubmitted = 0;
		long _numberOfRequestsProcessed = 0;
		long _numberOfRequestsCancelled = 0;
		long _numberOfRequestsCompleted = 0;
		ThreadPriority _ThreadPriority;

		#endregion Fields 

		#region Constructors (1) 

		/// <summary>
		/// Constructs the RequestProcessorService.
		/// </summary>
		public RequestProcessorService() : this(null) { }

		/// <summary>
		/// Constructs the RequestProcessorService.
		/// </summary>
		public RequestProcessorService(System.ComponentModel.IContainer container)
		{
			if (container != null)
				container.Add(this);

			this.Name = @"ProcessPendingRequests";

			// Must run on the thread whose synchronization context should receive the service
			// events.
			_mainAsyncOp = AsyncOperationManager.CreateOperation(null);
			_onProgressChangedDelegate = OnProgressChangedOperation;
			_onCompletedDelegate = OnCompletedOperation;
		}
        #endregion Constructors 


        /// <summary>
        /// Gets/sets the Name of the Service.  This is used
        /// for tracing and naming the service thread.
        /// </summary>
        protected string Name
        {
            get;
            set;
        }

		#region Methods (5) 
		#region Properties exposed from IRequestProcessorService (1)

		/// <summary>
		/// Gets/sets the IRequestPrioritizer that will be
		/// used to determining which request to process next.
		/// 
		/// IRequestProcessorService also allows the 
		/// RequestPrioritizer property to be overridden.
		/// </summary>
		public abstract IRequestPrioritizer RequestPrioritizer { get; }

		IRequestPrioritizer IRequestProcessorService.RequestPrioritizer
		{
			get { return RequestPrioritizer; }
			set { throw new NotSupportedException(); }
		}

		/// <summary>
		/// Creates the IExecutable that will perform a request.
		/// </summary>
		/// <returns></returns>
		protected abstract IExecutable CreateExecutable();

		#endregion Properties exposed from IRequestProcessorService 

		#region Properties exposed from IPacsQueueProcessorService (1)
		/// <summary>
		/// Specifies the maximum number of requests of a given type that
		/// may execute simultaneously.  The default value is -1 
		/// which indicates no limit is applied.
		/// 
		/// This property must be set before processing any
		/// of the pending requests.
		/// </summary>
		[DefaultValue(-1)]
		public int MaximumSimultaneousExecutingRequests
		{
			get { return _MaximumSimultaneousExecutingRequests; }
			set
			{
				//  You can't chance the max processes after they've been established.
				if (_processingSemaphore != null)
					throw new InvalidOperationException(
						@"MaximumSimultaneousExecutingRequests must be set prior to the first call to SubmitRequest.");

				_MaximumSimultaneousExecutingRequests = value;
			}
		}

	    #endregion Properties exposed from IPacsQueueProcessorService 

		#region Properties (4) 

		private List<IRequest> ProcessingQueue
		{
			get
			{
				if (_processingQueue == null)
					_processingQueue = new List<IRequest>();
				return _processingQueue;
			}
		}

		private Dictionary<IRequest, IExecutable> ExecutableHandlers
		{
			get
			{
				if (_executableHandlers == null)
					_executableHandlers = new Dictionary<IRequest, IExecutable>();
				return _executableHandlers;
			}
		}

		private Semaphore ProcessingSemaphore
		{
			get
			{
				// A limit of 3 gives a semaphore with 3 free slots; each executing request holds
				// one until it completes or is cancelled.
				if (MaximumSimultaneousExecutingRequests != -1 && _processingSemaphore == null)
					_processingSemaphore =
						new Semaphore(MaximumSimultaneousExecutingRequests, MaximumSimultaneousExecutingRequests);

				return _processingSemaphore;
			}
		}

        /// <summary>
        /// Gets/sets the ServicePriority of the service.  This property must
        /// be set prior to the first call to SubmitRequest.
        /// </summary>
        public ThreadPriority ServicePriority
        {
            get
            {
                return _ThreadPriority;
            }
            set
            {
                _ThreadPriority = value;
            }
        }

        #endregion Properties 

		#region Methods.IRequestProcessorService Members (4)

		
		/// <summary>
		/// Allows the service to take the requests submitted to 
		/// it and queue them to be processed asynchronously.
		/// </summary>
		/// <param name="request"></param>
		public void SubmitRequest(REQUEST_TYPE request)
		{
			if (request == null)
				throw new ArgumentNullException(@"request");

			Trace(@"SubmitRequest", string.Format(@"Submitting Request: {0}.", request.ToString()));

			AcquireLock(ProcessingQueue);
			try
			{
				ProcessingQueue.Add(request);
				// Only one ProcessPendingRequests loop is started at a time; the flag is cleared
				// by that loop under the same lock when the queue runs empty.
				if (!_isActivelyProcessingRequests)
				{
					Trace(@"SubmitRequest", @"Starting ProcessPendingRequests");
					_isActivelyProcessingRequests = true;
					(new DummyDelegate(ProcessPendingRequests)).BeginInvoke(null, null);
				}
			}
			finally
			{
				ReleaseLock(ProcessingQueue);
			}

			// The counter is updated outside the lock, so concurrent submits are not counted
			// atomically.
			var tempSubmitted = _numberOfRequestsSubmitted;
			_numberOfRequestsSubmitted = tempSubmitted + 1;
			Trace(@"SubmitRequest", string.Format(@"Request Submitted: {0}.", request.ToString()));
		}

		void IRequestProcessorService.SubmitRequest(IRequest request)
		{
			this.SubmitRequest((REQUEST_TYPE)request);
		}

		/// <summary>
		/// Allows the service to take the request submitted
		/// for processing and prevent it from being executed
		/// in the future.
		/// </summary>
		/// <param name="request"></param>
		public void CancelRequest(REQUEST_TYPE request)
		{
			if (request == null)
				throw new ArgumentNullException(@"request");

			bool isCancellationSuccessful = false;
            MetricTimer totalTimer = CreateMetricTimer(string.Format("Cancelling request (pre lock): {0}.", request.ToString()));
            MetricTimer processingTimer = CreateMetricTimer(string.Format("Cancelling request (post lock): {0}.", request.ToString()));
            totalTimer.Start();
			// The queue lock is always taken before the handler lock, the same order
			// ProcessPendingRequests uses.
			AcquireLock(ProcessingQueue);
			try
			{
				AcquireLock(ExecutableHandlers);
				try
				{
					processingTimer.Start();
					// A queued request holds no semaphore slot, so only the executing branch
					// releases one.
					if (ProcessingQueue.Contains(request))
					{
						isCancellationSuccessful = true;
						ProcessingQueue.Remove(request);
					}
					else if (ExecutableHandlers.ContainsKey(request))
					{
						isCancellationSuccessful = true;
						IExecutable executable = ExecutableHandlers[request];
						// Removing the entry first means the later OnRequestCompleted finds
						// nothing to remove and does not release the slot a second time.
						ExecutableHandlers.Remove(request);
						try
						{
							executable.CancelAsync();
						}
						finally
						{
							EndAsyncOperation();
						}
					}
				}
				finally
				{
					ReleaseLock(ExecutableHandlers);
				}
			}
			finally
			{
				ReleaseLock(ProcessingQueue);
			}

			// Completion is raised outside the locks so handlers cannot deadlock against the
			// processing loop.
			if (isCancellationSuccessful)
			{
				OnRequestCompleted(request,
					new AsyncCompletedEventArgs(
						null,
						true,
						request.ExecutableParameters));
			}
            processingTimer.Stop();
            totalTimer.Stop();
		}
		
		void IRequestProcessorService.CancelRequest(IRequest request)
		{
			this.CancelRequest((REQUEST_TYPE)request);
		}

		/// <summary>
		/// Allows the service to take all the requests pending
		/// and prevent from being executed in the future.
		/// </summary>
		public void CancelAllRequests()
		{
			Trace(@"CancelAllRequests", @"Cancelling all requests...");
			List<Request> requests = null;
			List<Exception> exceptions = null;

			AcquireLock(ProcessingQueue);
			try
			{
				AcquireLock(ExecutableHandlers);
				try
				{
					// The requests are gathered under the locks but their Completed handlers run
					// after release, for the same reason as in CancelRequest.
					foreach (REQUEST_TYPE request in ProcessingQueue)
					{
						if (requests == null)
							requests = new List<Request>();
						requests.Add(request);
					}
					ProcessingQueue.Clear();

					foreach (IRequest request in ExecutableHandlers.Keys)
					{
						if (requests == null)
							requests = new List<Request>();
						requests.Add(request as Request);

						// Each executing request gives back its semaphore slot here because its
						// own completion will no longer find it in the map.
						ExecutableHandlers[request].CancelAsync();
						EndAsyncOperation();
					}
					ExecutableHandlers.Clear();
				}
				finally
				{
					ReleaseLock(ExecutableHandlers);
				}
			}
			finally
			{
				ReleaseLock(ProcessingQueue);
			}

			// Every request is notified even if some handlers throw; the failures are rethrown
			// together afterwards as one flattened AggregateException.
			if (requests != null)
			{
				foreach (Request request in requests)
				{
					try { request.InvokeCompleted(new AsyncCompletedEventArgs(null, true, request.ExecutableParameters)); }
					catch (Exception ex)
					{
						if (exceptions == null)
							exceptions = new List<Exception>();
						exceptions.Add(ex);
					}
				}
				requests.Clear();
				requests = null;
			}

			if (exceptions != null)
			{
				AggregateException agg = new AggregateException(exceptions);
				throw agg.Flatten();
			}

			Trace(@"CancelAllRequests", @"All requests cancelled.");
		}
	    #endregion Methods.IRequestProcessorService Members 

		#region Methods.Events (2) 

		/// <summary>
		/// Occurs when the status, such as the number and type
		/// of each request that has been submitted, is posted.
		/// </summary>
		public event ProgressChangedEventHandler ProgressChanged;

		/// <summary>
		/// Occurs when the ProcessPendingRequests is ended.
		/// </summary>
		public event AsyncCompletedEventHandler Completed;

		#endregion Methods.Events 

        #region Methods.IDisposable Members (2)

        protected override void Dispose(bool disposing)
		{
			// Signalled even on finalization, before any managed state is released.
			_threadTerminateEvent.Set();

			if (disposing)
			{
				CancelAllRequests();

				if (_processingQueue != null)
				{
					_processingQueue = null;
				}
				if (_executableHandlers != null)
				{
					_executableHandlers = null;
				}
				_requestPrioritizer = null;
			}
			base.Dispose(disposing);
		}

        #endregion Methods.IDisposable Members 

		#region Methods (11) 

		#region Methods.Methods (10) 

		private void OnProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			Request request = FindRequest(sender as IExecutable);

			if (request == null)
				return;

			lock (ExecutableHandlers)
			{
				// Progress from an executable whose request was already cancelled or completed is
				// dropped.
				if (ExecutableHandlers.ContainsKey(request))
				{
					try
					{
						request.InvokeProgressChanged(e);
					}
					catch (Exception ex)
					{
						//  Processing a request needs to be as transparent as possible.
						//  Any exception that occurs due to an event handler should be logged,
						//  however allowed to continue.
						OnLogRequest(new LogRequestEventArgs(@"Error processing ProgressChanged event.",
							LogLevel.Error, ex, null));
					}
					return;
				}
			}
		}


		/// <summary>
		/// Handler attached to each executable; it detaches itself first so a late event cannot
		/// reach a request that is gone.
		/// </summary>
		private void OnRequestCompleted(object sender, AsyncCompletedEventArgs e)
		{
			IExecutable executable = sender as IExecutable;
			executable.ProgressChanged -= OnProgressChanged;
			executable.Completed -= OnRequestCompleted;

			Request request = FindRequest(executable);

			if (request != null)
			{
				OnRequestCompleted(request, e);
			}
		}

		private void OnProgressChanged(ProgressChangedEventArgs e)
		{
			Trace(@"OnProgressChanged", e.ToString());
			_mainAsyncOp.Post(_onProgressChangedDelegate, e);
		}

		private void OnCompleted(AsyncCompletedEventArgs e)
		{
			_mainAsyncOp.PostOperationCompleted(_onCompletedDelegate, e);
		}


        /// <summary>
        /// Falls back to a single lazily created first-in PacsComponentIRequestPrioritizer when the subclass
        /// supplies none.
        /// </summary>
        private IRequestPrioritizer GetRequestPrioritizer()
		{
			IRequestPrioritizer RequestPrioritizer = this.RequestPrioritizer;
			if (RequestPrioritizer == null)
			{
				if (_requestPrioritizer == null)
					_requestPrioritizer = new PacsComponentIRequestPrioritizer();
				RequestPrioritizer = _requestPrioritizer;
			}
			return RequestPrioritizer;
		}

        private void ProcessPendingRequests()
        {
            // Runs on a thread-pool thread via BeginInvoke, so the name and priority apply to that
            // pooled thread; a thread's name can be set only once, so one named before keeps it.
            if (String.IsNullOrEmpty(System.Threading.Thread.CurrentThread.Name))
                System.Threading.Thread.CurrentThread.Name = this.Name;
            System.Threading.Thread.CurrentThread.Priority = this.ServicePriority;
            while (true)
            {
                REQUEST_TYPE request = null;
                try
                {
                    AcquireLock(ProcessingQueue);
                    try
                    {
                        Trace(@"ProcessPendingRequests", string.Format(@"Number of requests pending: {0}.", ProcessingQueue.Count));

                        Trace(@"ProcessPendingRequests", @"Getting next request...");

                        if (ProcessingQueue.Count == 0)
                        {
                            Trace(@"ProcessPendingRequests", @"Finished processing pending requests...");
                            // Cleared while the queue lock is held so a concurrent SubmitRequest
                            // either sees the request picked up here or starts a new loop.
                            _isActivelyProcessingRequests = false;
                            break;
                        }

                        request = GetRequestPrioritizer().GetNextRequest(ProcessingQueue) as REQUEST_TYPE;
                    }
                    finally
                    {
                        ReleaseLock(ProcessingQueue);
                    }

                    // A prioritizer returning null or a non-REQUEST_TYPE item just retries, which
                    // spins while the queue is not empty.
                    if (request == null)
                    {
                        Trace(@"ProcessPendingRequests", @"No request provided by the IRequestPrioritizer.");
                        continue;
                    }

                    // BeginAsyncOperation may block until a slot frees, and it is called without
                    // the queue lock so submits and cancels can proceed meanwhile.
                    try
                    {
                        //  Okay to process another request?
                        BeginAsyncOperation();

                        AcquireLock(ProcessingQueue);
                        try
                        {
                            //  Make sure it wasn't canceled.
                            if (ProcessingQueue.Contains(request))
                            {
                                lock (ExecutableHandlers)
                                {
                                    //  Remove it from the processing queue first.
                                    ProcessingQueue.Remove(request);
                                    //  Add it to the processing dictionary
                                    ExecutableHandlers[request] = CreateExecutable();
                                    ExecutableHandlers[request].ProgressChanged += @OnProgressChanged;
                                    ExecutableHandlers[request].Completed += @OnRequestCompleted;

                                    Trace(@"ProcessPendingRequests", string.Format("Executing request: {0}.", request.ToString()));
                                    // Started inside the lock so a cancel cannot see the request
                                    // in neither collection.
                                    ExecutableHandlers[request].ExecuteAsync(request.ExecutableParameters);
                                }
                            }
                            else
                            {
                                EndAsyncOperation();
                            }
                        }
                        finally
                        {
                            ReleaseLock(ProcessingQueue);
                        }
                    }
                    catch (Exception ex)
                    {
                        OnLogRequest(new LogRequestEventArgs(@"Error executing asynchronous request.", LogLevel.Error, ex, null));
                        (new DummyDelegate(ProcessPendingRequests)).BeginInvoke(null, null);
                        break;
                    }
                    finally
                    {
                        // Counts every request picked, whether executed, cancelled while waiting,
                        // or failed.
                        var tempProcessed = _numberOfRequestsProcessed;
                        _numberOfRequestsProcessed = tempProcessed + 1;
                        Trace(@"ProcessPendingRequests", string.Format("Request executed: {0}.", request.ToString()));
                        Trace(@"ProcessPendingRequests", string.Format(@"Requests pending: {0}.", ProcessingQueue.Count));
                    }
                }
                catch (Exception ex)
                {
                    OnLogRequest(new LogRequestEventArgs(@"Error occurred while processing pending requests.",
                        LogLevel.Error, ex, null));
                    (new DummyDelegate(ProcessPendingRequests)).BeginInvoke(null, null);
                    break;
                }
            }
        }

        private Request FindRequest(IExecutable executable)
        {
            Request foundRequest = null;
            lock (ExecutableHandlers)
            {
                foreach (Request request in ExecutableHandlers.Keys)
                {
                    if (ExecutableHandlers[request] == executable)
                    {
                        foundRequest = request;
                        break;
                    }
                }
            }
            return foundRequest;
        }

        private void BeginAsyncOperation()
        {
            Trace("BeginAsyncOperation", "Waiting for permission to execute request.");
            //  Okay to process another request?
            if (ProcessingSemaphore != null)
                ProcessingSemaphore.WaitOne();

            Trace("BeginAsyncOperation", "Permission granted to execute request.");
        }

        private void EndAsyncOperation()
        {
            if (ProcessingSemaphore != null)
                ProcessingSemaphore.Release();

            Trace("EndAsyncOperation", "Okay for another request to process.");
        }

        private void OnRequestCompleted(Request request, AsyncCompletedEventArgs e)
        {
            bool isCompletingWhileExecuting = false;
            lock (ExecutableHandlers)
            {
                // The assignment is intended: it records whether the request was still executing.
                if (isCompletingWhileExecuting = ExecutableHandlers.ContainsKey(request))
                {
                    ExecutableHandlers[request].ProgressChanged -= this.OnProgressChanged;
                    ExecutableHandlers[request].Completed -= this.OnRequestCompleted;

                    ExecutableHandlers.Remove(request);
                }
            }

            // A normal completion for a request already removed by a cancel is ignored, so
            // Completed is raised once per request.
            if (e.Cancelled || isCompletingWhileExecuting)
            {
                try
                {
                    request.InvokeCompleted(e);
                }
                catch(Exception ex)
                {
                    //  Processing a request needs to be as transparent as possible.
                    //  Any exception that occurs due to a event handler should be logged,
                    //  however it should allow processing to continue.
                    OnLogRequest(new LogRequestEventArgs(@"Error occurred while processing Completed event.",
                        LogLevel.Error, ex, null));
                }
                finally
                {
                    // Cancelled requests had their slot released by the cancel path, or never held
                    // one.
                    if (!e.Cancelled)
                        EndAsyncOperation();

                    _numberOfRequestsCancelled = _numberOfRequestsCancelled + (e.Cancelled ? 1 : 0);
                    _numberOfRequestsCompleted = _numberOfRequestsCompleted + (e.Cancelled ? 0 : 1);

                    // With 10 submitted and 4 processed, the percentage is 40; if nothing was
                    // submitted the float division gives NaN.
                    RequestProcessorServiceProgressChangedEventArgs eventArgs =
                        new RequestProcessorServiceProgressChangedEventArgs(
                            (int)(((float)_numberOfRequestsProcessed / (float)_numberOfRequestsSubmitted) * 100.0F),
                            null,
                            _numberOfRequestsSubmitted,
                            _numberOfRequestsProcessed,
                            _numberOfRequestsCancelled,
                            _numberOfRequestsCompleted,
                            ProcessingQueue.Count,
                            ProcessingQueue.Count);

                    OnProgressChanged(eventArgs);
                }
            }
        }
        /// <summary>
        /// Runs on the context captured by the async operation.
        /// </summary>
        private void OnProgressChangedOperation(object args)
        {
            if (ProgressChanged != null)
                ProgressChanged(this, args as RequestProcessorServiceProgressChangedEventArgs);
        }
        private void OnCompletedOperation(object args)
        {
            if (Completed != null)
                Completed(this, args as AsyncCompletedEventArgs);
        }

        #endregion Methods.Methods 

        #region Methods.IComponent Members (1)

        event EventHandler IComponent.Disposed
        {
            add { base.Disposed += value; }
            remove { base.Disposed -= value; }
        }

        #endregion Methods.IComponent Members 

        #region Nested Type: DummyDelegate

		delegate void DummyDelegate();

        #endregion Nested Type: DummyDelegate 

		#endregion Methods (11) 
		#endregion Methods 
	}
}
